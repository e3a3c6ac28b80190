// Stand-in for RMUtility.Utilities (outside library, not available here). Written from its
// callers in this repository.
using System;
using System.IO;
using System.Reflection;

namespace RMUtility
{
    public static class Utilities
    {
        /// <summary>
        /// Set by the program when it runs as a WPF application.
        /// </summary>
        public static bool IsWpfApplication { get; set; }

        /// <summary>
        /// The running program's product name (its AssemblyProduct, else its assembly name).
        /// </summary>
        public static string ProductName
        {
            get
            {
                Assembly assembly = Assembly.GetEntryAssembly() ?? typeof(Utilities).Assembly;
                AssemblyProductAttribute product = assembly.GetCustomAttribute<AssemblyProductAttribute>();
                return !string.IsNullOrEmpty(product?.Product) ? product.Product : assembly.GetName().Name;
            }
        }

        /// <summary>
        /// The program's folder under the machine's common application data.
        /// </summary>
        public static string BaseCommonAppPath()
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), ProductName);
        }

        /// <summary>
        /// Copies every file and folder under source into destination, creating folders as needed.
        /// Existing files are replaced when overwrite is true, and kept otherwise. A folder copied
        /// onto itself is left as it is.
        /// </summary>
        public static void CopyFolders(string source, string destination, bool overwrite)
        {
            if (string.Equals(Path.GetFullPath(source).TrimEnd(Path.DirectorySeparatorChar), Path.GetFullPath(destination).TrimEnd(Path.DirectorySeparatorChar), StringComparison.OrdinalIgnoreCase))
            {
                return;
            }
            Directory.CreateDirectory(destination);
            foreach (string file in Directory.GetFiles(source))
            {
                string target = Path.Combine(destination, Path.GetFileName(file));
                if (overwrite || !File.Exists(target))
                {
                    File.Copy(file, target, overwrite);
                }
            }
            foreach (string folder in Directory.GetDirectories(source))
            {
                CopyFolders(folder, Path.Combine(destination, Path.GetFileName(folder)), overwrite);
            }
        }
    }
}

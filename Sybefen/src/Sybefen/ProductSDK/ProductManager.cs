/*
 * Base class for product plug-ins. Subclasses supply a product name, tag-name formatting and
 * parsing, a publish control, and a publisher for a database, project and file. The static
 * LoadProducts method scans a folder's DLLs by reflection and builds one instance of each plug-in
 * type it finds. It catches failures at three levels (each type, each file and the whole scan),
 * traces each one and skips it.
 */
using Sybefen.GraphicSDK;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Controls;

namespace Sybefen.ProductSDK
{
    /// <summary>
    /// Base of a product plug-in. LoadProducts finds the plug-ins in the DLLs beside the program.
    /// </summary>
    public abstract class ProductManager : IProductManager
    {
        protected ProductManager()
        {
        }

        public abstract string ProductName { get; }

        public abstract string FormatTagName(string baseName, int? index);

        public abstract bool ParseTagName(string name, out string baseName, out int? index);

        public abstract UserControl GetPublishControl();

        public abstract bool UsesTagIndex { get; }

        public abstract IPublisher CreatePublisher(DatabaseInfo info, IProject project, string filename, string format);

        /// <summary>
        /// Creates one instance of every non-abstract IProductManager type with a parameterless
        /// constructor in the DLLs of the folder (null: the program's folder). A file or type that
        /// cannot be loaded is skipped, so this never throws.
        /// </summary>
        public static List<IProductManager> LoadProducts(string folder)
        {
            List<IProductManager> products = new List<IProductManager>();
            try
            {
                string sdkName = typeof(IProductManager).Assembly.GetName().Name;
                // A null folder means the program's base directory. A missing folder throws here,
                // reaches the outer catch, and gives an empty list. Files come in
                // Directory.GetFiles order, which is not guaranteed to be sorted, and the product
                // list follows that order.
                foreach (string file in Directory.GetFiles(folder ?? AppDomain.CurrentDomain.BaseDirectory, "*.dll"))
                {
                    try
                    {
                        // LoadFrom loads the assembly into the domain even when the next check
                        // skips it, and it stays loaded.
                        Assembly assembly = Assembly.LoadFrom(file);
                        // Only DLLs that reference the SDK assembly by name are searched for
                        // plug-ins.
                        if (!assembly.GetReferencedAssemblies().Any(x => x.Name == sdkName))
                            continue;

                        Type[] types;
                        try
                        {
                            types = assembly.GetTypes();
                        }
                        catch (ReflectionTypeLoadException ex)
                        {
                            // Types that failed to load are null in this array, and the rest are
                            // kept.
                            types = ex.Types.Where(x => x != null).ToArray();
                        }

                        // GetConstructor with an empty type list finds only a public parameterless
                        // constructor, so a type whose constructors all take arguments or are not
                        // public is skipped.
                        foreach (Type type in types.Where(x => x.IsClass && !x.IsAbstract && typeof(IProductManager).IsAssignableFrom(x) && x.GetConstructor(Type.EmptyTypes) != null))
                        {
                            try
                            {
                                products.Add((IProductManager)Activator.CreateInstance(type));
                            }
                            catch (Exception ex)
                            {
                                // An exception thrown by the constructor arrives wrapped in a
                                // TargetInvocationException, so the traced message is the
                                // wrapper's, not the inner one.
                                Trace.WriteLine(string.Format("Product {0} not loaded: {1}", type.FullName, ex.Message));
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Trace.WriteLine(string.Format("Products in {0} not loaded: {1}", file, ex.Message));
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Products not loaded: " + ex.Message);
            }
            return products;
        }
    }
}

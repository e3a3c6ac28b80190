// Stand-in for RMUtility.SettingsManager<T> (outside library, not available here): loads and
// saves a settings object as XML. Written from its callers in this repository.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Xml.Serialization;

namespace RMUtility
{
    /// <summary>
    /// Settings are XML files written with XmlSerializer. Without a file name, the file is
    /// "&lt;type name&gt;.xml" in FullSettingsFolder.
    /// </summary>
    public static class SettingsManager<T> where T : class, ISettings, new()
    {
        /// <summary>
        /// The program's settings folder.
        /// </summary>
        public static string FullSettingsFolder
        {
            get { return Utilities.BaseCommonAppPath(); }
        }

        private static string DefaultFilename
        {
            get { return Path.Combine(FullSettingsFolder, typeof(T).Name + ".xml"); }
        }

        public static T LoadSettings(bool createIfMissing)
        {
            return LoadSettings(DefaultFilename, createIfMissing);
        }

        /// <summary>
        /// Reads the file. When it is missing or cannot be read, a new T is returned if
        /// createIfMissing is true, and null otherwise.
        /// </summary>
        public static T LoadSettings(string filename, bool createIfMissing)
        {
            T settings = null;
            if (File.Exists(filename))
            {
                try
                {
                    using (FileStream stream = File.OpenRead(filename))
                    {
                        settings = (T)new XmlSerializer(typeof(T)).Deserialize(stream);
                    }
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(string.Format("Unable to read settings {0}: {1}", filename, ex.Message));
                }
            }
            if (settings == null && createIfMissing)
            {
                settings = new T();
            }
            return settings;
        }

        public static bool SaveSettings(T settings)
        {
            return SaveSettings(settings, DefaultFilename);
        }

        /// <summary>
        /// Writes the settings, creating the folder if needed. What RemoveBeforeSave detaches is
        /// left out of the file and handed back to ReturnAfterSave afterwards. Returns false when
        /// the file cannot be written.
        /// </summary>
        public static bool SaveSettings(T settings, string filename)
        {
            IList<object> removed = settings.RemoveBeforeSave();
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(filename)));
                using (FileStream stream = new FileStream(filename, FileMode.Create))
                {
                    new XmlSerializer(typeof(T)).Serialize(stream, settings);
                }
                return true;
            }
            catch (Exception ex)
            {
                Trace.WriteLine(string.Format("Unable to write settings {0}: {1}", filename, ex.Message));
                return false;
            }
            finally
            {
                settings.ReturnAfterSave(removed);
            }
        }
    }
}

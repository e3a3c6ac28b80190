/*
 * Loads animation templates from AppResources.xml next to the running assembly, returning an empty
 * instance whenever the file yields nothing or reading it throws.
 */
using GraphicEditor.Core;
using System.Collections.Generic;
using System.IO;
using System.Windows;

namespace GraphicEditor
{
    public class AppResources
    {
        [System.Xml.Serialization.XmlArray("animationTemplates"), System.Xml.Serialization.XmlArrayItem("animationTemplate")]
        public List<Sybefen.GraphicSDK.Serialization.AnimationTemplate> AnimationTemplates
        {
            get;
            set;
        }

        public static AppResources LoadResources()
        {
            try
            {
                // The path is built from the assembly's folder, not the working directory, so the
                // file is found wherever the process starts.
                var resources = BLSoft.XmlHelper.Deserialize<AppResources>(Path.Combine(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location), "AppResources.xml"));
                if (resources == null)
                    return new AppResources();
                else
                    return resources;
            }
            catch 
            {
            }
            // This is reached when any exception is swallowed, so a missing or malformed file
            // gives an empty template list.
            return new AppResources();
        }
        public AppResources()
        {
            AnimationTemplates = new List<Sybefen.GraphicSDK.Serialization.AnimationTemplate>();
        }
    }
}

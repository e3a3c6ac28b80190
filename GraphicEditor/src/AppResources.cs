/*
 * Loads the animation template list from an AppResources.xml file in the executable's folder by
 * XML deserialization. Any exception, or a null result, falls back to a new instance with an empty
 * template list.
 */
using Sybefen.GraphicSDK;
using Sybefen.GraphicSDK.Serialization;
using BLSoft;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml.Serialization;

namespace GraphicEditor
{
	public class AppResources
	{
		public static AppResources LoadResources()
		{
			try
			{
				var resources = XmlHelper.Deserialize<AppResources>(System.IO.Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "AppResources.xml"));
				return resources == null ? new AppResources() : resources;
			}
			catch { }

			return new AppResources();
		}

		public AppResources()
		{
			AnimationTemplates = new List<AnimationTemplate>();
		}


		/// <summary>
		/// Serialized as an animationTemplates element holding one animationTemplate child per list
		/// entry.
		/// </summary>
		[XmlArray("animationTemplates")]
		[XmlArrayItem("animationTemplate")]
		public List<AnimationTemplate> AnimationTemplates { get; set; }
	}
}

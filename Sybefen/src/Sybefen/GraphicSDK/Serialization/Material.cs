/*
 * Serializable copy of a material. The parameterless constructor starts with an empty animation
 * list. The other constructor copies an IMaterial, turns its colour into a string through Tools,
 * and copies the animation list into a new list, so AnimationFiles is never null after either
 * constructor.
 */
using System.Collections.Generic;

namespace Sybefen.GraphicSDK.Serialization
{
	/// <summary>
	/// A material. Color is "#AARRGGBB" (see Tools).
	/// </summary>
	public class Material
	{
		public Material()
		{
			AnimationFiles = new List<string>();
		}

		public Material(IMaterial material)
		{
			Id = material.Id;
			Name = material.Name;
			Color = Tools.ColorToString(material.Color);
			Filename = material.Filename;
			AnimationFolderName = material.AnimationFolderName;
			AnimationFiles = material.AnimationFiles == null ? new List<string>() : new List<string>(material.AnimationFiles);
		}

		public long Id { get; set; }
		public string Name { get; set; }
		public string Color { get; set; }
		public string Filename { get; set; }
		public string AnimationFolderName { get; set; }
		public List<string> AnimationFiles { get; set; }
	}
}

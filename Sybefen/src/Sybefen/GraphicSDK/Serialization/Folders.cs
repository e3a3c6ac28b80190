using System.Collections.Generic;
using System.Linq;

namespace Sybefen.GraphicSDK.Serialization
{
	/// <summary>
	/// A folder of the font tree with its fonts and subfolders.
	/// </summary>
	public class FontFolder
	{
		public FontFolder()
		{
			Fonts = new List<Font>();
			FontFolders = new List<FontFolder>();
		}

		public FontFolder(IFontFolder folder) : this()
		{
			Id = folder.Id;
			Name = folder.Name;
			Fonts.AddRange(folder.Fonts.Select(x => new Font(x)));
			FontFolders.AddRange(folder.Folders.Select(x => new FontFolder(x)));
		}

		public long Id { get; set; }
		public string Name { get; set; }
		public List<Font> Fonts { get; set; }
		public List<FontFolder> FontFolders { get; set; }
	}

	/// <summary>
	/// A folder of the material tree with its materials and subfolders.
	/// </summary>
	public class MaterialFolder
	{
		public MaterialFolder()
		{
			Materials = new List<Material>();
			MaterialFolders = new List<MaterialFolder>();
		}

		public MaterialFolder(IMaterialFolder folder) : this()
		{
			Id = folder.Id;
			Name = folder.Name;
			Materials.AddRange(folder.Materials.Select(x => new Material(x)));
			MaterialFolders.AddRange(folder.Folders.Select(x => new MaterialFolder(x)));
		}

		public long Id { get; set; }
		public string Name { get; set; }
		public List<Material> Materials { get; set; }
		public List<MaterialFolder> MaterialFolders { get; set; }
	}
}

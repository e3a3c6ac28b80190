using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace Sybefen.GraphicSDK.Serialization
{
	/// <summary>
	/// Contents of a project file. The id counter and the selections are attributes of the root,
	/// so that a change of only these shows on the root's line.
	/// </summary>
	public class Project
	{
		public Project()
		{
			Graphics = new List<Graphic>();
			Fonts = new List<Font>();
			Materials = new List<Material>();
		}

		/// <summary>
		/// Snapshot of the project. Fonts and materials are written in their folder trees; the flat
		/// lists hold them only for a project without a tree.
		/// </summary>
		public Project(IProject project) : this()
		{
			NextObjectId = project.NextObjectId;
			SelectedGraphic = project.SelectedGraphic?.Id ?? 0;
			SelectedFont = project.SelectedFont?.Id ?? 0;
			SelectedMaterial = project.SelectedMaterial?.Id ?? 0;
			Width = project.Width;
			Height = project.Height;
			Zoom = project.Zoom;
			Graphics.AddRange(project.Graphics.Select(x => new Graphic(x)));

			if (project.RootFontFolder != null)
			{
				RootFontFolder = new FontFolder(project.RootFontFolder);
			}
			else
			{
				Fonts.AddRange(project.Fonts.Select(x => new Font(x)));
			}

			if (project.RootMaterialFolder != null)
			{
				RootMaterialFolder = new MaterialFolder(project.RootMaterialFolder);
			}
			else
			{
				Materials.AddRange(project.Materials.Select(x => new Material(x)));
			}
		}

		[XmlAttribute("nextObjectId")]
		public long NextObjectId { get; set; }

		[XmlAttribute("selectedGraphic")]
		public long SelectedGraphic { get; set; }

		[XmlAttribute("selectedFont")]
		public long SelectedFont { get; set; }

		[XmlAttribute("selectedMaterial")]
		public long SelectedMaterial { get; set; }

		public int Width { get; set; }
		public int Height { get; set; }
		public int Zoom { get; set; }
		public List<Graphic> Graphics { get; set; }
		public FontFolder RootFontFolder { get; set; }
		public MaterialFolder RootMaterialFolder { get; set; }
		public List<Font> Fonts { get; set; }
		public List<Material> Materials { get; set; }
	}
}

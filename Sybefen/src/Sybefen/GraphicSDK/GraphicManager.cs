using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BLSoft;
using Sybefen.GraphicSDK.Serialization;

namespace Sybefen.GraphicSDK
{
	/// <summary>
	/// Reads and writes project files, and hands out default ids and names for new parts.
	/// </summary>
	public static class GraphicManager
	{
		#region Project files

		/// <summary>
		/// Reads a project file. Returns null when the file is missing or is not a project file.
		/// </summary>
		public static Project LoadProject(string filename)
		{
			if (!File.Exists(filename))
			{
				return null;
			}

			try
			{
				return XmlHelper.Deserialize<Project>(filename);
			}
			catch (Exception ex) when (ex is InvalidOperationException || ex is IOException || ex is UnauthorizedAccessException)
			{
				ErrorLog.Log("GraphicManager.LoadProject " + filename, ex);
				return null;
			}
		}

		/// <summary>
		/// Writes the project to the file, creating its folder when needed. The text is the same as
		/// XmlHelper.SerializeToStream(new Project(project), stream, true) writes. An earlier file
		/// is left as it was when the project cannot be written.
		/// </summary>
		public static bool SaveProject(IProject project, string filename)
		{
			using (var stream = new MemoryStream())
			{
				if (!XmlHelper.SerializeToStream(new Project(project), stream, true))
				{
					return false;
				}

				try
				{
					var folder = Path.GetDirectoryName(Path.GetFullPath(filename));
					Directory.CreateDirectory(folder);
					File.WriteAllBytes(filename, stream.ToArray());
					return true;
				}
				catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
				{
					ErrorLog.Log("GraphicManager.SaveProject " + filename, ex);
					return false;
				}
			}
		}

		#endregion

		#region Default ids

		/// <summary>
		/// Takes the project's NextObjectId and advances it, skipping ids that a graphic, font or
		/// material of the project already holds.
		/// </summary>
		public static long GetDefaultObjectId(IProject project)
		{
			var used = new HashSet<long>(Ids(project.Graphics, x => x.Id)
				.Concat(Ids(project.Fonts, x => x.Id))
				.Concat(Ids(project.Materials, x => x.Id)));
			return TakeId(() => project.NextObjectId++, used);
		}

		/// <summary>
		/// Takes the graphic's NextObjectId and advances it, skipping ids that an object or timeline
		/// of the graphic already holds.
		/// </summary>
		public static long GetDefaultObjectId(IGraphic graphic)
		{
			var used = new HashSet<long>(Ids(graphic.Objects, x => x.Id)
				.Concat(Ids(graphic.Timelines, x => x.Id)));
			return TakeId(() => graphic.NextObjectId++, used);
		}

		#endregion

		#region Default names

		public static string GetDefaultGraphicName(IProject project)
		{
			return UniqueName("Graphic", Names(project.Graphics, x => x.Name));
		}

		public static string GetDefaultFontName(IProject project)
		{
			return UniqueName("Font", Names(project.Fonts, x => x.Name));
		}

		public static string GetDefaultMaterialName(IProject project)
		{
			return UniqueName("Material", Names(project.Materials, x => x.Name));
		}

		public static string GetDefaultGroupName(IGraphic graphic)
		{
			return UniqueName("Group", Names(graphic.Objects, x => x.Name));
		}

		public static string GetDefaultTextName(IGraphic graphic)
		{
			return UniqueName("Text", Names(graphic.Objects, x => x.Name));
		}

		public static string GetDefaultQuadName(IGraphic graphic)
		{
			return UniqueName("Quad", Names(graphic.Objects, x => x.Name));
		}

		public static string GetDefaultEmbeddedName(IGraphic graphic)
		{
			return UniqueName("Embedded", Names(graphic.Objects, x => x.Name));
		}

		public static string GetDefaultTimelineName(IGraphic graphic)
		{
			return UniqueName("Timeline", Names(graphic.Timelines, x => x.Name));
		}

		public static string GetDefaultAnimationName(ITimeline timeline)
		{
			return UniqueName("Animation", Names(timeline.Animations, x => x.Name));
		}

		/// <summary>
		/// A name no subfolder of parent has (parent may be null). It is also a valid folder name
		/// on disk.
		/// </summary>
		public static string GetDefaultFontFolderName(IFontFolder parent)
		{
			return UniqueName("Folder", Names(parent?.Folders, x => x.Name));
		}

		/// <summary>
		/// A name no subfolder of parent has (parent may be null). It is also a valid folder name
		/// on disk.
		/// </summary>
		public static string GetDefaultMaterialFolderName(IMaterialFolder parent)
		{
			return UniqueName("Folder", Names(parent?.Folders, x => x.Name));
		}

		#endregion

		#region Helpers

		private static IEnumerable<long> Ids<T>(IEnumerable<T> items, Func<T, long> id)
		{
			return items == null ? Enumerable.Empty<long>() : items.Where(x => x != null).Select(id);
		}

		private static IEnumerable<string> Names<T>(IEnumerable<T> items, Func<T, string> name)
		{
			return items == null ? Enumerable.Empty<string>() : items.Where(x => x != null).Select(name);
		}

		private static long TakeId(Func<long> next, HashSet<long> used)
		{
			var id = next();
			while (used.Contains(id))
			{
				id = next();
			}
			return id;
		}

		/// <summary>
		/// The prefix followed by the smallest number from 1 that gives a name not taken (names are
		/// compared without regard to case): "Text1", "Text2"...
		/// </summary>
		private static string UniqueName(string prefix, IEnumerable<string> taken)
		{
			var names = new HashSet<string>(taken.Where(x => x != null), StringComparer.OrdinalIgnoreCase);
			var number = 1;
			while (names.Contains(prefix + number))
			{
				number++;
			}
			return prefix + number;
		}

		#endregion
	}
}

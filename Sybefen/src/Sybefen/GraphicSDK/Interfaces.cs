using System.Collections.Generic;
using System.Windows.Media;

namespace Sybefen.GraphicSDK
{
	/// <summary>
	/// A part with one colour that the colour editor can change.
	/// </summary>
	public interface IColorable
	{
		Color Color { get; set; }
	}

	/// <summary>
	/// A project: graphics, and fonts and materials, which in the editor sit in folder trees.
	/// </summary>
	public interface IProject
	{
		string Name { get; }
		int Width { get; }
		int Height { get; }
		int Zoom { get; }

		/// <summary>
		/// Next candidate for a project-wide id (graphics, fonts, materials, folders).
		/// </summary>
		long NextObjectId { get; set; }

		IEnumerable<IGraphic> Graphics { get; }

		/// <summary>
		/// Every font of the project, wherever it sits in the folder tree.
		/// </summary>
		IEnumerable<IFont> Fonts { get; }

		/// <summary>
		/// Every material of the project, wherever it sits in the folder tree.
		/// </summary>
		IEnumerable<IMaterial> Materials { get; }

		/// <summary>
		/// Root of the font tree, or null when the fonts sit in no folder.
		/// </summary>
		IFontFolder RootFontFolder { get; }

		/// <summary>
		/// Root of the material tree, or null when the materials sit in no folder.
		/// </summary>
		IMaterialFolder RootMaterialFolder { get; }

		IFont DefaultFont { get; }
		IGraphic SelectedGraphic { get; }
		IFont SelectedFont { get; }
		IMaterial SelectedMaterial { get; }
	}

	public interface IGraphic
	{
		IProject Project { get; }
		long Id { get; }

		/// <summary>
		/// Next candidate for an id inside the graphic (objects, timelines, animations).
		/// </summary>
		long NextObjectId { get; set; }

		string Name { get; }
		int X { get; }
		int Y { get; }
		int Z { get; }
		int Width { get; }
		int Height { get; }
		string Zone { get; }
		bool Visible { get; }
		bool Locked { get; }
		int DataCount { get; }
		int PopCount { get; }
		bool IsAsset { get; }
		bool IsCrawl { get; }
		double CrawlSpeed { get; }
		bool IsCrawlBackground { get; }

		/// <summary>
		/// All objects of the graphic, children included.
		/// </summary>
		IEnumerable<IBaseObject> Objects { get; }

		IEnumerable<ITimeline> Timelines { get; }
	}

	/// <summary>
	/// A design object; a group when it is no text, quad or embedded object.
	/// </summary>
	public interface IBaseObject
	{
		IGraphic Graphic { get; }
		IBaseObject Parent { get; }
		long Id { get; }
		string Name { get; }
		ObjectType Type { get; }
		bool Visible { get; }
		bool Locked { get; }
		double Alpha { get; }
		double X { get; }
		double Y { get; }
		double Z { get; }
		double RotationZ { get; }
		double ScaleX { get; }
		double ScaleY { get; }
		string MaskFile { get; }
		double? MaskRectWidth { get; }
		double? MaskRectHeight { get; }
		bool SkipLastCrawlItem { get; }
	}

	public interface ITextObject : IBaseObject
	{
		string Text { get; }

		/// <summary>
		/// The font, or null for the project's default font.
		/// </summary>
		IFont Font { get; }

		bool WordWrapEnabled { get; }
		double WordWrapSize { get; }
		bool SizeToFitWidthEnabled { get; }
		double SizeToFitWidth { get; }
		double SizeToFitWidthThreshold { get; }
		bool SizeToFitHeightEnabled { get; }
		double SizeToFitHeight { get; }
		double SizeToFitHeightThreshold { get; }
		Alignment Alignment { get; }
		string Format { get; }
		bool UpperCase { get; }
	}

	/// <summary>
	/// An image or video shown through a material.
	/// </summary>
	public interface IQuadObject : IBaseObject
	{
		double Width { get; }
		double Height { get; }
		double AnimationSpeed { get; }
		ScaleType ScaleType { get; }
		IMaterial Material { get; }
		bool Loop { get; }
		bool Mute { get; }
	}

	/// <summary>
	/// Content shown from a location (such as a web page).
	/// </summary>
	public interface IEmbeddedObject : IBaseObject
	{
		double Width { get; }
		double Height { get; }
		string Location { get; }
		bool Mute { get; }
	}

	public interface IFont
	{
		long Id { get; }
		string Name { get; }
		string FontFamily { get; }
		int Size { get; }
		int Kerning { get; }
		double Leading { get; }
		bool MonoSpace { get; }
		bool MonoSpaceNumbers { get; }
		int Slant { get; }
		int SmallCaps { get; }
		double Spacing { get; }
		int Width { get; }
		FontWeight Weight { get; }
		FontStyle Style { get; }
		IFace Face { get; }
		IEdge Edge { get; }
		IShadow Shadow { get; }
	}

	public interface IFace : IColorable
	{
		bool Enabled { get; }
	}

	public interface IEdge : IColorable
	{
		bool Enabled { get; set; }
		int Size { get; set; }
	}

	public interface IShadow : IColorable
	{
		bool Enabled { get; set; }
		int Angle { get; set; }
		int Offset { get; set; }
	}

	/// <summary>
	/// A colour, a texture file or an image sequence (a folder of frames) for quads.
	/// </summary>
	public interface IMaterial : IColorable
	{
		long Id { get; }
		string Name { get; }

		/// <summary>
		/// Texture file, relative to the project's resource folder, or an absolute address.
		/// </summary>
		string Filename { get; }

		string AnimationFolderName { get; }
		List<string> AnimationFiles { get; }
	}

	public interface IFontFolder
	{
		long Id { get; }
		string Name { get; }
		IEnumerable<IFont> Fonts { get; }
		IEnumerable<IFontFolder> Folders { get; }
	}

	public interface IMaterialFolder
	{
		long Id { get; }
		string Name { get; }
		IEnumerable<IMaterial> Materials { get; }
		IEnumerable<IMaterialFolder> Folders { get; }
	}

	public interface ITimeline
	{
		long Id { get; }
		string Name { get; }

		/// <summary>
		/// Length of the timeline; a new timeline has -1.
		/// </summary>
		double? Duration { get; }

		double TimeScale { get; }
		IEnumerable<IAnimation> Animations { get; }
	}

	public interface IAnimation
	{
		long Id { get; }
		string Name { get; }
		double StartTime { get; }
		string Condition { get; }
		IEnumerable<IAnimatedObject> AnimatedObjects { get; }
	}

	public interface IAnimatedObject
	{
		/// <summary>
		/// The animated design object; null when it no longer exists.
		/// </summary>
		IBaseObject Object { get; }

		IEnumerable<IAnimatedChannel> Channels { get; }
	}

	public interface IAnimatedChannel
	{
		bool IsEnabled { get; }
		AnimationChannel Channel { get; }
		IEnumerable<IKeyFrame> KeyFrames { get; }
	}

	public interface IKeyFrame
	{
		double Time { get; }
		double Value { get; }
	}
}

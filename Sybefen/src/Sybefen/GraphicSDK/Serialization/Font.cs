namespace Sybefen.GraphicSDK.Serialization
{
	/// <summary>
	/// A font. Face, Edge and Shadow may be missing, in which case the editor's defaults apply.
	/// </summary>
	public class Font
	{
		public Font()
		{
		}

		public Font(IFont font)
		{
			Id = font.Id;
			Name = font.Name;
			FontFamily = font.FontFamily;
			Size = font.Size;
			Kerning = font.Kerning;
			Leading = font.Leading;
			MonoSpace = font.MonoSpace;
			MonoSpaceNumbers = font.MonoSpaceNumbers;
			Slant = font.Slant;
			SmallCaps = font.SmallCaps;
			Spacing = font.Spacing;
			Width = font.Width;
			Weight = font.Weight;
			Style = font.Style;
			Face = font.Face == null ? null : new Face(font.Face);
			Edge = font.Edge == null ? null : new Edge(font.Edge);
			Shadow = font.Shadow == null ? null : new Shadow(font.Shadow);
		}

		public long Id { get; set; }
		public string Name { get; set; }
		public string FontFamily { get; set; }
		public int Size { get; set; }
		public int Kerning { get; set; }
		public double Leading { get; set; }
		public bool MonoSpace { get; set; }
		public bool MonoSpaceNumbers { get; set; }
		public int Slant { get; set; }
		public int SmallCaps { get; set; }
		public double Spacing { get; set; }
		public int Width { get; set; }
		public FontWeight Weight { get; set; }
		public FontStyle Style { get; set; }
		public Face Face { get; set; }
		public Edge Edge { get; set; }
		public Shadow Shadow { get; set; }
	}

	/// <summary>
	/// The fill of a font's letters. Color is "#AARRGGBB" (see Tools).
	/// </summary>
	public class Face
	{
		public Face()
		{
		}

		public Face(IFace face)
		{
			Enabled = face.Enabled;
			Color = Tools.ColorToString(face.Color);
		}

		public bool Enabled { get; set; }
		public string Color { get; set; }
	}

	/// <summary>
	/// The outline of a font's letters. Color is "#AARRGGBB" (see Tools).
	/// </summary>
	public class Edge
	{
		public Edge()
		{
		}

		public Edge(IEdge edge)
		{
			Enabled = edge.Enabled;
			Size = edge.Size;
			Color = Tools.ColorToString(edge.Color);
		}

		public bool Enabled { get; set; }
		public int Size { get; set; }
		public string Color { get; set; }
	}

	/// <summary>
	/// The drop shadow of a font's letters. Color is "#AARRGGBB" (see Tools).
	/// </summary>
	public class Shadow
	{
		public Shadow()
		{
		}

		public Shadow(IShadow shadow)
		{
			Enabled = shadow.Enabled;
			Angle = shadow.Angle;
			Offset = shadow.Offset;
			Color = Tools.ColorToString(shadow.Color);
		}

		public bool Enabled { get; set; }
		public int Angle { get; set; }
		public int Offset { get; set; }
		public string Color { get; set; }
	}
}

/*
 * Serializable form of a text object. A new instance is the Text type with FontId -1. The other
 * constructor copies an ITextObject's text, word-wrap and size-to-fit settings, alignment, format
 * and upper-case flag after the base copy.
 */
namespace Sybefen.GraphicSDK.Serialization
{
	public class TextObject : BaseObject
	{
		public TextObject()
		{
			Type = ObjectType.Text;
			FontId = -1;
		}

		public TextObject(ITextObject obj) : base(obj)
		{
			Text = obj.Text;
			// The font is kept by id only, and a text object with no font gets -1, the same as the
			// parameterless default.
			FontId = obj.Font?.Id ?? -1;
			WordWrapEnabled = obj.WordWrapEnabled;
			WordWrapSize = obj.WordWrapSize;
			SizeToFitWidthEnabled = obj.SizeToFitWidthEnabled;
			SizeToFitWidth = obj.SizeToFitWidth;
			SizeToFitWidthThreshold = obj.SizeToFitWidthThreshold;
			SizeToFitHeightEnabled = obj.SizeToFitHeightEnabled;
			SizeToFitHeight = obj.SizeToFitHeight;
			SizeToFitHeightThreshold = obj.SizeToFitHeightThreshold;
			Alignment = obj.Alignment;
			Format = obj.Format;
			UpperCase = obj.UpperCase;
		}

		public string Text { get; set; }

		/// <summary>
		/// Id of the font; negative for the project's default font.
		/// </summary>
		public long FontId { get; set; }

		public bool WordWrapEnabled { get; set; }
		public double WordWrapSize { get; set; }
		public bool SizeToFitWidthEnabled { get; set; }
		public double SizeToFitWidth { get; set; }
		public double SizeToFitWidthThreshold { get; set; }
		public bool SizeToFitHeightEnabled { get; set; }
		public double SizeToFitHeight { get; set; }
		public double SizeToFitHeightThreshold { get; set; }
		public Alignment Alignment { get; set; }
		public string Format { get; set; }
		public bool UpperCase { get; set; }
	}
}

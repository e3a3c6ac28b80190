using System.Collections.Generic;
using System.Linq;

namespace Sybefen.GraphicSDK.Serialization
{
	/// <summary>
	/// A graphic. Objects is flat: children follow in the same list and name their parent through
	/// ParentId.
	/// </summary>
	public class Graphic
	{
		public Graphic()
		{
			Objects = new List<BaseObject>();
			Timelines = new List<Timeline>();
		}

		public Graphic(IGraphic graphic) : this()
		{
			Id = graphic.Id;
			NextObjectId = graphic.NextObjectId;
			Name = graphic.Name;
			X = graphic.X;
			Y = graphic.Y;
			Z = graphic.Z;
			Width = graphic.Width;
			Height = graphic.Height;
			Zone = graphic.Zone;
			Visible = graphic.Visible;
			Locked = graphic.Locked;
			DataCount = graphic.DataCount;
			PopCount = graphic.PopCount;
			IsAsset = graphic.IsAsset;
			IsCrawl = graphic.IsCrawl;
			CrawlSpeed = graphic.CrawlSpeed;
			IsCrawlBackground = graphic.IsCrawlBackground;
			Objects.AddRange(graphic.Objects.Select(CreateObject));
			Timelines.AddRange(graphic.Timelines.Select(x => new Timeline(x)));
		}

		/// <summary>
		/// Snapshot of one object (without its children): a TextObject, QuadObject or
		/// EmbeddedObject for those kinds, a plain BaseObject for a group.
		/// </summary>
		public static BaseObject CreateObject(IBaseObject obj)
		{
			if (obj is ITextObject text)
			{
				return new TextObject(text);
			}
			if (obj is IQuadObject quad)
			{
				return new QuadObject(quad);
			}
			if (obj is IEmbeddedObject embedded)
			{
				return new EmbeddedObject(embedded);
			}
			return new BaseObject(obj);
		}

		public long Id { get; set; }
		public long NextObjectId { get; set; }
		public string Name { get; set; }
		public int X { get; set; }
		public int Y { get; set; }
		public int Z { get; set; }
		public int Width { get; set; }
		public int Height { get; set; }
		public string Zone { get; set; }
		public bool Visible { get; set; }
		public bool Locked { get; set; }
		public int DataCount { get; set; }
		public int PopCount { get; set; }
		public bool IsAsset { get; set; }
		public bool IsCrawl { get; set; }
		public double CrawlSpeed { get; set; }
		public bool IsCrawlBackground { get; set; }
		public List<BaseObject> Objects { get; set; }
		public List<Timeline> Timelines { get; set; }
	}
}

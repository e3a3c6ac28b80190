using System.Xml.Serialization;

namespace Sybefen.GraphicSDK.Serialization
{
	/// <summary>
	/// A design object; a group unless it is one of the derived kinds. The XML tells the kind by
	/// the element's type, so Type is not written there and each kind's constructor sets it.
	/// </summary>
	[XmlInclude(typeof(TextObject))]
	[XmlInclude(typeof(QuadObject))]
	[XmlInclude(typeof(EmbeddedObject))]
	public class BaseObject
	{
		public BaseObject()
		{
			Type = ObjectType.Group;
			Position = new Coordinates();
			Rotation = new Coordinates();
			Scale = new Coordinates();
		}

		public BaseObject(IBaseObject obj)
		{
			Id = obj.Id;
			ParentId = obj.Parent?.Id ?? 0;
			Type = obj.Type;
			Name = obj.Name;
			Visible = obj.Visible;
			Locked = obj.Locked;
			Alpha = obj.Alpha;
			Position = new Coordinates(obj.X, obj.Y, obj.Z);
			Rotation = new Coordinates(0, 0, obj.RotationZ);
			Scale = new Coordinates(obj.ScaleX, obj.ScaleY, 1);
			MaskFile = obj.MaskFile;
			MaskRectWidth = obj.MaskRectWidth;
			MaskRectHeight = obj.MaskRectHeight;
			SkipLastCrawlItem = obj.SkipLastCrawlItem;
		}

		public long Id { get; set; }

		/// <summary>
		/// Id of the parent object; 0 or less for an object at the top of the graphic.
		/// </summary>
		public long ParentId { get; set; }

		[XmlIgnore]
		public ObjectType Type { get; set; }

		public string Name { get; set; }
		public bool Visible { get; set; }
		public bool Locked { get; set; }
		public double Alpha { get; set; }
		public Coordinates Position { get; set; }
		public Coordinates Rotation { get; set; }
		public Coordinates Scale { get; set; }
		public string MaskFile { get; set; }
		public double? MaskRectWidth { get; set; }
		public double? MaskRectHeight { get; set; }
		public bool SkipLastCrawlItem { get; set; }
	}

	/// <summary>
	/// Three values along the X, Y and Z axes.
	/// </summary>
	public class Coordinates
	{
		public Coordinates()
		{
		}

		public Coordinates(double x, double y, double z)
		{
			X = x;
			Y = y;
			Z = z;
		}

		[XmlAttribute]
		public double X { get; set; }

		[XmlAttribute]
		public double Y { get; set; }

		[XmlAttribute]
		public double Z { get; set; }
	}
}

/*
 * Serializable snapshot of an embedded object. A new instance is marked as the Embedded type, and
 * the other constructor copies an IEmbeddedObject's size, location and mute flag after the base
 * copy.
 */
namespace Sybefen.GraphicSDK.Serialization
{
	public class EmbeddedObject : BaseObject
	{
		public EmbeddedObject()
		{
			Type = ObjectType.Embedded;
		}

		public EmbeddedObject(IEmbeddedObject obj) : base(obj)
		{
			Width = obj.Width;
			Height = obj.Height;
			Location = obj.Location;
			Mute = obj.Mute;
		}

		public double Width { get; set; }
		public double Height { get; set; }
		public string Location { get; set; }
		public bool Mute { get; set; }
	}
}

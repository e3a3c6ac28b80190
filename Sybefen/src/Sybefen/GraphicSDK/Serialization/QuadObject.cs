/*
 * Serializable form of a quad. A new instance is the Quad type, and the other constructor copies
 * an IQuadObject after the base copy. The material is stored only by its id, so a quad without a
 * material saves 0.
 */
namespace Sybefen.GraphicSDK.Serialization
{
	public class QuadObject : BaseObject
	{
		public QuadObject()
		{
			Type = ObjectType.Quad;
		}

		public QuadObject(IQuadObject obj) : base(obj)
		{
			Width = obj.Width;
			Height = obj.Height;
			AnimationSpeed = obj.AnimationSpeed;
			ScaleType = obj.ScaleType;
			MaterialId = obj.Material?.Id ?? 0;
			Loop = obj.Loop;
			Mute = obj.Mute;
		}

		public double Width { get; set; }
		public double Height { get; set; }
		public double AnimationSpeed { get; set; }
		public ScaleType ScaleType { get; set; }

		/// <summary>
		/// Id of the material; 0 for none.
		/// </summary>
		public long MaterialId { get; set; }

		public bool Loop { get; set; }
		public bool Mute { get; set; }
	}
}

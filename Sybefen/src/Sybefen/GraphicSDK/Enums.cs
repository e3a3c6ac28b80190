using System.ComponentModel;

namespace Sybefen.GraphicSDK
{
	/// <summary>
	/// Kind of a design object. Several names stand for one kind and share its value; the order
	/// makes ToString give "Group" and "Text" for those kinds.
	/// </summary>
	public enum ObjectType
	{
		group = 0,
		Group = 0,
		Card = 0,
		Text = 1,
		TextObject = 1,
		Quad = 2,
		Embedded = 3
	}

	/// <summary>
	/// How a quad fits its material into its box.
	/// </summary>
	public enum ScaleType
	{
		Scale_To_Fit
	}

	/// <summary>
	/// Where a text object places its text in its box.
	/// </summary>
	public enum Alignment
	{
		CenterMiddle
	}

	public enum FontWeight
	{
		Regular
	}

	public enum FontStyle
	{
		Regular
	}

	/// <summary>
	/// The animatable values of a design object; every object has one channel for each.
	/// </summary>
	public enum AnimationChannel
	{
		[Description("Visible")]
		IsVisible,
		[Description("Position X")]
		X,
		[Description("Position Y")]
		Y,
		[Description("Position Z")]
		Z,
		[Description("Rotation Z")]
		RotationZ,
		[Description("Scale X")]
		ScaleX,
		[Description("Scale Y")]
		ScaleY,
		[Description("Alpha")]
		Alpha
	}
}

namespace Sybefen.GraphicSDK.Serialization
{
	/// <summary>
	/// An entry of the program's animation templates (AppResources.xml). Nothing of it is read
	/// yet, so it holds no values.
	/// </summary>
	public class AnimationTemplate
	{
	}
}

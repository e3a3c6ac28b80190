// Stand-in for Telerik UI for WPF: the VisualStudio2013 theme palette. The stand-in controls keep
// the default WPF look, so loading a preset changes nothing on screen.
namespace Telerik.Windows.Controls
{
    public static class VisualStudio2013Palette
    {
        public enum ColorVariation
        {
            Light,
            Dark
        }

        public static void LoadPreset(ColorVariation variation)
        {
        }
    }
}

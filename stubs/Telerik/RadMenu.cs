// Stand-in for Telerik UI for WPF: RadMenu and RadMenuItem, on the WPF Menu and MenuItem.
using System.Windows.Controls;

namespace Telerik.Windows.Controls
{
    public class RadMenu : Menu
    {
    }

    public class RadMenuItem : MenuItem
    {
    }
}

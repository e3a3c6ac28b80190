// Stand-in for Telerik UI for WPF: the routed event arguments that Telerik's events carry.
using System.Windows;

namespace Telerik.Windows
{
    public class RadRoutedEventArgs : RoutedEventArgs
    {
    }
}

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// Arguments of an event whose action a handler can stop by setting Cancel.
    /// </summary>
    public class CancelRoutedEventArgs : Telerik.Windows.RadRoutedEventArgs
    {
        public bool Cancel { get; set; }
    }
}

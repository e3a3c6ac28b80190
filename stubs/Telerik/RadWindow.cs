// Stand-in for Telerik UI for WPF: RadWindow. The content is placed in a fresh WPF Window each time
// it is shown, so one instance can be shown as a dialog again after it was closed.
using System;
using System.Windows;
using System.Windows.Controls;

namespace Telerik.Windows.Controls
{
    public class RadWindow : HeaderedContentControl
    {
        private Window _host;

        public RadWindow()
        {
            Left = double.NaN;
            Top = double.NaN;
            ResizeMode = ResizeMode.CanResize;
        }

        /// <summary>
        /// Raised when the window that shows this content has closed.
        /// </summary>
        public event EventHandler Closed;

        /// <summary>
        /// The control whose window owns this one; any control inside a window will do.
        /// </summary>
        public ContentControl Owner { get; set; }

        /// <summary>
        /// Screen position used when set; otherwise WindowStartupLocation places the window.
        /// </summary>
        public double Left { get; set; }

        public double Top { get; set; }

        public WindowStartupLocation WindowStartupLocation { get; set; }

        public ResizeMode ResizeMode { get; set; }

        /// <summary>
        /// Cleared when the window is shown. Keeps the value set by a handler after the window
        /// closes; a dialog closed without one reports false, as a WPF dialog does.
        /// </summary>
        public bool? DialogResult { get; set; }

        public void Show()
        {
            if (_host != null)
            {
                _host.Activate();
                return;
            }
            CreateHost().Show();
        }

        /// <summary>
        /// Blocks until the window is closed.
        /// </summary>
        public void ShowDialog()
        {
            if (_host != null)
            {
                return;
            }
            CreateHost().ShowDialog();
            if (DialogResult == null)
            {
                DialogResult = false;
            }
        }

        public void Close()
        {
            _host?.Close();
        }

        public void BringToFront()
        {
            _host?.Activate();
        }

        private Window CreateHost()
        {
            DialogResult = null;
            var host = new Window
            {
                Title = Header?.ToString() ?? string.Empty,
                SizeToContent = SizeToContent.WidthAndHeight,
                ResizeMode = ResizeMode,
                ShowInTaskbar = Owner == null
            };
            Window ownerWindow = Owner == null ? null : Window.GetWindow(Owner);
            if (ownerWindow != null && ownerWindow.IsLoaded)
            {
                host.Owner = ownerWindow;
            }
            if (!double.IsNaN(Left) || !double.IsNaN(Top))
            {
                host.WindowStartupLocation = WindowStartupLocation.Manual;
                host.Left = double.IsNaN(Left) ? 0 : Left;
                host.Top = double.IsNaN(Top) ? 0 : Top;
            }
            else
            {
                host.WindowStartupLocation = host.Owner == null && WindowStartupLocation == WindowStartupLocation.CenterOwner
                    ? WindowStartupLocation.CenterScreen
                    : WindowStartupLocation;
            }
            host.Closed += (s, e) =>
            {
                host.Content = null;
                _host = null;
                Closed?.Invoke(this, EventArgs.Empty);
            };
            host.Content = this;
            _host = host;
            return host;
        }
    }
}

// Stand-in for CefSharp.Wpf: ChromiumWebBrowser. The browser is a renderer and is not rebuilt:
// this plain control holds its Address and ZoomLevel, shows the address it was sent to, and
// raises FrameLoadStart for each load of that address (a new address or a reload).
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace CefSharp.Wpf
{
    public class ChromiumWebBrowser : ContentControl
    {
        /// <summary>
        /// The step of the zoom commands; Chromium's zoom factor is 1.2 to the power of the level.
        /// </summary>
        private const double ZoomStep = 0.1;

        public static readonly DependencyProperty AddressProperty =
            DependencyProperty.Register("Address", typeof(string), typeof(ChromiumWebBrowser),
                new PropertyMetadata(null, (d, e) => ((ChromiumWebBrowser)d).Load()));

        public static readonly DependencyProperty ZoomLevelProperty =
            DependencyProperty.Register("ZoomLevel", typeof(double), typeof(ChromiumWebBrowser),
                new PropertyMetadata(0d, (d, e) => ((ChromiumWebBrowser)d).ShowPage()));

        private readonly TextBlock _page;

        public ChromiumWebBrowser()
        {
            _page = new TextBlock
            {
                TextWrapping = TextWrapping.Wrap,
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center
            };
            Content = _page;
            Focusable = true;
            // Like the browser, a click anywhere on the page gives it the keyboard (F5, + and -).
            Background = System.Windows.Media.Brushes.Transparent;
            MouseDown += (s, e) => Focus();
            ZoomInCommand = new BrowserCommand(() => ZoomLevel += ZoomStep);
            ZoomOutCommand = new BrowserCommand(() => ZoomLevel -= ZoomStep);
            ReloadCommand = new BrowserCommand(Load);
            Loaded += (s, e) =>
            {
                if (!IsBrowserInitialized)
                {
                    IsBrowserInitialized = true;
                    Load();
                }
            };
        }

        /// <summary>
        /// Raised when a load of the address starts.
        /// </summary>
        public event EventHandler<FrameLoadStartEventArgs> FrameLoadStart;

        public string Address
        {
            get { return (string)GetValue(AddressProperty); }
            set { SetValue(AddressProperty, value); }
        }

        /// <summary>
        /// 0 is 100 %.
        /// </summary>
        public double ZoomLevel
        {
            get { return (double)GetValue(ZoomLevelProperty); }
            set { SetValue(ZoomLevelProperty, value); }
        }

        /// <summary>
        /// True once the control has been placed in a window.
        /// </summary>
        public bool IsBrowserInitialized { get; private set; }

        public ICommand ZoomInCommand { get; private set; }

        public ICommand ZoomOutCommand { get; private set; }

        public ICommand ReloadCommand { get; private set; }

        private void Load()
        {
            ShowPage();
            if (IsBrowserInitialized && !string.IsNullOrEmpty(Address))
            {
                FrameLoadStart?.Invoke(this, new FrameLoadStartEventArgs());
            }
        }

        private void ShowPage()
        {
            _page.Text = string.Format("{0} ({1:0} %)", Address, 100 * Math.Pow(1.2, ZoomLevel));
        }

        private class BrowserCommand : ICommand
        {
            private readonly Action _execute;

            public BrowserCommand(Action execute)
            {
                _execute = execute;
            }

            public event EventHandler CanExecuteChanged
            {
                add { }
                remove { }
            }

            public bool CanExecute(object parameter)
            {
                return true;
            }

            public void Execute(object parameter)
            {
                _execute();
            }
        }
    }
}

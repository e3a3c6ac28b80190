/*
 * Hosts a Chromium browser and keeps it in step with the shared view model reached through
 * ApplicationState.ViewModel. At each frame load start the browser's zoom is bound two-way to the
 * data context's ZoomLevel. Resizes push that zoom back and report the container size, keys
 * trigger zoom and reload, and a combo box picks one of five fixed preview sizes.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CefSharp.Wpf;
using Telerik.Windows.Controls;

namespace GraphicEditor.View
{
	public partial class GraphicEditor : UserControl
	{
		public GraphicEditor()
		{
			InitializeComponent();
		}

		public static readonly DependencyProperty UrlProperty = DependencyProperty.Register("Url", typeof(string), typeof(GraphicEditor), new PropertyMetadata(null));
		public string Url
		{
			get => (string)GetValue(UrlProperty);
			set => SetValue(UrlProperty, value);
		}


		private void webControl_OnFrameLoadStart(object sender, CefSharp.FrameLoadStartEventArgs e)
		{
			// The load event can arrive off the UI thread, so the binding is set through the
			// Dispatcher; with no Source, the path resolves against the DataContext.
			Dispatcher.Invoke(() =>
			{
				var binding = new System.Windows.Data.Binding
				{
					Path = new System.Windows.PropertyPath("ZoomLevel"),
					Mode = System.Windows.Data.BindingMode.TwoWay,
					UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged
				};
				System.Windows.Data.BindingOperations.SetBinding(webControl, ChromiumWebBrowser.ZoomLevelProperty, binding);
				InvalidateVisual();
			});
		}

		private void webControl_KeyDown(object sender, KeyEventArgs e)
		{
			switch (e.Key)
			{
				case Key.Add:
					webControl.ZoomInCommand.Execute(null);
					break;
				case Key.Subtract:
					webControl.ZoomOutCommand.Execute(null);
					break;
				case Key.F5:
					webControl.ReloadCommand.Execute(null);
					break;
				case Key.C:
				case Key.V:
				case Key.X:
					// Leaving Handled false lets these keys keep routing; other unlisted keys are
					// left untouched.
					e.Handled = false;
					break;
			}
		}

		private void webContainer_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			// Zoom is applied only after the browser is initialized; the size is stored before
			// UpdateDisplaySize so it sees the new values.
			if (webControl.IsBrowserInitialized)
			{
				webControl.ZoomLevel = global::GraphicEditor.App.ViewModel.ApplicationState.ViewModel.ZoomLevel;
			}
			global::GraphicEditor.App.ViewModel.ApplicationState.ViewModel.ContainerWidth = e.NewSize.Width;
			global::GraphicEditor.App.ViewModel.ApplicationState.ViewModel.ContainerHeight = e.NewSize.Height;
			global::GraphicEditor.App.ViewModel.ApplicationState.ViewModel.UpdateDisplaySize();
		}

		private void RadComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// Indexes outside 0 to 4, such as -1 with no selection, are ignored.
			if (global::GraphicEditor.App.ViewModel.ApplicationState.ViewModel == null)
			{
				return;
			}
			var selectedIndex = (sender as RadComboBox)?.SelectedIndex;
			if (!selectedIndex.HasValue)
			{
				return;
			}
			switch (selectedIndex.Value)
			{
				case 0:
					// Arguments are width then height, so index 1 is index 0 turned to landscape.
					global::GraphicEditor.App.ViewModel.ApplicationState.ViewModel.UpdatePreviewSize(414, 736);
					break;
				case 1:
					global::GraphicEditor.App.ViewModel.ApplicationState.ViewModel.UpdatePreviewSize(736, 414);
					break;
				case 2:
					global::GraphicEditor.App.ViewModel.ApplicationState.ViewModel.UpdatePreviewSize(1536, 2048);
					break;
				case 3:
					global::GraphicEditor.App.ViewModel.ApplicationState.ViewModel.UpdatePreviewSize(2048, 1536);
					break;
				case 4:
					global::GraphicEditor.App.ViewModel.ApplicationState.ViewModel.UpdatePreviewSize(1920, 1080);
					break;
				default:
					return;
			}
		}
	}
}

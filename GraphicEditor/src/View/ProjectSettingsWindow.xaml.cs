/*
 * Code-behind for a Telerik modal dialog whose OK and Cancel buttons set DialogResult to true or
 * false and then close it.
 */
using System.Windows;

namespace GraphicEditor.View
{
	/// <summary>
	/// Interaction logic for ProjectSettingsWindow.xaml
	/// </summary>
	public partial class ProjectSettingsWindow : Telerik.Windows.Controls.RadWindow
	{
		public ProjectSettingsWindow()
		{
			InitializeComponent();
		}

		private void Button_Click_OK(object sender, RoutedEventArgs e)
		{
			DialogResult = true;
			Close();
		}

		private void Button_Click_Cancel(object sender, RoutedEventArgs e)
		{
			DialogResult = false;
			Close();
		}
	}
}

/*
 * Code-behind for a Telerik modal dialog whose OK and Cancel buttons set DialogResult to true or
 * false and then close it.
 */
using System.Windows;

namespace GraphicEditor.View
{
	/// <summary>
	/// Interaction logic for GraphicEditWindow.xaml
	/// </summary>
	public partial class GraphicEditWindow : Telerik.Windows.Controls.RadWindow
	{
		public GraphicEditWindow()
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

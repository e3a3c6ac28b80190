/*
 * Small dialog that focuses its Name control on open. OK closes it with DialogResult true and
 * Cancel with false, for the caller to inspect.
 */
using System.Windows;

namespace GraphicEditor.View
{
	/// <summary>
	/// Interaction logic for FontFolderEditWindow.xaml
	/// </summary>
	public partial class FontFolderEditWindow : Telerik.Windows.Controls.RadWindow
	{
		public FontFolderEditWindow()
		{
			InitializeComponent();
			Name.Focus();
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

/*
 * Dialog that moves focus to the Name control after InitializeComponent creates it. OK closes with
 * DialogResult true and Cancel with false, leaving the opener to read the result.
 */
using System.Windows;

namespace GraphicEditor.View
{
	/// <summary>
	/// Interaction logic for MaterialFolderEditWindow.xaml
	/// </summary>
	public partial class MaterialFolderEditWindow : Telerik.Windows.Controls.RadWindow
	{
		public MaterialFolderEditWindow()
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

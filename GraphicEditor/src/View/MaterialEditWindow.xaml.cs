/*
 * Dialog for editing the MaterialModel set as its DataContext. It focuses Name on opening. The
 * color button opens the color editor from FontEditWindow and writes back any chosen color. OK and
 * Cancel set DialogResult to true or false and then close.
 */
using System.Windows;
using GraphicEditor.App.ViewModel.Edit;
using Telerik.Windows.Controls;

namespace GraphicEditor.View
{
    /// <summary>
    /// MaterialEditWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MaterialEditWindow : RadWindow
    {
        public MaterialEditWindow()
        {
            InitializeComponent();
            Name.Focus();
        }

        private void EditColor_Click(object sender, RoutedEventArgs e)
        {
            var material = DataContext as MaterialModel;
            // Without a MaterialModel there is nothing to edit, so the button does nothing.
            if (material == null)
            {
                return;
            }
            // A null result leaves the material's Color unchanged.
            var color = FontEditWindow.ShowColorEditorDialog(sender, material, this);
            if (color != null)
            {
                material.Color = color.Value;
            }
        }

        private void Button_Click_OK(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            this.Close();
        }

        private void Button_Click_Cancel(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }
    }
}

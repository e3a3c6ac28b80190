/*
 * Opens a modal ColorEditor over the clicked control to edit the color of the MaterialModel in the
 * window's DataContext, and puts the previous color back unless the dialog returns true.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using GraphicEditor.View;
using Telerik.Windows.Controls;

namespace GraphicEditor.App.View
{
    /// <summary>
    /// MaterialEditWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MaterialEditWindow : RadWindow
    {
        public MaterialEditWindow() {
            InitializeComponent();
        }

        private void EditColor_Click(object sender, RoutedEventArgs e) {
            var ui = sender as FrameworkElement;
            var vm = this.DataContext as ViewModel.Edit.MaterialModel;
            if (vm != null) {
                // Alpha is not turned off here, unlike in the font window's editors.
                var colorEditor = new ColorEditor();
                var initial = vm.Color;
                colorEditor.InitialColor = Color.FromArgb(initial.A, initial.R, initial.G, initial.B);
                // Kept because the whole material is the editor's DataContext, so any change made
                // through it is undone when DialogResult is false or null.
                var color = vm.Color;
                colorEditor.DataContext = vm;
                var point = ui.PointToScreen(new Point(0, 0));
                colorEditor.Left = point.X;
                colorEditor.Top = point.Y;
                colorEditor.Owner = this;
                colorEditor.BringToFront();
                colorEditor.ShowDialog();
                if (colorEditor.DialogResult != true) {
                    vm.Color = color;
                }
            }
        }
    }
}

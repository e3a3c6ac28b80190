/*
 * Lets the user edit the face, edge and shadow colors of the FontModel in the window's
 * DataContext, and commit a typed font family name. Each color handler opens a modal ColorEditor
 * bound to one part of the model and placed at the clicked control's top-left corner. It saves the
 * old color first and puts it back unless the dialog returns true.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using GraphicEditor.View;
using Telerik.Windows.Controls;

namespace GraphicEditor.App.View
{
    /// <summary>
    /// FontEditWindow.xaml 的交互逻辑
    /// </summary>
    public partial class FontEditWindow : RadWindow
    {
        public FontEditWindow() {
            InitializeComponent();
        }

        private void EditFaceColor_Click(object sender, RoutedEventArgs e) {
            var ui = sender as FrameworkElement;
            // When the DataContext is not a FontModel the click does nothing.
            var vm = this.DataContext as ViewModel.Edit.FontModel;
            if (vm != null) {
                var colorEditor = new ColorEditor { Alpha = false };
                // Only the face handler rebuilds the current color channel by channel into a media
                // Color to give the editor a starting color.
                var initial = vm.Face.Color;
                colorEditor.InitialColor = Color.FromArgb(initial.A, initial.R, initial.G, initial.B);
                // Saved before vm.Face becomes the editor's DataContext, so a cancelled dialog can
                // undo any change made to the face through that context.
                var color = vm.Face.Color;
                colorEditor.DataContext = vm.Face;
                var point = ui.PointToScreen(new Point(0, 0));
                colorEditor.Left = point.X;
                colorEditor.Top = point.Y;
                colorEditor.Owner = this;
                colorEditor.BringToFront();
                colorEditor.ShowDialog();
                // DialogResult is nullable, so both false and null count as cancel.
                if (colorEditor.DialogResult != true) {
                    vm.Face.Color = color;
                }
            }
        }

        private void EditEdgeColor_Click(object sender, RoutedEventArgs e) {
            var ui = sender as FrameworkElement;
            var vm = this.DataContext as ViewModel.Edit.FontModel;
            if (vm != null) {
                var colorEditor = new ColorEditor { Alpha = false };
                // Same save, bind, show and restore sequence as the face handler, applied to the
                // edge, without an initial color.
                var color = vm.Edge.Color;
                colorEditor.DataContext = vm.Edge;
                var point = ui.PointToScreen(new Point(0, 0));
                colorEditor.Left = point.X;
                colorEditor.Top = point.Y;
                colorEditor.Owner = this;
                colorEditor.BringToFront();
                colorEditor.ShowDialog();
                if (colorEditor.DialogResult != true) {
                    vm.Edge.Color = color;
                }
            }
        }

        private void EditShadowColor_Click(object sender, RoutedEventArgs e) {
            var ui = sender as FrameworkElement;
            var vm = this.DataContext as ViewModel.Edit.FontModel;
            if (vm != null) {
                var colorEditor = new ColorEditor { Alpha = false };
                // Same sequence again, applied to the shadow.
                var color = vm.Shadow.Color;
                colorEditor.DataContext = vm.Shadow;
                var point = ui.PointToScreen(new Point(0, 0));
                colorEditor.Left = point.X;
                colorEditor.Top = point.Y;
                colorEditor.Owner = this;
                colorEditor.BringToFront();
                colorEditor.ShowDialog();
                if (colorEditor.DialogResult != true) {
                    vm.Shadow.Color = color;
                }
            }
        }

        private void FontFamily_KeyDown(object sender, KeyEventArgs e) {
            var ui = sender as RadComboBox;
            if (ui != null && e.Key == Key.Return) {
                // Return pushes the typed text into the bound source at once instead of waiting
                // for the binding's own trigger. If Text has no binding, only the focus call runs.
                var binding = ui.GetBindingExpression(RadComboBox.TextProperty);
                if (binding != null) {
                    binding.UpdateSource();
                }
                ui.Focus();
            }
        }
    }
}

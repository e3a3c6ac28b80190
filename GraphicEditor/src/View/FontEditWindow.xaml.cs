/*
 * Dialog for editing a FontModel held in DataContext. The face, edge and shadow color buttons each
 * open a ColorEditor through ShowColorEditorDialog. Pressing Return in the font family box commits
 * the typed text. OK closes with DialogResult true and Cancel with false, leaving the caller to
 * act on the result.
 */
using Sybefen.GraphicSDK;
using GraphicEditor.App.ViewModel.Edit;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace GraphicEditor.View
{
    /// <summary>
    /// Interaction logic for FontEditWindow.xaml
    /// </summary>
    public partial class FontEditWindow : Telerik.Windows.Controls.RadWindow
    {
        public FontEditWindow()
        {
            InitializeComponent();
            // Must follow InitializeComponent, which creates the Name control, so that focus lands
            // there when the window opens.
            Name.Focus();
        }


        /// <summary>
        /// Returns the color the caller should write back: the colorable's starting color when the
        /// editor was not applied, or null after Apply so the caller leaves the color as it is. The
        /// editor gets the colorable as its DataContext. When sender is an element, the editor
        /// opens at that element's top-left screen point. A null colorable returns null without
        /// showing anything.
        /// </summary>
        public static Color? ShowColorEditorDialog(object sender, IColorable colorable, ContentControl owner)
        {
            if (colorable == null)
            {
                return null;
            }

            FrameworkElement button = sender as FrameworkElement;
            Color color = colorable.Color;

            // Alpha is off for these font colors, and InitialColor is rebuilt from the colorable's
            // four channels.
            ColorEditor colorEditor = new ColorEditor { Alpha = false, InitialColor = Color.FromArgb(color.A, color.R, color.G, color.B), DataContext = colorable, Owner = owner };

            Color originalColor = colorEditor.InitialColor;

            //Compute location (to appear on top of the button)
            if (button != null)
            {
                Point locationBeforeShown = button.PointToScreen(new Point(0, 0));
                colorEditor.Left = locationBeforeShown.X;
                colorEditor.Top = locationBeforeShown.Y;
            }

            colorEditor.BringToFront();
            colorEditor.ShowDialog(); //Open the modal window

            
            // This check covers both Cancel, which leaves DialogResult unset, and an explicit
            // false.
            if (colorEditor.DialogResult != true)
            {
                return originalColor;
            }

            return null;
        }

        private void EditFaceColor_Click(object sender, RoutedEventArgs e)
        {
            FontModel model = DataContext as FontModel;
            if (model == null)
            {
                return;
            }

            // Example: if the face was red and the dialog is cancelled, red comes back and is
            // assigned here. After Apply, null skips the assignment.
            Color? color = ShowColorEditorDialog(sender, model.Face, this);
            if (color.HasValue)
            {
                model.Face.Color = color.Value;
            }
        }

        private void EditEdgeColor_Click(object sender, RoutedEventArgs e)
        {
            FontModel model = DataContext as FontModel;
            if (model == null)
            {
                return;
            }

            Color? color = ShowColorEditorDialog(sender, model.Edge, this);
            if (color.HasValue)
            {
                model.Edge.Color = color.Value;
            }
        }

        private void EditShadowColor_Click(object sender, RoutedEventArgs e)
        {
            FontModel model = DataContext as FontModel;
            if (model == null)
            {
                return;
            }

            Color? color = ShowColorEditorDialog(sender, model.Shadow, this);
            if (color.HasValue)
            {
                model.Shadow.Color = color.Value;
            }
        }

        private void FontFamily_KeyDown(object sender, KeyEventArgs e)
        {
            Telerik.Windows.Controls.RadComboBox comboBox = sender as Telerik.Windows.Controls.RadComboBox;
            if (comboBox == null || e.Key != Key.Return)
            {
                return;
            }

            // Pushes the typed text to the bound source at once instead of waiting for the
            // binding's usual trigger. The null check skips this when Text has no binding.
            comboBox.GetBindingExpression(Telerik.Windows.Controls.RadComboBox.TextProperty)?.UpdateSource();
            comboBox.Focus();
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

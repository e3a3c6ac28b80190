/*
 * Modal color picker window exposing InitialColor, SelectedColor and Alpha as dependency
 * properties so its XAML can bind to them. Apply sets DialogResult to true before closing. Cancel
 * closes without setting it, so callers treat any result other than true as cancelled.
 */
using RMUtility.ViewModel;
using System.Windows;
using System.Windows.Media;

namespace GraphicEditor.View
{
    /// <summary>
    /// Interaction logic for ColorEditor.xaml
    /// </summary>
    /// To tell whether Ok or Cancel pressed use "DialogResult" property of the window.
    public partial class ColorEditor : Telerik.Windows.Controls.RadWindow
    {
        public ColorEditor()
        {
            InitializeComponent();
            DataContextChanged += (s, e) => { };
        }

        /// <summary>
        /// No default is given, so an unset InitialColor reads as default(Color), with all four
        /// channels zero.
        /// </summary>
        public static readonly DependencyProperty InitialColorProperty =
            DependencyProperty.Register("InitialColor", typeof(Color), typeof(ColorEditor), new PropertyMetadata());


        public Color InitialColor
        {
            get { return (Color)GetValue(InitialColorProperty); }
            set { SetValue(InitialColorProperty, value); }
        }

        /// <summary>
        /// Holds the color picked in the window; no code in this class sets it.
        /// </summary>
        public static readonly DependencyProperty SelectedColorProperty =
            DependencyProperty.Register("SelectedColor", typeof(Color), typeof(ColorEditor), new PropertyMetadata());

        public Color SelectedColor
        {
            get { return (Color)GetValue(SelectedColorProperty); }
            set { SetValue(SelectedColorProperty, value); }
        }

        /// <summary>
        /// Defaults to true; FontEditWindow sets it to false when it opens the editor.
        /// </summary>
        public static readonly DependencyProperty AlphaProperty =
            DependencyProperty.Register("Alpha", typeof(bool), typeof(ColorEditor), new PropertyMetadata(true));

        public bool Alpha
        {
            get { return (bool)GetValue(AlphaProperty); }
            set { SetValue(AlphaProperty, value); }
        }

        private void On_Apply(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            this.Close();
        }

        private void On_Cancel(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}

/*
 * Dialog for starting a project. It creates its own NewProjectWindowModel as DataContext, and the
 * caller reads the chosen template file, width and height from it through the internal properties.
 * OK sets DialogResult to true. Cancel only closes, so ShowDialog reports false.
 */
using System.Windows;
using ScorebugEditor.App.ViewModel;

namespace GraphicEditor.View
{
    /// <summary>
    /// NewProjectWindow.xaml 的交互逻辑
    /// </summary>
    public partial class NewProjectWindow : Window
    {
        private NewProjectWindowModel ViewModel;

        public NewProjectWindow()
        {
            InitializeComponent();
            ViewModel = new NewProjectWindowModel();
            DataContext = ViewModel;
        }

        internal string TemplateFile
        {
            // Asked from GetSelection on each read, so it reflects the selection at that moment.
            get { return ViewModel.GetSelection(); }
        }

        internal int TemplateWidth
        {
            get { return ViewModel.TemplateWidth; }
        }

        internal int TemplateHeight
        {
            get { return ViewModel.TemplateHeight; }
        }

        void OK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        void Cancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}

using GraphicEditor.App.ViewModel;
using GraphicEditor.App.ViewModel.Edit;
using GraphicEditor.Core;
using System.Windows;
using System.Windows.Controls;
using GraphicEditor.ViewModel.Edit;
using System.Windows.Media;
using System.ComponentModel;

namespace GraphicEditor.View
{
    /// <summary>
    /// Interaction logic for GraphicList.xaml
    /// </summary>
    public partial class GraphicList : UserControl
    {
        public GraphicList()
        {
            InitializeComponent();
            // Set only at runtime so the designer keeps its look. A transparent brush still takes
            // mouse input.
            if (!DesignerProperties.GetIsInDesignMode(this))
                this.Background = Brushes.Transparent;
        }       

        /// <summary>
        /// Adds a graphic of the project's canvas size and selects it.
        /// </summary>
        private void NewGraphic_Click(object sender, RoutedEventArgs e)
        {
            ApplicationState.ViewModel.SelectedProject?.AddGraphic();
        }
    }
}

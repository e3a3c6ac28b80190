/*
 * Double-clicking a tool in the scorebug manager adds an object of that tool to the selected
 * graphic model of the selected project. The project is reached through this control's DataContext
 * as a MainViewModel. Nothing is added unless there is a project and a graphic model and that
 * graphic is not locked.
 */
using GraphicEditor.App.ViewModel;
using GraphicEditor.Core;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Sybefen.GraphicSDK;
using GraphicEditor.App.ViewModel.Edit;
using static GraphicEditor.App.ViewModel.Edit.GraphicModel;

namespace GraphicEditor.View
{
    /// <summary>
    /// Interaction logic for ScorebugManager.xaml
    /// </summary>
    public partial class ScorebugManager : UserControl
    {
        public ScorebugManager()
        {
            InitializeComponent();            
        }

        private void DoubleClickAddItem(object sender, MouseButtonEventArgs e)
        {
            // ClickCount above one accepts double and triple clicks from any mouse button.
            if (e.ClickCount > 1)
            {
                if (sender is FrameworkElement element)
                {
                    if (element.DataContext is App.ViewModel.Tool tool)
                    {
                        if (DataContext is MainViewModel viewModel)
                        {
                            if(viewModel.SelectedProject != null)
                            {
                                if(viewModel.SelectedProject.SelectedGraphicModel != null)
                                {
                                    if(!viewModel.SelectedProject.SelectedGraphicModel.Locked)
                                    {
                                        viewModel.SelectedProject.SelectedGraphicModel.AddObject(tool);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}

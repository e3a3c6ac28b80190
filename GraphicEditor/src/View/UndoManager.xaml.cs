/*
 * Code-behind for the undo panel: it only loads its XAML and adds no event handlers of its own.
 */
using GraphicEditor.App.ViewModel;
using GraphicEditor.Core;
using System.Windows;
using System.Windows.Controls;
using GraphicEditor.App.ViewModel.Edit;
using static GraphicEditor.App.ViewModel.Edit.GraphicModel;
using Sybefen.GraphicSDK;
using System.Windows.Media.Animation;

namespace GraphicEditor.View
{
    /// <summary>
    /// Interaction logic for UndoManager.xaml
    /// </summary>
    public partial class UndoManager : UserControl
    {
        public UndoManager()
        {
            InitializeComponent();           
        }
    }
}

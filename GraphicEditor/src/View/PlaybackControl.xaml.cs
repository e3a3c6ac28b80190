/*
 * Code-behind for the playback panel: it only loads its XAML and adds no event handlers of its
 * own.
 */
using GraphicEditor.App.ViewModel;
using GraphicEditor.Core;
using System.Windows;
using System.Windows.Controls;
using GraphicEditor.App.ViewModel.Edit;
using static GraphicEditor.App.ViewModel.Edit.GraphicModel;
using Sybefen.GraphicSDK.Serialization;
using Telerik.Windows.Controls;
using RMUtility.ViewModel;

namespace GraphicEditor.View
{
    /// <summary>
    /// Interaction logic for PlaybackControl.xaml
    /// </summary>
    public partial class PlaybackControl : UserControl
    {
        public PlaybackControl()
        {
            InitializeComponent();
        }
    }
}

/*
 * Code-behind for the timeline panel: it loads its XAML and, outside the designer, gives the
 * control a transparent background.
 */
using GraphicEditor.App.ViewModel;
using GraphicEditor.Core;
using System.Windows;
using System.Windows.Controls;
using GraphicEditor.App.ViewModel.Edit;
using static GraphicEditor.App.ViewModel.Edit.GraphicModel;
using Sybefen.GraphicSDK;
using System.ComponentModel;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace GraphicEditor.View
{
    /// <summary>
    /// Interaction logic for TimelineControl.xaml
    /// </summary>
    public partial class TimelineControl : UserControl
    {
        public TimelineControl()
        {
            InitializeComponent();

            // A transparent brush, unlike a null background, makes the whole area hit-testable; in
            // design mode the background is left alone.
            if (!DesignerProperties.GetIsInDesignMode(this))
                this.Background = Brushes.Transparent;
        }
    }
}

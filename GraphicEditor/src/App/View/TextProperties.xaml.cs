/*
 * Code-behind for a property panel whose DataContext is a TextObjectModel. It sends the model's
 * font to ApplicationState for editing and hides the property grid's horizontal scrollbar once the
 * grid has loaded. It also hands the numeric editors' Loaded and PreviewKeyDown events to
 * ViewUtil, so that Ctrl+Z/Ctrl+Y use the application-wide undo/redo and focus then moves to
 * PropertyGrid.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Linq;

using GraphicEditor.App.ViewModel;
using GraphicEditor.App.ViewModel.Edit;
using Telerik.Windows;
using Telerik.Windows.Controls;

namespace GraphicEditor.App.View
{
    public partial class TextProperties : UserControl
    {
        public TextProperties()
        {
            InitializeComponent();

            // A non-null brush, even a transparent one, makes the control's empty areas
            // hit-testable at runtime; the designer view is left untouched.
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                Background = Brushes.Transparent;
            }
        }

        private void EditFont(object sender, RoutedEventArgs e)
        {
            var vm = DataContext as TextObjectModel;

            // The font editor is opened only when the model has a font; a font that is not a
            // FontModel is passed as null.
            if (vm.Font != null)
            {
                ApplicationState.EditFontHandler(vm.Font as FontModel);
            }
        }

        /// <summary>
        /// The first VirtualizingStackPanel's ScrollOwner is the ScrollViewer hosting the rows;
        /// disabling its horizontal bar constrains rows to the viewport width.
        /// </summary>
        private void RadPropertyGrid_Loaded(object sender, RoutedEventArgs e)
        {
            (sender as RadPropertyGrid).ChildrenOfType<VirtualizingStackPanel>().First().ScrollOwner.HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled;
        }

        private void RadNumericUpDown_Loaded(object sender, RoutedEventArgs e)
        {
            ViewUtil.DisableUndo(sender, e);
        }

        private void RadNumericUpDown_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // After an undo or redo, focus leaves the numeric editor and goes to the property
            // grid.
            Action setFocus = () => PropertyGrid.Focus();
            ViewUtil.HandleUndoRedoKeys(e, setFocus);
        }
    }
}

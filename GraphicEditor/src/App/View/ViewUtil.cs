/*
 * Helpers that let editors hand undo/redo to the application instead of handling it themselves.
 * DisableUndo is meant for a RadNumericUpDown's Loaded event and turns off its inner TextBox's own
 * undo. HandleUndoRedoKeys is meant for a PreviewKeyDown handler and maps Ctrl+Z/Ctrl+Y onto the
 * commands of ApplicationState.ViewModel.
 */
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using System.Windows;
using System.Windows.Controls;
using System.Linq;
using System.Windows.Input;
using System;
using GraphicEditor.App.ViewModel;

namespace GraphicEditor.App.View
{
    static class ViewUtil
    {
        public static void HandleUndoRedoKeys(KeyEventArgs e, System.Action setFocus)
        {
            // process Ctrl+Z and Ctrl+Y
            if ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
            {
                if (e.Key == Key.Z)
                {
                    // The command takes no parameter; e is not marked handled, so the key still
                    // routes on afterwards.
                    ApplicationState.ViewModel.UndoCommand.Execute(null);
                    if (null != setFocus)
                        setFocus();
                }
                else if (e.Key == Key.Y)
                {
                    ApplicationState.ViewModel.RedoCommand.Execute(null);
                    if (null != setFocus)
                        setFocus();
                }
            }
        }

        public static void DisableUndo(object sender, RoutedEventArgs e)
        {
            // upon loading, disable the buit-in Undo "feature" of the TextBox contained in the RadNumericUpDown since we are
            // handling undo/redo at the application level
            RadNumericUpDown nud = sender as RadNumericUpDown;
            // Any sender that is not a RadNumericUpDown is ignored.
            if (null != nud)
            {
                // Searches the control's visual tree; if the template has no TextBox yet, nothing
                // changes.
                TextBox tb = nud.ChildrenOfType<TextBox>().FirstOrDefault();
                if (null != tb)
                    tb.IsUndoEnabled = false;
            }
        }
    }
}

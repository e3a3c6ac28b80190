/*
 * Code-behind for a WPF user control that shows a graphic's objects in Telerik grid and tree list
 * views. X/Y cell edits are bracketed with BeginMove and EndMove on the row's object model. Copy
 * and paste are routed to the application view model's commands instead of the grid's own
 * handling. Toolbox tools dropped on the list are added to the selected graphic, and deleted rows
 * are removed from their graphic. Selection changes become undoable actions: the graphic's
 * SavedSelectedArray holds the last recorded selection, and ObjectSelectionIgnoreCount absorbs
 * selection events caused by undo or redo replays.
 */
using GraphicEditor.App.ViewModel;
using GraphicEditor.App.ViewModel.Edit;
using GraphicEditor.ViewModel;
using GraphicEditor.ViewModel.Undo;
using RMControls.WPF;
using RMUtility.Extensions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;

namespace GraphicEditor.View
{
    /// <summary>
    /// Interaction logic for ObjectList.xaml
    /// </summary>
    public partial class ObjectList : UserControl
    {
        public ObjectList()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Only columns whose header string is exactly "X" or "Y" start a move;
        /// gridView_CellEditEnded makes the matching EndMove call for the same columns.
        /// </summary>
        private void gridView_BeginningEdit(object sender, GridViewBeginningEditRoutedEventArgs e)
        {
            string header = (e.Cell as GridViewCellBase).Column.Header as string;
            if (header == "X" || header == "Y")
            {
                var item = (e.Cell as FrameworkElement).DataContext as BaseObjectModel;
                item?.BeginMove();
            }
        }

        private void gridView_CellEditEnded(object sender, GridViewCellEditEndedEventArgs e)
        {
            string header = (e.Cell as GridViewCellBase).Column.Header as string;
            if (header == "X" || header == "Y")
            {
                var item = (e.Cell as FrameworkElement).DataContext as BaseObjectModel;
                item?.EndMove();
            }
        }

        private void gridView_SelectionChanged(object sender, SelectionChangeEventArgs e)
        {
            if (ApplicationState.ViewModel?.SelectedProject?.SelectedGraphic != null)
            {
                GraphicModel graphic = ApplicationState.ViewModel.SelectedProject.SelectedGraphic as GraphicModel;
                // On the first non-empty selection, only a snapshot is stored, so the first
                // selection never creates an undo action.
                if (graphic.SavedSelectedArray == null)
                {
                    //  Don't create the selection tracking undo action until the user actually changes something
                    if (graphic.SelectedObjectModels != null && graphic.SelectedObjectModels.Count > 0)
                    {
                        graphic.SavedSelectedArray = graphic.SelectedObjectModels.SubArray(0, graphic.SelectedObjectModels.Count);
                    }
                }
                else
                {
                    // An empty selection is neither recorded nor snapshotted, so
                    // SavedSelectedArray keeps the last non-empty selection.
                    if (graphic.SelectedObjectModels.Count > 0)
                    {
                        // Undo and redo raise this counter once for each object they re-add, and
                        // each event here uses up one count. For example, restoring three objects
                        // sets it to 3, so the next three non-empty selection events record
                        // nothing.
                        if (graphic.ObjectSelectionIgnoreCount > 0)
                        {
                            graphic.ObjectSelectionIgnoreCount--;
                        }
                        else
                        {
                            // ObjectsMatch compares the objects' Ids by position, so the same
                            // objects in a different order still count as a change and are
                            // recorded.
                            if (!ObjectsMatch(graphic.SelectedObjectModels, graphic.SavedSelectedArray))
                            {
                                // The context holds copies of the old and new selections, so later
                                // changes to the live collection do not alter what undo and redo
                                // restore.
                                ObjectListUndoAction action = new ObjectListUndoAction("ObjectListSelect", "Change object list selection",
                                         new
                                         {
                                             graphic,
                                             oldList = graphic.SavedSelectedArray.SubArray(0, graphic.SavedSelectedArray.Length),
                                             newList = graphic.SelectedObjectModels.SubArray(0, graphic.SelectedObjectModels.Count)
                                         },
                                        x =>
                                        {
                                            // The first delegate restores oldList and the second
                                            // restores newList; each one clears the selection,
                                            // re-adds the saved objects, and raises the ignore
                                            // count once per object.
                                            x.Context.graphic.SelectedObjectModels.Clear();
                                            foreach (BaseObjectModel objectModel in x.Context.oldList)
                                            {
                                                x.Context.graphic.ObjectSelectionIgnoreCount++;
                                                x.Context.graphic.SelectedObjectModels.Add(objectModel);
                                            }
                                            // The selection is snapshotted again after the
                                            // restore, so the next user change is compared against
                                            // the restored selection and not the replaced one.
                                            x.Context.graphic.SavedSelectedArray = graphic.SelectedObjectModels.SubArray(0, graphic.SelectedObjectModels.Count);
                                        },
                                        x =>
                                        {
                                            x.Context.graphic.SelectedObjectModels.Clear();
                                            foreach (BaseObjectModel objectModel in x.Context.newList)
                                            {
                                                x.Context.graphic.ObjectSelectionIgnoreCount++;
                                                x.Context.graphic.SelectedObjectModels.Add(objectModel);
                                            }
                                            x.Context.graphic.SavedSelectedArray = graphic.SelectedObjectModels.SubArray(0, graphic.SelectedObjectModels.Count);
                                        });
                                graphic.TrackAndNotify(action);
                                // The new selection becomes the baseline for the next comparison;
                                // without this step every later event would compare against the
                                // old list and record duplicate actions.
                                graphic.SavedSelectedArray = graphic.SelectedObjectModels.SubArray(0, graphic.SelectedObjectModels.Count);
                            }
                        }
                    }
                }
            }
        }

        private void gridView_Pasted(object sender, Telerik.Windows.RadRoutedEventArgs e)
        {
        }

        private void gridView_AddingNewDataItem(object sender, GridViewAddingNewEventArgs e)
        {
        }

        private void gridView_Pasting(object sender, GridViewClipboardEventArgs e)
        {
            // Paste goes through the view model's PasteCommand, and cancelling the event stops the
            // grid from also pasting its own rows.
            ApplicationState.ViewModel.PasteCommand.Execute(null);
            e.Cancel = true;
        }

        private void treeListView_PreviewDragEnded(object sender, RadTreeListViewDragEndedEventArgs e)
        {

        }

        /// <summary>
        /// A Tool dragged from the toolbox is added to the selected graphic, as a double-click on
        /// the toolbox adds it.
        /// </summary>
        private void treeListView_Drop(object sender, DragEventArgs e)
        {
            // If no project is selected, graphic is null and the drop does nothing; a locked
            // graphic also ignores the drop.
            var graphic = ApplicationState.ViewModel.SelectedProject?.SelectedGraphicModel;
            if (Telerik.Windows.DragDrop.DragDropPayloadManager.GetDataFromObject(e.Data, "DraggedData") is Tool tool &&
                graphic != null && !graphic.Locked)
            {
                graphic.AddObject(tool);
            }
        }

        private void gridView_Copying(object sender, GridViewClipboardEventArgs e)
        {
            // Copy goes through the view model's CopyCommand, and the grid's own copy is
            // cancelled.
            ApplicationState.ViewModel.CopyCommand.Execute(null);
            e.Cancel = true;
        }

        private void treeListView_Deleted(object sender, GridViewDeletedEventArgs e)
        {
            List<BaseObjectModel> objects = e.Items.Cast<BaseObjectModel>().ToList();
            // The graphic is taken from the first deleted item, and every deleted item is removed
            // from that graphic in a single call.
            GraphicModel graphic = objects.First().Graphic as GraphicModel;
            graphic.RemoveObjects(objects);
        }

        /// <summary>
        /// Returns true only when both hold the same number of objects and the Ids are equal at
        /// every index.
        /// </summary>
        private bool ObjectsMatch(Collection<BaseObjectModel> collection, BaseObjectModel[] array)
        {
            if (collection.Count == array.Count())
            {
                for (int i = 0; i < collection.Count; i++)
                {
                    if (collection[i].Id != array[i].Id)
                    {
                        return false;
                    }
                }
                return true;
            }
            return false;
        }

    }
}

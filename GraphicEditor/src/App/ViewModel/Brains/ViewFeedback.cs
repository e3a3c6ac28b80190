/*
 * Connects the main view model to ApplicationState.Brain as one feedback side. On creation it
 * registers and raises a refresh, and it raises another whenever the view model's SelectedProject
 * changes. Incoming selects, deletes and moves are applied to the current project's model objects,
 * while updates and refreshes are declined with false. Dispose unsubscribes from the view model
 * and unregisters from the brain, so it must be called to detach.
 */
using GraphicEditor.App.ViewModel.Edit;
using System;
using System.ComponentModel;
using System.Linq;

namespace GraphicEditor.App.ViewModel.Brains
{
    public partial class ViewFeedback : IFeedback, IDisposable
    {
        /// <summary>
        /// Holds the view model whose property changes trigger refreshes and whose InvokeAction
        /// runs the selection adds.
        /// </summary>
        private MainViewModel ViewModel;

        public ViewFeedback(MainViewModel vm)
        {
            ViewModel = vm;
            ViewModel.PropertyChanged += HandleViewModelPropertyChange;
            ApplicationState.Brain.AddFeedback(this);
            RaiseRefresh(new RefreshEventArgs());
        }

        public void Dispose()
        {
            ViewModel.PropertyChanged -= HandleViewModelPropertyChange;
            ApplicationState.Brain.RemoveFeedback(this);
        }

        private void HandleViewModelPropertyChange(object sender, PropertyChangedEventArgs e)
        {
            // Only a SelectedProject change raises a refresh; every other property name is
            // ignored.
            if (e.PropertyName == "SelectedProject")
            {
                RaiseRefresh(new RefreshEventArgs());
            }
        }

        /// <summary>
        /// The view models change the objects themselves, so updates relayed from other sides are
        /// not applied here.
        /// </summary>
        public bool Update(UpdateEventArgs args)
        {
            return false;
        }

        /// <summary>
        /// Adds the reported ids to the selection of the graphic whose Id equals args.GraphicId.
        /// A message for an unknown graphic is ignored. Ids with no matching object, or already
        /// selected, are skipped, so duplicates never add twice. Existing selections are never
        /// cleared here, and the result is always true.
        /// </summary>
        public bool Select(SelectEventArgs args)
        {
            if (args.SelectedObjects != null && ApplicationState.ViewModel.SelectedProject != null)
            {
                GraphicModel graphic = ApplicationState.ViewModel.SelectedProject.GraphicModels.FirstOrDefault(x => x.Id == args.GraphicId);
                if (graphic == null) return true;

                foreach (long selection in args.SelectedObjects)
                {
                    BaseObjectModel obj = graphic.BaseObjectModels.FirstOrDefault(x => x.Id == selection);
                    if (obj != null && !graphic.SelectedObjectModels.Contains(obj))
                    {
                        // Each add goes through ViewModel.InvokeAction rather than changing the
                        // collection directly.
                        ViewModel.InvokeAction(() =>
                        {
                            graphic.SelectedObjectModels.Add(obj);
                        });
                    }
                }
            }
            return true;
        }

        public bool Delete(DeleteEventArgs args)
        {
            // Ids are looked up in the selected graphic, not by args.GraphicId, and unmatched ids
            // are skipped. Each object leaves the selection before it leaves the object list. The
            // result is true once this guard passes, even if nothing matched.
            if (args.Ids != null && ApplicationState.ViewModel.SelectedProject != null && ApplicationState.ViewModel.SelectedProject.SelectedGraphic != null)
            {
                foreach (long id in args.Ids)
                {
                    BaseObjectModel obj = ApplicationState.ViewModel.SelectedProject.SelectedGraphicModel.BaseObjectModels.FirstOrDefault(x => x.Id == id);
                    if (obj != null)
                    {
                        ApplicationState.ViewModel.SelectedProject.SelectedGraphicModel.SelectedObjectModels.Remove(obj);
                        ApplicationState.ViewModel.SelectedProject.SelectedGraphicModel.BaseObjectModels.Remove(obj);
                    }
                }
                return true;
            }
            return false;
        }

        public bool Move(MoveEventArgs args)
        {
            // Only X and Y are applied from the arguments. The result is true only when the id
            // matches an object in the selected graphic.
            if (ApplicationState.ViewModel.SelectedProject != null && ApplicationState.ViewModel.SelectedProject.SelectedGraphicModel != null)
            {
                BaseObjectModel obj = ApplicationState.ViewModel.SelectedProject.SelectedGraphicModel.BaseObjectModels.FirstOrDefault(x => x.Id == args.Id);
                if (obj != null)
                {
                    obj.X = args.X;
                    obj.Y = args.Y;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Refresh requests are declined, because this side raises refreshes itself.
        /// </summary>
        public bool Refresh()
        {
            return false;
        }

        public void RaiseUpdate(UpdateEventArgs e)
        {
            // Each Raise method invokes its event without a null check, so it throws
            // NullReferenceException unless a handler is attached.
            UpdateEvent(this, e);
        }

        public void RaiseSelect(SelectEventArgs e)
        {
            SelectEvent(this, e);
        }

        public void RaiseDelete(DeleteEventArgs e)
        {
            DeleteEvent(this, e);
        }

        public void RaiseMove(MoveEventArgs e)
        {
            MoveEvent(this, e);
        }

        public void RaiseRefresh(RefreshEventArgs e)
        {
            RefreshEvent(this, e);
        }

        public event EventHandler<UpdateEventArgs> UpdateEvent;
        public event EventHandler<SelectEventArgs> SelectEvent;
        public event EventHandler<DeleteEventArgs> DeleteEvent;
        public event EventHandler<MoveEventArgs> MoveEvent;
        public event EventHandler<RefreshEventArgs> RefreshEvent;
    }
}

/*
 * Mirrors messages from the other feedbacks onto the editor's own model collections. A selection
 * adds objects to a graphic's SelectedObjectModels, a deletion removes objects from the selected
 * graphic, and a move sets X and Y. It registers with ApplicationState.Brain on construction and
 * asks the other feedbacks to refresh then and whenever the view model's SelectedProject changes;
 * Dispose undoes both subscriptions. Update and Refresh are not acted on here and return false.
 */
using Sybefen.GraphicSDK;
using System;
using System.ComponentModel;
using System.Linq;

namespace GraphicEditor.ViewModel.Brains
{
    public class ViewFeedback : IFeedback, IDisposable
    {
        #region Members
        private MainViewModel ViewModel;
        #endregion

        #region Constructors
        public ViewFeedback(MainViewModel vm)
        {
            ViewModel = vm;
            ViewModel.PropertyChanged += HandleViewModelPropertyChange;
            // Registration must come before the refresh below: RaiseRefresh invokes RefreshEvent
            // with no null check, and AddFeedback is what attaches a handler to it.
            ApplicationState.Brain.AddFeedback(this);

            RaiseRefresh(new RefreshEventArgs());
        }

        public void Dispose()
        {
            // Detaching from PropertyChanged stops later project switches from raising refreshes
            // through a disposed feedback.
            ViewModel.PropertyChanged -= HandleViewModelPropertyChange;
            ApplicationState.Brain.RemoveFeedback(this);
        }
        #endregion

        private void HandleViewModelPropertyChange(object sender, PropertyChangedEventArgs e)
        {
            // Only a project switch triggers a refresh; other view model property changes are
            // ignored.
            if (e.PropertyName == "SelectedProject")
            {
                RaiseRefresh(new RefreshEventArgs());
            }
        }

        #region Methods
        public bool Update(UpdateEventArgs args)
        {
            return false;
        }

        public bool Select(SelectEventArgs args)
        {
            // Selection here only adds. Objects already selected stay and nothing is deselected,
            // so an empty list leaves the selection as it is and still returns true.
            if (args.SelectedObjects != null && ApplicationState.ViewModel.SelectedProject != null)
            {
                // The graphic is looked up by args.GraphicId within the selected project. If no
                // graphic matches, the message is ignored.
                GraphicModel graphic = ApplicationState.ViewModel.SelectedProject.GraphicModels.FirstOrDefault(x => x.Id == args.GraphicId);
                if (graphic == null)
                    return true;

                foreach (long selection in args.SelectedObjects)
                {
                    var obj = graphic.BaseObjectModels.FirstOrDefault(x => x.Id == selection);
                    // Ids with no matching object and objects already in the selection are
                    // skipped. For example, with ids 3 and 7, where 3 is already selected and 7 is
                    // not in the graphic, nothing is added.
                    if (obj != null && !graphic.SelectedObjectModels.Contains(obj))
                    {
                        // The add runs through ViewModel.InvokeAction rather than directly.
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
            // Returns false only when there are no ids or no selected project or graphic. Ids that
            // match no object are skipped, and the result is still true.
            if (args.Ids != null && 
                ApplicationState.ViewModel.SelectedProject != null &&
                ApplicationState.ViewModel.SelectedProject.SelectedGraphic != null)
            {
                foreach (var id in args.Ids)
                {
                    BaseObjectModel obj =
                        ApplicationState.ViewModel.SelectedProject.SelectedGraphicModel.BaseObjectModels
                            .FirstOrDefault(x => x.Id == id);

                    if (obj != null)
                    {
                        // The object is removed from both the selection and the graphic's object
                        // list, so it does not linger as a selected entry.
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
            if (ApplicationState.ViewModel.SelectedProject != null &&
                ApplicationState.ViewModel.SelectedProject.SelectedGraphicModel != null)
            {
                BaseObjectModel obj =
                    ApplicationState.ViewModel.SelectedProject.SelectedGraphicModel.BaseObjectModels
                        .FirstOrDefault(x => x.Id == args.Id);

                // Only X and Y are applied; the message's Z and ParentId are not used here.
                // Returns false when there is no selected graphic or no object with args.Id.
                if (obj != null)
                {
                    obj.X = args.X;
                    obj.Y = args.Y;

                    return true;
                }
            }

            return false;
        }

        public bool Refresh()
        {
            // Not implemented.
            return false;
        }

        /// <summary>
        /// Brain skips the sender when it relays, so a raised event reaches the other feedbacks and
        /// not this one.
        /// </summary>
        public void RaiseUpdate(UpdateEventArgs e)
        {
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
        #endregion

        #region Events
        public event EventHandler<UpdateEventArgs> UpdateEvent;
        public event EventHandler<SelectEventArgs> SelectEvent;
        public event EventHandler<DeleteEventArgs> DeleteEvent;
        public event EventHandler<MoveEventArgs> MoveEvent;
        public event EventHandler<RefreshEventArgs> RefreshEvent;
        #endregion
    }
}

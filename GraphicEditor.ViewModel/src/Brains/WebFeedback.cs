/*
 * Forwards feedback messages to CoreAccess and returns the result of each call as its own. Update
 * and Select act on the selected graphic of the selected project, while Delete and Move use the
 * GraphicId carried in the message and make no project check. It registers with
 * ApplicationState.Brain on construction and unregisters in Dispose.
 */
using Sybefen.GraphicSDK;
using GraphicEditor.Core;
using System;

namespace GraphicEditor.ViewModel.Brains
{
    public class WebFeedback : IFeedback, IDisposable
    {
        #region Constructors
        public WebFeedback()
        {
            ApplicationState.Brain.AddFeedback(this);
        }

        public void Dispose()
        {
            ApplicationState.Brain.RemoveFeedback(this);
        }
        #endregion

        #region Methods
        public bool Update(UpdateEventArgs args)
        {
            if (ApplicationState.ViewModel.SelectedProject != null &&
                ApplicationState.ViewModel.SelectedProject.SelectedGraphic != null)
            {
                // The object type picks both the call and the properties field: Text uses
                // TextProperties, Image uses QuadProperties and Group uses GroupProperties. Any
                // other type, or no selected project or graphic, yields false. The graphic id
                // comes from the selected graphic model, not from args.GraphicId.
                switch (args.Type)
                {
                    case ObjectType.Text:
                        return CoreAccess.UpdateText(ApplicationState.ViewModel.SelectedProject.SelectedGraphicModel.Id, 
                            args.Id, args.TextProperties);
                    case ObjectType.Image:
                        return CoreAccess.UpdateQuad(ApplicationState.ViewModel.SelectedProject.SelectedGraphicModel.Id, 
                            args.Id, args.QuadProperties);
                    case ObjectType.Group:
                        return CoreAccess.UpdateGroup(ApplicationState.ViewModel.SelectedProject.SelectedGraphicModel.Id, 
                            args.Id, args.GroupProperties);
                    default:
                        break;
                }
            }

            return false;
        }

        public bool Select(SelectEventArgs args)
        {
            if (ApplicationState.ViewModel.SelectedProject != null &&
                ApplicationState.ViewModel.SelectedProject.SelectedGraphicModel != null)
            {
                // An empty selection list is sent as SelectNone rather than as a Select with no
                // ids.
                if (args.SelectedObjects.Count == 0)
                {
                    return CoreAccess.SelectNone(ApplicationState.ViewModel.SelectedProject.SelectedGraphicModel.Id);
                }

                return CoreAccess.Select(ApplicationState.ViewModel.SelectedProject.SelectedGraphicModel.Id, args.SelectedObjects);
            }

            return false;
        }

        public bool Delete(DeleteEventArgs args)
        {
            return CoreAccess.RemoveObjects(args.GraphicId, args.Ids);
        }

        public bool Move(MoveEventArgs args)
        {
            // Unlike the view side, Z and ParentId are passed on along with X and Y.
            return CoreAccess.MoveObject(args.GraphicId, args.Id, args.X, args.Y, args.Z, args.ParentId);
        }

        public bool Refresh()
        {
            // The refresh result is whatever CoreAccess.Reload reports.
            return CoreAccess.Reload();
        }

        public void RaiseUpdate(UpdateEventArgs e)
        {
            // This object is passed as the sender, so Brain relays the message to the other
            // feedbacks and not back here.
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

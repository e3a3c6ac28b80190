/*
 * Forwards feedback actions to CoreAccess as another side of the brain. It registers in the
 * constructor and unregisters on Dispose. Update and Select act on the current project's selected
 * graphic, Delete and Move use the graphic id carried in their arguments, and Refresh reloads.
 * Each handler returns the CoreAccess result, or false when a required project or graphic is
 * missing. The Raise methods invoke their events directly, so a handler must be attached first.
 */
using Sybefen.GraphicSDK;
using GraphicEditor.Core;
using System;

namespace GraphicEditor.App.ViewModel.Brains
{
    public class WebFeedback : IFeedback, IDisposable
    {
        public WebFeedback()
        {
            ApplicationState.Brain.AddFeedback(this);
        }

        public void Dispose()
        {
            ApplicationState.Brain.RemoveFeedback(this);
        }

        public bool Update(UpdateEventArgs args)
        {
            if (ApplicationState.ViewModel.SelectedProject != null && ApplicationState.ViewModel.SelectedProject.SelectedGraphic != null)
            {
                // Only Text, Quad and Group objects are forwarded, each with its own property set;
                // any other type falls through to false.
                switch (args.Type)
                {
                    case ObjectType.Text:
                        return CoreAccess.UpdateText(ApplicationState.ViewModel.SelectedProject.SelectedGraphicModel.Id, args.Id, args.TextProperties);

                    case ObjectType.Quad:
                        return CoreAccess.UpdateQuad(ApplicationState.ViewModel.SelectedProject.SelectedGraphicModel.Id, args.Id, args.QuadProperties);

                    case ObjectType.Group:
                        return CoreAccess.UpdateGroup(ApplicationState.ViewModel.SelectedProject.SelectedGraphicModel.Id, args.Id, args.GroupProperties);
                }
            }
            return false;
        }

        public bool Select(SelectEventArgs args)
        {
            if (ApplicationState.ViewModel.SelectedProject != null && ApplicationState.ViewModel.SelectedProject.SelectedGraphicModel != null)
            {
                // An empty id list becomes SelectNone, so it clears the selection. SelectedObjects
                // must not be null, since its Count is read.
                if (args.SelectedObjects.Count == 0)
                {
                    return CoreAccess.SelectNone(ApplicationState.ViewModel.SelectedProject.SelectedGraphicModel.Id);
                }
                else
                {
                    return CoreAccess.Select(ApplicationState.ViewModel.SelectedProject.SelectedGraphicModel.Id, args.SelectedObjects);
                }
            }
            return false;
        }

        public bool Delete(DeleteEventArgs args)
        {
            // Delete and Move do not check for a selected project; they pass their arguments
            // straight to CoreAccess.
            return CoreAccess.RemoveObjects(args.GraphicId, args.Ids);
        }

        public bool Move(MoveEventArgs args)
        {
            return CoreAccess.MoveObject(args.GraphicId, args.Id, args.X, args.Y, args.Z, args.ParentId);
        }

        public bool Refresh()
        {
            // Returns whatever the reload reports.
            return CoreAccess.Reload();
        }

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

        public event EventHandler<UpdateEventArgs> UpdateEvent;
        public event EventHandler<SelectEventArgs> SelectEvent;
        public event EventHandler<DeleteEventArgs> DeleteEvent;
        public event EventHandler<MoveEventArgs> MoveEvent;
        public event EventHandler<RefreshEventArgs> RefreshEvent;
    }
}

/*
 * Writes every relayed editing event to the main view model's Log as a line of text, and can also
 * raise events of its own into the Brain. The constructor registers it with
 * ApplicationState.Brain, Dispose unregisters it, and each callback returns true.
 */
using Sybefen.GraphicSDK;
using System;

namespace GraphicEditor.App.ViewModel.Brains
{
    public class LogFeedback : IFeedback
    {
        private MainViewModel ViewModel;

        public LogFeedback(MainViewModel vm)
        {
            ViewModel = vm;
            ApplicationState.Brain.AddFeedback(this);
        }

        public event EventHandler<UpdateEventArgs> UpdateEvent;
        public event EventHandler<SelectEventArgs> SelectEvent;
        public event EventHandler<DeleteEventArgs> DeleteEvent;
        public event EventHandler<MoveEventArgs> MoveEvent;
        public event EventHandler<RefreshEventArgs> RefreshEvent;

        public void Dispose()
        {
            ApplicationState.Brain.RemoveFeedback(this);
        }

        public bool Update(UpdateEventArgs args)
        {
            // Only the id and TextProperties are logged, and a null TextProperties formats as
            // empty text.
            var text = string.Format("UPDATE: {0}\n\t{1}", args.Id, args.TextProperties);
            ViewModel.Log(text);
            return true;
        }
        public bool Select(SelectEventArgs args)
        {
            // SelectedObjects [3, 7] logs "SELECT: 3, 7", and an empty list logs "SELECT: ".
            var text = string.Format("SELECT: {0}", string.Join(", ", args.SelectedObjects));
            ViewModel.Log(text);
            return true;
        }
        public bool Delete(DeleteEventArgs args)
        {
            var text = string.Format("DELETE: {0}", string.Join(", ", args.Ids));
            ViewModel.Log(text);
            return true;
        }
        public bool Move(MoveEventArgs args)
        {
            // Z and ParentId are left out: id 5 at X 10, Y 20 logs "MOVE: 5 to (10,20)".
            var text = string.Format("MOVE: {0} to ({1},{2})", args.Id, args.X, args.Y);
            ViewModel.Log(text);
            return true;
        }
        public bool Refresh()
        {
            ViewModel.Log("REFRESH");
            return true;
        }
        public void RaiseUpdate(UpdateEventArgs e)
        {
            // The event is invoked without a null check, so it relies on the Brain handler
            // attached in the constructor; call this only before Dispose.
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
    }
}

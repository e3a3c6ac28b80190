/*
 * Defines one side of the feedback brain. The handler methods apply an incoming update, select,
 * delete, move or refresh and return a bool. The Raise methods fire the matching events to whoever
 * subscribes.
 */
using System;

namespace GraphicEditor.App.ViewModel.Brains
{
    public interface IFeedback
    {
        bool Update(UpdateEventArgs args);
        bool Select(SelectEventArgs args);
        bool Delete(DeleteEventArgs args);
        bool Move(MoveEventArgs args);
        bool Refresh();
        void RaiseUpdate(UpdateEventArgs e);
        void RaiseSelect(SelectEventArgs e);
        void RaiseDelete(DeleteEventArgs e);
        void RaiseMove(MoveEventArgs e);
        void RaiseRefresh(RefreshEventArgs e);

        event EventHandler<UpdateEventArgs> UpdateEvent;
        event EventHandler<SelectEventArgs> SelectEvent;
        event EventHandler<DeleteEventArgs> DeleteEvent;
        event EventHandler<MoveEventArgs> MoveEvent;
        event EventHandler<RefreshEventArgs> RefreshEvent;
    }
}

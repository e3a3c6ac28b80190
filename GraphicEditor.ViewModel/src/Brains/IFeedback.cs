using Sybefen.GraphicSDK;
using System;

namespace GraphicEditor.ViewModel.Brains
{
    /// <summary>
    /// A participant in the Brain's message relay. The handler methods apply messages coming from
    /// other links, and the Raise methods send messages from this link to the Brain.
    /// </summary>
    public interface IFeedback
    {
        #region Methods
        /// <summary>
        /// A handler for an update message.
        /// </summary>
        /// <param name="args">The update event arguments.</param>
        /// <returns>True on success, false otherwise.</returns>
        bool Update(UpdateEventArgs args);
        
        /// <summary>
        /// A handler for a selection message.
        /// </summary>
        /// <param name="args">The selection event arguments.</param>
        /// <returns>True on success, false otherwise.</returns>
        bool Select(SelectEventArgs args);
       
        /// <summary>
        /// A handler for a deletion message.
        /// </summary>
        /// <param name="args">The deletion event arguments.</param>
        /// <returns>True on success, false otherwise.</returns>
        bool Delete(DeleteEventArgs args);
        
        /// <summary>
        /// A handler for a move message.
        /// </summary>
        /// <param name="args">The move event arguments.</param>
        /// <returns>True on success, false otherwise.</returns>
        bool Move(MoveEventArgs args);

        /// <summary>
        /// A handler for a refresh message.
        /// </summary>
        /// <returns>True on success, false otherwise.</returns>
        bool Refresh();

        /// <summary>
        /// Raises the update event.
        /// </summary>
        /// <param name="e">The arguments for the update event.</param>
        void RaiseUpdate(UpdateEventArgs e);

        /// <summary>
        /// Raise the selection event.
        /// </summary>
        /// <param name="e">The arguments for the selection event.</param>
        void RaiseSelect(SelectEventArgs e);

        /// <summary>
        /// Raise the deletion event.
        /// </summary>
        /// <param name="e">The arguments for the deletion event.</param>
        void RaiseDelete(DeleteEventArgs e);

        /// <summary>
        /// Raise the move event.
        /// </summary>
        /// <param name="e">The arguments for the move event.</param>
        void RaiseMove(MoveEventArgs e);

        /// <summary>
        /// Raise the refresh event.
        /// </summary>
        /// <param name="e">The arguments for the refresh event.</param>
        void RaiseRefresh(RefreshEventArgs e);
        #endregion

        #region Events
        /// <summary>
        /// Generic event handler for an update.
        /// </summary>
        event EventHandler<UpdateEventArgs> UpdateEvent;

        /// <summary>
        /// Generic event handler for a selection.
        /// </summary>
        event EventHandler<SelectEventArgs> SelectEvent;

        /// <summary>
        /// Generic event handler for a deletion.
        /// </summary>
        event EventHandler<DeleteEventArgs> DeleteEvent;

        /// <summary>
        /// Generic event handler for a move.
        /// </summary>
        event EventHandler<MoveEventArgs> MoveEvent;

        /// <summary>
        /// Generic event handler for a refresh.
        /// </summary>
        event EventHandler<RefreshEventArgs> RefreshEvent;
        #endregion
    }
}

using Sybefen.GraphicSDK;
using System;
using System.Collections.Generic;

namespace GraphicEditor.ViewModel.Brains
{
    /// <summary>
    /// Message hub that relays every event raised by one feedback link to all the other links. The
    /// raising link never receives its own message, which stops messages from echoing back.
    /// </summary>
    public class Brain
    {
        /// <summary>
        /// One lock guards both the list and the relaying. Because of this, links cannot be added
        /// or removed while a message is being forwarded.
        /// </summary>
        private object linkLock = new object();
        List<IFeedback> FeedbackLinks = new List<IFeedback>();

        public Brain()
        {

        }

        /// <summary>
        /// Subscribes to all five events before adding the link. Adding the same link twice would
        /// subscribe it twice and deliver each message to it twice.
        /// </summary>
        public void AddFeedback(IFeedback feedback)
        {
            lock (linkLock)
            {
                feedback.UpdateEvent += HandleUpdate;
                feedback.SelectEvent += HandleSelection;
                feedback.DeleteEvent += HandleDeletion;
                feedback.MoveEvent += HandleMove;
                feedback.RefreshEvent += HandleRefresh;
                FeedbackLinks.Add(feedback);
            }
        }

        public void RemoveFeedback(IFeedback feedback)
        {
            lock (linkLock)
            {
                feedback.UpdateEvent -= HandleUpdate;
                feedback.SelectEvent -= HandleSelection;
                feedback.DeleteEvent -= HandleDeletion;
                feedback.MoveEvent -= HandleMove;
                feedback.RefreshEvent -= HandleRefresh;
                // List.Remove drops only the first occurrence of the link. If the link was never
                // added, nothing happens.
                FeedbackLinks.Remove(feedback);
            }
        }

        /// <summary>
        /// The Brain's lock is held while each link handles the message. A handler that raises a
        /// new message re-enters on the same thread, which Monitor allows, but a handler that waits
        /// on another thread needing this lock would deadlock.
        /// </summary>
        private void HandleUpdate(object sender, UpdateEventArgs e)
        {
            lock (linkLock)
            {
                FeedbackLinks.ForEach(x =>
                    {
                        // Sender is compared by reference, so only the link that raised the
                        // message is skipped.
                        if (x != sender)
                        {
                            x.Update(e);
                        }
                    });
            }
        }

        private void HandleSelection(object sender, SelectEventArgs e)
        {
            lock (linkLock)
            {
                FeedbackLinks.ForEach(x =>
                    {
                        if (x != sender)
                        {
                            x.Select(e);
                        }
                    });
            }
        }

        private void HandleDeletion(object sender, DeleteEventArgs e)
        {
            lock (linkLock)
            {
                FeedbackLinks.ForEach(x =>
                    {
                        if (x != sender)
                        {
                            x.Delete(e);
                        }
                    });
            }
        }

        private void HandleMove(object sender, MoveEventArgs e)
        {
            lock (linkLock)
            {
                FeedbackLinks.ForEach(x =>
                    {
                        if (x != sender)
                        {
                            x.Move(e);
                        }
                    });
            }
        }

        /// <summary>
        /// The refresh arguments carry no data, so the links are called with no parameters.
        /// </summary>
        private void HandleRefresh(object sender, RefreshEventArgs e)
        {
            lock (linkLock)
            {
                FeedbackLinks.ForEach(x =>
                    {
                        if (x != sender)
                        {
                            x.Refresh();
                        }
                    });
            }
        }
    }

    /// <summary>
    /// Custom event arguments for an update message.
    /// </summary>
    public class UpdateEventArgs : EventArgs
    {
        #region Constructors
        public UpdateEventArgs()
        {
            // Intentionally blank.
        }
        #endregion

        #region Properties
        /// <summary>
        /// The graphic to act upon.
        /// </summary>
        public long GraphicId { get; set; }

        /// <summary>
        /// Updating the item with specified ID.
        /// </summary>
        public long Id { get; set; }

        /// <summary>
        /// The type of object to update.
        /// </summary>
        public ObjectType Type { get; set; }

        /// <summary>
        /// The text properties to set in the update.
        /// </summary>
        public ITextObject TextProperties { get; set; }

        /// <summary>
        /// The image properties to set in the update.
        /// </summary>
        public IQuadObject QuadProperties { get; set; }

        /// <summary>
        /// The group properties to set in the update.
        /// </summary>
        public IBaseObject GroupProperties { get; set; }
        #endregion
    }

    /// <summary>
    /// Custom event arguments for a selection message.
    /// </summary>
    public class SelectEventArgs : EventArgs
    {
        #region Constructors
        public SelectEventArgs()
        {
            // Intentionally blank.
        }
        #endregion

        #region Properties
        /// <summary>
        /// The graphic to act upon.
        /// </summary>
        public long GraphicId { get; set; }

        /// <summary>
        /// The items to select as part of this message.
        /// </summary>
        public List<long> SelectedObjects { get; set; }
        #endregion
    }

    /// <summary>
    /// Custom event arguments for a deletion message.
    /// </summary>
    public class DeleteEventArgs : EventArgs
    {
        #region Constructors
        public DeleteEventArgs()
        {
            // Intentionally blank.
        }
        #endregion

        #region Properties
        /// <summary>
        /// The graphic to act upon.
        /// </summary>
        public long GraphicId { get; set; }

        /// <summary>
        /// The IDs of the objects that need to be removed.
        /// </summary>
        public List<long> Ids { get; set; }
        #endregion
    }

    /// <summary>
    /// Custom event arguments for a move message.
    /// </summary>
    public class MoveEventArgs : EventArgs
    {
        #region Constructors
        public MoveEventArgs()
        {
            // Intentionally blank.
        }
        #endregion

        #region Properties
        /// <summary>
        /// The graphic to act upon.
        /// </summary>
        public long GraphicId { get; set; }

        /// <summary>
        /// ID of the item to move.
        /// </summary>
        public long Id { get; set; }

        /// <summary>
        /// New X value to set.
        /// </summary>
        public int X { get; set; }

        /// <summary>
        /// New Y value to set.
        /// </summary>
        public int Y { get; set; }

        /// <summary>
        /// New Z value to set.
        /// </summary>
        public int Z { get; set; }

        /// <summary>
        /// ID of the parent to put the item into.
        /// </summary>
        public long ParentId { get; set; }
        #endregion
    }

    public class RefreshEventArgs : EventArgs
    {
        #region Constructors
        public RefreshEventArgs()
        {
            // Nothing to do.
        }
        #endregion
    }

    /// <summary>
    /// Feedback link that writes every relayed message to the view model's log. It registers with
    /// the Brain when constructed and unregisters when disposed.
    /// </summary>
    public class LogFeedback : IFeedback, IDisposable
    {
        #region Members
        private MainViewModel ViewModel;
        #endregion

        #region Constructors
        public LogFeedback(MainViewModel vm)
        {
            ViewModel = vm;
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
            // The text properties object is formatted through ToString, so what appears in the log
            // depends on that type's ToString.
            string val = string.Format("UPDATE: {0}\n\t{1}", args.Id, args.TextProperties);
            ViewModel.Log(val);
            return true;
        }

        public bool Select(SelectEventArgs args)
        {
            string val = string.Format("SELECT: {0}", string.Join(", ", args.SelectedObjects));
            ViewModel.Log(val);
            return true;
        }

        public bool Delete(DeleteEventArgs args)
        {
            string val = string.Format("DELETE: {0}", string.Join(", ", args.Ids));
            ViewModel.Log(val);
            return true;
        }

        public bool Move(MoveEventArgs args)
        {
            string val = string.Format("MOVE: {0} to ({1},{2})", args.Id, args.X, args.Y);
            ViewModel.Log(val);
            return true;
        }

        public bool Refresh()
        {
            string val = "REFRESH";
            ViewModel.Log(val);
            return true;
        }

        /// <summary>
        /// Raising an event that has no subscribers throws, because the event is invoked without a
        /// null check. The link must already be added to the Brain before it raises anything.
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

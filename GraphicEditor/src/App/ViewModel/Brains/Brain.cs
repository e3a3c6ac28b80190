/*
 * Relays editing events between registered feedback objects. Each IFeedback that is added has its
 * five events wired to the Brain. When one of them raises an event, the Brain calls the matching
 * method on every other registered feedback and skips the sender. One lock guards the list for
 * registration, removal and relaying, so relays from different threads run one at a time. The
 * event argument classes carry the graphic id plus the ids and values of the affected objects, and
 * RefreshEventArgs carries nothing.
 */
using System;
using System.Collections.Generic;
using Sybefen.GraphicSDK;
using System.Linq;
using System.Collections.Concurrent;

namespace GraphicEditor.App.ViewModel.Brains
{
    public class Brain
    {
        /// <summary>
        /// Monitor locks are reentrant, so a feedback that raises another event on the same thread
        /// while handling one gets it relayed without deadlock.
        /// </summary>
        private readonly object linkLock = new object();
        private List<IFeedback> FeedbackLinks = new List<IFeedback>();

        public Brain()
        {
        }

        /// <summary>
        /// Adding the same feedback twice subscribes it twice and lists it twice, so its events are
        /// relayed twice and it receives each relayed event twice; each RemoveFeedback call undoes
        /// one registration.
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
                FeedbackLinks.Remove(feedback);
            }
        }

        private void HandleUpdate(object sender, UpdateEventArgs e)
        {
            lock (linkLock)
            {
                // This runs while the lock is held, so callbacks must not call AddFeedback or
                // RemoveFeedback, because that would change the list being enumerated.
                FeedbackLinks.ForEach(x =>
                {
                    // This is a reference comparison with the sender: with A, B and C registered,
                    // an update raised by B reaches only A and C. The bool results of the
                    // callbacks are ignored.
                    if (x != sender)
                        x.Update(e);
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
                        x.Select(e);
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
                        x.Delete(e);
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
                        x.Move(e);
                });
            }
        }

        private void HandleRefresh(object sender, RefreshEventArgs e)
        {
            lock (linkLock)
            {
                FeedbackLinks.ForEach(x =>
                {
                    // Refresh takes no argument, so the empty RefreshEventArgs is not passed on.
                    if (x != sender)
                        x.Refresh();
                });
            }
        }
    }

    public class UpdateEventArgs : EventArgs
    {
        public long GraphicId { get; set; }
        public long Id { get; set; }
        public ObjectType Type { get; set; }
        public ITextObject TextProperties { get; set; }
        public IQuadObject QuadProperties { get; set; }
        public IBaseObject GroupProperties { get; set; }
    }
    public class SelectEventArgs : EventArgs
    {
        public long GraphicId { get; set; }
        public List<long> SelectedObjects { get; set; }
    }
    public class DeleteEventArgs : EventArgs
    {
        public long GraphicId { get; set; }
        public List<long> Ids { get; set; }
    }
    public class MoveEventArgs : EventArgs
    {
        public long GraphicId { get; set; }
        public long Id { get; set; }
        public int X { get; set; }
        public int Y { get; set; }
        public int Z { get; set; }
        public long ParentId { get; set; }
    }
    public class RefreshEventArgs : EventArgs
    {

    }
}

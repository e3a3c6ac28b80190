// Stand-in for RMUtility.ViewModel.ModelBase (outside library, not available here): base of the
// bindable models. Written from its callers in this repository.
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Threading;

namespace RMUtility.ViewModel
{
    /// <summary>
    /// Raises property-change notifications, runs actions on the UI dispatcher and queues
    /// background work in order.
    /// </summary>
    public abstract class ModelBase : INotifyPropertyChanged
    {
        private readonly object _queueLock = new object();
        private Task _queue;

        /// <summary>
        /// The UI dispatcher that InvokeAction uses. The program sets it before any model is made.
        /// </summary>
        public static Dispatcher Dispatcher { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void NotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Runs the action on the UI dispatcher and waits for it. It runs inline when there is no
        /// dispatcher or when the caller is already on the dispatcher's thread.
        /// </summary>
        public void InvokeAction(Action action)
        {
            RunOnDispatcher(action);
        }

        internal static void RunOnDispatcher(Action action)
        {
            Dispatcher dispatcher = Dispatcher;
            if (dispatcher == null || dispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                // The Delegate overload is the one that Mono's WindowsBase also has.
                dispatcher.Invoke((Delegate)action);
            }
        }

        /// <summary>
        /// Runs the action on a pool thread, after every action queued before it on this model has
        /// finished. A failing action is traced and does not stop the ones after it.
        /// </summary>
        protected void QueueTask(Action action)
        {
            lock (_queueLock)
            {
                Task previous = _queue ?? Task.FromResult(0);
                _queue = previous.ContinueWith(t =>
                {
                    try
                    {
                        action();
                    }
                    catch (Exception ex)
                    {
                        Trace.WriteLine(string.Format("{0}: queued task failed: {1}", GetType().Name, ex));
                    }
                }, TaskScheduler.Default);
            }
        }
    }
}

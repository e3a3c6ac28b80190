// Stand-in for RMUtility.DelegateCommand (outside library, not available here): an ICommand that
// runs a delegate. Written from its callers in this repository.
using System;
using System.Windows.Input;
using RMUtility.ViewModel;

namespace RMUtility
{
    /// <summary>
    /// Runs its delegate on Execute. No caller gives a can-execute test, so the command can always
    /// execute; RaiseCanExecuteChanged still tells bound controls to query it again.
    /// </summary>
    public class DelegateCommand : ICommand
    {
        private readonly Action<object> _execute;

        public DelegateCommand(Action<object> execute)
        {
            _execute = execute;
        }

        /// <summary>
        /// Every caller passes false for the flag, and none shows what true would change, so the
        /// command behaves as the one-argument form.
        /// </summary>
        public DelegateCommand(Action<object> execute, bool flag)
            : this(execute)
        {
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            _execute(parameter);
        }

        /// <summary>
        /// Raised on the UI dispatcher, where bound controls listen.
        /// </summary>
        public void RaiseCanExecuteChanged()
        {
            ModelBase.RunOnDispatcher(() => CanExecuteChanged?.Invoke(this, EventArgs.Empty));
        }
    }
}

// Stand-in for RMUtility.ViewModel.UndoModelBase (outside library, not available here): a model
// that keeps an undo history. Written from its callers in this repository.
using System.Collections.ObjectModel;

namespace RMUtility.ViewModel
{
    /// <summary>
    /// Track records a step that the caller applies itself; Undo and Redo replay the last step
    /// and move it to the other stack. The last entry of each stack is its top.
    /// </summary>
    public abstract class UndoModelBase : ModelBase
    {
        protected UndoModelBase()
        {
            UndoStack = new ObservableCollection<UndoAction>();
            RedoStack = new ObservableCollection<UndoAction>();
            UndoStack.CollectionChanged += (s, e) => NotifyPropertyChanged("CanUndo");
            RedoStack.CollectionChanged += (s, e) => NotifyPropertyChanged("CanRedo");
        }

        public ObservableCollection<UndoAction> UndoStack { get; private set; }

        public ObservableCollection<UndoAction> RedoStack { get; private set; }

        public bool CanUndo
        {
            get { return UndoStack.Count > 0; }
        }

        public bool CanRedo
        {
            get { return RedoStack.Count > 0; }
        }

        /// <summary>
        /// Records the step without running it. A new step makes the redo history void.
        /// </summary>
        public void Track(UndoAction action)
        {
            UndoStack.Add(action);
            RedoStack.Clear();
        }

        public void Undo()
        {
            if (UndoStack.Count == 0)
            {
                return;
            }
            UndoAction action = UndoStack[UndoStack.Count - 1];
            UndoStack.RemoveAt(UndoStack.Count - 1);
            action.DoUndo?.Invoke();
            RedoStack.Add(action);
        }

        public void Redo()
        {
            if (RedoStack.Count == 0)
            {
                return;
            }
            UndoAction action = RedoStack[RedoStack.Count - 1];
            RedoStack.RemoveAt(RedoStack.Count - 1);
            action.DoRedo?.Invoke();
            UndoStack.Add(action);
        }
    }
}

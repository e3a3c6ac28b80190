/*
 * An undo action that stores a context object and wraps caller-supplied undo and redo callbacks.
 * Each callback receives the action itself, so it can read Context.
 */
using RMUtility.ViewModel;
using System;

namespace GraphicEditor.ViewModel.Undo
{
    /// <seealso cref="RMUtility.ViewModel.UndoAction" />
    class ObjectListUndoAction : RMUtility.ViewModel.UndoAction
    {
        /// <summary>
        /// Declared dynamic, so members used on it are resolved at run time.
        /// </summary>
        public dynamic Context { get; private set; }

        public ObjectListUndoAction(string name, string description, object context, Action<ObjectListUndoAction> undo, Action<ObjectListUndoAction> redo) : base(name, description)
        {
            Context = context;

            DoUndo = () =>
            {
                // A null callback makes the step do nothing.
                undo?.Invoke(this);
            };

            DoRedo = () =>
            {
                redo?.Invoke(this);
            };
        }
    }
}

// Stand-in for RMUtility.ViewModel.UndoAction (outside library, not available here): one entry of
// an undo history. Written from its callers in this repository.
using System;

namespace RMUtility.ViewModel
{
    /// <summary>
    /// A named, described step with the callbacks that undo and redo it. A null callback does
    /// nothing.
    /// </summary>
    public abstract class UndoAction
    {
        protected UndoAction(string name, string description)
            : this(name, description, null, null)
        {
        }

        protected UndoAction(string name, string description, Action undo, Action redo)
        {
            Name = name;
            Description = description;
            DoUndo = undo;
            DoRedo = redo;
        }

        public string Name { get; private set; }

        public string Description { get; private set; }

        public Action DoUndo { get; protected set; }

        public Action DoRedo { get; protected set; }
    }
}

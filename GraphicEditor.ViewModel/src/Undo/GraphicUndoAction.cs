/*
 * Undo step for a change to a graphic, holding the graphic's id, its project name and a caller
 * context rather than the model itself.
 */
using RMUtility.ViewModel;
using System;

namespace GraphicEditor.ViewModel.Undo
{
    public class GraphicUndoAction : UndoAction
    {
        #region Constructors
        public GraphicUndoAction(string name, string description, GraphicModel obj, object context, Action<GraphicUndoAction> undo, Action<GraphicUndoAction> redo)
            : base(name, description, null, null)
        {
            GraphicId = obj.Id;
            ProjectName = obj.Project.Name;
            Context = context;

            // The base receives no actions. DoUndo and DoRedo are set here to wrappers that pass
            // this action to the callbacks, and a null callback makes that step do nothing.
            DoUndo = () =>
            {
                if (undo != null)
                {
                    undo(this);
                }
            };

            DoRedo = () =>
            {
                if (redo != null)
                {
                    redo(this);
                }
            };
        }
        #endregion

        #region Properties
        public string ProjectName { get; private set; }
        public long GraphicId { get; private set; }
        public object Context { get; private set; }
        #endregion
    }
}

using Sybefen.GraphicSDK;
using RMUtility.ViewModel;
using System;

namespace GraphicEditor.App.ViewModel.Undo
{
    /// <summary>
    /// Undo entry for a change to a single object, identified by its object and graphic ids and its
    /// project name. The callbacks receive this action so they can find the live object again by those.
    /// </summary>
    public class ObjectUndoAction : UndoAction
    {
        #region Constructors
        public ObjectUndoAction(string name, string description, IBaseObject obj, object context, Action<ObjectUndoAction> undo, Action<ObjectUndoAction> redo)
            : base(name, description, null, null)
        {
            ObjectId = obj.Id;
            GraphicId = obj.Graphic.Id;
            ProjectName = obj.Graphic.Project.Name;
            Context = context;

            // Undo and redo delegates may be null. In that case the action does nothing instead of
            // throwing.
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
        public long ObjectId { get; private set; }
        public dynamic Context { get; private set; }
        #endregion
    }
}

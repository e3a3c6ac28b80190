/*
 * Defines a group object that adds nothing to BaseObjectModel except constructors that pass
 * through to the base and a Clone whose copy stays a GroupModel.
 */
namespace GraphicEditor.ViewModel
{
    public class GroupModel : BaseObjectModel
    {
        #region Constructors
        public GroupModel(GraphicModel graphic, Sybefen.GraphicSDK.Serialization.BaseObject obj) : base(graphic, obj)
        {
        }
        public GroupModel(GraphicModel graphic) : base(graphic)
        {
        }
        protected GroupModel(BaseObjectModel source, GraphicModel graphic) : base(source, graphic)
        {
        }
        #endregion

        #region Methods
        public override BaseObjectModel Clone(GraphicModel graphic)
        {
            return new GroupModel(this, graphic);
        }
        #endregion
    }
}

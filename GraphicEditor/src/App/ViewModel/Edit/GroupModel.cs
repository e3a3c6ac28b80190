/*
 * Group object that adds no data to BaseObjectModel; every constructor marks the instance
 * initialized once base setup is done, and Clone copies it through the protected constructor.
 */
using Sybefen.GraphicSDK.Serialization;

namespace GraphicEditor.App.ViewModel.Edit
{
	public class GroupModel : BaseObjectModel
	{
		public GroupModel(GraphicModel graphic, BaseObject obj)
			: base(graphic, obj)
		{
			_Initialized = true;
		}

		public GroupModel(GraphicModel graphic)
			: base(graphic)
		{
			_Initialized = true;
		}

		protected GroupModel(BaseObjectModel source, GraphicModel graphic)
			: base(source, graphic)
		{
			_Initialized = true;
		}

		public override BaseObjectModel Clone(GraphicModel graphic)
		{
			_Initialized = true;
			return new GroupModel(this, graphic);
		}
	}
}

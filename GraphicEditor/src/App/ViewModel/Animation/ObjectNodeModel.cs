/*
 * Wraps one object's animated entry so it can be shown as a tree node, reading its name, type and
 * channels straight from that entry. When an animation is given, the entry is found by object
 * reference or created and added. Without an animation, a new entry is created and stored nowhere
 * else.
 */
using Sybefen.GraphicSDK;
using GraphicEditor.App.ViewModel.Edit;
using RMUtility.ViewModel;
using System.Collections.ObjectModel;
using System.Linq;

namespace GraphicEditor.App.ViewModel.Animation
{
    public class ObjectNodeModel : ModelBase
    {
        public ObjectNodeModel(BaseObjectModel obj, AnimationModel animation = null)
        {
            AnimatedObject = animation?.AnimatedObjectModels.FirstOrDefault(x => x.Object == obj);

            if (AnimatedObject == null)
            {
                AnimatedObject = new AnimatedObjectModel(obj);
                animation?.AnimatedObjectModels.Add(AnimatedObject);
            }
        }

        public AnimatedObjectModel AnimatedObject { get; private set; }
        /// <summary>
        /// Name and Type are read through on every get, so they follow the object's current values.
        /// </summary>
        public string Name { get { return AnimatedObject.Object.Name; } }
        public ObjectType Type { get { return AnimatedObject.Object.Type; } }
        public ObservableCollection<AnimatedChannelModel> Channels { get { return AnimatedObject.AnimatedChannelModels; } }
    }
}

using System.Collections.ObjectModel;
using System.Linq;
using Sybefen.GraphicSDK;
using RMUtility.ViewModel;

namespace GraphicEditor.ViewModel.Animation
{
    /// <summary>
    /// Tree node for one object in an animation, exposing its name, type and animated channels.
    /// </summary>
    public class ObjectNodeModel : ModelBase
    {
        public ObjectNodeModel(BaseObjectModel obj, AnimationModel animation = null)
        {
            // Reuses the object's entry in the animation or creates and registers one, so each
            // object has one entry per animation. Without an animation the entry is only created.
            AnimatedObject = animation?.AnimatedObjectModels.FirstOrDefault(x => x.Object == obj);
            if (AnimatedObject == null)
            {
                AnimatedObject = new AnimatedObjectModel(obj);
                animation?.AnimatedObjectModels.Add(AnimatedObject);
            }
        }

        public AnimatedObjectModel AnimatedObject { get; private set; }

        #region Children

        public string Name => AnimatedObject.Object.Name;

        public ObjectType Type => AnimatedObject.Object.Type;
        
        /// <summary>
        /// This is the animated object's own collection, not a copy, so changes show up here.
        /// </summary>
        public ObservableCollection<AnimatedChannelModel> Channels => AnimatedObject.AnimatedChannelModels;

        #endregion
    }
}

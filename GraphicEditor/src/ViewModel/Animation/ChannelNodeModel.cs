/*
 * Builds a tree node for one channel of one object in an animation, labelled with the object and
 * channel names. The constructor makes sure the animation has an entry for the object. Two
 * commands let bound views add, update or remove keyframes in the node's own list, matched by
 * exact time.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using RMUtility;
using RMUtility.ViewModel;

namespace GraphicEditor.ViewModel.Animation
{
    public class ChannelNodeModel : ModelBase
    {
        #region Constructors

        public ChannelNodeModel(
            AnimationModel animation,
            BaseObjectModel obj,
            Sybefen.GraphicSDK.AnimationChannel channel,
            Action onAnimatedChanged)
        {
            // The label is the object's name, then a dot, then the channel's description.
            Name = obj.Name + "." + channel.GetDescription();

            Animation = animation;
            Object = obj;
            OnAnimatedChanged = onAnimatedChanged;
            Keyframes = new ObservableCollection<KeyFrameModel>();
            // Reuses the object's existing entry in the animation and creates and registers a new
            // one only when none is found.
            AnimatedObject = animation.AnimatedObjects.FirstOrDefault(x => x.Object == obj) as AnimatedObjectModel;
            if (AnimatedObject == null)
            {
                AnimatedObject =
                    new AnimatedObjectModel(obj);
                animation.AnimatedObjectModels.Add(AnimatedObject);
            }

            AddKeyframeCommand = new DelegateCommand(x =>
            {
                // The parameter must be an object array with the time at index 0 and the value at
                // index 1, both boxed doubles; a null parameter does nothing.
                var timeAndValue = (object[]) x;
                if (timeAndValue == null) return;
                var time = (double) timeAndValue[0];
                var value = (double) timeAndValue[1];
                AddKeyframe(time, value);
            });
            RemoveKeyframeCommand = new DelegateCommand(x => RemoveKeyframe((double) x));
        }

        #endregion

        public AnimationModel Animation { get; private set; }

        public BaseObjectModel Object { get; private set; }

        public Action OnAnimatedChanged { get; private set; }

        public AnimatedObjectModel AnimatedObject { get; private set; }

        public string Name { get; private set; }

        #region Keyframes

        public ObservableCollection<KeyFrameModel> Keyframes { get; private set; }

        private void AddKeyframe(double time, double value)
        {
            // Times match only when exactly equal: with a keyframe at 1.0, adding (1.0, 5) sets
            // its value to 5, while adding (1.5, 5) appends a new keyframe at the end without
            // sorting.
            var keyFrame = Keyframes.FirstOrDefault(x => x.Time == time);
            if (keyFrame == null)
                Keyframes.Add(new KeyFrameModel(time, value));
            else
                keyFrame.Value = value;
        }

        private void RemoveKeyframe(double time)
        {
            // Only the first keyframe at that exact time is removed; a time with no keyframe is
            // ignored.
            var keyFrame = Keyframes.FirstOrDefault(x => x.Time == time);
            if (keyFrame != null)
                Keyframes.Remove(keyFrame);
        }

        #endregion

        #region Commands

        public ICommand AddKeyframeCommand { get; set; }

        public ICommand RemoveKeyframeCommand { get; set; }

        #endregion
    }
}

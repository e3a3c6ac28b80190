/*
 * Builds a tree node for one animation channel of one object. Its name is the object name and the
 * channel description joined by a dot. The constructor looks up the object's animated entry in the
 * animation and, if there is none, creates one and adds it. It then wires two commands that add or
 * remove keyframes keyed by time. Keyframes are unique by exact time, so adding at a time that
 * already has a keyframe overwrites that keyframe's value.
 */
using Sybefen.GraphicSDK;
using GraphicEditor.App.ViewModel.Edit;
using RMUtility;
using RMUtility.ViewModel;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

namespace GraphicEditor.App.ViewModel.Animation
{
    public class ChannelNodeModel : ModelBase
    {
        public ChannelNodeModel(AnimationModel animation, BaseObjectModel obj, AnimationChannel channel, Action onAnimatedChanged)
        {
            Name = obj.Name + "." + channel.GetDescription();
            Animation = animation;
            Object = obj;
            OnAnimatedChanged = onAnimatedChanged;
            Keyframes = new ObservableCollection<KeyFrameModel>();
            AnimatedObject = animation.AnimatedObjects.FirstOrDefault(x => x.Object == obj) as AnimatedObjectModel;

            if (AnimatedObject == null)
            {
                AnimatedObject = new AnimatedObjectModel(obj);
                animation.AnimatedObjectModels.Add(AnimatedObject);
            }

            // The parameter must be an object array whose first two items are boxed doubles, time
            // and then value. A null parameter does nothing, and any other shape throws at the
            // casts.
            AddKeyframeCommand = new DelegateCommand(x =>
            {
                object[] values = (object[])x;

                if (values != null)
                {
                    double time = (double)values[0];
                    double value = (double)values[1];

                    AddKeyframe(time, value);
                }
            });
            // The parameter must be a boxed double holding the time of the keyframe to remove.
            RemoveKeyframeCommand = new DelegateCommand(x =>
            {
                RemoveKeyframe((double)x);
            });
        }

        public AnimationModel Animation { get; private set; }
        public BaseObjectModel Object { get; private set; }
        public Action OnAnimatedChanged { get; private set; }
        public AnimatedObjectModel AnimatedObject { get; private set; }
        public string Name { get; private set; }
        public ObservableCollection<KeyFrameModel> Keyframes { get; private set; }
        public ICommand AddKeyframeCommand { get; set; }
        public ICommand RemoveKeyframeCommand { get; set; }

        private void AddKeyframe(double time, double value)
        {
            // Times are matched by exact double equality. For example, adding (2.0, 5) and then
            // (2.0, 7) leaves one keyframe at 2.0 with value 7, while 2.0000001 would get its own
            // keyframe.
            KeyFrameModel keyframe = Keyframes.FirstOrDefault(x => x.Time == time);

            if (keyframe == null)
            {
                Keyframes.Add(new KeyFrameModel(time, value));
            }
            else
            {
                keyframe.Value = value;
            }
        }

        private void RemoveKeyframe(double time)
        {
            // Asking to remove a time that has no keyframe leaves the list unchanged.
            KeyFrameModel keyframe = Keyframes.FirstOrDefault(x => x.Time == time);

            if (keyframe != null)
            {
                Keyframes.Remove(keyframe);
            }
        }
    }
}

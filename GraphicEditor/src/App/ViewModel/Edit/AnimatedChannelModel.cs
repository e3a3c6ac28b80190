/*
 * Wraps one animation channel of an object for editing, holding an enabled flag, the channel kind
 * and an observable list of key frames. It can be built empty for a channel, loaded from
 * serialized channel data, or copied from another model through Clone. For the IsVisible channel,
 * values are multiplied by 100 on load and divided by 100 when read back through KeyFrames, so the
 * editor and the serialized form use different scales. Changes inside the key frame list and to
 * the list itself are re-raised as property-change notifications of this model.
 */
using Sybefen.GraphicSDK;
using RMUtility;
using RMUtility.Collections;
using RMUtility.ViewModel;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

namespace GraphicEditor.App.ViewModel.Edit
{
    public class AnimatedChannelModel : ModelBase, IAnimatedChannel
    {
        /// <summary>
        /// Owner of the channel; only its Name is read, as the prefix of this channel's Name.
        /// </summary>
        private readonly IBaseObject BaseObject;
        private bool _IsEnabled;
        private AnimationChannel _Channel;
        private ObservableItemCollection<KeyFrameModel> _KeyFrameModels;

        public AnimatedChannelModel(IBaseObject baseObject, AnimationChannel channel)
        {
            BaseObject = baseObject;
            IsEnabled = false;
            Channel = channel;
            // Assigned through the property so the change handlers are attached to the new
            // collection.
            KeyFrameModels = new ObservableItemCollection<KeyFrameModel>();
        }

        public AnimatedChannelModel(IBaseObject baseObject, Sybefen.GraphicSDK.Serialization.AnimatedChannel data)
        {
            BaseObject = baseObject;
            IsEnabled = data.IsEnabled;
            Channel = data.Channel;
            KeyFrameModels = new ObservableItemCollection<KeyFrameModel>();
            // IsVisible values are scaled up on load, e.g. a stored 0.5 becomes 50; KeyFrames
            // divides by 100 again, giving back 0.5.
            KeyFrameModels.AddRange(Channel == AnimationChannel.IsVisible
                ? data.KeyFrames.Select(x => new KeyFrameModel(x.Time, x.Value * 100))
                : data.KeyFrames.Select(x => new KeyFrameModel(x.Time, x.Value)));
        }

        protected AnimatedChannelModel(IBaseObject baseObject, AnimatedChannelModel source)
        {
            BaseObject = baseObject;
            IsEnabled = source.IsEnabled;
            Channel = source.Channel;
            KeyFrameModels = new ObservableItemCollection<KeyFrameModel>();
            // A new collection of new KeyFrameModel instances, so adding or removing frames in the
            // copy does not change the source's list.
            KeyFrameModels.AddRange(source.KeyFrameModels.Select(x => new KeyFrameModel(x)));
        }

        private void KeyFrameModelOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Forwards a key frame change as "<sender text>.<property>", where the sender text is
            // the key frame's ToString result.
            NotifyPropertyChanged(string.Format("{0}.{1}", sender, e.PropertyName));
        }

        private void KeyFrameModelsOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Adds, removes and resets of the list are reported as "<collection text>.<action>".
            NotifyPropertyChanged(string.Format("{0}.{1}", sender, e.Action));
        }

        public string Name
        {
            get
            {
                // The object name plus the channel's description text, e.g. "<object
                // name>.<description>".
                return string.Format("{0}.{1}", BaseObject.Name, Channel.GetDescription());
            }
        }

        public bool IsEnabled
        {
            get
            {
                return _IsEnabled;
            }
            set
            {
                if (_IsEnabled == value)
                {
                    return;
                }
                _IsEnabled = value;
                NotifyPropertyChanged("IsEnabled");
            }
        }

        public AnimationChannel Channel
        {
            get
            {
                return _Channel;
            }
            set
            {
                if (_Channel == value)
                {
                    return;
                }
                _Channel = value;
                NotifyPropertyChanged("Channel");
            }
        }

        public ObservableItemCollection<KeyFrameModel> KeyFrameModels
        {
            get
            {
                return _KeyFrameModels;
            }
            set
            {
                if (_KeyFrameModels == value)
                {
                    return;
                }
                // Handlers are removed from the old collection so it no longer raises
                // notifications on this model once replaced.
                if (_KeyFrameModels != null)
                {
                    _KeyFrameModels.ItemPropertyChanged -= KeyFrameModelOnPropertyChanged;
                    _KeyFrameModels.CollectionChanged -= KeyFrameModelsOnCollectionChanged;
                }
                _KeyFrameModels = value;
                _KeyFrameModels.ItemPropertyChanged += KeyFrameModelOnPropertyChanged;
                _KeyFrameModels.CollectionChanged += KeyFrameModelsOnCollectionChanged;
                NotifyPropertyChanged("KeyFrameModels");
            }
        }

        public IEnumerable<IKeyFrame> KeyFrames
        {
            get 
            {
                // For IsVisible, new frames with values divided by 100 are built on each read, so
                // edits to them do not reach KeyFrameModels; other channels return the live
                // collection.
                return Channel == AnimationChannel.IsVisible
                    ? KeyFrameModels.Select(x => new KeyFrameModel(x.Time, x.Value / 100)).Cast<IKeyFrame>()
                    : KeyFrameModels;
            }
        }

        public AnimatedChannelModel Clone(BaseObjectModel obj)
        {
            // The clone is bound to obj, so its Name uses the new object's name.
            return new AnimatedChannelModel(obj, this);
        }
    }
}

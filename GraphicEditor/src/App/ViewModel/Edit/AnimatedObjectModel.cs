/*
 * Groups the animation channel models of one graphic object and exposes them as its
 * IAnimatedObject channels. Loading from serialized data first adds the channels found in the
 * data, then adds an empty channel model for each AnimationChannel value still missing; a fresh
 * model gets one channel per enum value. Cloning copies every channel onto a new owning object.
 * Notifications from the channel models and the channel list are forwarded as property changes of
 * this model.
 */
using Sybefen.GraphicSDK;
using RMUtility;
using RMUtility.Collections;
using RMUtility.ViewModel;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;


namespace GraphicEditor.App.ViewModel.Edit
{

    public class AnimatedObjectModel : ModelBase, IAnimatedObject
    {
        private BaseObjectModel _baseObjectModel;
        private ObservableItemCollection<AnimatedChannelModel> _animatedChannelModels;

        public AnimatedObjectModel(BaseObjectModel obj, Sybefen.GraphicSDK.Serialization.AnimatedObject data)
        {
            BaseObjectModel = obj;
            AnimatedChannelModels = new ObservableItemCollection<AnimatedChannelModel>();
            // With no owning object the model keeps an empty channel list and the serialized data
            // is not read.
            if (BaseObjectModel == null)
            {
                return;
            }
            foreach (var item in data.AnimatedChannels)
            {
                AnimatedChannelModels.Add(new AnimatedChannelModel(obj, item));
            }
            // Fills gaps, e.g. data holding only one channel gets a disabled, frameless model
            // added for every other enum value; channels repeated in the data are kept as loaded.
            foreach (var channel in Enum.GetValues(typeof(AnimationChannel)))
            {
                // The enum value arrives boxed, and Equals compares it with the model's channel by
                // value.
                if (AnimatedChannelModels.FirstOrDefault(x => x.Channel.Equals(channel)) == null)
                {
                    AnimatedChannelModels.Add(new AnimatedChannelModel(obj, (AnimationChannel)channel));
                }
            }
        }

        public AnimatedObjectModel(BaseObjectModel obj)
        {
            BaseObjectModel = obj;
            AnimatedChannelModels = new ObservableItemCollection<AnimatedChannelModel>();
       
            // Unlike the data constructor, this one has no null check and always adds a model for
            // every enum value.
            foreach (var channel in Enum.GetValues(typeof(AnimationChannel)))
            {
                AnimatedChannelModels.Add(new AnimatedChannelModel(obj, (AnimationChannel)channel));
            }
        }

        protected AnimatedObjectModel(AnimatedObjectModel source, BaseObjectModel obj)
        {
            BaseObjectModel = obj;
            AnimatedChannelModels = new ObservableItemCollection<AnimatedChannelModel>();
            // Each channel is cloned with obj, so channel names follow the new object rather than
            // the source's.
            AnimatedChannelModels.AddRange(source.AnimatedChannelModels.Select(x => x.Clone(obj)));
        }


        private void AnimatedChannelModelOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Channel changes are forwarded as "<sender text>.<property>".
            NotifyPropertyChanged(string.Format("{0}.{1}", sender, e.PropertyName));
        }

        private void AnimatedChannelModelsOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            NotifyPropertyChanged(string.Format("{0}.{1}", sender, e.Action));
        }


        public BaseObjectModel BaseObjectModel
        {
            get
            {
                return _baseObjectModel;
            }
            set
            {
                if (_baseObjectModel == value)
                {
                    return;
                }

                _baseObjectModel = value;
                NotifyPropertyChanged("BaseObjectModel");
            }
        }

        public IBaseObject Object
        {
            // The same object as BaseObjectModel, seen through the IBaseObject interface.
            get { return BaseObjectModel; }
        }



        public ObservableItemCollection<AnimatedChannelModel> AnimatedChannelModels
        {
            get
            {
                return _animatedChannelModels;
            }
            set
            {
                if (_animatedChannelModels == value)
                {
                    return;
                }
                // The old list is detached so it stops raising notifications here after
                // replacement.
                if (_animatedChannelModels != null)
                {
                    _animatedChannelModels.ItemPropertyChanged -= AnimatedChannelModelOnPropertyChanged;
                    _animatedChannelModels.CollectionChanged -= AnimatedChannelModelsOnCollectionChanged;
                }
                _animatedChannelModels = value;
                _animatedChannelModels.ItemPropertyChanged += AnimatedChannelModelOnPropertyChanged;
                _animatedChannelModels.CollectionChanged += AnimatedChannelModelsOnCollectionChanged;
                NotifyPropertyChanged("AnimatedChannelModels");
            }
        }

        public IEnumerable<IAnimatedChannel> Channels
        {
            // Returns the live collection, so later additions show through this view.
            get { return AnimatedChannelModels; }
        }

        public AnimatedObjectModel Clone(BaseObjectModel obj)
        {
            return new AnimatedObjectModel(this, obj);
        }
    }
}

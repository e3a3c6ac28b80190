/*
 * Drives the timeline editor. Selecting a timeline selects its first animation. Selecting an
 * animation makes sure every object of the timeline's graphic has an animated entry, rebinds the
 * two filtered views, and subscribes to changes on the animation's channels. The object view keeps
 * names that contain FilterText, ignoring case, and the channel view keeps only enabled channels.
 * Commands add and remove animations on the selected timeline and keyframes on the selected
 * channel.
 */
using Sybefen.GraphicSDK;
using GraphicEditor.App.ViewModel.Edit;
using RMUtility.ViewModel;
using System;
using System.Linq;
using System.Windows.Data;
using System.Windows.Input;

namespace GraphicEditor.App.ViewModel.Animation
{
    class TimelineEditorViewModel : ModelBase
    {
        private GraphicModel _Graphic;
        private TimelineModel _SelectedTimeline;
        private AnimationModel _SelectedAnimation;
        private AnimatedChannelModel _SelectedChannel;
        private KeyFrameModel _SelectedKeyFrame;
        private CollectionViewSource _FilteredObjects;
        private CollectionViewSource _FilteredChannels;
        private string _FilterText;

        public TimelineEditorViewModel()
        {
            // Commands that take a parameter cast it with as, so an argument of the wrong type
            // arrives as null.
            AddAnimationCommand = new RMUtility.DelegateCommand(x => DoAddAnimation());
            RemoveAnimationCommand = new RMUtility.DelegateCommand(x => DoRemoveAnimation(x as AnimationModel));
            AddKeyFrameCommand = new RMUtility.DelegateCommand(x => DoAddKeyFrame());
            RemoveKeyFrameCommand = new RMUtility.DelegateCommand(x => DoRemoveKeyFrame(x as KeyFrameModel));
            FilteredObjects = new CollectionViewSource();
            FilteredObjects.Filter += FilteredObjectsFilter;
            FilteredChannels = new CollectionViewSource();
            FilteredChannels.Filter += FilteredChannelsFilter;
        }

        public GraphicModel Graphic
        {
            get { return _Graphic; }
            set { _Graphic = value; NotifyPropertyChanged("Graphic"); }
        }

        public TimelineModel SelectedTimeline
        {
            get { return _SelectedTimeline; }
            // Setting a timeline cascades into SelectedAnimation, which in turn rebuilds both
            // filtered views.
            set { _SelectedTimeline = value; NotifyPropertyChanged("SelectedTimeline"); UpdateCurrent(value); }
        }

        public AnimationModel SelectedAnimation
        {
            get { return _SelectedAnimation; }
            // Setting a non-null animation requires SelectedTimeline to be set, because
            // UpdateCurrent reads that timeline's graphic.
            set { _SelectedAnimation = value; NotifyPropertyChanged("SelectedAnimation"); UpdateCurrent(value); }
        }

        public AnimatedChannelModel SelectedChannel
        {
            get { return _SelectedChannel; }
            set { _SelectedChannel = value; NotifyPropertyChanged("SelectedChannel"); }
        }

        public KeyFrameModel SelectedKeyFrame
        {
            get { return _SelectedKeyFrame; }
            set { _SelectedKeyFrame = value; NotifyPropertyChanged("SelectedKeyFrame"); }
        }

        public CollectionViewSource FilteredObjects
        {
            get { return _FilteredObjects; }
            set { _FilteredObjects = value; NotifyPropertyChanged("FilteredObjects"); }
        }

        public CollectionViewSource FilteredChannels
        {
            get { return _FilteredChannels; }
            set { _FilteredChannels = value; NotifyPropertyChanged("FilteredChannels"); }
        }

        public string FilterText
        {
            get { return _FilterText; }
            // Only the object view is refreshed, because the channel filter does not read
            // FilterText.
            set { _FilterText = value; NotifyPropertyChanged("FilterText"); FilteredObjects.View?.Refresh(); }
        }

        /// <summary>
        /// Items that are not animated objects are rejected, and a blank filter accepts everything
        /// else. Otherwise both strings are upper-cased for a substring test, so the filter "box"
        /// keeps "MyBox". An object with a blank name is rejected whenever the filter is not blank.
        /// </summary>
        private void FilteredObjectsFilter(object sender, FilterEventArgs e)
        {
            AnimatedObjectModel item = e.Item as AnimatedObjectModel;

            if (item == null)
            {
                e.Accepted = false;
                return;
            }

            if (string.IsNullOrWhiteSpace(FilterText))
            {
                e.Accepted = true;
                return;
            }

            if (!string.IsNullOrWhiteSpace(item.Object.Name) && item.Object.Name.ToUpper().Contains(FilterText.ToUpper()))
            {
                e.Accepted = true;
                return;
            }

            e.Accepted = false;
        }

        private static void FilteredChannelsFilter(object sender, FilterEventArgs e)
        {
            AnimatedChannelModel item = e.Item as AnimatedChannelModel;

            // Non-channel items and disabled channels are hidden.
            e.Accepted = item != null ? item.IsEnabled : false;
        }

        private void RefreshFilteredObjects()
        {
            // A null animation leaves the object view with no source, which clears it.
            FilteredObjects.Source = SelectedAnimation?.AnimatedObjectModels;
            FilteredObjects.View?.Refresh();
        }

        private void RefreshFilteredChannels()
        {
            // Only the source is swapped here. Later reruns of the filter come from
            // ChannelPropertyChanged.
            FilteredChannels.Source = SelectedAnimation?.AnimatedChannelModels;
        }

        private void UpdateCurrent(ITimeline timeline)
        {
            // Clearing the timeline clears the animation, and that empties both views through the
            // other overload.
            if (timeline == null)
            {
                SelectedAnimation = null;
                return;
            }

            // Selects the timeline's first animation, or null when it has none.
            SelectedAnimation = timeline.Animations.FirstOrDefault() as AnimationModel;
        }

        private void UpdateCurrent(AnimationModel animation)
        {
            if (animation != null)
            {
                // Every object of the graphic that has no entry yet gets one, so the object view
                // lists the whole graphic.
                foreach (BaseObjectModel obj in SelectedTimeline.Graphic.BaseObjectModels)
                {
                    AnimatedObjectModel aom = animation.AnimatedObjectModels.FirstOrDefault(x => x.Object == obj);

                    if (aom == null)
                    {
                        aom = new AnimatedObjectModel(obj);
                        animation.AnimatedObjectModels.Add(aom);
                    }

                    SelectedChannel = aom.AnimatedChannelModels.FirstOrDefault();
                }
                foreach (AnimatedChannelModel chan in animation.AnimatedChannelModels)
                {
                    // Any channel property change, such as toggling IsEnabled, re-runs the channel
                    // filter. The handler is removed first, so selecting the animation again does
                    // not add it twice.
                    chan.PropertyChanged -= ChannelPropertyChanged;
                    chan.PropertyChanged += ChannelPropertyChanged;
                }
            }
            // Both views are rebound even when the animation is null.
            RefreshFilteredObjects();
            RefreshFilteredChannels();
        }

        private void ChannelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            FilteredChannels.View?.Refresh();
        }

        public ICommand AddAnimationCommand { get; set; }
        public ICommand RemoveAnimationCommand { get; set; }
        public ICommand AddObjectCommand { get; set; }
        public ICommand RemoveObjectCommand { get; set; }
        public ICommand AddKeyFrameCommand { get; set; }
        public ICommand RemoveKeyFrameCommand { get; set; }

        private void DoAddAnimation()
        {
            if (SelectedTimeline == null)
            {
                return;
            }

            SelectedTimeline.AnimationModels.Add(new AnimationModel(SelectedTimeline));

            // A new animation is selected automatically only when it is the first on the timeline;
            // otherwise the current selection stays.
            if (SelectedTimeline.AnimationModels.Count == 1)
            {
                SelectedAnimation = SelectedTimeline.Animations.First() as AnimationModel;
            }
        }

        private void DoRemoveAnimation(AnimationModel animation)
        {
            TimelineModel timeline = SelectedTimeline;

            if (timeline == null)
            {
                return;
            }

            timeline.AnimationModels.Remove(animation);
            // A removed selected animation gives way to the timeline's first one, or none.
            if (animation == SelectedAnimation)
            {
                UpdateCurrent(timeline);
            }
        }

        private void DoAddKeyFrame()
        {
            if (SelectedChannel == null)
            {
                return;
            }

            // The new keyframe goes one time unit after the latest one and copies its value. For
            // example, keyframes at times 0 and 3, the latter with value 10, give a new keyframe
            // at 4 with value 10. An empty channel gets a default keyframe.
            KeyFrameModel last = SelectedChannel.KeyFrameModels.OrderBy(x => x.Time).LastOrDefault();

            SelectedChannel.KeyFrameModels.Add(last == null ? new KeyFrameModel() : new KeyFrameModel(last.Time + 1, last.Value));
        }

        private void DoRemoveKeyFrame(KeyFrameModel keyFrame)
        {
            AnimatedChannelModel channel = SelectedChannel;

            if (channel == null)
            {
                return;
            }

            // The keyframe is removed from the selected channel, and a keyframe not in that
            // channel leaves the list unchanged.
            channel.KeyFrameModels.Remove(keyFrame);
        }
    }
}

/*
 * Drives the timeline editor, where selection flows from timeline to animation to channel and
 * keyframe, and each step resets the next one. Selecting a timeline selects its first animation.
 * Selecting an animation gives every object of the graphic an entry in it, hooks its channels'
 * change notifications and points both filtered views at its collections. The object view is
 * filtered by a case-insensitive name search and the channel view by each channel's enabled flag.
 * Commands add and remove animations and keyframes on the current selection.
 */
using System.Linq;
using System.Windows.Data;
using System.Windows.Input;
using Sybefen.GraphicSDK;
using RMUtility;
using RMUtility.ViewModel;

namespace GraphicEditor.ViewModel.Animation
{
    internal class TimelineEditorViewModel : ModelBase
    {
        #region Constructors

        public TimelineEditorViewModel()
        {
            AddAnimationCommand = new DelegateCommand(x => DoAddAnimation());
            RemoveAnimationCommand = new DelegateCommand(x => DoRemoveAnimation(x as AnimationModel));
            AddKeyFrameCommand = new DelegateCommand(x => DoAddKeyFrame());
            RemoveKeyFrameCommand = new DelegateCommand(x => DoRemoveKeyFrame(x as KeyFrameModel));

            // Both views start with no source; UpdateCurrent(AnimationModel) assigns one once an
            // animation is selected.
            FilteredObjects = new CollectionViewSource();
            FilteredObjects.Filter += FilteredObjectsFilter;
            FilteredChannels = new CollectionViewSource();
            FilteredChannels.Filter += FilteredChannelsFilter;
        }
        
        #endregion

        #region Fileds

        private GraphicModel _Graphic;

        private TimelineModel _SelectedTimeline;
        private AnimationModel _SelectedAnimation;
        private AnimatedChannelModel _SelectedChannel;
        private KeyFrameModel _SelectedKeyFrame;

        private CollectionViewSource _FilteredObjects;
        private CollectionViewSource _FilteredChannels;
        private string _FilterText;

        #endregion
        
        public GraphicModel Graphic
        {
            get { return _Graphic; }
            set
            {
                _Graphic = value;
                NotifyPropertyChanged("Graphic");
            }
        }

        public TimelineModel SelectedTimeline
        {
            get { return _SelectedTimeline; }
            set
            {
                _SelectedTimeline = value;
                NotifyPropertyChanged("SelectedTimeline");
                // Cascades: the timeline's first animation becomes selected, or none if the
                // timeline is null or has no animations.
                UpdateCurrent(value);
            }
        }

        public AnimationModel SelectedAnimation
        {
            get { return _SelectedAnimation; }
            set
            {
                _SelectedAnimation = value;
                NotifyPropertyChanged("SelectedAnimation");
                // Re-syncs the object entries, channel handlers and both view sources for the new
                // animation; null leaves the views with no source.
                UpdateCurrent(value);
            }
        }

        public AnimatedChannelModel SelectedChannel
        {
            get { return _SelectedChannel; }
            set
            {
                _SelectedChannel = value;
                NotifyPropertyChanged("SelectedChannel");
            }
        }

        public KeyFrameModel SelectedKeyFrame
        {
            get { return _SelectedKeyFrame; }
            set
            {
                _SelectedKeyFrame = value;
                NotifyPropertyChanged("SelectedKeyFrame");
            }
        }

        public CollectionViewSource FilteredObjects
        {
            get { return _FilteredObjects; }
            set
            {
                _FilteredObjects = value;
                NotifyPropertyChanged("FilteredObjects");
            }
        }

        public CollectionViewSource FilteredChannels
        {
            get { return _FilteredChannels; }
            set
            {
                _FilteredChannels = value;
                NotifyPropertyChanged("FilteredChannels");
            }
        }

        public string FilterText
        {
            get { return _FilterText; }
            set
            {
                _FilterText = value;
                NotifyPropertyChanged("FilterText");

                // Only the object view depends on the search text, so only that view is
                // re-filtered.
                FilteredObjects.View?.Refresh();
            }
        }

        #region Filter

        private void FilteredObjectsFilter(object sender, FilterEventArgs e)
        {
            var ao = e.Item as AnimatedObjectModel;
            if (ao == null)
            {
                e.Accepted = false;
                return;
            }

            // A blank search shows every object; otherwise the name must contain the text ignoring
            // case, so "box" matches "MyBox", and objects with blank names are hidden.
            if (string.IsNullOrWhiteSpace(FilterText))
            {
                e.Accepted = true;
                return;
            }

            if (!string.IsNullOrWhiteSpace(ao.Object.Name)
                && ao.Object.Name.ToUpper().Contains(FilterText.ToUpper()))
            {
                e.Accepted = true;
                return;
            }

            e.Accepted = false;
        }

        private static void FilteredChannelsFilter(object sender, FilterEventArgs e)
        {
            var ac = e.Item as AnimatedChannelModel;
            // Hides items that are not channels, and channels whose IsEnabled is false.
            e.Accepted = ac != null && ac.IsEnabled;
        }
        
        #endregion

        private void RefreshFilteredObjects()
        {
            // The object view follows the selected animation's object entries and is refreshed so
            // the current search text applies to them.
            FilteredObjects.Source = SelectedAnimation?.AnimatedObjectModels;
            FilteredObjects.View?.Refresh();
        }

        private void RefreshFilteredChannels()
        {
            FilteredChannels.Source = SelectedAnimation?.AnimatedChannelModels;
        }

        private void UpdateCurrent(ITimeline timeline)
        {
            // A null timeline clears the selected animation, which in turn clears both view
            // sources.
            if (timeline == null)
            {
                SelectedAnimation = null;
                return;
            }

            // The cast yields null for an animation that is not an AnimationModel, leaving nothing
            // selected.
            SelectedAnimation = timeline.Animations.FirstOrDefault() as AnimationModel;
        }

        private void UpdateCurrent(AnimationModel animation)
        {
            if (animation != null)
            {
                // A non-null animation needs SelectedTimeline to be set, because the graphic's
                // objects are read from it.
                foreach (var obj in SelectedTimeline.Graphic.BaseObjectModels)
                {
                    var ao = animation.AnimatedObjectModels.FirstOrDefault(x => x.Object == obj);
                    if (ao == null)
                    {
                        ao = new AnimatedObjectModel(obj);
                        animation.AnimatedObjectModels.Add(ao);
                    }
                    // This runs once per object, so the selected channel ends up as the first
                    // channel of the graphic's last object, or null if that object has no
                    // channels.
                    SelectedChannel = ao.AnimatedChannelModels.FirstOrDefault();
                }

                // Toggling a channel's IsEnabled has to re-run the channel filter, so each
                // channel's change notification refreshes the view. The handler is removed first,
                // so selecting the animation again does not add it twice.
                foreach (var ac in animation.AnimatedChannelModels)
                {
                    ac.PropertyChanged -= ChannelPropertyChanged;
                    ac.PropertyChanged += ChannelPropertyChanged;
                }
            }

            RefreshFilteredObjects();
            RefreshFilteredChannels();
        }

        private void ChannelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            FilteredChannels.View?.Refresh();
        }

        #region Commands

        public ICommand AddAnimationCommand { get; set; }

        public ICommand RemoveAnimationCommand { get; set; }
        
        public ICommand AddObjectCommand { get; set; }
        
        public ICommand RemoveObjectCommand { get; set; }

        public ICommand AddKeyFrameCommand { get; set; }

        public ICommand RemoveKeyFrameCommand { get; set; }

        #endregion

        #region Actions

        private void DoAddAnimation()
        {
            if (SelectedTimeline == null) return;
            // The new animation is selected only when it is the timeline's first; later ones are
            // added without changing the selection.
            SelectedTimeline.AnimationModels.Add(new AnimationModel(SelectedTimeline));
            if (SelectedTimeline.AnimationModels.Count == 1)
                SelectedAnimation = SelectedTimeline.Animations.First() as AnimationModel;
        }

        private void DoRemoveAnimation(AnimationModel animation)
        {
            SelectedTimeline?.AnimationModels.Remove(animation);
            // A removed selected animation gives way to the timeline's first one, or none.
            if (animation == SelectedAnimation)
                UpdateCurrent(SelectedTimeline);
        }

        private void DoAddKeyFrame()
        {
            if (SelectedChannel == null) return;
            // The new keyframe follows the latest one by time: a last keyframe at time 3 with
            // value 7 gives a new one at time 4 with value 7, and an empty channel gets a default
            // keyframe.
            var kf = SelectedChannel.KeyFrameModels.OrderBy(x => x.Time).LastOrDefault();
            SelectedChannel.KeyFrameModels.Add(kf == null ? new KeyFrameModel() : new KeyFrameModel(kf.Time + 1, kf.Value));
        }

        private void DoRemoveKeyFrame(KeyFrameModel keyFrame)
        {
            // Removes the keyframe from the selected channel; with no channel selected, nothing
            // happens.
            SelectedChannel?.KeyFrameModels.Remove(keyFrame);
        }
        #endregion
    }
}

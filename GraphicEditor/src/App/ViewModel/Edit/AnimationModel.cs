namespace GraphicEditor.App.ViewModel.Edit
{
    using Sybefen.GraphicSDK;
    using Sybefen.GraphicSDK.Serialization;
    using RMUtility.Collections;
    using RMUtility.ViewModel;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Linq;

    /// <summary>
    /// The animation model.
    /// </summary>
    public class AnimationModel : ModelBase, IAnimation
    {
        private readonly WeakReferenceWrapper<TimelineModel> _Timeline;
        private long _Id;
        private string _Name;
        private double _StartTime;
        private string _Condition;
        private ObservableItemCollection<AnimatedObjectModel> _AnimatedObjectModels;

        private AnimationModel(TimelineModel timeline, long id, string name, double startTime, string condition)
        {
            // This stores a weak reference through the wrapper's conversion, so Timeline can come
            // back null once the timeline has been collected.
            _Timeline = timeline;
            Id = id;
            Name = name;
            StartTime = startTime;
            Condition = condition;
        }

        /// <summary>
        /// Creates a new animation.
        /// </summary>
        /// <param name="timeline"></param>
        public AnimationModel(TimelineModel timeline) : this(timeline, timeline.Graphic.GenerateUniqueId(), GraphicManager.GetDefaultAnimationName(timeline), 0, null)
        {
            AnimatedObjectModels = new ObservableItemCollection<AnimatedObjectModel>();
            // Every base object on the graphic gets an animated object, so a new animation covers
            // all objects from the start.
            AnimatedObjectModels.AddRange(timeline.Graphic.BaseObjectModels.Select(x => new AnimatedObjectModel(x)));
            AnimatedChannelModels = new ObservableCollection<AnimatedChannelModel>();
            AnimatedChannelModels.AddRange(AnimatedObjectModels.SelectMany(x => x.AnimatedChannelModels));
        }

        /// <summary>
        /// Creates a new instance from serialized animation.
        /// </summary>
        public AnimationModel(TimelineModel timeline, Animation data) : this(timeline, data.Id, data.Name, data.StartTime, data.Condition)
        {
            AnimatedObjectModels = new ObservableItemCollection<AnimatedObjectModel>();
            // Each saved object is matched to a base object by ObjectId. If no id matches,
            // FirstOrDefault passes null to the object model.
            AnimatedObjectModels.AddRange(data.AnimatedObjects.Select(x => new AnimatedObjectModel(Timeline.Graphic.BaseObjectModels.FirstOrDefault(y => y.Id == x.ObjectId), x)));
            AnimatedChannelModels = new ObservableCollection<AnimatedChannelModel>();
            AnimatedChannelModels.AddRange(AnimatedObjectModels.SelectMany(x => x.AnimatedChannelModels));
        }

        /// <summary>
        /// Creates a new animation from existing one.
        /// </summary>
        /// <param name="source">Original animation to clone.</param>
        /// <param name="timeline">Timeline of the clone.</param>
        protected AnimationModel(AnimationModel source, TimelineModel timeline) : this(timeline, timeline.Graphic.GenerateUniqueId(), source.Name, source.StartTime, source.Condition)
        {
            // The clone gets a new unique id but keeps the source's name, start time and
            // condition.
            AnimatedObjectModels = new ObservableItemCollection<AnimatedObjectModel>();
            
            foreach (AnimatedObjectModel animatedObject in source.AnimatedObjectModels)
            {
                // With no duplicate map, the clone keeps the source's base object.
                // With a map that lacks the source's base object, the indexer fails.
                var baseObject = timeline.Graphic.BaseObjectDuplicateMap?[animatedObject.BaseObjectModel] ?? animatedObject.BaseObjectModel;
                AnimatedObjectModels.Add(animatedObject.Clone(baseObject)); 
            }

            // The channel list is built after the loop, so the Add events raised while the objects
            // were cloned find it still null and add nothing.
            AnimatedChannelModels = new ObservableCollection<AnimatedChannelModel>(AnimatedObjectModels.SelectMany(x => x.AnimatedChannelModels));
        }

        /// <summary>
        /// The timeline.
        /// </summary>
        public TimelineModel Timeline => _Timeline;

        /// <summary>
        /// The unique id.
        /// </summary>
        public long Id { get { return _Id; } set { if (_Id == value) return; _Id = value; NotifyPropertyChanged(nameof(Id)); } }

        /// <summary>
        /// The name.
        /// </summary>
        public string Name { get { return _Name; } set { if (_Name == value) return; _Name = value; NotifyPropertyChanged(nameof(Name)); } }

        /// <summary>
        /// Start time of the animation.
        /// </summary>
        public double StartTime { get { return _StartTime; } set { _StartTime = value; NotifyPropertyChanged(nameof(StartTime)); } }

        /// <summary>
        /// The condition for playing the animation.
        /// </summary>
        public string Condition { get { return _Condition; } set { if (_Condition == value) return; _Condition = value; NotifyPropertyChanged(nameof(Condition)); } }

        /// <summary>
        /// The animated object models.
        /// </summary>
        public ObservableItemCollection<AnimatedObjectModel> AnimatedObjectModels { get { return _AnimatedObjectModels; } private set { if (_AnimatedObjectModels == value) return; if (_AnimatedObjectModels != null) { _AnimatedObjectModels.ItemPropertyChanged -= AnimatedObjectModelOnPropertyChanged; _AnimatedObjectModels.CollectionChanged -= AnimatedObjectModelsOnCollectionChanged; } _AnimatedObjectModels = value; _AnimatedObjectModels.ItemPropertyChanged += AnimatedObjectModelOnPropertyChanged; _AnimatedObjectModels.CollectionChanged += AnimatedObjectModelsOnCollectionChanged; NotifyPropertyChanged(nameof(AnimatedObjectModels)); } }

        /// <summary>
        /// The channels of the animated object models.
        /// </summary>
        public ObservableCollection<AnimatedChannelModel> AnimatedChannelModels { get; set; }

        /// <summary>
        /// Reports an animated object's change, with its channel and keyframe edits, as
        /// "&lt;sender&gt;.&lt;property&gt;", so they reach the timeline, the graphic and the project.
        /// </summary>
        private void AnimatedObjectModelOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            NotifyPropertyChanged($"{sender}.{e.PropertyName}");
        }

        /// <summary>
        /// Keeps AnimatedChannelModels equal to the channels of all animated objects as objects are
        /// added or removed.
        /// </summary>
        private void AnimatedObjectModelsOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    // Channels are added only once the channel list exists. The constructors
                    // assign the object list before the channel list, so nothing is added twice
                    // when they fill it afterwards.
                    if (AnimatedChannelModels != null)
                        foreach (var animatedObject in e.NewItems.Cast<AnimatedObjectModel>())
                            AnimatedChannelModels.AddRange(animatedObject.AnimatedChannelModels);
                    break;
                case NotifyCollectionChangedAction.Remove:
                    if (AnimatedChannelModels != null)
                        foreach (var animatedObject in e.OldItems.Cast<AnimatedObjectModel>())
                            AnimatedChannelModels.RemoveRange(animatedObject.AnimatedChannelModels);
                    break;
                default:
                    // Any action other than Add or Remove replaces the whole object list with
                    // fresh entries built from the timeline's base objects. Assigning the property
                    // moves the handler to the new collection, and AddRange on it comes back
                    // through this method as Add events. The channel list is cleared first, so
                    // channels of the dropped objects leave it.
                    AnimatedChannelModels?.Clear();
                    AnimatedObjectModels = new ObservableItemCollection<AnimatedObjectModel>();
                    AnimatedObjectModels.AddRange(Timeline.Graphic.BaseObjectModels.Select(x => new AnimatedObjectModel(x)));
                    break;
            }
        }

        /// <summary>
        /// Returns a copy of this animation.
        /// </summary>
        /// <returns></returns>
        public AnimationModel Clone(TimelineModel timeline)
        {
            return new AnimationModel(this, timeline);
        }

        /// <summary>
        /// The animated objects.
        /// </summary>
        public IEnumerable<IAnimatedObject> AnimatedObjects => AnimatedObjectModels;
    }
}

using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using Sybefen.GraphicSDK;
using RMUtility.Collections;
using RMUtility.ViewModel;
using SerializationContract = Sybefen.GraphicSDK.Serialization;

namespace GraphicEditor.App.ViewModel.Edit
{
    /// <summary>
    /// A timeline is a container of <see cref="AnimationModel"/> objects.  This type raises
    /// <see cref="ModelBase.PropertyChanged"/> event when a property or collection item changes.
    /// </summary>
    public class TimelineModel : ModelBase, ITimeline
    {
        #region Fields
        /// <summary>
        /// The owner graphic is held weakly, so a timeline does not keep its graphic alive.
        /// </summary>
        private readonly WeakReferenceWrapper<GraphicModel> _Graphic;
        #endregion // Fields

        #region Constructors
        /// <summary>
        /// Every public constructor goes through here. The collection is created before any
        /// animations are added, so callers can add to it straight away.
        /// </summary>
        private TimelineModel(GraphicModel graphic, long id, string name, double? duration, double timescale)
        {
            _Graphic = graphic;
            _Id = id;
            _Name = name;
            _Duration = duration;
            _TimeScale = timescale;
            // Assigned through the setter, which attaches the ItemPropertyChanged and
            // CollectionChanged handlers, so animation edits reach the graphic and the project.
            AnimationModels = new ObservableItemCollection<AnimationModel>();
        }

        /// <summary>
        /// Creates a new instance of the <see cref="TimelineModel"/> class.
        /// </summary>
        /// <param name="graphic">The owner <see cref="GraphicModel"/> object.</param>
        public TimelineModel(GraphicModel graphic)
            : this(graphic, graphic.GenerateUniqueId(), GraphicManager.GetDefaultTimelineName(graphic), -1, 1)
        {
            // A brand-new timeline always starts with one empty animation. The id/name constructor
            // starts with none.
            AnimationModels.Add(new AnimationModel(this));
        }

        /// <summary>
        /// Creates a new instance of the <see cref="TimelineModel"/> class.
        /// </summary>
        /// <param name="graphic">The owner <see cref="GraphicModel"/> object.</param>
        /// <param name="id">The unique Id for the timeline model.</param>
        /// <param name="name">The unique name for the timeline model.</param>
        public TimelineModel(GraphicModel graphic, long id, string name)
            : this(graphic, id, name, -1, 1)
        { }

        /// <summary>
        /// Creates a new instance of the <see cref="TimelineModel"/> class.
        /// </summary>
        /// <param name="graphic">The owner <see cref="GraphicModel"/> object.</param>
        /// <param name="data">The timeline data object to retrieve information from.</param>
        public TimelineModel(GraphicModel graphic, SerializationContract.Timeline data)
            : this(graphic, data.Id, data.Name, data.Duration, data.TimeScale)
        {
            AnimationModels.AddRange(data.Animations.Select(x => new AnimationModel(this, x)));
            // A zero or negative stored time scale is replaced with 1, so playback speed is never
            // zero or reversed.
            if (TimeScale <= 0)
            {
                TimeScale = 1;
            }
        }

        /// <summary>
        /// Creates a new instance of the <see cref="TimelineModel"/> class.
        /// </summary>
        /// <param name="source">An existing <see cref="TimelineModel"/> object whose data should be cloned.</param>
        protected TimelineModel(TimelineModel source, GraphicModel graphic)
            : this(graphic, graphic.GenerateUniqueId(), source.Name, source.Duration, source.TimeScale)
        {
            // A clone gets a new unique id from the target graphic but keeps the source name. Each
            // animation is cloned and points to this timeline.
            AnimationModels.AddRange(source.AnimationModels.Select(x => x.Clone(this)));
        }
        #endregion // Constructors

        #region Properties
        /// <inheritdoc/>
        public GraphicModel Graphic => _Graphic;

        private long _Id;
        public long Id
        {
            get { return _Id; }
            set
            {
                if (_Id == value)
                {
                    return;
                }
                _Id = value;
                NotifyPropertyChanged();
            }
        }

        private string _Name;
        /// <inheritdoc/>
        public string Name
        {
            get { return _Name; }
            set
            {
                // The rename is applied only if the core accepts it. A rejected rename leaves the
                // name unchanged and raises no event.
                if (String.Equals(_Name, value) || !GraphicEditor.Core.CoreAccess.RenameTimeline(Id, value))
                {
                    return;
                }
                _Name = value;
                NotifyPropertyChanged();
            }
        }

        private double? _Duration;
        /// <inheritdoc/>
        public double? Duration
        {
            get { return _Duration; }
            set
            {
                // Raises the change event even when the value is unchanged.
                _Duration = value;
                NotifyPropertyChanged();
            }
        }

        private double _TimeScale;
        /// <inheritdoc/>
        public double TimeScale
        {
            get { return _TimeScale; }
            set
            {
                _TimeScale = value;
                NotifyPropertyChanged();
            }
        }

        private ObservableItemCollection<AnimationModel> _AnimationModels;
        /// <inheritdoc cref="ITimeline.Animations"/>
        public ObservableItemCollection<AnimationModel> AnimationModels
        {
            get { return _AnimationModels; }
            set
            {
                // Handlers are moved from the old collection to the new one, so only the current
                // collection forwards change events. A null value throws at the subscription.
                if (ReferenceEquals(_AnimationModels, value))
                {
                    return;
                }
                if (_AnimationModels != null)
                {
                    _AnimationModels.ItemPropertyChanged -= AnimationModelOnPropertyChanged;
                    _AnimationModels.CollectionChanged -= AnimationModelsOnCollectionChanged;
                }
                _AnimationModels = value;
                _AnimationModels.ItemPropertyChanged += AnimationModelOnPropertyChanged;
                _AnimationModels.CollectionChanged += AnimationModelsOnCollectionChanged;
                NotifyPropertyChanged();
            }
        }
        #endregion // Properties

        #region Methods
        public TimelineModel Clone(GraphicModel graphic)
        {
            return new TimelineModel(this, graphic);
        }

        /// <summary>
        /// Handles raising the property changed event for all children animation models.
        /// </summary>
        /// <param name="sender">The animation model that raised the property change event.</param>
        /// <param name="e">The property changed event arguments.</param>
        private void AnimationModelOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Forwarded as "<animation>.<property>", so listeners can tell a child change apart
            // from a timeline property.
            NotifyPropertyChanged($"{sender}.{e.PropertyName}");
            GraphicEditor.Core.CoreAccess.UpdateTimeline(this);
        }

        /// <summary>
        /// Handles raising the collection changed event for all children animation model collections.
        /// </summary>
        /// <param name="sender">The animation model collection that raised the collection changed event.</param>
        /// <param name="e">The collection changed event arguments.</param>
        private void AnimationModelsOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            NotifyPropertyChanged($"{sender}.{e.Action}");
            GraphicEditor.Core.CoreAccess.UpdateTimeline(this);
        }
        #endregion // Methods

        #region ITimeline members
        /// <inheritdoc/>
        public IEnumerable<IAnimation> Animations => AnimationModels;
        #endregion // ITimeline members
    }
}

/*
 * Holds one timeline of a graphic: its id, name, optional duration, time scale and an observable
 * list of animation models. A timeline is created new, from a serialized Timeline record, or as a
 * copy for another graphic. Every constructor goes through the private one, which sets the scalar
 * values and installs an empty animation collection before each public path fills it. Changes to
 * any animation, and additions or removals in the list, are raised again as property change
 * notifications of the timeline, and renames take effect only when CoreAccess.RenameTimeline
 * returns true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sybefen.GraphicSDK;
using RMUtility;
using RMUtility.Collections;
using RMUtility.IOWrapper;
using RMUtility.ViewModel;

namespace GraphicEditor.ViewModel
{
    public class TimelineModel : ModelBase, ITimeline
    {
        #region Private

        readonly WeakReferenceWrapper<GraphicModel> _Graphic;
        long _Id;
        string _Name;
        double? _Duration;
        double _TimeScale;

        ObservableItemCollection<AnimationModel> _AnimationModels;

        #endregion

        #region Constructors

        /// <summary>
        /// Id is set before Name, so RenameTimeline receives this timeline's real id.
        /// </summary>
        TimelineModel(GraphicModel graphic, long id, string name, double? duration, double timescale)
        {
            this._Graphic = graphic;
            this.Id = id;
            this.Name = name;
            this.Duration = duration;
            this.TimeScale = timescale;
            this.AnimationModels = new ObservableItemCollection<AnimationModel>();
        }
        /// <summary>
        /// A new timeline gets a fresh id from the graphic, the default name, a duration of -1, a
        /// time scale of 1 and one new animation.
        /// </summary>
        public TimelineModel(GraphicModel graphic) 
            : this(graphic, graphic.GenerateUniqueId(), GraphicManager.GetDefaultTimelineName(graphic), -1, 1)
        {
            this.AnimationModels.Add(new AnimationModel(this));
        }
        public TimelineModel(GraphicModel graphic, Sybefen.GraphicSDK.Serialization.Timeline data) 
            : this(graphic, data.Id, data.Name, data.Duration, data.TimeScale)
        {
            this.AnimationModels.AddRange(data.Animations.Select(x => new AnimationModel(this, x)));

            // A stored time scale of zero or less, for example 0 or -2, is replaced by 1; this
            // check runs after the animations are loaded.
            if (this.TimeScale <= 0)
                this.TimeScale = 1;
        }

        /// <summary>
        /// Keeps source's name, duration and time scale but takes a new id from the target graphic;
        /// each animation is cloned with this timeline as its owner.
        /// </summary>
        protected TimelineModel(TimelineModel source, GraphicModel graphic) : this(graphic, graphic.GenerateUniqueId(), source.Name, source.Duration, source.TimeScale)
        {
            this.AnimationModels.AddRange(source.AnimationModels.Select(x => x.Clone(this)));

        }
        #endregion

        #region Properties

        public GraphicModel Graphic
        {
            get { return _Graphic; }
        }

        public long Id
        {
            get { return this._Id; }
            set
            {
                if (this._Id == value)
                    return;

                this._Id = value;
                this.NotifyPropertyChanged("Id");
            }
        }

        public string Name
        {
            get { return this._Name; }
            set
            {
                if (String.Equals(this._Name, value))
                    return;

                if (!GraphicEditor.Core.CoreAccess.RenameTimeline(this.Id, value))
                    return;

                this._Name = value;
                this.NotifyPropertyChanged("Name");
            }
        }

        public double? Duration
        {
            get { return _Duration; }
            set
            {
                _Duration = value;
                NotifyPropertyChanged("Duration");
            }
        }

        public double TimeScale
        {
            get { return _TimeScale; }
            set
            {
                _TimeScale = value;
                NotifyPropertyChanged("TimeScale");
            }
        }

        public ObservableItemCollection<AnimationModel> AnimationModels
        {
            get { return _AnimationModels; }
            set
            {
                if (_AnimationModels == value)
                    return;

                // Handlers are removed from the old collection before switching, so a replaced
                // list stops raising notifications for this timeline. The new value must not be
                // null, because handlers are attached to it unconditionally.
                if (_AnimationModels != null)
                {
                    _AnimationModels.ItemPropertyChanged -= AnimationModelOnPropertyChanged;
                    _AnimationModels.CollectionChanged -= AnimationModelsOnCollectionChanged;
                }

                _AnimationModels = value;

                _AnimationModels.ItemPropertyChanged += AnimationModelOnPropertyChanged;
                _AnimationModels.CollectionChanged += AnimationModelsOnCollectionChanged;

                NotifyPropertyChanged("AnimationModels");
            }
        }
        #endregion

        #region Methods

        public TimelineModel Clone(GraphicModel graphic)
        {
            return new TimelineModel(this, graphic);
        }
        
        #endregion

        #region Event Handlers

        private void AnimationModelOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            NotifyPropertyChanged(String.Format("{0}.{1}", sender, e.PropertyName));
        }

        private void AnimationModelsOnCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Collection changes are reported as the sender's string form plus the action; for
            // example, adding an animation gives a name ending in ".Add".
            NotifyPropertyChanged(String.Format("{0}.{1}", sender, e.Action));
        }
        #endregion

        /// <summary>
        /// Exposes the same collection through ITimeline, and the serialization Timeline
        /// constructor reads it to build its animation list.
        /// </summary>
        public IEnumerable<IAnimation> Animations
        {
            get { return this.AnimationModels; }
        }
    }
}

/*
 * Holds the editable state of one graphic (placement, flags, crawl and playback settings) together
 * with its objects, timelines and selection, and reports changes outward. Scalar setters raise
 * property notifications, and most of the placement setters also push the graphic to CoreAccess.
 * Objects live in a flat observable list used for dirty tracking, animation cleanup and a
 * filtered, sorted list view, while a second list holds only top-level objects. Selection edits go
 * through an interlocked counter so that batched updates are not echoed back to the view. Copy and
 * Paste exchange objects as XML text on the clipboard and remap their ids and parent links on
 * paste.
 */
using Sybefen.GraphicSDK;
using Sybefen.GraphicSDK.Serialization;
using BLSoft;
using GraphicEditor.Core;
using GraphicEditor.ViewModel.Brains;
using Newtonsoft.Json;
using RMUtility;
using RMUtility.Collections;
using RMUtility.ViewModel;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace GraphicEditor.ViewModel
{
    /// <summary>
    /// BaseObjectModels holds every object at any depth and ChildModels holds only those without a
    /// parent. SelectedObjectModels keeps the selection in order, and its first entry is what
    /// SelectedObjectModel returns.
    /// </summary>
    public class GraphicModel : UndoModelBase, IGraphic
    {
        #region protected methods

        /// <summary>
        /// Shared setup for every constructor. It stores the project and builds the commands. The
        /// selection collection is created through its property setter so that
        /// HandleSelectionChange is attached before anything can be selected.
        /// </summary>
        protected GraphicModel(ProjectModel project)
        {
            // Only a WeakReference to the project is kept, so ProjectModel reads as null once the
            // project has been collected.
            ProjectModel = project;

            AddGroupCommand = new DelegateCommand(x => CreateGroup(), false);
            AddTextCommand = new DelegateCommand(x => CreateText(), false);
            AddQuadCommand = new DelegateCommand(x => CreateQuad(), false);
            AddEmbeddedCommand = new DelegateCommand(x => CreateEmbedded(), false);
            ToggleVisibilityCommand = new DelegateCommand(x => Visible = !Visible, false);
            ToggleLockCommand = new DelegateCommand(x => Locked = !Locked, false);
            PlaybackCommand = new DelegateCommand(ProcessPlaybackCommand, false);

            // Going through the SelectedObjectModels setter, not the field, is what hooks up the
            // CollectionChanged handler.
            InvokeAction(() => SelectedObjectModels = new System.Collections.ObjectModel.ObservableCollection<BaseObjectModel>());

            EditCommand = new DelegateCommand(x => ApplicationState.EditGraphicHandler(this), false);
            DeleteCommand = new DelegateCommand(x => ProjectModel.RemoveGraphic(this), false);
        }

        /// <summary>
        /// All scalar values are assigned through their setters, so Name, X, Y, Z, Width, Height,
        /// Visible and Locked each trigger CoreAccess.UpdateGraphic during construction. The
        /// collections are created only afterwards.
        /// </summary>
        private GraphicModel(ProjectModel project, long id, long nextObjectId, string name, int x, int y, int z, int width, int height, string zone,
            bool visible, bool locked, int dataCount, int popCount, int maxPerTopic, bool isCrawl, double crawlSpeed, bool isCrawlBackground) : this(project)
        {
            Id = id;
            NextObjectId = nextObjectId;
            Name = name;
            X = x;
            Y = y;
            Z = z;
            Width = width;
            Height = height;
            Zone = zone;
            Visible = visible;
            Locked = locked;
            DataCount = dataCount;
            PopCount = popCount;
            MaxPerTopic = maxPerTopic;
            IsCrawl = isCrawl;
            CrawlSpeed = crawlSpeed;
            IsCrawlBackground = isCrawlBackground;

            // The object list view sorts by Id and is filtered by ObjectFilter. It has no Source
            // until RefreshObjectList runs, so View cannot be refreshed before then.
            ObjectList = new CollectionViewSource();
            ObjectList.SortDescriptions.Add(new SortDescription("Id", ListSortDirection.Ascending));
            ObjectList.Filter += ObjectFilter;

            // Assigning through the setters attaches the dirty-tracking handlers and the
            // animation-cleanup handler.
            BaseObjectModels = new ObservableItemCollection<BaseObjectModel>();
            ChildModels = new System.Collections.ObjectModel.ObservableCollection<BaseObjectModel>();
            TimelineModels = new ObservableItemCollection<TimelineModel>();
        }

        #endregion

        #region constructors

        /// <summary>
        /// A new blank graphic starts with a default id and name from GraphicManager, object ids
        /// counting from 1000, no zone, visible and unlocked, DataCount 3, PopCount 1, MaxPerTopic
        /// 0 and crawl off. It then gets one text object and the standard timelines.
        /// </summary>
        public GraphicModel(ProjectModel project, int x, int y, int z, int width, int height)
            : this(project, GraphicManager.GetDefaultObjectId(project), 1000, GraphicManager.GetDefaultGraphicName(project), x, y, z, width, height,
            null, true, false, 3, 1, 0, false, 0.0, false)
        {
            // Adds the text object to both object lists and makes it the only selection. This
            // raises a select notification.
            CreateText();
            InitTimelineModels();
        }

        /// <summary>
        /// Rebuilds a graphic from its serialized form. MaxPerTopic is passed as 0, not read from
        /// the graphic.
        /// </summary>
        public GraphicModel(ProjectModel project, Graphic graphic)
            : this(project, graphic.Id, graphic.NextObjectId, graphic.Name, graphic.X, graphic.Y, graphic.Z,
            graphic.Width, graphic.Height, graphic.Zone, graphic.Visible, graphic.Locked, graphic.DataCount, graphic.PopCount,
            0, graphic.IsCrawl, graphic.CrawlSpeed, graphic.IsCrawlBackground)
        {
            // BuildObjectTree replaces the collections created by the private constructor and
            // links children to their parents.
            BuildObjectTree(graphic);
            TimelineModels.AddRange(graphic.Timelines.Select(x => new TimelineModel(this, x)));
            // Any of the standard timelines that the loaded graphic lacks are appended after the
            // loaded ones.
            InitTimelineModels();
        }

        /// <summary>
        /// Produces a copy with a fresh graphic id from GraphicManager, NextObjectId reset to 1000,
        /// and " (Copy)" appended to the name. The remaining settings, including MaxPerTopic, are
        /// carried over.
        /// </summary>
        protected GraphicModel(GraphicModel source) : this(source.ProjectModel,
            GraphicManager.GetDefaultObjectId(source.ProjectModel), 1000, source.Name + " (Copy)", source.X, source.Y, source.Z, source.Width,
            source.Height, source.Zone, source.Visible, source.Locked, source.DataCount, source.PopCount, source.MaxPerTopic,
            source.IsCrawl, source.CrawlSpeed, source.IsCrawlBackground)
        {
            // This map exists only on a graphic built by this constructor. AddDuplicatedObject
            // needs it.
            BaseObjectDuplicateMap = new Dictionary<BaseObjectModel, BaseObjectModel>();

            foreach (BaseObjectModel obj in source.BaseObjectModels)
            {
                // Only top-level source objects are cloned here. Descendants are left to
                // obj.Clone.
                if (obj.ParentModel == null)
                {
                    BaseObjectModel clone = obj.Clone(this);
                    AddDuplicatedObject(source, obj, clone);
                }
            }

            // Timelines are cloned as they stand, and InitTimelineModels is not run, so the copy
            // has exactly the source's timelines.
            TimelineModels.AddRange(source.TimelineModels.Select(x => x.Clone(this)));

            InitSelectedTimeline();
            RefreshObjectList();
            RefreshObjectView();
        }

        #endregion

        #region public methods

        /// <summary>
        /// Registers one clone in this graphic. It mirrors the source's top-level membership and
        /// carries over the primary selection. Because Dictionary.Add throws on an existing key,
        /// each source object can be duplicated only once per copy.
        /// </summary>
        public void AddDuplicatedObject(GraphicModel source, BaseObjectModel sourceObj, BaseObjectModel newObj)
        {
            BaseObjectModels.Add(newObj);
            BaseObjectDuplicateMap.Add(sourceObj, newObj);

            // A clone joins ChildModels only if its source was top-level in the source graphic.
            // Nested clones stay out of it.
            if (source.ChildModels.Contains(sourceObj))
            {
                ChildModels.Add(newObj);
            }

            // Only the source's first selected object is mirrored, and selecting it replaces any
            // selection made so far in the copy.
            if (sourceObj == source.SelectedObjectModel)
            {
                SelectedObjectModel = newObj;
            }
        }

        public GraphicModel Clone()
        {
            return new GraphicModel(this);
        }

        /// <summary>
        /// Makes sure the six named timelines exist. Names are matched with ordinal, case-sensitive
        /// Equals. Missing timelines draw their ids from GenerateUniqueId, so they share the
        /// counter with objects. For example, a graphic loaded with only "In" and "Out" gains
        /// "UpdateOut", "Update", "UpdateIn" and "Loop" in that order.
        /// </summary>
        private void InitTimelineModels()
        {
            string[] timelineNames = { "In", "UpdateOut", "Update", "UpdateIn", "Out", "Loop" };
            foreach (string timelineName in timelineNames)
            {
                TimelineModel model = TimelineModels.FirstOrDefault(t => t.Name.Equals(timelineName));
                if (model == null)
                {
                    model = new TimelineModel(this) { Id = GenerateUniqueId(), Name = timelineName };
                    TimelineModels.Add(model);
                }
            }
            // Selects the first timeline in the collection. For a loaded graphic this is the first
            // loaded timeline, not necessarily "In".
            InitSelectedTimeline();
        }

        /// <summary>
        /// Selects the first timeline and its first animation. SelectedAnimationModel is left
        /// unchanged when there are no timelines, and becomes null when the first timeline has no
        /// animations.
        /// </summary>
        private void InitSelectedTimeline()
        {
            SelectedTimelineModel = TimelineModels.FirstOrDefault();
            if (SelectedTimelineModel != null)
            {
                SelectedAnimationModel = SelectedTimelineModel.AnimationModels.FirstOrDefault();
            }
        }

        #endregion

        #region public properties

        public ProjectModel ProjectModel
        {
            get => _ProjectModel.IsAlive ? _ProjectModel.Target as ProjectModel : null;
            private set => _ProjectModel = new WeakReference(value);
        }

        public IProject Project => ProjectModel;

        /// <summary>
        /// Id only notifies. Unlike the placement properties below, it does not call CoreAccess.
        /// </summary>
        public long Id
        {
            get => _Id;
            set
            {
                if (_Id == value) return;
                _Id = value;
                NotifyPropertyChanged(nameof(Id));
            }
        }

        /// <summary>
        /// Each setter of this kind returns early when the value is unchanged, so repeated
        /// assignments raise no notification and no CoreAccess.UpdateGraphic call.
        /// </summary>
        public string Name
        {
            get => _Name;
            set
            {
                if (_Name == value) return;
                _Name = value;
                NotifyPropertyChanged(nameof(Name));
                CoreAccess.UpdateGraphic(this);
            }
        }

        public bool Locked
        {
            get => _Locked;
            set
            {
                if (_Locked == value) return;
                _Locked = value;
                NotifyPropertyChanged(nameof(Locked));
                CoreAccess.UpdateGraphic(this);
            }
        }

        /// <summary>
        /// There is no equality check here, so every assignment notifies.
        /// </summary>
        public ImageSource Image
        {
            get { return _Image; }
            set
            {
                _Image = value;
                NotifyPropertyChanged("Image");
            }
        }

        public int X
        {
            get => _X;
            set
            {
                if (_X == value) return;
                _X = value;
                NotifyPropertyChanged(nameof(X));
                CoreAccess.UpdateGraphic(this);
            }
        }

        public int Y
        {
            get => _Y;
            set
            {
                if (_Y == value) return;
                _Y = value;
                NotifyPropertyChanged(nameof(Y));
                CoreAccess.UpdateGraphic(this);
            }
        }

        public int Z
        {
            get => _Z;
            set
            {
                if (_Z == value) return;
                _Z = value;
                NotifyPropertyChanged(nameof(Z));
                CoreAccess.UpdateGraphic(this);
            }
        }

        public int Width
        {
            get => _Width;
            set
            {
                if (_Width == value) return;
                _Width = value;
                NotifyPropertyChanged(nameof(Width));
                CoreAccess.UpdateGraphic(this);
            }
        }

        public int Height
        {
            get => _Height;
            set
            {
                if (_Height == value) return;
                _Height = value;
                NotifyPropertyChanged(nameof(Height));
                CoreAccess.UpdateGraphic(this);
            }
        }

        /// <summary>
        /// Zone only notifies and is not sent to CoreAccess.UpdateGraphic.
        /// </summary>
        public string Zone
        {
            get => _Zone;
            set
            {
                if (_Zone == value) return;
                _Zone = value;
                NotifyPropertyChanged(nameof(Zone));
            }
        }

        public bool Visible
        {
            get => _Visible;
            set
            {
                if (_Visible == value) return;
                _Visible = value;
                NotifyPropertyChanged(nameof(Visible));
                CoreAccess.UpdateGraphic(this);
            }
        }

        /// <summary>
        /// Hidden from property browsers. Each read builds a new one-element list holding this
        /// graphic.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public List<GraphicModel> ObjectRoot => new List<GraphicModel>(new[] { this });

        /// <summary>
        /// The replacement value must be non-null because the handlers are attached to it
        /// unconditionally. Handlers are moved from the old list to the new one, so only the
        /// current list drives dirty tracking and animation cleanup.
        /// </summary>
        public ObservableItemCollection<BaseObjectModel> BaseObjectModels
        {
            get => _BaseObjectModels;
            set
            {
                if (_BaseObjectModels == value) return;
                if (_BaseObjectModels != null)
                {
                    _BaseObjectModels.ItemPropertyChanged -= DirtyProjectOnPropertyChanged;
                    _BaseObjectModels.CollectionChanged -= BaseObjectModelsOnCollectionChanged;
                }

                _BaseObjectModels = value;
                _BaseObjectModels.ItemPropertyChanged += DirtyProjectOnPropertyChanged;
                _BaseObjectModels.CollectionChanged += BaseObjectModelsOnCollectionChanged;
                NotifyPropertyChanged(nameof(BaseObjectModels));
            }
        }

        public IEnumerable<IBaseObject> Objects => BaseObjectModels;

        /// <summary>
        /// Holds top-level objects only. The setter does not move any CollectionChanged handler, so
        /// BuildObjectTree attaches one itself.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<BaseObjectModel> ChildModels
        {
            get => _ChildModels;
            set
            {
                _ChildModels = value;
                NotifyPropertyChanged(nameof(ChildModels));
            }
        }

        public CollectionViewSource ObjectList
        {
            get => _ObjectList;
            set
            {
                _ObjectList = value;
                NotifyPropertyChanged(nameof(ObjectList));
            }
        }

        /// <summary>
        /// First applies the name filter, then the per-type visibility switch. A blank filter text
        /// accepts every object. Otherwise the name must contain the filter text, compared after
        /// ToUpper on both sides, and an object with a blank name is rejected. For example, filter
        /// "lo" accepts "Logo" (LOGO contains LO), but a text object named "Logo" is still hidden
        /// when ShowText is false.
        /// </summary>
        private static void ObjectFilter(object sender, FilterEventArgs e)
        {
            IBaseObject obj = e.Item as IBaseObject;
            if (obj == null)
            {
                e.Accepted = false;
            }
            else if (string.IsNullOrWhiteSpace(ApplicationState.ViewModel.Filter))
            {
                e.Accepted = true;
            }
            else if (!string.IsNullOrWhiteSpace(obj.Name) && obj.Name.ToUpper().Contains(ApplicationState.ViewModel.Filter.ToUpper()))
            {
                e.Accepted = true;
            }
            else
            {
                e.Accepted = false;
            }

            if (!e.Accepted) return;

            switch (obj?.Type)
            {
                case ObjectType.Group:
                    e.Accepted = ApplicationState.ViewModel.ShowGroups;
                    break;
                case ObjectType.Text:
                    e.Accepted = ApplicationState.ViewModel.ShowText;
                    break;
                case ObjectType.Quad:
                    e.Accepted = ApplicationState.ViewModel.ShowQuads;
                    break;
                case ObjectType.Embedded:
                    e.Accepted = ApplicationState.ViewModel.ShowEmbedded;
                    break;
                // Types other than the four listed are never shown.
                default:
                    e.Accepted = false;
                    break;
            }
        }

        /// <summary>
        /// Points the view at the current flat list. This is needed after BaseObjectModels or
        /// ObjectList is replaced, and before ObjectList.View can be used.
        /// </summary>
        private void RefreshObjectList()
        {
            ObjectList.Source = BaseObjectModels;
        }

        /// <summary>
        /// Item property changes and every collection change mark the project dirty. The
        /// replacement value must be non-null for the same reason as BaseObjectModels.
        /// </summary>
        public ObservableItemCollection<TimelineModel> TimelineModels
        {
            get => _TimelineModels;
            set
            {
                if (_TimelineModels == value) return;
                if (_TimelineModels != null)
                {
                    _TimelineModels.ItemPropertyChanged -= DirtyProjectOnPropertyChanged;
                    _TimelineModels.CollectionChanged -= DirtyProjectOnCollectionChanged;
                }

                _TimelineModels = value;
                _TimelineModels.ItemPropertyChanged += DirtyProjectOnPropertyChanged;
                _TimelineModels.CollectionChanged += DirtyProjectOnCollectionChanged;
                NotifyPropertyChanged(nameof(TimelineModels));
            }
        }

        public IEnumerable<ITimeline> Timelines => TimelineModels;

        public ImageSource Thumbnail
        {
            get { return _Thumbnail; }
            set
            {
                _Thumbnail = value;
                NotifyPropertyChanged("Thumbnail");
            }
        }

        public string Url => ApplicationState.ViewModel.Url;

        public ICommand RenderCommand { get; set; }
        public ICommand AddGroupCommand { get; set; }
        public ICommand AddTextCommand { get; set; }
        public ICommand AddQuadCommand { get; set; }
        public ICommand AddEmbeddedCommand { get; set; }
        public ICommand ToggleVisibilityCommand { get; set; }
        public ICommand ToggleLockCommand { get; set; }

        public void AddObject(Tool tool)
        {
            AddObject(tool.Type, tool.DefaultValue);
        }

        /// <summary>
        /// Creates a model of the given type and applies defaults. Text gets the default value and
        /// the project's default font. A quad gets a material whose Filename is the default value,
        /// or no material when that value is null or empty. Groups and embedded objects ignore the
        /// default value, and unknown types return without doing anything.
        /// </summary>
        public void AddObject(ObjectType type, string defaultValue)
        {
            BaseObjectModel obj;
            switch (type)
            {
                case ObjectType.Group:
                    obj = new GroupModel(this);
                    break;
                case ObjectType.Text:
                    obj = new TextObjectModel(this);
                    break;
                case ObjectType.Quad:
                    obj = new QuadObjectModel(this);
                    break;
                case ObjectType.Embedded:
                    obj = new EmbeddedObjectModel(this);
                    break;
                default:
                    return;
            }

            TextObjectModel text = obj as TextObjectModel;
            QuadObjectModel quad = obj as QuadObjectModel;
            if (text != null)
            {
                text.Text = defaultValue;
                text.Font = Project.DefaultFont;
            }
            else if (quad != null)
            {
                quad.Material = !string.IsNullOrEmpty(defaultValue) ? new MaterialModel(ProjectModel) { Filename = defaultValue } : null;
            }

            // Reports the new object to the view. Unlike the Create methods, this method adds
            // nothing to BaseObjectModels or ChildModels itself and does not change the selection.
            NotifyUpdate(obj);

            RefreshObjectList();
        }

        /// <summary>
        /// Each Create method adds the object to the flat and top-level lists, makes it the only
        /// selection and refreshes the list view. The select notification therefore reaches the
        /// view right away.
        /// </summary>
        public IBaseObject CreateGroup()
        {
            GroupModel group = new GroupModel(this);
            BaseObjectModels.Add(group);
            ChildModels.Add(group);
            SelectedObjectModel = group;
            RefreshObjectList();
            RefreshObjectView();
            return group;
        }

        public ITextObject CreateText()
        {
            TextObjectModel text = new TextObjectModel(this);
            BaseObjectModels.Add(text);
            ChildModels.Add(text);
            SelectedObjectModel = text;
            RefreshObjectList();
            RefreshObjectView();
            return text;
        }

        public IQuadObject CreateQuad()
        {
            QuadObjectModel quad = new QuadObjectModel(this);
            BaseObjectModels.Add(quad);
            ChildModels.Add(quad);
            SelectedObjectModel = quad;
            RefreshObjectList();
            RefreshObjectView();
            return quad;
        }

        public IEmbeddedObject CreateEmbedded()
        {
            EmbeddedObjectModel embedded = new EmbeddedObjectModel(this);
            BaseObjectModels.Add(embedded);
            ChildModels.Add(embedded);
            SelectedObjectModel = embedded;
            RefreshObjectList();
            RefreshObjectView();
            return embedded;
        }

        /// <summary>
        /// The timeline is bound to this graphic but is not added to TimelineModels. The caller has
        /// to do that.
        /// </summary>
        public ITimeline CreateTimeline()
        {
            return new TimelineModel(this);
        }

        /// <summary>
        /// Maps a serialized object to its model by Type. An unknown type returns null, and every
        /// caller skips a null result.
        /// </summary>
        public IBaseObject CreateObject(BaseObject obj)
        {
            BaseObjectModel model = null;

            switch (obj.Type)
            {
                case ObjectType.Text:
                    model = new TextObjectModel(this, obj as TextObject);
                    break;
                case ObjectType.Quad:
                    model = new QuadObjectModel(this, obj as QuadObject);
                    break;
                case ObjectType.Embedded:
                    model = new EmbeddedObjectModel(this, obj as EmbeddedObject);
                    break;
                case ObjectType.Group:
                    model = new GroupModel(this, obj);
                    break;
            }

            return model;
        }

        #endregion

        #region playback

        /// <summary>
        /// CurrentFrame and IsPlaying notify on every assignment, even when the value is unchanged.
        /// </summary>
        public int CurrentFrame
        {
            get => _CurrentFrame;
            set
            {
                _CurrentFrame = value;
                NotifyPropertyChanged(nameof(CurrentFrame));
            }
        }

        public bool IsPlaying
        {
            get => _IsPlaying;
            set
            {
                _IsPlaying = value;
                NotifyPropertyChanged(nameof(IsPlaying));
            }
        }

        public int DataCount
        {
            get => _DataCount;
            set
            {
                if (_DataCount == value) return;
                _DataCount = value;
                NotifyPropertyChanged(nameof(DataCount));
            }
        }

        public int PopCount
        {
            get => _PopCount;
            set
            {
                if (_PopCount == value) return;
                _PopCount = value;
                NotifyPropertyChanged(nameof(PopCount));
            }
        }

        public int MaxPerTopic
        {
            get => _MaxPerTopic;
            set
            {
                if (_MaxPerTopic == value) return;
                _MaxPerTopic = value;
                NotifyPropertyChanged(nameof(MaxPerTopic));
            }
        }

        public bool IsCrawl
        {
            get => _IsCrawl;
            set
            {
                if (_IsCrawl == value) return;
                _IsCrawl = value;
                NotifyPropertyChanged(nameof(IsCrawl));
            }
        }

        public double CrawlSpeed
        {
            get => _CrawlSpeed;
            set
            {
                _CrawlSpeed = value;
                NotifyPropertyChanged(nameof(CrawlSpeed));
            }
        }

        public bool IsCrawlBackground
        {
            get => _IsCrawlBackground;
            set
            {
                _IsCrawlBackground = value;
                NotifyPropertyChanged(nameof(IsCrawlBackground));
            }
        }

        void ProcessPlaybackCommand(object x)
        {
        }

        public ICommand PlaybackCommand { get; set; }

        #endregion

        #region selected

        /// <summary>
        /// Maps each source object to its clone while a graphic is being copied. It is null on
        /// graphics created any other way.
        /// </summary>
        public Dictionary<BaseObjectModel, BaseObjectModel> BaseObjectDuplicateMap { get; set; }

        /// <summary>
        /// Reading returns the first selected object, or null. Writing replaces the whole selection
        /// with one object, or with none for null. Clear and Add each raise a collection change, so
        /// the view receives two select events. IsSelected on the objects is not touched here.
        /// </summary>
        public BaseObjectModel SelectedObjectModel
        {
            get => SelectedObjectModels.FirstOrDefault();
            set
            {
                SelectedObjectModels.Clear();
                if (value != null) SelectedObjectModels.Add(value);
            }
        }

        public IBaseObject SelectedObject
        {
            get => SelectedObjectModel;
        }

        public TimelineModel SelectedTimelineModel
        {
            get => _SelectedTimelineModel;
            set
            {
                _SelectedTimelineModel = value;
                NotifyPropertyChanged(nameof(SelectedTimelineModel));
            }
        }

        public ITimeline SelectedTimeline
        {
            get => SelectedTimelineModel;
        }

        public AnimationModel SelectedAnimationModel
        {
            get => _SelectedAnimationModel;
            set
            {
                _SelectedAnimationModel = value;
                NotifyPropertyChanged(nameof(SelectedAnimationModel));
            }
        }

        public IAnimation SelectedAnimation
        {
            get => SelectedAnimationModel;
        }

        /// <summary>
        /// This is a linear search of the flat list. It returns null for an unknown id.
        /// </summary>
        public BaseObjectModel FindObject(long id)
        {
            return BaseObjectModels.FirstOrDefault(x => x.Id == id);
        }

        /// <summary>
        /// Applies a selection sent from the view. options.ids lists object ids, each read through
        /// .Value, and ids with no matching object are ignored. Null options or null ids clear the
        /// whole selection. Only the difference is applied: with A and B selected and ids [B, C], A
        /// is deselected, C is selected and B is left alone. IsSelected is kept in step with the
        /// collection.
        /// </summary>
        public void UpdateSelection(dynamic options)
        {
            try
            {
                // The raised counter makes NotifySelectionChange return early for every collection
                // change made below.
                BeginSelectionUpdate();
                InvokeAction(() =>
                {
                    if (options != null && options.ids != null)
                    {
                        List<BaseObjectModel> newSelection = new List<BaseObjectModel>();
                        if (options.ids.Count > 0)
                        {
                            foreach (dynamic id in options.ids)
                            {
                                BaseObjectModel baseObject = FindObject(id.Value);
                                if (baseObject != null)
                                    newSelection.Add(baseObject);
                            }
                        }

                        // We now have the set of objects which should be selected.
                        // Go through all selected objects and figure out which ones are no longer selected.
                        List<BaseObjectModel> toRemove = SelectedObjectModels.Except(newSelection).ToList();
                        List<BaseObjectModel> toAdd = newSelection.Except(SelectedObjectModels).ToList();
                        foreach (BaseObjectModel removal in toRemove)
                        {
                            removal.IsSelected = false;
                            SelectedObjectModels.Remove(removal);
                        }
                        foreach (BaseObjectModel addition in toAdd)
                        {
                            addition.IsSelected = true;
                            SelectedObjectModels.Add(addition);
                        }
                    }
                    else
                    {
                        foreach (BaseObjectModel selected in SelectedObjectModels)
                        {
                            selected.IsSelected = false;
                        }
                        SelectedObjectModels.Clear();
                    }
                });
            }
            finally
            {
                // The counter is lowered without notifying, so a selection that came from the view
                // is not sent back to it. It runs in finally so that an exception cannot leave
                // notifications suppressed.
                EndSelectionUpdate(false);
            }
        }

        /// <summary>
        /// Moves HandleSelectionChange from the old collection to the new one. Null is allowed
        /// here, but SelectedObjectModel and the other selection methods need a collection.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<BaseObjectModel> SelectedObjectModels
        {
            get => _SelectedObjectModels;
            set
            {
                if (_SelectedObjectModels == value) return;
                if (_SelectedObjectModels != null)
                    _SelectedObjectModels.CollectionChanged -= HandleSelectionChange;

                _SelectedObjectModels = value;

                if (_SelectedObjectModels != null)
                    _SelectedObjectModels.CollectionChanged += HandleSelectionChange;

                NotifyPropertyChanged("SelectedObjectModels");
            }
        }

        public IEnumerable<IBaseObject> SelectedObjects => SelectedObjectModels;

        /// <summary>
        /// SelectedObjectModel always gets its change notification. The view is told about the
        /// selection only when the sender is the current collection, so an event from a replaced
        /// collection is ignored.
        /// </summary>
        private void HandleSelectionChange(object sender, NotifyCollectionChangedEventArgs e)
        {
            NotifyPropertyChanged("SelectedObjectModel");
            var coll = sender as System.Collections.ObjectModel.ObservableCollection<BaseObjectModel>;
            if (_SelectedObjectModels == coll)
            {
                NotifySelectionChange();
            }
        }

        /// <summary>
        /// Calls can nest. Notifications stay suppressed until every Begin has a matching End.
        /// </summary>
        private void BeginSelectionUpdate()
        {
            Interlocked.Increment(ref selectionCount);
        }

        /// <summary>
        /// Only the End call that brings the count back to zero can notify, and only when asked to.
        /// </summary>
        private void EndSelectionUpdate(bool notify)
        {
            if (Interlocked.Decrement(ref selectionCount) == 0 && notify)
                NotifySelectionChange();
        }

        /// <summary>
        /// Sends the graphic id and the ids of the selected objects, in selection order, to
        /// ApplicationState.ViewFeedback. Nothing is sent while a batch is open.
        /// </summary>
        private void NotifySelectionChange()
        {
            if (Interlocked.Read(ref selectionCount) != 0)
                return;

            SelectEventArgs args = new SelectEventArgs
            {
                GraphicId = Id,
                SelectedObjects = SelectedObjectModels.Select(x => x.Id).ToList()
            };

            ApplicationState.ViewFeedback.RaiseSelect(args);
        }

        /// <summary>
        /// Only selected text objects receive the font, and other selected objects are skipped.
        /// ApplyMaterial below does the same for quads.
        /// </summary>
        public void ApplyFont(FontModel font)
        {
            foreach (BaseObjectModel b in SelectedObjectModels)
            {
                if (b.Type != ObjectType.Text) continue;
                TextObjectModel text = b as TextObjectModel;
                if (text != null) text.Font = font;
            }
        }

        public void ApplyMaterial(MaterialModel mat)
        {
            foreach (BaseObjectModel b in SelectedObjectModels)
            {
                if (b.Type != ObjectType.Quad) continue;
                QuadObjectModel quad = b as QuadObjectModel;
                if (quad != null) quad.Material = mat;
            }
        }

        #endregion

        /// <summary>
        /// Rebuilds the hierarchy in a single pass that accepts objects in any order. A child whose
        /// parent has not been seen yet is parked in hasParent under the parent's id and handed
        /// over with SetChildren when the parent arrives. For example, [child 5 with parent 2,
        /// group 2 with parent 0] parks 5 under key 2, then gives 5 to group 2, which becomes
        /// top-level. A ParentId of 0 or below means top-level. Duplicate ids make Dictionary.Add
        /// throw.
        /// </summary>
        private void BuildObjectTree(Graphic graphic)
        {
            Dictionary<long, BaseObjectModel> objects = new Dictionary<long, BaseObjectModel>();
            Dictionary<long, List<BaseObjectModel>> hasParent = new Dictionary<long, List<BaseObjectModel>>();
            List<BaseObjectModel> top = new List<BaseObjectModel>();

            foreach (BaseObject obj in graphic.Objects)
            {
                var baseObject = CreateObject(obj) as BaseObjectModel;
                if (baseObject != null)
                {
                    objects.Add(baseObject.Id, baseObject);
                    if (hasParent.TryGetValue(obj.Id, out List<BaseObjectModel> found))
                    {
                        baseObject.SetChildren(found);
                        hasParent.Remove(obj.Id);
                    }

                    if (obj.ParentId > 0L)
                    {
                        BaseObjectModel parent;
                        if (objects.TryGetValue(obj.ParentId, out parent))
                        {
                            parent.AddChild(baseObject);
                        }
                        else
                        {
                            List<BaseObjectModel> missing;
                            if (!hasParent.TryGetValue(obj.ParentId, out missing))
                            {
                                missing = new List<BaseObjectModel>();
                                hasParent.Add(obj.ParentId, missing);
                            }
                            missing.Add(baseObject);
                        }
                    }
                    else
                    {
                        // A child whose parent id never appears stays in hasParent. It ends up in
                        // BaseObjectModels but in neither top nor any parent's children.
                        top.Add(baseObject);
                    }
                }
            }

            // All three collections are replaced together. The BaseObjectModels setter rewires its
            // handlers, and the view is rebuilt and pointed at the new list. The view sorts by Id,
            // so the order of objects.Values does not affect the display.
            InvokeAction(() =>
            {
                ChildModels = new System.Collections.ObjectModel.ObservableCollection<BaseObjectModel>(top);
                // Only a graphic built from a serialized Graphic attaches this handler to
                // ChildModels.
                ChildModels.CollectionChanged += ChildModels_CollectionChanged;
                BaseObjectModels = new ObservableItemCollection<BaseObjectModel>();
                BaseObjectModels.AddRange(objects.Values);

                ObjectList = new CollectionViewSource();
                ObjectList.SortDescriptions.Add(new SortDescription("Id", ListSortDirection.Ascending));
                ObjectList.Filter += ObjectFilter;
                RefreshObjectList();
            });
        }

        /// <summary>
        /// Forwards changes to the top-level list with null as the parent.
        /// </summary>
        private static void ChildModels_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            BaseObjectModel.ProcessChildChange(null, e);
        }

        /// <summary>
        /// Sends one update event for the object. Text and quad objects send their typed
        /// properties. Every other object, embedded objects included, is reported as a Group, with
        /// GroupProperties null whenever the object is not a GroupModel.
        /// </summary>
        private static void NotifyUpdate(IBaseObject obj)
        {
            if (obj == null) return;

            TextObjectModel text = obj as TextObjectModel;
            QuadObjectModel quad = obj as QuadObjectModel;
            GroupModel group = obj as GroupModel;
            if (text != null)
            {
                ApplicationState.ViewFeedback.RaiseUpdate(new UpdateEventArgs { Id = obj.Id, Type = ObjectType.Text, TextProperties = text });
                return;
            }

            if (quad != null)
            {
                ApplicationState.ViewFeedback.RaiseUpdate(new UpdateEventArgs { Id = quad.Id, Type = ObjectType.Quad, QuadProperties = quad });
                return;
            }

            ApplicationState.ViewFeedback.RaiseUpdate(new UpdateEventArgs { Id = obj.Id, Type = ObjectType.Group, GroupProperties = group });
        }

        /// <summary>
        /// This needs ObjectList.Source to have been set by RefreshObjectList first, because View
        /// is null until then.
        /// </summary>
        public void RefreshObjectView()
        {
            ObjectList.View.Refresh();
        }

        public long NextObjectId
        {
            get { return _NextObjectId; }
            set
            {
                if (_NextObjectId == value) return;
                _NextObjectId = value;
                NotifyPropertyChanged("NextObjectId");
            }
        }

        /// <summary>
        /// This advances NextObjectId past any id already used by an object. For example, with
        /// NextObjectId at 1000 and objects 1000 and 1001 present, the method returns 1002 and
        /// leaves NextObjectId at 1003.
        /// </summary>
        public long GenerateUniqueId()
        {
            // Only object ids are checked, although timeline ids also come from this counter. Each
            // candidate id costs a scan of every object.
            long id = NextObjectId++;
            while (Objects.Any(x => x.Id == id)) id = NextObjectId++;
            return id;
        }

        public void Cut()
        {
        }

        /// <summary>
        /// Walks depth-first and appends each descendant before that descendant's own children.
        /// Nothing is deduplicated here.
        /// </summary>
        private static void GetAllChildren(BaseObjectModel parent, ICollection<BaseObjectModel> toFill)
        {
            foreach (BaseObjectModel model in parent.ChildModels)
            {
                toFill.Add(model);
                GetAllChildren(model, toFill);
            }
        }

        /// <summary>
        /// The selected objects are serialized together with all their descendants, so the parent
        /// ids inside the copy can be resolved on paste. A child that is itself selected appears
        /// only once in the copy.
        /// </summary>
        public void Copy()
        {
            // The list starts with the selection itself, so top-level selected objects come first
            // and descendants follow.
            List<BaseObjectModel> children = new List<BaseObjectModel>(SelectedObjectModels);

            foreach (BaseObjectModel model in SelectedObjectModels)
            {
                GetAllChildren(model, children);
            }

            string save;
            // Graphic.CreateObject turns each model back into a serializable object. The clipboard
            // is left untouched when serialization fails.
            if (XmlHelper.SerializeToString(children.Distinct().Select(Graphic.CreateObject).ToArray(), out save))
            {
                Clipboard.SetData(DataFormats.Text, save);
            }
        }

        /// <summary>
        /// Rebuilds clipboard objects with fresh ids and restores their parent links. The old ids
        /// are used only to match children with parents. Objects whose parent is not on the
        /// clipboard are attached to the parent of the first selected object, or become top-level
        /// when nothing is selected or that object is itself top-level. Pasted objects are not
        /// selected.
        /// </summary>
        public void Paste()
        {
            if (!Clipboard.ContainsData(DataFormats.Text)) return;

            // The attach point is captured before any objects are added.
            BaseObjectModel anyModel = SelectedObjectModels.FirstOrDefault();
            BaseObjectModel anyModelsParent = null;
            if (anyModel != null)
            {
                anyModelsParent = anyModel.ParentModel;
            }

            BaseObject[] objects =
                XmlHelper.DeserializeFromString<BaseObject[]>(Clipboard.GetData(DataFormats.Text) as string);
            Dictionary<long, BaseObjectModel> oldIdToModel = new Dictionary<long, BaseObjectModel>();
            Dictionary<BaseObjectModel, long> hasOldParent = new Dictionary<BaseObjectModel, long>();

            if (objects == null)
                return;

            foreach (BaseObject baseObject in objects)
            {
                long oldId = baseObject.Id;
                // The new id is assigned before the model is built, so the model carries it. Ids
                // keep increasing because each model is added to BaseObjectModels before the next
                // id is generated.
                baseObject.Id = GenerateUniqueId();

                var baseObj = CreateObject(baseObject) as BaseObjectModel;
                if (baseObj != null)
                {
                    oldIdToModel.Add(oldId, baseObj);

                    // A parent that came earlier on the clipboard is linked right away. Otherwise
                    // the old parent id is remembered, including 0 for objects that were
                    // top-level.
                    if (oldIdToModel.ContainsKey(baseObject.ParentId))
                    {
                        BaseObjectModel parent = oldIdToModel[baseObject.ParentId];

                        baseObj.PasteParent(parent);
                    }
                    else
                    {
                        hasOldParent.Add(baseObj, baseObject.ParentId);
                    }

                    // Links earlier objects whose parent turns out to be this one. For example,
                    // with the copied order [child 11 with parent 10, group 10], the child waits
                    // in hasOldParent until group 10 arrives. The ToList snapshot allows removal
                    // while looping.
                    foreach (KeyValuePair<BaseObjectModel, long> kvp in hasOldParent.ToList())
                    {
                        if (kvp.Value == oldId)
                        {
                            kvp.Key.PasteParent(baseObj);
                            hasOldParent.Remove(kvp.Key);
                        }
                    }

                    BaseObjectModels.Add(baseObj);
                }
            }

            // Whatever is left had no parent among the pasted objects and becomes a root of the
            // paste.
            foreach (KeyValuePair<BaseObjectModel, long> pair in hasOldParent)
            {
                pair.Key.PasteParent(anyModelsParent);

                if (anyModelsParent == null)
                {
                    ChildModels.Add(pair.Key);
                }
            }
        }

        /// <summary>
        /// Removes the objects and all their descendants, deepest first, from the flat list, the
        /// top-level list and the selection. Each recursion level reports its own ids to
        /// CoreAccess.RemoveObjects, and an empty input returns before any call. Removing from
        /// BaseObjectModels also strips the objects from animations through
        /// BaseObjectModelsOnCollectionChanged.
        /// </summary>
        public void RemoveObjects(IEnumerable<BaseObjectModel> objects)
        {
            BaseObjectModel[] toRemove = objects as BaseObjectModel[] ?? objects.ToArray();
            if (!toRemove.Any()) return;

            foreach (BaseObjectModel obj in toRemove)
            {
                // The children are copied with ToList first, so the recursion walks a fixed list
                // even if detaching changes obj.ChildModels.
                RemoveObjects(obj.ChildModels.ToList());
                obj.ParentModel = null;
                BaseObjectModels.Remove(obj);
                ChildModels.Remove(obj);
                SelectedObjectModels.Remove(obj);
            }

            CoreAccess.RemoveObjects(Id, toRemove.Select(x => x.Id));
        }

        /// <summary>
        /// Only Remove actions are handled. Replace and Reset return early and do not even mark the
        /// project dirty. For each removed object, the first matching animated-object entry in
        /// every animation of every timeline is dropped.
        /// </summary>
        public void BaseObjectModelsOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action != NotifyCollectionChangedAction.Remove) return;
            foreach (object itemRemoved in e.OldItems)
            {
                foreach (TimelineModel timeline in TimelineModels)
                {
                    foreach (AnimationModel anim in timeline.AnimationModels)
                    {
                        AnimatedObjectModel obj = anim.AnimatedObjectModels.FirstOrDefault(x => x.Object == itemRemoved);
                        if (obj != null)
                        {
                            anim.AnimatedObjectModels.Remove(obj);
                        }
                    }
                }
            }
            DirtyProjectOnCollectionChanged(sender, e);
        }

        /// <summary>
        /// Asks the project to work out its save state again. This needs the weakly held project to
        /// still be alive.
        /// </summary>
        public void DirtyProjectOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            ProjectModel.DetermineSaveState();
        }

        /// <summary>
        /// A change to IsSelected on an object is ignored, so selecting does not dirty the project.
        /// Every other property change, including any on timelines, does.
        /// </summary>
        public void DirtyProjectOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            string[] ignoredProperties = null;
            if (sender is BaseObjectModel) ignoredProperties = new[] { "IsSelected" };

            if (ignoredProperties == null || !ignoredProperties.Contains(e.PropertyName))
            {
                ProjectModel.DetermineSaveState();
            }
        }

        public ICommand EditCommand { get; set; }
        public ICommand DeleteCommand { get; set; }
        /// <summary>
        /// Each read returns a new empty list. Objects are reached through Objects and ChildModels
        /// instead.
        /// </summary>
        public IEnumerable<IBaseObject> ChildObjects => new List<IBaseObject>();

        private WeakReference _ProjectModel;
        private long _Id;
        private string _Name;
        private bool _Locked;
        private ImageSource _Image;
        private int _X;
        private int _Y;
        private int _Z;
        private int _Width;
        private int _Height;
        private string _Zone;
        private bool _Visible;
        private ObservableItemCollection<BaseObjectModel> _BaseObjectModels;
        private System.Collections.ObjectModel.ObservableCollection<BaseObjectModel> _ChildModels;
        private CollectionViewSource _ObjectList;
        private ObservableItemCollection<TimelineModel> _TimelineModels;
        private ImageSource _Thumbnail;
        private int _CurrentFrame;
        private bool _IsPlaying;
        private int _DataCount;
        private int _PopCount;
        private int _MaxPerTopic;
        private bool _IsCrawl;
        private double _CrawlSpeed;
        private bool _IsCrawlBackground;
        private TimelineModel _SelectedTimelineModel;
        private AnimationModel _SelectedAnimationModel;
        private System.Collections.ObjectModel.ObservableCollection<BaseObjectModel> _SelectedObjectModels;
        /// <summary>
        /// Depth of the open selection batches. It is a long so that Interlocked.Read can be used
        /// on it.
        /// </summary>
        private long selectionCount;
        /// <summary>
        /// The next candidate id handed out by GenerateUniqueId.
        /// </summary>
        private long _NextObjectId;
    }
}

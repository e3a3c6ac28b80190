/*
 * Keeps an editable object's state in the view model and mirrors most changes to the rendering
 * core through CoreAccess calls keyed by graphic id and object id. That state is identity,
 * position, depth, rotation, scale, alpha, visibility, lock, mask settings and parent/child links.
 * Most setters round or clamp the value, then go through ChangeProperty, which records an
 * ObjectUndoAction on the owning GraphicModel once _Initialized is set and applies the change
 * through an update delegate that undo and redo replay. Moves use SetPosition, which records one
 * undo point per call, or one point for a whole drag between BeginMove and EndMove. Parents are
 * held by weak reference, and reparenting shifts local X and Y so the object stays at the same
 * absolute spot.
 */
namespace GraphicEditor.App.ViewModel.Edit
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Media.Media3D;
    using Sybefen.GraphicSDK;
    using Sybefen.GraphicSDK.Serialization;
    using Core;
    using global::GraphicEditor.App.ViewModel.Undo;
    using global::GraphicEditor.Core;
    using RMUtility;
    using RMUtility.Collections;
    using RMUtility.Collections.Serialization;
    using RMUtility.Extensions;
    using RMUtility.ViewModel;
    using Point = System.Windows.Point;
    using Size = System.Windows.Size;

    /// <summary>
    /// Subclasses provide Clone, which the copy constructor calls on each child to copy a whole
    /// subtree into another graphic.
    /// </summary>
    public abstract class BaseObjectModel : UndoModelBase, IBaseObject
    {
        /// <summary>
        /// Stays false unless a subclass sets it; while false, ChangeProperty applies changes
        /// without recording undo steps, so values set during construction do not enter the undo
        /// history.
        /// </summary>
        protected bool _Initialized;

        /// <summary>
        /// The owning graphic is reached through this wrapper's Target; its id is used in every
        /// core call and undo record.
        /// </summary>
        readonly WeakReferenceWrapper<GraphicModel> _Graphic;
        long _Id;

        protected string _Name;

        /// <summary>
        /// Non-null only while a drag is in progress: BeginMove stores the starting position and
        /// EndMove clears it.
        /// </summary>
        Point3D? oldPosition;
        double _X;
        double _Y;
        double _Z;
        double _RotationZ;
        double _ScaleX;
        double _ScaleY;
        bool _Visible;
        bool _Locked;
        double _Alpha;
        bool _IsSelected;
        bool _SkipLastCrawlItem;
        string _MaskFile;
        double? _MaskRectWidth;
        double? _MaskRectHeight;

        /// <summary>
        /// Weak link to the parent, so a child does not keep its parent alive; ParentModel returns
        /// null when it is unset or its target is gone.
        /// </summary>
        WeakReference _ParentModel;

        public abstract BaseObjectModel Clone(GraphicModel graphic);

        protected BaseObjectModel(GraphicModel graphic, long id, string name, bool visible, bool locked, double alpha,
                                  double x, double y, double z, double rotationZ, double scaleX, double scaleY, string maskFile, double? maskRectWidth, double? maskRectHeight, bool skipLastCrawlItem)
        {
            _Graphic = graphic;
            // Id goes through its setter, which raises a notification, while most other values are
            // written straight to fields, so construction makes no core calls for them.
            Id = id;
            _Name = name;
            _Visible = visible;
            _Locked = locked;
            _Alpha = alpha;
            _X = x;
            _Y = y;
            _Z = z;
            _RotationZ = rotationZ;
            _ScaleX = scaleX;
            _ScaleY = scaleY;
            _MaskFile = maskFile;
            // Zero or negative mask sizes become null, e.g. a width of 0 is stored as null and 50
            // stays 50; a null input stays null because the lifted comparison is false.
            _MaskRectWidth = maskRectWidth <= 0d ? null : maskRectWidth;
            _MaskRectHeight = maskRectHeight <= 0d ? null : maskRectHeight;
            
            // The commands flip the flags through their setters, so each toggle reaches the core
            // and raises a notification, without an undo step.
            ToggleVisibilityCommand = new DelegateCommand(t => Visible = !Visible);
            ToggleLockedCommand = new DelegateCommand(t => Locked = !Locked);
            // Set through the property: false matches the field default and returns early, while
            // true goes through ChangeProperty, which records no undo step here because
            // _Initialized is still false but still raises the notification.
            SkipLastCrawlItem = skipLastCrawlItem;
        }

        /// <summary>
        /// Creates a fresh object with a default id and name from GraphicManager, shown, unlocked,
        /// fully opaque, at the origin with scale 1 and no mask.
        /// </summary>
        protected BaseObjectModel(GraphicModel graphic)
            : this(graphic, GraphicManager.GetDefaultObjectId(graphic), GraphicManager.GetDefaultGroupName(graphic),
                   true, false, 1d,
                   0, 0, 0, 0, 1, 1, null, null, null, false)
        {
            // The child collection is created and hooked here so that items added to it later are
            // reparented through Children_CollectionChanged.
            ChildModels = new ObservableCollection<BaseObjectModel>();
            ChildModels.CollectionChanged += Children_CollectionChanged;
        }

        /// <summary>
        /// Builds the view model from a stored BaseObject, copying its id, name, flags, transform
        /// and mask values as they are.
        /// </summary>
        protected BaseObjectModel(GraphicModel graphic, BaseObject baseObj)
            : this(graphic, baseObj.Id, baseObj.Name, baseObj.Visible, baseObj.Locked, baseObj.Alpha,
                   baseObj.Position.X, baseObj.Position.Y, baseObj.Position.Z, baseObj.Rotation.Z, baseObj.Scale.X, baseObj.Scale.Y, baseObj.MaskFile, baseObj.MaskRectWidth, baseObj.MaskRectHeight, baseObj.SkipLastCrawlItem)
        {
            ChildModels = new ObservableCollection<BaseObjectModel>();
            ChildModels.CollectionChanged += Children_CollectionChanged;
        }

        /// <summary>
        /// Copies another object into the given graphic: the copy gets a new default id but the
        /// source's name, flags, transform and mask values, and its children are copied
        /// recursively.
        /// </summary>
        protected BaseObjectModel(BaseObjectModel source, GraphicModel graphic)
            : this(graphic, GraphicManager.GetDefaultObjectId(graphic),
                source.Name, source.Visible, source.Locked, source.Alpha, source.X, source.Y, source.Z, source.RotationZ, source.ScaleX, source.ScaleY, source.MaskFile, source.MaskRectWidth, source.MaskRectHeight, source.SkipLastCrawlItem)
        {
            ChildModels = new ObservableCollection<BaseObjectModel>();
            ChildModels.CollectionChanged += Children_CollectionChanged;

            // Each child is cloned into the target graphic and attached through AddChild, which
            // keeps its local position; AddDuplicatedObject then receives the source graphic, the
            // original child and its copy.
            foreach (var t in source.ChildModels)
            {
                var copy = t.Clone(graphic);
                AddChild(copy);
                graphic.AddDuplicatedObject(source.GraphicImpl, t, copy);
            }
        }

        [Browsable(false)]
        [Editor]
        public IGraphic Graphic
        {
            get { return _Graphic.Target; }
        }

        protected GraphicModel GraphicImpl
        {
            get { return _Graphic.Target; }
        }

        [Description("The object type.")]
        [Category("General")]
        [DisplayName("Type")]
        [Editor]
        public virtual ObjectType Type
        {
            // Subclasses override this to report their own kind; the base value is Card.
            get { return ObjectType.Card; }
        }

        [Description("The unique id for the object.")]
        [Category("General")]
        [DisplayName("Id")]
        [Editor]
        public long Id
        {
            get { return _Id; }
            // Changing Id only raises a notification; it is neither sent to the core nor recorded
            // for undo.
            set
            {
                _Id = value;
                NotifyPropertyChanged("Id");
            }
        }

        [Editor]
        public ICommand ToggleVisibilityCommand { get; set; }

        [Editor]
        public ICommand ToggleLockedCommand { get; set; }

        [Description("The object name.")]
        [Category("General")]
        [DisplayName("Name")]
        [Editor]
        public string Name
        {
            get { return _Name; }
            set
            {
                var oldValue = _Name;
                var newValue = value;

                // The core rename runs first and only when the name differs; if the core call
                // returns false, nothing is stored, tracked or notified.
                if (string.Equals(_Name, newValue) || !CoreAccess.RenameObject(Graphic.Id, Id, newValue)) return;

                // Shared by the first apply and by undo and redo: it stores the name and raises
                // the notification through InvokeAction.
                Action<string> update = x =>
                                        {
                                            _Name = x;
                                            InvokeAction(() => NotifyPropertyChanged("Name"));
                                        };

                // Unlike ChangeProperty, this records the undo step whether or not _Initialized is
                // set; undo and redo repeat the core rename before updating the field, since
                // nothing else tells the core.
                GraphicImpl.TrackAndNotify(new ObjectUndoAction("Rename Object",
                                                                string.Format("Rename '{0}' to '{1}'", oldValue, newValue),
                                                                this,
                                                                new
                                                                {
                                                                    ProjectName = Graphic.Project.Name,
                                                                    GraphicId = Graphic.Id,
                                                                    ObjectId = Id,
                                                                    oldValue,
                                                                    newValue
                                                                },
                                                                x => { CoreAccess.RenameObject(x.GraphicId, x.ObjectId, x.Context.oldValue); update(x.Context.oldValue); },
                                                                x => { CoreAccess.RenameObject(x.GraphicId, x.ObjectId, x.Context.newValue); update(x.Context.newValue); }));

                update(newValue);
            }
        }

        [Description("The horizontal component of position.")]
        [Category("General")]
        [DisplayName("X")]
        public double X
        {
            get { return _X; }
            // Routes through SetPosition with the current Y, so X and Y share one rounding, undo
            // and core update path.
            set
            {
                SetPosition(value, Y);
            }
        }

        [Description("The vertical component of position.")]
        [Category("General")]
        [DisplayName("Y")]
        public double Y
        {
            get { return _Y; }
            set
            {
                SetPosition(X, value);
            }
        }

        [Description("The depth of the object.")]
        [Category("General")]
        [DisplayName("Z")]
        public double Z
        {
            get { return _Z; }
            set
            {
                // Depth is kept to two decimals, e.g. 1.236 becomes 1.24; a value that rounds to
                // the current one changes nothing.
                var newValue = Math.Round(value, 2);
                if (_Z == newValue) return;

                Action<double> update = x =>
                                        {
                                            // The new depth is sent with the current X, Y and
                                            // parent id, or -1 when there is no parent.
                                            CoreAccess.MoveObject(Graphic.Id, Id, X, Y, x, Parent?.Id ?? -1);
                                            _Z = x;
                                            InvokeAction(() => NotifyPropertyChanged("Z"));
                                        };

                this.ChangeProperty("Z", ref _Z, newValue, update);
            }
        }

        public Point3D Position
        {
            get { return new Point3D(X, Y, Z); }
            // X and Y are set together first, then Z through its own setter, so one assignment can
            // record two undo steps, one for the move and one for the depth.
            set
            {
                SetPosition(value.X, value.Y);
                Z = value.Z;
            }
        }

        public Point3D Rotation
        {
            // Only rotation about Z is kept; X and Y read as 0 and are ignored when set.
            get { return new Point3D(0, 0, RotationZ); }
            set
            {
                RotationZ = value.Z;
            }
        }

        public Point3D Scale
        {
            // Z scale reads as 1 and is ignored when set.
            get { return new Point3D(ScaleX, ScaleY, 1); }
            set
            {
                ScaleX = value.X;
                ScaleY = value.Y;
            }
        }

        [Description("The rotation angle of the object, in degrees.")]
        [Category("General")]
        [DisplayName("RotationZ")]
        public double RotationZ
        {
            get { return _RotationZ; }
            set
            {
                // Rounded to two decimals like the other transform values, e.g. 45.678 becomes
                // 45.68.
                var newValue = Math.Round(value, 2);
                if (_RotationZ != newValue)
                {
                    Action<double> update = x =>
                                            {
                                                _RotationZ = x;
                                                // RotationZ is read after the field is written, so
                                                // the core gets the value being applied, including
                                                // during undo and redo.
                                                CoreAccess.RotateObject(Graphic.Id, Id, 0, 0, RotationZ);
                                                InvokeAction(() => NotifyPropertyChanged("RotationZ"));
                                            };

                    this.ChangeProperty("RotationZ", ref _RotationZ, newValue, update);
                }
            }
        }

        [Description("The scale of the object along the x-axis.")]
        [Category("General")]
        [DisplayName("Scale.X")]
        public double ScaleX
        {
            get { return _ScaleX; }
            set
            {
                var newValue = Math.Round(value, 2);
                if (_ScaleX != newValue)
                {
                    Action<double> update = x =>
                                            {
                                                _ScaleX = x;
                                                // Both axes are sent on each change, so the core
                                                // receives the pair as stored at that moment.
                                                CoreAccess.ScaleObject(Graphic.Id, Id, ScaleX, ScaleY, 1.0);
                                                InvokeAction(() => NotifyPropertyChanged("ScaleX"));
                                            };

                    this.ChangeProperty("ScaleX", ref _ScaleX, newValue, update);
                }
            }
        }

        [Description("The scale of the object along the y-axis.")]
        [Category("General")]
        [DisplayName("Scale.Y")]
        public double ScaleY
        {
            get { return _ScaleY; }
            set
            {
                var newValue = Math.Round(value, 2);
                if (_ScaleY != newValue)
                {
                    Action<double> update = x =>
                                            {
                                                _ScaleY = x;
                                                CoreAccess.ScaleObject(Graphic.Id, Id, ScaleX, ScaleY, 1.0);
                                                InvokeAction(() => NotifyPropertyChanged("ScaleY"));
                                            };

                    this.ChangeProperty("ScaleY", ref _ScaleY, newValue, update);
                }
            }
        }

        [Description("The visibility of the object.")]
        [Category("General")]
        [DisplayName("Visible")]
        public bool Visible
        {
            get { return _Visible; }
            set
            {
                // Visibility and lock bypass ChangeProperty: they go straight to the core and are
                // not recorded for undo.
                if (_Visible == value) return;
                _Visible = value;

                CoreAccess.ShowObject(Graphic.Id, Id, value);
                NotifyPropertyChanged("Visible");
            }
        }

        [Description("The visibility of the object.")]
        [Category("General")]
        [DisplayName("Locked")]
        public bool Locked
        {
            get { return _Locked; }
            set
            {
                if (_Locked == value) return;
                _Locked = value;

                CoreAccess.LockObject(Graphic.Id, Id, value);
                NotifyPropertyChanged("Locked");
            }
        }

        public double AlphaPercent
        {
            // Percentage view of Alpha; e.g. setting 37 passes 0.37, which Alpha rounds to 0.4, so
            // this then reads 40.
            get { return Alpha * 100.0; }
            set
            {
                Alpha = value / 100.0;
            }
        }

        [Description("The transparency of the object.")]
        [Category("General")]
        public double Alpha
        {
            get { return _Alpha; }
            set
            {
                // Clamped to 0..1 and kept to one decimal, e.g. 1.5 becomes 1.0 and 0.37 becomes
                // 0.4.
                var newValue = Math.Round(value.Clamp(0.0, 1.0), 1);
                if (_Alpha != newValue)
                {
                    Action<double> update = x =>
                                            {
                                                _Alpha = x;
                                                CoreAccess.UpdateAlpha(Graphic.Id, Id, x);
                                                // Both notifications are raised, since AlphaPercent
                                                // is derived from Alpha.
                                                InvokeAction(() => { NotifyPropertyChanged("Alpha"); NotifyPropertyChanged("AlphaPercent"); });
                                            };

                    this.ChangeProperty("Alpha", ref _Alpha, newValue, update);
                }
            }
        }

        [Browsable(false)]
        public bool IsSelected
        {
            get { return _IsSelected; }
            set
            {
                // View state only: no core call and no undo step.
                if (_IsSelected == value) return;
                _IsSelected = value;

                NotifyPropertyChanged("IsSelected");
            }
        }

        [Description("Force skip the previous crawl item when determining the positioning of this one")]
        [Category("General")]
        [DisplayName("Skip Last Crawl Item")]
        public bool SkipLastCrawlItem
        {
            get { return _SkipLastCrawlItem; }
            set
            {
                if (_SkipLastCrawlItem == value) return;

                Action<bool> assign = x =>
                    {
                        _SkipLastCrawlItem = x;
                    };

                // No core callback is given, so this flag is only stored, tracked and notified,
                // never sent to the core.
                var update = CreateUpdate("SkipLastCrawlItem", assign, null);
                this.ChangeProperty("SkipLastCrawlItem", ref _SkipLastCrawlItem, value, update);
            }
        }

        public string MaskFile
        {
            get { return _MaskFile; }
            set
            {
                // Empty or whitespace names are stored as null; there is no equality check, so
                // each assignment calls the core and notifies.
                _MaskFile = string.IsNullOrWhiteSpace(value) ? null : value;
                CoreAccess.UpdateMaskFile(Graphic.Id, Id, _MaskFile);
                NotifyPropertyChanged("MaskFile");
            }
        }

        public double? MaskRectWidth
        {
            get { return _MaskRectWidth; }
            set
            {
                _MaskRectWidth = value;
                // Width and height go to the core together, so each setter also sends the other's
                // current value.
                CoreAccess.UpdateMaskRect(Graphic.Id, Id, _MaskRectWidth, _MaskRectHeight);
                NotifyPropertyChanged("MaskRectWidth");
            }
        }

        public double? MaskRectHeight
        {
            get { return _MaskRectHeight; }
            set
            {
                _MaskRectHeight = value;
                CoreAccess.UpdateMaskRect(Graphic.Id, Id, _MaskRectWidth, _MaskRectHeight);
                NotifyPropertyChanged("MaskRectHeight");
            }
        }        

        public IBaseObject Parent
        {
            get { return ParentModel; }
            // A value that is not a BaseObjectModel becomes null, which detaches the object from
            // its parent.
            set { ParentModel = value as BaseObjectModel; }
        }

        public BaseObjectModel ParentModel
        {
            get
            {
                if (_ParentModel != null)
                {
                    if (_ParentModel.IsAlive)
                        return _ParentModel.Target as BaseObjectModel;
                }
                return null;
            }
            set
            {
                if (ParentModel == value) return;

                // UpdateParent starts from the current parent, so it can take the object out of
                // that parent's children and shift its position before the new link is stored.
                UpdateParent(ParentModel, value);
                NotifyPropertyChanged("ParentModel");
            }
        }

        public ObservableCollection<BaseObjectModel> ChildModels { get; private set; }

        public IEnumerable<IBaseObject> Children
        {
            get { return ChildModels; }
        }

        /// <summary>
        /// Links objects that are added to, or replace items in, a parent's ChildModels to that
        /// parent; Remove and Move are not handled, so removing an item leaves its parent link in
        /// place.
        /// </summary>
        public static void ProcessChildChange(BaseObjectModel parent, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    {
                        if (e.NewItems != null)
                            SetParent(parent, e.NewItems.Cast<BaseObjectModel>());
                        break;
                    }
                case NotifyCollectionChangedAction.Replace:
                    {
                        if (e.NewItems != null)
                            SetParent(parent, e.NewItems.Cast<BaseObjectModel>());
                        break;
                    }
                case NotifyCollectionChangedAction.Reset:
                    {
                        if (e.NewItems != null)
                            SetParent(parent, e.NewItems.Cast<BaseObjectModel>());
                        break;
                    }
            }
        }

        public bool Published
        {
            // Always reports true; assigned values are discarded.
            get { return true; }
            set { }
        }

        private static void SetParent(BaseObjectModel parent, IEnumerable<BaseObjectModel> children)
        {
            // Each child goes through UpdateParent from its current parent, which returns at once
            // when SetParentInternal already pointed it at this parent before adding it.
            foreach (var t in children)
                t.UpdateParent(t.ParentModel, parent);
        }

        public void BeginMove()
        {
            // Only save old position for first move
            if (oldPosition == null)
                oldPosition = Position;
        }

        public void EndMove()
        {
            if (oldPosition == null) return;
            {
                // Only X and Y are compared, so a drag that ends where it started records nothing;
                // the start is cleared either way.
                if (oldPosition.Value.X != Position.X || oldPosition.Value.Y != Position.Y)
                    CreateUndoPoint(oldPosition.Value, Position);
            }
            oldPosition = null;
        }

        public void MoveBy(double x, double y)
        {
            // Relative move through SetPosition, e.g. (10,20) moved by (5,-3) goes to (15,17),
            // with the same rounding and undo handling.
            SetPosition(X + x, Y + y);
        }

        public void SetPosition(double posX, double posY)
        {
            var oldValue = Position;
            // Both coordinates are kept to two decimals; Z is left as 0 here because
            // UpdatePosition keeps the current depth.
            var newValue = new Point3D(Math.Round(posX, 2), Math.Round(posY, 2), 0);

            if (oldValue.X == newValue.X && oldValue.Y == newValue.Y) return;

            // If oldPosition is set, user is already moving the object; so skip undo tracking
            if (oldPosition == null)
                CreateUndoPoint(oldValue, newValue);

            UpdatePosition(newValue);
        }

        public void PasteParent(BaseObjectModel newParent)
        {
            // Links to the new parent without the shift UpdateParent applies, so the pasted local
            // X and Y are kept, then the core is told the new parent id.
            SetParentInternal(newParent);
            CoreAccess.MoveObject(Graphic.Id, Id, X, Y, Z, Parent?.Id ?? -1);
        }

        public void AddChild(BaseObjectModel child)
        {
            // The handler is detached while the child is added, so the child skips UpdateParent
            // and keeps its local position with no undo step.
            ChildModels.CollectionChanged -= Children_CollectionChanged;
            child.SetParentInternal(this);
            ChildModels.CollectionChanged += Children_CollectionChanged;
        }

        public void SetChildren(IEnumerable<BaseObjectModel> children)
        {
            ChildModels.CollectionChanged -= Children_CollectionChanged;

            // Because we are setting old children objects to a new instance, their Parent properties
            // do not get updated properly, so do it manually.
            var values = children as BaseObjectModel[] ?? children.ToArray();
            // The old collection lost its handler above and the new one gets it below, so only the
            // current collection drives reparenting.
            ChildModels = new ObservableCollection<BaseObjectModel>(values);

            // Each child gets the weak parent link; Contains is already true, so nothing is added
            // twice.
            foreach (var t in values)
                t.SetParentInternal(this);

            ChildModels.CollectionChanged += Children_CollectionChanged;
        }

        public void Children_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            ProcessChildChange(this, e);
        }


        /// <summary>
        /// Sums X and Y up the parent chain; e.g. a grandparent at (5,5), a parent at (10,0) and
        /// this object at (1,2) give (16,7). Z is always 0.
        /// </summary>
        public Point3D GetAbsolutePosition()
        {
            var position = new Point3D(0, 0, 0);

            if (Parent != null)
                position = ParentModel.GetAbsolutePosition();

            position.Offset(X, Y, 0);
            return position;
        }

        // Track undo model changes
        protected void ChangeProperty<T>(string propertyName, ref T field, T value, Action<T> update)
        {
            var oldValue = field;
            var newValue = value;

            // The field is written before the undo step and before update runs, so update finds
            // the new value already stored.
            field = value;

            // The undo action keeps old and new values in its context, and undo or redo replays
            // the same update delegate with one of them.
            if (_Initialized)
            {
                GraphicImpl.TrackAndNotify(
                    new ObjectUndoAction("Change '" + propertyName + "'",
                                         string.Format("Change '{0}' from '{1}' to '{2}'", propertyName, oldValue, newValue),
                                         this,
                                         new
                                         {
                                             ProjectName = Graphic.Project.Name,
                                             GraphicId = Graphic.Id,
                                             ObjectId = Id,
                                             oldValue,
                                             newValue
                                         },
                                         x => update(x.Context.oldValue),
                                         x => update(x.Context.newValue)
                        ));
            }

            // Runs after tracking; the update pushes the value to the core and raises the
            // notification.
            update(newValue);
        }

        // Generic way to create an update command
        protected Action<T> CreateUpdate<T>(string propertyName, Action<T> assign, Action coreNotify)
        {
            // The returned delegate assigns at once and defers the notification, then the optional
            // core callback, to InvokeAction.
            return x =>
                {
                    assign(x);
                    InvokeAction(() =>
                        {
                            NotifyPropertyChanged(propertyName);
                            if (coreNotify != null) coreNotify();
                        });
                };
        }

        private void UpdateParent(BaseObjectModel oldParent, BaseObjectModel newParent)
        {
            if (oldParent == newParent) return;

            // Because we are visually reparenting an object, we need to readjust the position
            // so the object looks in the same place as it did before the reparenting.
            var oldAbsolutePosition = new Point3D(0, 0, 0);
            var newAbsolutePosition = new Point3D(0, 0, 0);

            if (oldParent != null)
                oldAbsolutePosition = oldParent.GetAbsolutePosition();

            if (newParent != null)
                newAbsolutePosition = newParent.GetAbsolutePosition();

            // The offset is the old parent's absolute position minus the new one's; e.g. old at
            // (100,50), new at (30,20) gives (70,30), so a child at local (10,10), absolute
            // (110,60), becomes (80,40) and stays at (110,60).
            var offsetX = oldAbsolutePosition.X - newAbsolutePosition.X;
            var offsetY = oldAbsolutePosition.Y - newAbsolutePosition.Y;

            // Removal fires the old parent's handler with Remove, which ProcessChildChange does
            // not handle.
            if (oldParent != null)
                oldParent.ChildModels.Remove(this);

            // The link is stored before the add to the new parent's ChildModels, so the Add
            // handler finds the parent already set and returns at once.
            SetParentInternal(newParent);

            // Adjust based on old position to keep object in same visual spot. When the offset moves
            // nothing, MoveBy sends nothing, so the new parent's id is sent here instead.
            var before = Position;
            // The shift goes through SetPosition, so it is recorded for undo unless a drag is in
            // progress.
            MoveBy(offsetX, offsetY);
            if (Position == before)
                CoreAccess.MoveObject(Graphic.Id, Id, X, Y, Z, Parent?.Id ?? -1);
        }

        private void SetParentInternal(BaseObjectModel parent)
        {
            // Passing null only clears the link; the object stays in its old parent's ChildModels.
            if (parent != null)
            {
                _ParentModel = new WeakReference(parent);
                if (!parent.ChildModels.Contains(this))
                    parent.ChildModels.Add(this);
            }
            else
                _ParentModel = null;
        }

        private void UpdatePosition(Point3D pos)
        {
            // Writes fields and core directly with no rounding or undo, keeping the current Z and
            // sending the current parent id; callers round first.
            _X = pos.X;
            _Y = pos.Y;
            CoreAccess.MoveObject(Graphic.Id, Id, pos.X, pos.Y, Z, Parent?.Id ?? -1);
            InvokeAction(() => { NotifyPropertyChanged("X"); NotifyPropertyChanged("Y"); });
        }

        private void CreateUndoPoint(Point3D oldValue, Point3D newValue)
        {
            // Name is read now for the description, so a later rename does not change it.
            GraphicImpl.TrackAndNotify(new ObjectUndoAction("Move Object",
                                                            string.Format("Move '{0}' to ({1},{2})", Name, newValue.X, newValue.Y),
                                                            this,
                                                            new
                                                            {
                                                                ProjectName = Graphic.Project.Name,
                                                                GraphicId = Graphic.Id,
                                                                ObjectId = Id,
                                                                oldValue,
                                                                newValue
                                                            },
                                                            x =>
                                                            {
                                                                // Depth and parent id are read when undo runs, not
                                                                // when the point is made; UpdatePosition then sends
                                                                // the move again and updates the fields and
                                                                // notifications.
                                                                CoreAccess.MoveObject(x.GraphicId, x.ObjectId, x.Context.oldValue.X, x.Context.oldValue.Y, Z, Parent?.Id ?? -1);
                                                                UpdatePosition(x.Context.oldValue);
                                                            },
                                                            x =>
                                                            {
                                                                CoreAccess.MoveObject(x.GraphicId, x.ObjectId, x.Context.newValue.X, x.Context.newValue.Y, Z, Parent?.Id ?? -1);
                                                                UpdatePosition(x.Context.newValue);
                                                            }));
        }
    }
}

/*
 * Acts as the view model for one object in a graphic. It holds the editable state (name, position,
 * rotation, scale, visibility, lock, alpha, mask) and passes each change to CoreAccess, keyed by
 * the graphic id and the object id, before raising property-change notifications. Rename and X/Y
 * moves are recorded on the graphic's undo tracker as ObjectUndoAction entries, whose undo and
 * redo repeat the core call and refresh the model. Objects form a tree in which X and Y are
 * relative to the parent. Items added to a ChildModels collection through its change handler are
 * re-parented and shifted so their absolute position stays put, while AddChild and SetChildren
 * link items without moving them.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using System.Linq;
using System.ComponentModel;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows.Media.Media3D;
using Sybefen.ProductSDK;
using Sybefen.GraphicSDK;
using Point3D = System.Windows.Media.Media3D.Point3D;
using Sybefen.GraphicSDK.Serialization;
using GraphicEditor.Core;
using RMUtility;
using RMUtility.ViewModel;
using RMUtility.Collections;
using RMUtility.Extensions;
using GraphicEditor.ViewModel.Undo;

namespace GraphicEditor.ViewModel
{
    public abstract class BaseObjectModel : UndoModelBase, IBaseObject
    {
        /// <summary>
        /// The owning graphic is held through a WeakReferenceWrapper; both Graphic and GraphicImpl
        /// read its Target.
        /// </summary>
        private readonly WeakReferenceWrapper<GraphicModel> _Graphic;
        private long _Id;
        protected string _Name;
        /// <summary>
        /// Position captured by BeginMove. While it has a value, SetPosition records no undo
        /// points, so EndMove can record a whole drag as a single entry.
        /// </summary>
        private Point3D? oldPosition;

        private double _X;
        private double _Y;
        private double _Z;
        private double _RotationZ;
        private double _ScaleX;
        private double _ScaleY;
        private bool _Visible;
        private bool _Locked;
        private double _Alpha;
        private bool _IsSelected;
        private bool _SkipLastCrawlItem;
        private string _MaskFile;
        private double? _MaskRectWidth;
        private double? _MaskRectHeight;
        
        /// <summary>
        /// The parent is held weakly, so a child never keeps its parent alive; ParentModel returns
        /// null once the target has been collected.
        /// </summary>
        private WeakReference _ParentModel;

        public abstract BaseObjectModel Clone(GraphicModel graphic);

        #region Constructors
        /// <summary>
        /// Writes the backing fields directly, so no CoreAccess call is made during construction.
        /// This constructor does not create ChildModels; each chained constructor below does, and
        /// it must run before any child is added.
        /// </summary>
        protected BaseObjectModel(GraphicModel graphic, long id, string name, bool visible, bool locked,
            double alpha, double x, double y, double z, double rotationZ, double scaleX, double scaleY,
            string maskFile, double? maskRectWidth, double? maskRectHeight, bool skipLastCrawlItem)
        {
            this._Graphic = graphic;
            this.Id = id;

            this._Name = name;
            this._Visible = visible;
            this._Locked = locked;
            this._Alpha = alpha;
            this._X = x;
            this._Y = y;
            this._Z = z;
            this._RotationZ = rotationZ;
            this._ScaleX = scaleX;
            this._ScaleY = scaleY;
            this._MaskFile = maskFile;
            // A null width stays null because the lifted comparison with null is false. Zero or
            // negative values become null, so 0 becomes null and 12.5 stays 12.5; the MaskRect
            // setters below do not apply this rule.
            this._MaskRectWidth = maskRectWidth <= 0.0 ? null : maskRectWidth;
            this._MaskRectHeight = maskRectHeight <= 0.0 ? null : maskRectHeight;
            this.ToggleVisibilityCommand = new DelegateCommand(t => { this.Visible = !this.Visible; });
            this.ToggleLockedCommand = new DelegateCommand(t => { this.Locked = !this.Locked; });
            this.SkipLastCrawlItem = skipLastCrawlItem;
        }

        protected BaseObjectModel(GraphicModel graphic)
            : this(graphic, GraphicManager.GetDefaultObjectId(graphic), GraphicManager.GetDefaultGroupName(graphic), true, false,
            1.0, 0.0, 0.0, 0.0, 0.0, 1.0, 1.0, null, null, null, false)
        {
            ChildModels = new ObservableCollection<BaseObjectModel>();
            ChildModels.CollectionChanged += Children_CollectionChanged;
        }

        protected BaseObjectModel(GraphicModel graphic, BaseObject baseObj)
            : this(graphic, baseObj.Id, baseObj.Name, baseObj.Visible, baseObj.Locked,
            baseObj.Alpha, baseObj.Position.X, baseObj.Position.Y, baseObj.Position.Z,
            baseObj.Rotation.Z, baseObj.Scale.X, baseObj.Scale.Y, baseObj.MaskFile, baseObj.MaskRectWidth, baseObj.MaskRectHeight, baseObj.SkipLastCrawlItem)
        {
            ChildModels = new ObservableCollection<BaseObjectModel>();
            ChildModels.CollectionChanged += Children_CollectionChanged;
        }

        /// <summary>
        /// Copies another object's settings under a fresh default id. Each child is copied with the
        /// abstract Clone and attached with AddChild, so no parent change or coordinate shift
        /// happens. The graphic is told how each source child maps to its copy.
        /// </summary>
        protected BaseObjectModel(BaseObjectModel source, GraphicModel graphic)
            : this(graphic, GraphicManager.GetDefaultObjectId(graphic), source.Name, source.Visible, source.Locked,
                source.Alpha, source.X, source.Y, source.Z, source.RotationZ, source.ScaleX, source.ScaleY,
                source.MaskFile, source.MaskRectWidth, source.MaskRectHeight, source.SkipLastCrawlItem)
        {
            ChildModels = new ObservableCollection<BaseObjectModel>();
            ChildModels.CollectionChanged += Children_CollectionChanged;

            foreach (var child in source.ChildModels)
            {
                var newChild = child.Clone(graphic);
                AddChild(newChild);

                graphic.AddDuplicatedObject(source.GraphicImpl, child, newChild);
            }
        }
        #endregion

        [Browsable(false)]
        [Editor]
        public IGraphic Graphic
        {
            get { return _Graphic.Target; }
        }

        /// <summary>
        /// Gives the same target as Graphic, typed as GraphicModel so that Track and
        /// AddDuplicatedObject can be reached.
        /// </summary>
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
            get { return ObjectType.Generic; }
        }

        [Description("The unique id for the object.")]
        [Category("General")]
        [DisplayName("Id")]
        [Editor]
        public long Id
        {
            get { return _Id; }
            set
            {
                _Id = value;
                NotifyPropertyChanged(nameof(Id));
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

                // An identical name returns early, so no core call or undo entry is created.
                if (string.Equals(_Name, newValue))
                    return;

                // The core must accept the rename first; if it refuses, the model, the undo
                // history and the notifications are all left unchanged.
                if (!GraphicEditor.Core.CoreAccess.RenameObject(Graphic.Id, Id, newValue))
                    return;

                Action<string> update = v =>
                {
                    _Name = v;
                    InvokeAction(() =>
                    {
                        NotifyPropertyChanged(nameof(Name));
                    });
                };

                // The anonymous context captures both names and both ids at rename time. Undo and
                // redo therefore each repeat the core rename and then refresh the model through
                // update.
                GraphicImpl.Track(new ObjectUndoAction("Rename Object", $"Rename '{oldValue}' to '{newValue}'", this,
                new { Project = Graphic.Project.Name, GraphicId = Graphic.Id, ObjectId = Id, oldValue, newValue },
                x =>
                {
                    CoreAccess.RenameObject(x.GraphicId, x.ObjectId, x.Context.oldValue);
                    update(x.Context.oldValue);
                },
                x =>
                {
                    CoreAccess.RenameObject(x.GraphicId, x.ObjectId, x.Context.newValue);
                    update(x.Context.newValue);
                }));

                update(value);
            }
        }

        /// <summary>
        /// Only the first call in a session takes the snapshot, so nested or repeated BeginMove
        /// calls keep the original start point.
        /// </summary>
        public void BeginMove()
        {
            if (!oldPosition.HasValue)
            {
                oldPosition = Position;
            }
        }

        /// <summary>
        /// Records one undo entry from the snapshot to the current spot if X or Y changed, then
        /// ends the session. Example: BeginMove at (10,20), several MoveBy calls ending at (15,25),
        /// then EndMove records a single move from (10,20) to (15,25).
        /// </summary>
        public void EndMove()
        {
            if (!oldPosition.HasValue)
                return;

            if (oldPosition.Value.X != Position.X || oldPosition.Value.Y != Position.Y)
            {
                CreateUndoPoint(oldPosition.Value, Position);
            }

            oldPosition = null;
        }

        public void MoveBy(double x, double y)
        {
            SetPosition(X + x, Y + y);
        }

        /// <summary>
        /// Rounds both coordinates to two decimals before comparing, so SetPosition(3.456, 7)
        /// stores (3.46, 7). If the rounded point equals the current one, no core call is made and
        /// no undo entry is created. The Z of newValue is ignored because UpdatePosition sends the
        /// current Z.
        /// </summary>
        public void SetPosition(double posX, double posY)
        {
            var oldValue = Position;
            var newValue = new Point3D(Math.Round(posX, 2), Math.Round(posY, 2), 0);

            if (oldValue.X == newValue.X && oldValue.Y == newValue.Y)
                return;

            // Outside a BeginMove/EndMove session, each call creates its own undo entry.
            if (!oldPosition.HasValue)
                CreateUndoPoint(oldValue, newValue);

            UpdatePosition(newValue);
        }

        #region Position
        [Description("The horizontal component of position.")]
        [Category("General")]
        [DisplayName("X")]
        public double X
        {
            get { return _X; }
            set
            {
                // X and Y both route through SetPosition, so edits from the property sheet are
                // rounded and can be undone.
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
                // Unlike X and Y, Z has no equality check and is not tracked for undo; the core is
                // called before the field changes.
                var newZ = Math.Round(value, 2);
                // The parent id, or -1 when there is no parent, goes with every move so the core
                // keeps the same hierarchy.
                CoreAccess.MoveObject(Graphic.Id, Id, X, Y, newZ, Parent?.Id ?? -1);
                _Z = newZ;
                NotifyPropertyChanged(nameof(Z));
            }
        }

        public Point3D Position
        {
            get { return new Point3D(X, Y, Z); }
            set
            {
                // Sets X and Y first, as one undoable step, and then applies Z without an undo
                // entry.
                SetPosition(value.X, value.Y);
                Z = value.Z;
            }
        }

        public Point3D Rotation
        {
            get { return new Point3D(0.0, 0.0, RotationZ); }
            set
            {
                // Only the Z angle is kept; the X and Y parts of the given point are dropped, and
                // the getter returns them as 0.
                RotationZ = value.Z;
            }
        }

        public Point3D Scale
        {
            get { return new Point3D(ScaleX, ScaleY, 1.0); }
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
                _RotationZ = Math.Round(value, 2);
                CoreAccess.RotateObject(Graphic.Id, Id, 0, 0, RotationZ);
                NotifyPropertyChanged(nameof(RotationZ));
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
                _ScaleX = Math.Round(value, 2);
                // Both scales are sent together, so the setter for either axis resends the other
                // axis's current value.
                CoreAccess.ScaleObject(Graphic.Id, Id, ScaleX, ScaleY, 1.0);
                NotifyPropertyChanged(nameof(ScaleX));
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
                _ScaleY = Math.Round(value, 2);
                CoreAccess.ScaleObject(Graphic.Id, Id, ScaleX, ScaleY, 1.0);
                NotifyPropertyChanged(nameof(ScaleY));
            }
        }
        #endregion

        #region Prop Sheet Properties

        [Description("The visibility of the object.")]
        [Category("General")]
        [DisplayName("Visible")]
        public bool Visible
        {
            get { return _Visible; }
            set
            {
                // The equality guard avoids a redundant core call when a toggle command or binding
                // writes the same value again.
                if (_Visible == value)
                    return;

                _Visible = value;
                CoreAccess.ShowObject(Graphic.Id, Id, value);
                NotifyPropertyChanged(nameof(Visible));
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
                if (_Locked == value)
                    return;

                _Locked = value;
                CoreAccess.LockObject(Graphic.Id, Id, value);
                NotifyPropertyChanged(nameof(Locked));
            }
        }

        /// <summary>
        /// Percent view of Alpha. Writing 50 stores 0.5; writing 47 gives 0.47, which Alpha rounds
        /// to 0.5, so the value read back is 50.
        /// </summary>
        public double AlphaPercent
        {
            get { return Alpha * 100.0; }
            set { Alpha = value / 100.0; }
        }

        [Description("The transparency of the object.")]
        [Category("General")]
        public double Alpha
        {
            get { return _Alpha; }
            set
            {
                // Alpha is passed through Clamp(0, 1) and then rounded to one decimal, so 0.46 is
                // stored as 0.5.
                var newValue = Math.Round(value.Clamp(0, 1), 1);
                _Alpha = newValue;
                CoreAccess.UpdateAlpha(Graphic.Id, Id, newValue);
                NotifyPropertyChanged(nameof(Alpha));
                NotifyPropertyChanged(nameof(AlphaPercent));
            }
        }

        [Browsable(false)]
        public bool IsSelected
        {
            get { return _IsSelected; }
            set
            {
                if (_IsSelected == value)
                    return;

                _IsSelected = value;
                NotifyPropertyChanged(nameof(IsSelected));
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
                _SkipLastCrawlItem = value;
                NotifyPropertyChanged(nameof(SkipLastCrawlItem));
            }
        }
        #endregion

        public string MaskFile
        {
            get { return _MaskFile; }
            set
            {
                // Empty or whitespace-only names become null before the core receives them.
                _MaskFile = string.IsNullOrWhiteSpace(value) ? null : value;
                CoreAccess.UpdateMaskFile(Graphic.Id, Id, _MaskFile);
                NotifyPropertyChanged(nameof(MaskFile));
            }
        }

        public double? MaskRectWidth
        {
            get { return _MaskRectWidth; }
            set
            {
                _MaskRectWidth = value;
                // Width and height are always sent as a pair, so changing one resends the other's
                // current value.
                CoreAccess.UpdateMaskRect(Graphic.Id, Id, _MaskRectWidth, _MaskRectHeight);
                NotifyPropertyChanged(nameof(MaskRectWidth));
            }
        }

        public double? MaskRectHeight
        {
            get { return _MaskRectHeight; }
            set
            {
                _MaskRectHeight = value;
                CoreAccess.UpdateMaskRect(Graphic.Id, Id, _MaskRectWidth, _MaskRectHeight);
                NotifyPropertyChanged(nameof(MaskRectHeight));
            }
        }

        #region Parent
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
                if (_ParentModel != null && _ParentModel.IsAlive)
                    return _ParentModel.Target as BaseObjectModel;

                return null;
            }
            set
            {
                if (ParentModel == value)
                    return;

                // UpdateParent works with the old parent read from the weak reference before it is
                // replaced.
                UpdateParent(ParentModel, value);
                NotifyPropertyChanged(nameof(ParentModel));
            }
        }

        /// <summary>
        /// Links the object to its parent without shifting coordinates, then sends one core move
        /// that includes the new parent id.
        /// </summary>
        public void PasteParent(BaseObjectModel newParent)
        {
            SetParentInternal(newParent);
            CoreAccess.MoveObject(Graphic.Id, Id, X, Y, Z, Parent?.Id ?? -1);
        }

        /// <summary>
        /// Keeps the absolute position fixed by adding the difference between the two parents'
        /// absolute positions. Example: an old parent at (100,50) absolute, a new parent at
        /// (30,20), and the child at (10,10) give a delta of (70,30), so the child becomes (80,40)
        /// and stays at (110,60) absolute. Because MoveBy goes through SetPosition, this can create
        /// a move undo entry.
        /// </summary>
        private void UpdateParent(BaseObjectModel oldParent, BaseObjectModel newParent)
        {
            if (oldParent == newParent)
                return;

            var absOldParentPos = new Point3D(0.0, 0.0, 0.0);
            var absNewParentPos = new Point3D(0.0, 0.0, 0.0);

            if (oldParent != null)
                absOldParentPos = oldParent.GetAbsolutePosition();

            if (newParent != null)
                absNewParentPos = newParent.GetAbsolutePosition();

            var deltaX = absOldParentPos.X - absNewParentPos.X;
            var deltaY = absOldParentPos.Y - absNewParentPos.Y;

            // Detach first, then attach and move. MoveBy sends the new parent's id to the core, so
            // the parent link has to be set before the move is applied. When the delta moves
            // nothing, MoveBy sends nothing, so the new parent's id is sent here instead.
            if (oldParent != null)
                oldParent.ChildModels.Remove(this);

            // SetParentInternal sets the weak reference before adding to the new parent's
            // collection. The resulting Add event reaches UpdateParent with equal old and new
            // parents and returns at once, so it does not shift the object again.
            SetParentInternal(newParent);
            var before = Position;
            MoveBy(deltaX, deltaY);
            if (Position == before)
                CoreAccess.MoveObject(Graphic.Id, Id, X, Y, Z, Parent?.Id ?? -1);
        }

        #region Children
        public ObservableCollection<BaseObjectModel> ChildModels { get; private set; }
        public IEnumerable<IBaseObject> Children
        {
            get { return ChildModels; }
        }

        public bool Published
        {
            get
            {
                return true;
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        private void SetParentInternal(BaseObjectModel parent)
        {
            if (parent != null)
            {
                // A new WeakReference replaces any earlier link; the old parent's collection is
                // not touched here.
                _ParentModel = new WeakReference(parent);

                // The Contains check prevents duplicate entries when the object is already listed,
                // as it is in SetChildren.
                if (!parent.ChildModels.Contains(this))
                    parent.ChildModels.Add(this);
            }
            else
                _ParentModel = null;
        }

        /// <summary>
        /// Detaches the change handler for the duration of the add, so the child is linked with no
        /// coordinate shift and no core move. The copy constructor relies on this.
        /// </summary>
        public void AddChild(BaseObjectModel child)
        {
            ChildModels.CollectionChanged -= Children_CollectionChanged;

            child.SetParentInternal(this);

            ChildModels.CollectionChanged += Children_CollectionChanged;
        }

        /// <summary>
        /// Replaces the whole collection. The handler is taken off the old collection and attached
        /// to the new one, and each child is linked without any coordinate shift. An array argument
        /// is used as given; any other sequence is copied to an array first.
        /// </summary>
        public void SetChildren(IEnumerable<BaseObjectModel> children)
        {
            ChildModels.CollectionChanged -= Children_CollectionChanged;

            var childrenList = (children as BaseObjectModel[]) ?? children.ToArray();
            ChildModels = new ObservableCollection<BaseObjectModel>(childrenList);
            foreach (var child in childrenList)
            {
                child.SetParentInternal(this);
            }

            ChildModels.CollectionChanged += Children_CollectionChanged;
        }

        /// <summary>
        /// Runs for changes made directly to ChildModels, so adding an item there re-parents it
        /// with the coordinate shift done by UpdateParent.
        /// </summary>
        public void Children_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            ProcessChildChange(this, e);
        }

        /// <summary>
        /// Acts only on Add, Replace and Reset, and only when NewItems is present. Remove and Move
        /// do nothing, which is why UpdateParent can remove an object from its old parent without
        /// triggering a re-parent.
        /// </summary>
        public static void ProcessChildChange(BaseObjectModel parent, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    if (e.NewItems != null)
                        SetParent(parent, e.NewItems.Cast<BaseObjectModel>());
                    break;
                case NotifyCollectionChangedAction.Replace:
                    if (e.NewItems != null)
                        SetParent(parent, e.NewItems.Cast<BaseObjectModel>());
                    break;
                case NotifyCollectionChangedAction.Reset:
                    if (e.NewItems != null)
                        SetParent(parent, e.NewItems.Cast<BaseObjectModel>());
                    break;
            }
        }

        private static void SetParent(BaseObjectModel parent, IEnumerable<BaseObjectModel> children)
        {
            foreach (var child in children)
            {
                // Each child is moved from its current parent to this one. A child whose weak
                // reference already points here returns early.
                child.UpdateParent(child.ParentModel, parent);
            }
        }
        #endregion

        /// <summary>
        /// Recursively adds X and Y along the parent chain, and Z is always 0. Example: a
        /// grandparent at (5,5), a parent at (10,0) and this object at (1,2) give (16,7).
        /// </summary>
        public Point3D GetAbsolutePosition()
        {
            var absPos = new Point3D(0.0, 0.0, 0.0);
            if (Parent != null)
                absPos = ParentModel.GetAbsolutePosition();

            absPos.Offset(X, Y, 0.0);
            return absPos;
        }
        #endregion

        /// <summary>
        /// Stores X and Y without rounding or undo, then sends the core move with the current Z and
        /// parent id. Both SetPosition and the undo/redo actions use it.
        /// </summary>
        private void UpdatePosition(Point3D pos)
        {
            _X = pos.X;
            _Y = pos.Y;
            CoreAccess.MoveObject(Graphic.Id, Id, pos.X, pos.Y, Z, Parent?.Id ?? -1);

            // X and Y notifications are raised through InvokeAction, as in the rename update.
            InvokeAction(() =>
            {
                NotifyPropertyChanged(nameof(X));
                NotifyPropertyChanged(nameof(Y));
            });
        }

        /// <summary>
        /// The context captures the ids and both points, but the undo and redo actions read Z and
        /// Parent when they run rather than the values at the time of the move.
        /// </summary>
        private void CreateUndoPoint(Point3D oldValue, Point3D newValue)
        {
            GraphicImpl.Track(new ObjectUndoAction("Move Object", $"Move '{Name}' to ({newValue.X},{newValue.Y})", this,
                new { Project = Graphic.Project.Name, GraphicId = Graphic.Id, ObjectId = Id, oldValue, newValue },
                x =>
                {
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

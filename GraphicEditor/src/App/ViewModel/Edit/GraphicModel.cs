/*
 * Keeps the editable state of one graphic: its position and settings, a flat list of all objects,
 * the top-level objects, its timelines and the current selection. Most setters skip unchanged
 * values, raise change notification and, for name, geometry, visibility and lock, push the whole
 * graphic to the core through CoreAccess.UpdateGraphic. A graphic is built in one of three ways:
 * new with one text object and default timelines, loaded from a serialized Graphic whose object
 * tree is rebuilt, or cloned from another model. Collection handlers re-check the project's save
 * state and strip removed objects from animations. Selection changes go out as select events
 * unless a nesting counter holds them back, and Copy/Paste move object subtrees through the
 * clipboard as XML with fresh ids.
 */
using Sybefen.GraphicSDK;
using Sybefen.GraphicSDK.Serialization;
using BLSoft;
using GraphicEditor.App.ViewModel.Brains;
using GraphicEditor.Core;
using RMUtility;
using RMUtility.ViewModel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace GraphicEditor.App.ViewModel.Edit
{
	/// <summary>
	/// View model of one graphic, also exposed through IGraphic so the rest of the program can work
	/// with its objects, timelines and selection by interface.
	/// </summary>
	public class GraphicModel : UndoModelBase, IGraphic, INotifyPropertyChanged
	{
		#region Constructor

		/// <summary>
		/// Base constructor that every other constructor chains into. It wires the commands and the
		/// selection collection, while object and timeline collections are created by the field
		/// constructor.
		/// </summary>
		private GraphicModel(ProjectModel project)
		{
			ProjectModel = project;
			AddGroupCommand = new DelegateCommand(x => CreateGroup());
			AddTextCommand = new DelegateCommand(x => CreateText());
			AddQuadCommand = new DelegateCommand(x => CreateQuad());
			AddEmbeddedCommand = new DelegateCommand(x => CreateEmbedded());
			ToggleVisibilityCommand = new DelegateCommand(x => Visible = !Visible);
			ToggleLockCommand = new DelegateCommand(x => Locked = !Locked);
			PlaybackCommand = new DelegateCommand(ProcessPlaybackCommand);
			// The selection collection is created through InvokeAction, because it is bound to the
			// UI and must be made on that thread.
			InvokeAction(() =>
			{
				// Assigned through the property so its setter subscribes HandleSelectionChange to
				// the new collection.
				SelectedObjectModels = new ObservableCollection<BaseObjectModel>();
			});

			EditCommand = new DelegateCommand(x => { ApplicationState.EditGraphicHandler(this); });
			DeleteCommand = new DelegateCommand(x => { ProjectModel.RemoveGraphic(this); });
		}

		/// <summary>
		/// Writes backing fields directly, so no per-field notification or core update fires, then
		/// tells the core once at the end. A zone equal to "asset" in any letter case forces
		/// IsAsset on whatever isAsset says; for example Zone "Asset" with isAsset false still
		/// gives IsAsset true.
		/// </summary>
		private GraphicModel(ProjectModel project, long id, long nextObjectId, string name, int x, int y, int z, int width, int height, String zone,
			bool visible, bool locked, int dataCount, int popCount, int maxPerTopic, bool isAsset, bool isCrawl, double crawlSpeed, bool isCrawlBackground) : this(project)
		{
			_Id = id;
			_NextObjectId = nextObjectId;
			_Name = name;
			_X = x;
			_Y = y;
			_Z = z;
			_Width = width;
			_Height = height;
			_Zone = zone;
			_Visible = visible;
			_Locked = locked;
			_DataCount = dataCount;
			_PopCount = popCount;
			_MaxPerTopic = maxPerTopic;
			// Reads the Zone property, so it has to come after _Zone is assigned above.
			if (Zone != null && Zone.ToLower() == "asset")
			{
				_IsAsset = true;
			}
			else
			{
				_IsAsset = isAsset;
			}
			_IsCrawl = isCrawl;
			_CrawlSpeed = crawlSpeed;
			_IsCrawlBackground = isCrawlBackground;

			// The list view sorts by Id and filters through ObjectFilter; its Source stays unset
			// until RefreshObjectList points it at BaseObjectModels.
			ObjectList = new CollectionViewSource();
			ObjectList.SortDescriptions.Add(new SortDescription("Id", ListSortDirection.Ascending));
			ObjectList.Filter += ObjectFilter;

			// Assigned through the setters so the dirty-state and object-removal handlers are
			// attached to the new collections.
			BaseObjectModels = new RMUtility.Collections.ObservableItemCollection<BaseObjectModel>();
			ChildModels = new ObservableCollection<BaseObjectModel>();
			TimelineModels = new RMUtility.Collections.ObservableItemCollection<TimelineModel>();

			CoreAccess.UpdateGraphic(this); // tell core that the graphic exists
		}

		#endregion

		#region Constructors

		/// <summary>
		/// Makes a new graphic: id and name from GraphicManager, object ids starting at 1000, no
		/// zone, visible, unlocked, DataCount 3, PopCount 1, MaxPerTopic 0. It then adds one text
		/// object and the default timelines, whose ids come from the same NextObjectId counter.
		/// </summary>
		public GraphicModel(ProjectModel project, int x, int y, int z, int width, int height) :
			this(project, GraphicManager.GetDefaultObjectId(project), 1000L, GraphicManager.GetDefaultGraphicName(project), x, y, z, width, height, null, true, false, 3, 1, 0, false, false, 0, false)
		{
			CreateText();
			InitTimelineModels();
		}

		/// <summary>
		/// Loads a serialized graphic. MaxPerTopic is passed as 0 here, not read from the graphic.
		/// Loaded timelines are added first, and InitTimelineModels then appends only the default
		/// timelines that are still missing.
		/// </summary>
		public GraphicModel(ProjectModel project, Graphic graphic) :
			this(project, graphic.Id, graphic.NextObjectId, graphic.Name, graphic.X, graphic.Y, graphic.Z, graphic.Width, graphic.Height, graphic.Zone, graphic.Visible,
			graphic.Locked, graphic.DataCount, graphic.PopCount, 0, graphic.IsAsset, graphic.IsCrawl, graphic.CrawlSpeed, graphic.IsCrawlBackground)
		{
			// Replaces the object collections made by the field constructor with ones filled from
			// the graphic's objects.
			BuildObjectTree(graphic);
			TimelineModels.AddRange(graphic.Timelines.Select(x => new TimelineModel(this, x)));

			InitTimelineModels();
		}

		/// <summary>
		/// Copy constructor used by Clone: new id from GraphicManager, NextObjectId reset to 1000
		/// and " (Copy)" appended to the name. Only top-level source objects are cloned directly in
		/// the loop. Objects are cloned before timelines, so BaseObjectDuplicateMap is already
		/// filled when the timeline clones are made.
		/// </summary>
		protected GraphicModel(GraphicModel source) :
			this(source.ProjectModel, GraphicManager.GetDefaultObjectId(source.ProjectModel), 1000L, source.Name + " (Copy)", source.X,
			source.Y, source.Z, source.Width, source.Height, source.Zone, source.Visible, source.Locked, source.DataCount, source.PopCount, source.MaxPerTopic,
			source.IsAsset, source.IsCrawl, source.CrawlSpeed, source.IsCrawlBackground)
		{
			BaseObjectDuplicateMap = new Dictionary<BaseObjectModel, BaseObjectModel>();
			foreach (var x in source.BaseObjectModels)
			{
				if (x.ParentModel == null)
				{
					var dup = x.Clone(this);
					AddDuplicatedObject(source, x, dup);
				}
			}
			TimelineModels.AddRange(source.TimelineModels.Select(x => x.Clone(this)));
			InitSelectedTimeline();
			RefreshObjectList();
			RefreshObjectView();
		}
		#endregion

		#region Model Properties

		#region ProjectModel

		/// <summary>
		/// Held weakly, so a graphic does not keep its project alive; ProjectModel returns null
		/// once the project has been collected.
		/// </summary>
		private WeakReference _ProjectModel;
		
		public ProjectModel ProjectModel
		{
			get { return _ProjectModel.IsAlive ? _ProjectModel.Target as ProjectModel : null; }
			private set { _ProjectModel = new WeakReference(value); }
		}

		public IProject Project { get { return ProjectModel; } }

		#endregion

		#region Id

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
				NotifyPropertyChanged("Id");
			}
		}

		#endregion

		#region Name

		private string _Name;
		/// <summary>
		/// Name, X, Y, Z, Width, Height, Visible and Locked share this pattern: an equal value
		/// returns early, otherwise the field is set, the change is raised and the core receives
		/// the whole graphic again.
		/// </summary>
		public string Name
		{
			get { return _Name; }
			set
			{
				if (_Name == value)
				{
					return;
				}
				_Name = value;
				NotifyPropertyChanged("Name");
				CoreAccess.UpdateGraphic(this);
			}
		}

		#endregion

		#region Locked

		private bool _Locked;
		public bool Locked
		{
			get { return _Locked; }
			set
			{
				if (_Locked == value)
				{
					return;
				}
				_Locked = value;
				NotifyPropertyChanged("Locked");
				CoreAccess.UpdateGraphic(this);
			}
		}

		#endregion

		#region Image

		private ImageSource _Image;
		public ImageSource Image
		{
			get { return _Image; }
			set
			{
				// No equality check, so assigning the same image still raises a change.
				_Image = value;
				NotifyPropertyChanged("Image");
			}
		}

		#endregion

		#region X

		private int _X;
		public int X
		{
			get { return _X; }
			set
			{
				if (_X == value)
				{
					return;
				}
				_X = value;
				NotifyPropertyChanged("X");
				CoreAccess.UpdateGraphic(this);
			}
		}

		#endregion

		#region Y

		private int _Y;
		public int Y
		{
			get { return _Y; }
			set
			{
				if (_Y == value)
				{
					return;
				}
				_Y = value;
				NotifyPropertyChanged("Y");
				CoreAccess.UpdateGraphic(this);
			}
		}

		#endregion

		#region Z

		private int _Z;
		public int Z
		{
			get { return _Z; }
			set
			{
				if (_Z == value)
				{
					return;
				}
				_Z = value;
				NotifyPropertyChanged("Z");
				CoreAccess.UpdateGraphic(this);
			}
		}

		#endregion

		#region Width

		private int _Width;
		public int Width
		{
			get { return _Width; }
			set
			{
				if (_Width == value)
				{
					return;
				}
				_Width = value;
				NotifyPropertyChanged("Width");
				CoreAccess.UpdateGraphic(this);
			}
		}

		#endregion

		#region Height

		private int _Height;
		public int Height
		{
			get { return _Height; }
			set
			{
				if (_Height == value)
				{
					return;
				}
				_Height = value;
				NotifyPropertyChanged("Height");
				CoreAccess.UpdateGraphic(this);
			}
		}

		#endregion

		#region Zone

		private string _Zone;
		public string Zone
		{
			get { return _Zone; }
			set
			{
				if (_Zone == value)
				{
					return;
				}
				_Zone = value;
				// Only raises a change; the rule that turns an "asset" zone into IsAsset is
				// applied in the constructor alone.
				NotifyPropertyChanged("Zone");
			}
		}

		#endregion

		#region Visible

		private bool _Visible;
		public bool Visible
		{
			get { return _Visible; }
			set
			{
				if (_Visible == value)
				{
					return;
				}
				_Visible = value;
				NotifyPropertyChanged("Visible");
				CoreAccess.UpdateGraphic(this);
			}
		}

		#endregion

		#region ObjectRoot

		[Browsable(false)]
		public List<GraphicModel> ObjectRoot
		{
			// Builds a new one-item list holding this graphic on every get, so the graphic can
			// serve as the single root of a collection; Browsable(false) keeps it out of property
			// grids.
			get { return new List<GraphicModel>(new[] { this }); }
		}

		#endregion

		#region BaseObjectModels

		private RMUtility.Collections.ObservableItemCollection<BaseObjectModel> _BaseObjectModels;

		public RMUtility.Collections.ObservableItemCollection<BaseObjectModel> BaseObjectModels
		{
			get { return _BaseObjectModels; }
			// The value must not be null, because the new collection is subscribed to without a
			// check. Item property changes re-check the save state, and collection changes also go
			// through the animation cleanup.
			set
			{
				if (_BaseObjectModels == value)
				{
					return;
				}
				if (_BaseObjectModels != null)
				{
					_BaseObjectModels.ItemPropertyChanged -= DirtyProjectOnPropertyChanged;
					_BaseObjectModels.CollectionChanged -= BaseObjectModelsOnCollectionChanged;
				}
				_BaseObjectModels = value;
				_BaseObjectModels.ItemPropertyChanged += DirtyProjectOnPropertyChanged;
				_BaseObjectModels.CollectionChanged += BaseObjectModelsOnCollectionChanged;
				NotifyPropertyChanged("BaseObjectModels");
			}
		}

		public IEnumerable<IBaseObject> Objects { get { return BaseObjectModels; } }
		#endregion

		#region ChildModels

		private ObservableCollection<BaseObjectModel> _ChildModels;

		public ObservableCollection<BaseObjectModel> ChildModels
		{
			get { return _ChildModels; }
			set
			{
				// No equality check and no subscription; BuildObjectTree attaches
				// ChildModels_CollectionChanged to the collection it creates.
				_ChildModels = value;
				NotifyPropertyChanged("ChildModels");
			}
		}

		#endregion

		#region ObjectList

		private CollectionViewSource _ObjectList;
		public CollectionViewSource ObjectList
		{
			get { return _ObjectList; }
			set
			{
				_ObjectList = value;
				NotifyPropertyChanged("ObjectList");
			}
		}

		public ICommand EditCommand { get; set; }
		public ICommand DeleteCommand { get; set; }

		#endregion

		#region ChildObjects

		/// <summary>
		/// Returns a new empty list on every get; the graphic's top-level objects are held in
		/// ChildModels.
		/// </summary>
		public IEnumerable<IBaseObject> ChildObjects { get { return new List<IBaseObject>(); } }

		#endregion

		#region TimelineModels

		private RMUtility.Collections.ObservableItemCollection<TimelineModel> _TimelineModels;

		public RMUtility.Collections.ObservableItemCollection<TimelineModel> TimelineModels
		{
			get { return _TimelineModels; }
			// Unlike BaseObjectModels, timeline list changes only re-check the save state; they
			// trigger no cleanup.
			set
			{
				if (_TimelineModels == value)
				{
					return;
				}
				if (_TimelineModels != null)
				{
					_TimelineModels.ItemPropertyChanged -= DirtyProjectOnPropertyChanged;
					_TimelineModels.CollectionChanged -= DirtyProjectOnCollectionChanged;
				}
				_TimelineModels = value;
				_TimelineModels.ItemPropertyChanged += DirtyProjectOnPropertyChanged;
				_TimelineModels.CollectionChanged += DirtyProjectOnCollectionChanged;
				NotifyPropertyChanged("TimelineModels");
			}
		}

		public IEnumerable<ITimeline> Timelines { get { return TimelineModels; } }

		#endregion

		#region Thumbnail

		private ImageSource _Thumbnail;
		public ImageSource Thumbnail
		{
			get { return _Thumbnail; }
			set
			{
				_Thumbnail = value;
				NotifyPropertyChanged("Thumbnail");
			}
		}

		#endregion

		#region CurrentFrame

		private int _CurrentFrame;
		public int CurrentFrame
		{
			get { return _CurrentFrame; }
			set
			{
				_CurrentFrame = value;
				NotifyPropertyChanged("CurrentFrame");
			}
		}

		#endregion


		#region IsPlaying

		private bool _IsPlaying;
		public bool IsPlaying
		{
			get { return _IsPlaying; }
			set
			{
				_IsPlaying = value;
				NotifyPropertyChanged("IsPlaying");
			}
		}

		#endregion

		#region DataCount

		private int _DataCount;
		public int DataCount
		{
			get { return _DataCount; }
			set
			{
				if (_DataCount == value)
				{
					return;
				}
				_DataCount = value;
				NotifyPropertyChanged("DataCount");
			}
		}

		#endregion

		#region PopCount

		private int _PopCount;
		public int PopCount
		{
			get { return _PopCount; }
			set
			{
				if (_PopCount == value)
				{
					return;
				}
				_PopCount = value;
				NotifyPropertyChanged("PopCount");
			}
		}

		#endregion

		#region MaxPerTopic

		private int _MaxPerTopic;
		public int MaxPerTopic
		{
			get { return _MaxPerTopic; }
			set
			{
				if (_MaxPerTopic == value)
				{
					return;
				}
				_MaxPerTopic = value;
				NotifyPropertyChanged("MaxPerTopic");
			}
		}

		#endregion
		
		#region IsCrawl

		private bool _IsCrawl;
		public bool IsCrawl
		{
			get { return _IsCrawl; }
			set
			{
				if (_IsCrawl == value)
				{
					return;
				}
				_IsCrawl = value;
				NotifyPropertyChanged("IsCrawl");
			}
		}

		#endregion

		#region CrawlSpeed

		private double _CrawlSpeed;
		public double CrawlSpeed
		{
			get { return _CrawlSpeed; }
			set
			{
				_CrawlSpeed = value;
				NotifyPropertyChanged("CrawlSpeed");
			}
		}

		#endregion

		#region IsCrawlBackground

		private bool _IsCrawlBackground;
		public bool IsCrawlBackground
		{
			get { return _IsCrawlBackground; }
			set
			{
				_IsCrawlBackground = value;
				NotifyPropertyChanged("IsCrawlBackground");
			}
		}

		#endregion

		#region BaseObjectDuplicateMap

		/// <summary>
		/// Created only by the copy constructor and null otherwise, so AddDuplicatedObject can only
		/// be used on a graphic built that way.
		/// </summary>
		public Dictionary<BaseObjectModel, BaseObjectModel> BaseObjectDuplicateMap { get; set; }

		#endregion

		#region SelectedObjectModel

		/// <summary>
		/// The first entry of SelectedObjectModels. Setting it replaces the whole selection with
		/// the value, or empties it when the value is null. Clear and Add each raise
		/// CollectionChanged, so setting a new object while two were selected raises the select
		/// notification twice: once after the clear and once after the add.
		/// </summary>
		public BaseObjectModel SelectedObjectModel
		{
			get { return SelectedObjectModels.FirstOrDefault(); }
			set
			{
				SelectedObjectModels.Clear();

				if (value != null)
				{
					SelectedObjectModels.Add(value);
				}
			}
		}

		public IBaseObject SelectedObject { get { return SelectedObjectModel; } }

		#endregion

		#region SelectedTimelineModel

		private TimelineModel _SelectedTimelineModel;

		public TimelineModel SelectedTimelineModel
		{
			get { return _SelectedTimelineModel; }
			set
			{
				_SelectedTimelineModel = value;
				NotifyPropertyChanged("SelectedTimelineModel");
			}
		}

		public ITimeline SelectedTimeline { get { return SelectedTimelineModel; } }

		#endregion

		#region SelectedAnimationModel

		private AnimationModel _SelectedAnimationModel;

		public AnimationModel SelectedAnimationModel
		{
			get { return _SelectedAnimationModel; }
			set
			{
				_SelectedAnimationModel = value;
				NotifyPropertyChanged("SelectedAnimationModel");
			}
		}

		public IAnimation SelectedAnimation { get { return SelectedAnimationModel; } }

		#endregion

		private BaseObjectModel[] _savedSelectedArray;
		public BaseObjectModel[] SavedSelectedArray
		{
			get { return _savedSelectedArray; }
			set { _savedSelectedArray = value; }
		}

		private int _objectSelectionIgnoreCount;
		public int ObjectSelectionIgnoreCount
		{
			get { return _objectSelectionIgnoreCount; }
			set { _objectSelectionIgnoreCount = value; }
		}

		#region SelectedObjectModels

		private ObservableCollection<BaseObjectModel> _SelectedObjectModels;

		/// <summary>
		/// Unlike BaseObjectModels, null is accepted here: the old collection is unhooked and
		/// nothing is hooked.
		/// </summary>
		public ObservableCollection<BaseObjectModel> SelectedObjectModels
		{
			get { return _SelectedObjectModels; }
			set
			{
				if (_SelectedObjectModels == value)
				{
					return;
				}
				if (_SelectedObjectModels != null)
				{
					_SelectedObjectModels.CollectionChanged -= HandleSelectionChange;
				}
				_SelectedObjectModels = value;
				if (_SelectedObjectModels != null)
				{
					_SelectedObjectModels.CollectionChanged += HandleSelectionChange;
				}
				NotifyPropertyChanged("SelectedObjectModels");
			}
		}

		public IEnumerable<IBaseObject> SelectedObjects { get { return SelectedObjectModels; } }

		#endregion

		#region NextObjectId

		private long _NextObjectId;
		/// <summary>
		/// Next candidate object id. GenerateUniqueId advances it and skips values already in use.
		/// </summary>
		public long NextObjectId
		{
			get { return _NextObjectId; }
			set
			{
				if (_NextObjectId == value)
				{
					return;
				}
				_NextObjectId = value;
				NotifyPropertyChanged("NextObjectId");
			}
		}

		#endregion

		#region IsAsset

		private bool _IsAsset;
		public bool IsAsset
		{
			get { return _IsAsset; }
			set
			{
				if (_IsAsset == value)
				{
					return;
				}
				// IsNotAsset is derived from IsAsset, so a change to it is raised along with each
				// change of IsAsset.
				_IsAsset = value;
				NotifyPropertyChanged("IsAsset");
				NotifyPropertyChanged("IsNotAsset");
			}
		}

		public bool IsNotAsset
		{
			get { return !IsAsset; }
		}

		#endregion

		#endregion

		#region Commands

		public ICommand AddGroupCommand { get; set; }
		public ICommand AddTextCommand { get; set; }
		public ICommand AddQuadCommand { get; set; }
		public ICommand AddEmbeddedCommand { get; set; }
		public ICommand ToggleVisibilityCommand { get; set; }
		public ICommand ToggleLockCommand { get; set; }
		public ICommand PlaybackCommand { get; set; }

		#endregion

		#region AddDuplicatedObject
		/// <summary>
		/// Records one cloned object. It goes into the flat list and the map, where Dictionary.Add
		/// throws if the same source object is added twice. It joins the top-level list only if the
		/// source object was top-level. It becomes the selection only if the source object was the
		/// source's first selected object; setting SelectedObjectModel clears the rest, so one
		/// duplicate at most ends up selected.
		/// </summary>
		public void AddDuplicatedObject(GraphicModel source, BaseObjectModel sourceObj, BaseObjectModel newObj)
		{
			BaseObjectModels.Add(newObj);
			BaseObjectDuplicateMap.Add(sourceObj, newObj);

			if (source.ChildModels.Contains(sourceObj))
			{
				ChildModels.Add(newObj);
			}
			if (sourceObj == source.SelectedObjectModel)
			{
				SelectedObjectModel = newObj;
			}
		}
		#endregion

		#region Clone
		public GraphicModel Clone()
		{
			return new GraphicModel(this);
		}
		#endregion

		#region Copy

		/// <summary>
		/// Copies settings through the public setters, so each changed value raises its own
		/// notification, and each changed name, geometry, visibility or lock value sends the core
		/// its own update. Id, objects and timelines are not copied. IsAsset is copied as given, so
		/// the zone rule is not applied again.
		/// </summary>
		public void Copy(GraphicModel model)
		{
			Name = model.Name;
			X = model.X;
			Y = model.Y;
			Z = model.Z;
			Width = model.Width;
			Height = model.Height;
			Zone = model.Zone;
			Visible = model.Visible;
			Locked = model.Locked;
			DataCount = model.DataCount;
			PopCount = model.PopCount;
			MaxPerTopic = model.MaxPerTopic;
			IsAsset = model.IsAsset;
			IsCrawl = model.IsCrawl;
			CrawlSpeed = model.CrawlSpeed;
			IsCrawlBackground = model.IsCrawlBackground;
		}
		#endregion

		#region

		/// <summary>
		/// Runs synchronously on the model dispatcher. After recording the action, the
		/// application's undo and redo commands are asked to re-evaluate whether they can run.
		/// </summary>
		public void TrackAndNotify(UndoAction action)
		{
			ModelBase.Dispatcher.Invoke(() =>
			{
				Track(action);
				ApplicationState.ViewModel.UndoCommand.RaiseCanExecuteChanged();
				ApplicationState.ViewModel.RedoCommand.RaiseCanExecuteChanged();
			});
		}

		/// <summary>
		/// Same dispatcher and refresh pattern as TrackAndNotify, around Undo.
		/// </summary>
		public void UndoAndNotify()
		{
			ModelBase.Dispatcher.Invoke(() =>
			{
				Undo();
				ApplicationState.ViewModel.UndoCommand.RaiseCanExecuteChanged();
				ApplicationState.ViewModel.RedoCommand.RaiseCanExecuteChanged();
			});
		}

		/// <summary>
		/// Same dispatcher and refresh pattern as TrackAndNotify, around Redo.
		/// </summary>
		public void RedoAndNotify()
		{
			ModelBase.Dispatcher.Invoke(() =>
			{
				Redo();
				ApplicationState.ViewModel.UndoCommand.RaiseCanExecuteChanged();
				ApplicationState.ViewModel.RedoCommand.RaiseCanExecuteChanged();
			});
		}
		#endregion

		#region Copy/Paste BaseObjects
		/// <summary>
		/// Copies the selection plus every descendant of each selected object. The clipboard then
		/// carries whole subtrees, and Paste can rebuild their parent links. A child that is itself
		/// selected is listed once, although its ancestor's walk finds it again.
		/// </summary>
		public void Copy()
		{
			// The selected objects come first in selection order, followed by the descendants of
			// each one depth-first. For a selected group G with selected child C, temp is [G, C,
			// C] before Distinct and [G, C] after.
			var temp = new List<BaseObjectModel>(SelectedObjectModels);
			foreach (var o in SelectedObjectModels)
			{
				GetAllChildren(o, temp);
			}
			string result;
			// Each model is turned into a serializable BaseObject by Graphic.CreateObject. If
			// serialization reports failure, the clipboard is left as it was.
			if (XmlHelper.SerializeToString(temp.Distinct().Select(Graphic.CreateObject).ToArray(), out result))
			{
				Clipboard.SetData(DataFormats.Text, result);
			}
		}

		/// <summary>
		/// Pastes objects in clipboard order and gives each a fresh id, while parent links are
		/// resolved through the old ids. Example: the clipboard holds C (id 5, parent 4) then G (id
		/// 4, parent 0). C is created first and waits for old id 4. When G is created, its old id 4
		/// matches, so C is linked to G. G's own parent 0 was never pasted, so after the loop G
		/// goes under the first selected object's parent, or becomes top-level.
		/// </summary>
		public void Paste()
		{
			//paste to parent of first selectedobject. (so you can clickdrag create a group and then paste objects in it)
			if (!Clipboard.ContainsData(DataFormats.Text))
			{
				return;
			}

			var first = SelectedObjectModels.FirstOrDefault();
			BaseObjectModel parentModel = null;
			if (first != null)
			{
				parentModel = first.ParentModel;
			}
			var baseObjects = XmlHelper.DeserializeFromString<BaseObject[]>(Clipboard.GetData(DataFormats.Text) as string);
			var pastedByOldId = new Dictionary<long, BaseObjectModel>();
			var waitingForParent = new Dictionary<BaseObjectModel, long>();
			// Clipboard text that does not yield an object array ends the paste with nothing
			// added.
			if (baseObjects == null)
			{
				return;
			}
			foreach (var baseObject in baseObjects)
			{
				var oldid = baseObject.Id;

				var id = GenerateUniqueId();

				// The new id is written into the serialized object before the model is built from
				// it; ParentId still holds the old id for the matching below.
				baseObject.Id = id;

				var obj = CreateObject(baseObject) as BaseObjectModel;

				if (obj != null)
				{
					// Old ids must be unique within the clipboard data, because a repeated one
					// makes Dictionary.Add throw.
					pastedByOldId.Add(oldid, obj);
					if (pastedByOldId.ContainsKey(baseObject.ParentId))
					{
						var pastedParent = pastedByOldId[baseObject.ParentId];
						obj.PasteParent(pastedParent);
					}
					else
					{
						waitingForParent.Add(obj, baseObject.ParentId);
					}

					// Goes over a snapshot with ToList, because matching entries are removed
					// inside the loop. A waiting child that finds its parent here is linked to
					// the newly pasted obj.
					foreach (var waiting in waitingForParent.ToList())
					{
						if (waiting.Value == oldid)
						{
							waiting.Key.PasteParent(obj);
							waitingForParent.Remove(waiting.Key);
						}
					}
					// Added to the flat list after linking, which triggers the save-state check.
					BaseObjectModels.Add(obj);
				}
			}
			foreach (var waiting in waitingForParent)
			{
				// Objects whose parent was not pasted are attached to the first selected object's
				// parent. When there is none, they are linked to null and listed as top-level
				// objects.
				waiting.Key.PasteParent(parentModel);
				if (parentModel == null)
				{
					ChildModels.Add(waiting.Key);
				}
			}
		}
		#endregion

		#region RemoveObjects

		/// <summary>
		/// Removes the given objects together with all their descendants, children first by
		/// recursion over a snapshot of each object's ChildModels. Each call reports its own ids to
		/// the core and clears both undo histories. For a group G with child C: the inner call
		/// removes C, reports C and clears the histories, then G is removed, reported and the
		/// histories are cleared again. A leaf's recursive call gets an empty list and returns at
		/// once.
		/// </summary>
		public void RemoveObjects(IEnumerable<BaseObjectModel> objects)
		{
			// An array is used as it is, and any other sequence is copied once so it is not
			// enumerated several times.
			var models = objects as BaseObjectModel[] ?? objects.ToArray();
			if (!models.Any())
			{
				return;
			}
			foreach (var obj in models)
			{
				RemoveObjects(obj.ChildModels.ToList());
				obj.ParentModel = null;
				BaseObjectModels.Remove(obj);
				ChildModels.Remove(obj);
				SelectedObjectModels.Remove(obj);
			}

			CoreAccess.RemoveObjects(Id, models.Select(x => x.Id));
			UndoStack.Clear();
			RedoStack.Clear();

			ApplicationState.ViewModel.UndoCommand.RaiseCanExecuteChanged();
			ApplicationState.ViewModel.RedoCommand.RaiseCanExecuteChanged();
		}
		#endregion

		#region BaseObjectModelsOnCollectionChanged

		/// <summary>
		/// For removals, every timeline and every animation is searched, and the entry pointing at
		/// each removed object is dropped from the animated objects. Any other action only
		/// re-checks the save state.
		/// </summary>
		public void BaseObjectModelsOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			if (e.Action != NotifyCollectionChangedAction.Remove)
			{
				DirtyProjectOnCollectionChanged(sender, e);
				return;
			}
			//the animated object is removed from the animation only if the object is removed
			foreach (var x in e.OldItems)
			{
				foreach (var tl in TimelineModels)
				{
					foreach (var an in tl.AnimationModels)
					{
						// FirstOrDefault removes at most one entry for each object in each
						// animation.
						var item = an.AnimatedObjectModels.FirstOrDefault(animatedObj => animatedObj.Object == x);
						if (item != null)
						{
							an.AnimatedObjectModels.Remove(item);
						}
					}
				}
			}
			DirtyProjectOnCollectionChanged(sender, e);
		}
		#endregion

		#region DirtyProjectOnCollectionChanged

		public void DirtyProjectOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			ProjectModel.DetermineSaveState();
		}
		#endregion

		#region DirtyProjectOnPropertyChanged

		/// <summary>
		/// A change of IsSelected on an object is ignored, so selecting does not make the project
		/// dirty. Any other property, and every property of a timeline item, including one named
		/// IsSelected, triggers the check.
		/// </summary>
		public void DirtyProjectOnPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			string[] propertyArray = null;
			if (sender is BaseObjectModel)
			{
				propertyArray = new[] { "IsSelected" };
			}
			if (propertyArray == null || !propertyArray.Contains(e.PropertyName))
			{
				ProjectModel.DetermineSaveState();
			}
		}
		#endregion

		#region RefreshObjectView
		public void RefreshObjectView()
		{
			// Re-runs the filter and sort, for example after the filter text or the show-type
			// switches change.
			ObjectList.View.Refresh();
		}
		#endregion

		#region GenerateUniqueId
		/// <summary>
		/// Takes the current counter value and advances the counter, repeating while an object
		/// already uses the value. With NextObjectId 1000 and objects 1000 and 1001, the tries are
		/// 1000, 1001 and 1002; it returns 1002 and leaves the counter at 1003. Only object ids are
		/// checked, not timeline ids.
		/// </summary>
		public long GenerateUniqueId()
		{
			var nextObjectId = NextObjectId++;
			while (Objects.Any(x => x.Id == nextObjectId))
			{
				nextObjectId = NextObjectId++;
			}
			return nextObjectId;
		}

		#endregion

		#region Cut
		public void Cut()
		{

		}
		#endregion

		#region AddObject

		/// <summary>
		/// Builds the object from the tool's type and default value.
		/// </summary>
		public void AddObject(Tool tool)
		{
			AddObject(tool.Type, tool.DefaultValue);
		}

		/// <summary>
		/// Creates an object of the given type, fills in the tool's default value and adds it as a
		/// selected top-level object, like the Create methods. Unlisted types do nothing.
		/// </summary>
		public void AddObject(ObjectType type, string defaultValue)
		{
			BaseObjectModel baseObjectModel;
			switch (type)
			{
				case ObjectType.Group:
					baseObjectModel = new GroupModel(this);
					break;

				case ObjectType.Text:
					baseObjectModel = new TextObjectModel(this);
					break;

				case ObjectType.Quad:
					baseObjectModel = new QuadObjectModel(this);
					break;

				case ObjectType.Embedded:
					baseObjectModel = new EmbeddedObjectModel(this);
					break;

				default:
					return;
			}

			// A text object gets the default value as its text and the project's default font. A
			// quad gets a material whose filename is the default value, in the project's selected
			// material folder, or no material when the value is null or empty.
			var textObjectModel = baseObjectModel as TextObjectModel;
			var quadObjectModel = baseObjectModel as QuadObjectModel;
			if (textObjectModel != null)
			{
				textObjectModel.Text = defaultValue;
				textObjectModel.Font = Project.DefaultFont;
			}
			else if (quadObjectModel != null)
			{
				quadObjectModel.Material =
					(!string.IsNullOrEmpty(defaultValue)
						? new MaterialModel(ProjectModel, ProjectModel.SelectedMaterialFolder) { Filename = defaultValue }
						: null);
			}

			// The object is listed in the flat list and the top-level list before it is selected,
			// so the select event refers to an object the graphic already holds.
			BaseObjectModels.Add(baseObjectModel);
			ChildModels.Add(baseObjectModel);
			SelectedObjectModel = baseObjectModel;

			// This path and CreateGroup send the new object to the engine through NotifyUpdate;
			// CreateText and CreateQuad do not.
			NotifyUpdate(baseObjectModel);
			RefreshObjectList();
			RefreshObjectView();
		}

		#endregion

		#region CreateGroup

		/// <summary>
		/// Adds a new group as a top-level object, makes it the only selection, announces it to the
		/// engine and refreshes the list view.
		/// </summary>
		public IBaseObject CreateGroup()
		{
			var groupModel = new GroupModel(this);
			BaseObjectModels.Add(groupModel);
			ChildModels.Add(groupModel);
			SelectedObjectModel = groupModel;

			NotifyUpdate(groupModel);
			RefreshObjectList();
			RefreshObjectView();

			return groupModel;
		}
		#endregion

		#region CreateText

		/// <summary>
		/// Adds a new text object as a top-level object and makes it the only selection; the
		/// new-graphic constructor uses this for its starting object.
		/// </summary>
		public ITextObject CreateText()
		{
			var textObjectModel = new TextObjectModel(this);
			BaseObjectModels.Add(textObjectModel);
			ChildModels.Add(textObjectModel);
			SelectedObjectModel = textObjectModel;

			RefreshObjectList();
			RefreshObjectView();

			return textObjectModel;
		}
		#endregion

		#region CreateQuad

		/// <summary>
		/// Adds a new quad as a top-level object and makes it the only selection.
		/// </summary>
		public IQuadObject CreateQuad()
		{
			var quadObjectModel = new QuadObjectModel(this);
			BaseObjectModels.Add(quadObjectModel);
			ChildModels.Add(quadObjectModel);
			SelectedObjectModel = quadObjectModel;

			RefreshObjectList();
			RefreshObjectView();

			return quadObjectModel;
		}
		#endregion

		#region CreateEmbedded

		/// <summary>
		/// Adds a new embedded object as a top-level object and makes it the only selection.
		/// </summary>
		public IEmbeddedObject CreateEmbedded()
		{
			var embeddedObjectModel = new EmbeddedObjectModel(this);
			BaseObjectModels.Add(embeddedObjectModel);
			ChildModels.Add(embeddedObjectModel);
			SelectedObjectModel = embeddedObjectModel;

			RefreshObjectList();
			RefreshObjectView();

			return embeddedObjectModel;
		}
		#endregion

		#region CreateTimeline
		/// <summary>
		/// The returned timeline is not added to TimelineModels; the caller has to add it.
		/// </summary>
		public ITimeline CreateTimeline()
		{
			return new TimelineModel(this);
		}
		#endregion

		#region CreateObject

		/// <summary>
		/// Maps a serialized object to its model by type. An unlisted type returns null, and Paste
		/// and BuildObjectTree skip such entries.
		/// </summary>
		public IBaseObject CreateObject(BaseObject obj)
		{
			BaseObjectModel baseObjectModel = null;
			switch (obj.Type)
			{
				case ObjectType.Text:
					baseObjectModel = new TextObjectModel(this, obj as TextObject);
					break;

				case ObjectType.Quad:
					baseObjectModel = new QuadObjectModel(this, obj as QuadObject);
					break;

				case ObjectType.Embedded:
					baseObjectModel = new EmbeddedObjectModel(this, obj as EmbeddedObject);
					break;

				case ObjectType.Group:
					baseObjectModel = new GroupModel(this, obj);
					break;
			}
			return baseObjectModel;
		}
		#endregion

		#region ApplyFont

		/// <summary>
		/// Only selected text objects receive the font; other types are skipped.
		/// </summary>
		public void ApplyFont(FontModel font)
		{
			foreach (var obj in SelectedObjectModels)
			{
				if (obj.Type != ObjectType.Text)
				{
					continue;
				}
				var textObj = obj as TextObjectModel;
				if (textObj != null)
				{
					textObj.Font = font;
				}
			}
		}
		#endregion

		#region ApplyMaterial

		/// <summary>
		/// Only selected quads receive the material, and all of them get the same MaterialModel
		/// instance.
		/// </summary>
		public void ApplyMaterial(MaterialModel mat)
		{
			foreach (var obj in SelectedObjectModels)
			{
				if (obj.Type != ObjectType.Quad)
				{
					continue;
				}
				var quadObj = obj as QuadObjectModel;
				if (quadObj != null)
				{
					quadObj.Material = mat;
				}
			}
		}
		#endregion

		#region Find Object

		/// <summary>
		/// Linear search of the flat list; returns null when no object has the id.
		/// </summary>
		public BaseObjectModel FindObject(long id)
		{
			return BaseObjectModels.FirstOrDefault(x => x.Id == id);
		}

		#endregion

		#region Update Selection

		/// <summary>
		/// Makes the selection match the ids in options, a dynamic object whose ids entries each
		/// carry a Value. The counter is raised for the whole update, so the per-item collection
		/// events send no select event, and EndSelectionUpdate(false) ends it without sending one
		/// either. Example: with 1 and 2 selected and ids [2, 3], object 1 is deselected and
		/// removed, 3 is selected and added, and 2 is left alone. Ids that match no object are
		/// ignored.
		/// </summary>
		public void UpdateSelection(dynamic options)
		{
			try
			{
				BeginSelectionUpdate();
				InvokeAction(() =>
				{
					if (options != null && options.ids != null)
					{
						var toSelect = new List<BaseObjectModel>();
						if (options.ids.Count > 0)
						{
							foreach (var v in options.ids)
							{
								var mod = FindObject(v.Value);
								if (mod != null)
								{
									toSelect.Add(mod);
								}
							}
						}
						// ToList takes a snapshot, because entries are removed from the same
						// collection inside the loop.
						foreach (var x in SelectedObjectModels.Except(toSelect).ToList())
						{
							x.IsSelected = false;
							SelectedObjectModels.Remove(x);
						}
						// Except yields distinct items, so an id listed twice is added only once.
						foreach (var x in toSelect.Except(SelectedObjectModels))
						{
							x.IsSelected = true;
							SelectedObjectModels.Add(x);
						}
					}
					else
					{
						// Null options or null ids clear the whole selection, and an empty ids
						// list does the same through the diff above.
						foreach (var x in SelectedObjectModels)
						{
							x.IsSelected = false;
						}
						SelectedObjectModels.Clear();
					}
				});
			}
			finally
			{
				EndSelectionUpdate(false);
			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// Ensures the six named timelines exist, matched by exact, case-sensitive name. Missing
		/// ones are appended in this order with ids from the object id counter. The first timeline
		/// in the list is then selected, so for a loaded graphic holding only "Loop", the other
		/// five are added after it and "Loop" stays selected.
		/// </summary>
		private void InitTimelineModels()
		{
			var names = new[] { "In", "UpdateOut", "Update", "UpdateIn", "Out", "Loop" };
			for (var i = 0; i < names.Length; i++)
			{
				var timelineName = names[i];
				var timelineModel = TimelineModels.FirstOrDefault(t => t.Name.Equals(timelineName));
				if (timelineModel == null)
				{
					timelineModel = new TimelineModel(this, GenerateUniqueId(), timelineName);
					TimelineModels.Add(timelineModel);
				}
			}

			InitSelectedTimeline();
		}

		/// <summary>
		/// Selects the first timeline and its first animation. With no timelines, the selected
		/// animation is left unchanged.
		/// </summary>
		private void InitSelectedTimeline()
		{
			SelectedTimelineModel = TimelineModels.FirstOrDefault();

			if (SelectedTimelineModel != null)
			{
				SelectedAnimationModel = SelectedTimelineModel.AnimationModels.FirstOrDefault();
			}
		}

		/// <summary>
		/// Depth-first, with each child added before its own children.
		/// </summary>
		private static void GetAllChildren(BaseObjectModel parent, ICollection<BaseObjectModel> toFill)
		{
			foreach (var obj in parent.ChildModels)
			{
				toFill.Add(obj);
				GetAllChildren(obj, toFill);
			}
		}

		/// <summary>
		/// Uses the global filter text and show switches. A blank filter accepts every object;
		/// otherwise the name must contain the filter ignoring case, and objects with blank names
		/// are hidden. An object that passes is then kept only if its type's switch is on. Example:
		/// filter "logo" and a quad named "Main LOGO" pass the name test, and ShowQuads decides the
		/// rest.
		/// </summary>
		private static void ObjectFilter(object sender, FilterEventArgs e)
		{
			var obj = e.Item as IBaseObject;

			if (obj == null)
			{
				e.Accepted = false;
				return;
			}

			if (string.IsNullOrWhiteSpace(ApplicationState.ViewModel.Filter))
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

			if (!e.Accepted)
			{
				return;
			}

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

				default:
					e.Accepted = false;
					return;
			}
		}

		/// <summary>
		/// Re-points the view at the current flat list, needed after BuildObjectTree replaces both
		/// the view source and the list.
		/// </summary>
		private void RefreshObjectList()
		{
			ObjectList.Source = BaseObjectModels;
		}

		/// <summary>
		/// "Play" starts the selected timeline in the preview at CurrentFrame; "Stop" stops it.
		/// </summary>
		private void ProcessPlaybackCommand(object x)
		{
			// Without a selected timeline, id 0 is sent; any parameter other than "Play" or "Stop"
			// does nothing.
			long timelineId = SelectedTimelineModel?.Id ?? 0;
			switch (x as string)
			{
				case "Play":
					CoreAccess.Play(Id, timelineId, CurrentFrame);
					IsPlaying = true;
					break;

				case "Stop":
					CoreAccess.Stop(Id, timelineId);
					IsPlaying = false;
					break;
			}
		}

		/// <summary>
		/// SelectedObjectModel is announced on every change. The select event is sent only when the
		/// sender is the current selection collection.
		/// </summary>
		private void HandleSelectionChange(object sender, NotifyCollectionChangedEventArgs e)
		{
			NotifyPropertyChanged("SelectedObjectModel");

			var collection = sender as ObservableCollection<BaseObjectModel>;

			if (_SelectedObjectModels == collection)
			{
				NotifySelectionChange();
			}
		}

		/// <summary>
		/// Nesting depth of selection updates, changed with Interlocked. While it is above zero,
		/// NotifySelectionChange sends nothing.
		/// </summary>
		private long selectionCount = 0;
		private void BeginSelectionUpdate()
		{
			System.Threading.Interlocked.Increment(ref selectionCount);
		}

		/// <summary>
		/// Sends the held-back event only when the outermost update ends and notify is true.
		/// </summary>
		private void EndSelectionUpdate(bool notify)
		{
			if (System.Threading.Interlocked.Decrement(ref selectionCount) == 0 && notify)
			{
				NotifySelectionChange();
			}
		}

		/// <summary>
		/// Sends the graphic id and the selected object ids in selection order.
		/// </summary>
		private void NotifySelectionChange()
		{
			if (System.Threading.Interlocked.Read(ref selectionCount) != 0)
			{
				return;
			}

			var args = new ViewModel.Brains.SelectEventArgs()
			{
				GraphicId = Id,
				SelectedObjects = SelectedObjectModels.Select(x => x.Id).ToList()
			};

			ApplicationState.ViewFeedback.RaiseSelect(args);
		}

		/// <summary>
		/// Rebuilds the tree in one pass, whatever order the objects arrive in. A ParentId above
		/// zero means the object has a parent. A child whose parent is not built yet is parked
		/// under the parent's id and handed over through SetChildren when the parent arrives.
		/// Example: [C (parent 7), P (id 7, parent 0)]: C waits under 7, P receives C and becomes
		/// top-level. Duplicate ids make Dictionary.Add throw.
		/// </summary>
		private void BuildObjectTree(Graphic graphic)
		{
			var objects = new Dictionary<long, BaseObjectModel>();
			var missing = new Dictionary<long, List<BaseObjectModel>>();
			var top = new List<BaseObjectModel>();

			foreach (var x in graphic.Objects)
			{
				var obj = CreateObject(x) as BaseObjectModel;
				if (obj != null)
				{
					objects.Add(obj.Id, obj);

					List<BaseObjectModel> children;
					if (missing.TryGetValue(x.Id, out children))
					{
						obj.SetChildren(children);
						missing.Remove(x.Id);
					}

					if (x.ParentId > 0)
					{
						BaseObjectModel parent;
						if (objects.TryGetValue(x.ParentId, out parent))
						{
							parent.AddChild(obj);
						}
						else
						{
							List<BaseObjectModel> waiting;
							if (!missing.TryGetValue(x.ParentId, out waiting))
							{
								waiting = new List<BaseObjectModel>();
								missing.Add(x.ParentId, waiting);
							}
							waiting.Add(obj);
						}
					}
					else
					{
						top.Add(obj);
					}
				}
			}

			// Replaces the collections created by the field constructor. The dictionary's value
			// order does not matter for the list view, which sorts by Id. Only graphics built here
			// get the top-level change handler.
			InvokeAction(() =>
			{
				ChildModels = new ObservableCollection<BaseObjectModel>(top);
				ChildModels.CollectionChanged += ChildModels_CollectionChanged;

				BaseObjectModels = new RMUtility.Collections.ObservableItemCollection<BaseObjectModel>();
				BaseObjectModels.AddRange(objects.Values);

				ObjectList = new CollectionViewSource();
				ObjectList.SortDescriptions.Add(new SortDescription("Id", ListSortDirection.Ascending));
				ObjectList.Filter += ObjectFilter;

				RefreshObjectList();
			});
		}

		/// <summary>
		/// Forwards changes of the top-level list to BaseObjectModel.ProcessChildChange with a null
		/// parent.
		/// </summary>
		private static void ChildModels_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			BaseObjectModel.ProcessChildChange(null, e);
		}

		/// <summary>
		/// Sends the engine the properties of a newly added object. An embedded object is not
		/// reported here, because its model sends itself to the core.
		/// </summary>
		private static void NotifyUpdate(IBaseObject obj)
		{
			if (obj == null)
			{
				return;
			}

			var textObject = obj as TextObjectModel;
			var quadObject = obj as QuadObjectModel;
			var groupObject = obj as GroupModel;

			// The model itself is passed as the property set. Checks run text, then quad, then
			// group, and any other type sends nothing.
			if (textObject != null)
			{
				ApplicationState.ViewFeedback.RaiseUpdate(new ViewModel.Brains.UpdateEventArgs()
				{
					Id = obj.Id,
					Type = ObjectType.Text,
					TextProperties = textObject
				});
			}
			else if (quadObject != null)
			{
				ApplicationState.ViewFeedback.RaiseUpdate(new ViewModel.Brains.UpdateEventArgs()
				{
					Id = quadObject.Id,
					Type = ObjectType.Quad,
					QuadProperties = quadObject
				});
			}
			else if (groupObject != null)
			{
				ApplicationState.ViewFeedback.RaiseUpdate(new ViewModel.Brains.UpdateEventArgs()
				{
					Id = obj.Id,
					Type = ObjectType.Group,
					GroupProperties = groupObject
				});
			}
		}
		#endregion
	}
}

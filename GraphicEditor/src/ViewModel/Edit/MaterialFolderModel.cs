/*
 * View model for a folder in a project's material tree. It wraps a serialized MaterialFolder and
 * holds its materials and subfolders as observable collections. Folders link upward through
 * Parent, so Path combines ancestor names, and AllMaterials gathers materials recursively.
 * Collection and item changes go to the owning ProjectModel, which is told that materials changed
 * and asked to recompute its save state. Renames are staged in NewName and checked by
 * IsNewNameValid. The Rename and Delete commands call ApplicationState and the parent folder.
 */
using GraphicEditor.App.ViewModel;
using GraphicEditor.App.ViewModel.Edit;
using Sybefen.GraphicSDK;
using Sybefen.GraphicSDK.Serialization;
using RMUtility;
using RMUtility.Collections;
using RMUtility.ViewModel;
using System.Collections.Generic;
using System.Linq;

namespace GraphicEditor.ViewModel.Edit
{
	public class MaterialFolderModel : ModelBase, IMaterialFolder
	{
		private string _Name;

		private string _NewName;

		private ObservableItemCollection<MaterialModel> _materials;

		private ObservableItemCollection<MaterialFolderModel> _folders;

		private ModelBase _SelectedItem;

		public ProjectModel Project
		{
			get;
			private set;
		}
		public long Id
		{
			get;
			private set;
		}
		public string Name
		{
			get
			{
				return _Name;
			}
			set
			{
				if (_Name == value)
				{
					return;
				}
				_Name = value;
				NotifyNameChanged();
			}
		}
		public string NewName
		{
			get
			{
				return _NewName;
			}
			set
			{
				_NewName = value;
				NotifyPropertyChanged("NewName");
			}
		}
		public string Path
		{
			get
			{
				if (Parent == null)
				{
					return Name;
				}
				// A root folder's path is just its Name. For example, root Resources with child
				// Wood gives Resources\Wood.
				return System.IO.Path.Combine(Parent.Path, Name);
			}
		}
		public string NewPath
		{
			get
			{
				if (Parent == null)
				{
					return NewName;
				}
				// Combines the parent's current Path with the proposed name, showing where a
				// rename would place this folder.
				return System.IO.Path.Combine(Parent.Path, NewName);
			}
		}
		public MaterialFolderModel Parent
		{
			get;
			set;
		}
		IEnumerable<IMaterial> IMaterialFolder.Materials
		{
			get
			{
				return Materials;
			}
		}
		public ObservableItemCollection<MaterialModel> Materials
		{
			get
			{
				return _materials;
			}
			set
			{
				if (_materials == value)
				{
					return;
				}
				if (_materials != null)
				{
					// Handlers are detached from the old collection before the swap so it stops
					// marking the project dirty. Project must already be set, which Init does
					// before it creates the collections.
					_materials.ItemPropertyChanged -= Project.DirtyProjectOnPropertyChanged;
					_materials.CollectionChanged -= MaterialCollectionChanged;
				}
				_materials = value;
				_materials.ItemPropertyChanged += Project.DirtyProjectOnPropertyChanged;
				_materials.CollectionChanged += MaterialCollectionChanged;
				Project.DetermineSaveState();
			}
		}
		public IEnumerable<IMaterial> AllMaterials
		{
			get
			{
				List<IMaterial> list = new List<IMaterial>();
				// The null checks matter because Init assigns Name before the collections exist,
				// and the Name setter walks this list.
				if (Materials != null)
				{
					list.AddRange(Materials);
				}
				if (Folders != null)
				{
					foreach (MaterialFolderModel item in Folders)
					{
						list.AddRange(item.AllMaterials);
					}
				}
				return list;
			}
		}
		IEnumerable<IMaterialFolder> IMaterialFolder.Folders
		{
			get
			{
				return Folders;
			}
		}
		public ObservableItemCollection<MaterialFolderModel> Folders
		{
			get
			{
				return _folders;
			}
			set
			{
				if (_folders == value)
				{
					return;
				}
				if (_folders != null)
				{
					_folders.ItemPropertyChanged -= Project.DirtyProjectOnPropertyChanged;
					_folders.CollectionChanged -= FolderCollectionChanged;
				}
				_folders = value;
				_folders.ItemPropertyChanged += Project.DirtyProjectOnPropertyChanged;
				_folders.CollectionChanged += FolderCollectionChanged;
				Project.DetermineSaveState();
			}
		}
		public ObservableItemCollection<ModelBase> Items
		{
			get
			{
				// Builds a new collection on every read, with folders before materials. Changes to
				// it do not reach Materials or Folders; the collection-changed handlers raise
				// Items so bindings read it again.
				ObservableItemCollection<ModelBase> collection = new ObservableItemCollection<ModelBase>();
				collection.AddRange(Folders);
				collection.AddRange(Materials);
				return collection;
			}
		}
		public ModelBase SelectedItem
		{
			get
			{
				return _SelectedItem;
			}
			set
			{
				if (_SelectedItem != value)
				{
					_SelectedItem = value;
					NotifyPropertyChanged("SelectedItem");
					Project.DetermineSaveState();
				}
			}
		}
		public System.Windows.Input.ICommand RenameCommand
		{
			get;
			set;
		}
		public System.Windows.Input.ICommand DeleteCommand
		{
			get;
			set;
		}
		public MaterialFolderModel(ProjectModel project, MaterialFolder source, MaterialFolderModel parent = null)
		{
			Parent = parent;
			Init(project, source.Id, source.Name);
			if (Name == null || Name.Length == 0)
			{
				Name = project.ResourceFolderName;
			}
			// Children are built with this folder as their parent, recursing through nested
			// MaterialFolders. SelectedItem is set again here because Init selected from empty
			// lists.
			Materials.AddRange(source.Materials.Select((Material x) => new MaterialModel(project, this, x)));
			Folders.AddRange(source.MaterialFolders.Select((MaterialFolder x) => new MaterialFolderModel(project, x, this)));
			SelectedItem = Items.FirstOrDefault();
		}
		public MaterialFolderModel(ProjectModel project, long id, string name)
		{
			Init(project, id, name);
		}
		public MaterialFolderModel(ProjectModel project, MaterialFolderModel parent)
		{
			Parent = parent;
			Init(project, project.GenerateUniqueId(), GraphicManager.GetDefaultMaterialFolderName(parent));
		}
		public void RemoveFolder(IMaterialFolder folder)
		{
			if (folder == null)
			{
				return;
			}
			if (System.Windows.MessageBox.Show(string.Format("Are you sure you want to delete {0} and its contents?", folder.Name), "Delete Folder", System.Windows.MessageBoxButton.YesNo) == System.Windows.MessageBoxResult.Yes)
			{
				// Only direct children are searched. The selection moves only if the removed
				// folder was the one selected.
				Folders.Remove(folder as MaterialFolderModel);
				if (SelectedItem == folder)
				{
					// Picks the first remaining item, folders before materials, or null when
					// nothing is left.
					SelectedItem = Items.FirstOrDefault();
				}
			}
		}
		public void MaterialCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			NotifyPropertyChanged("Items");
			Project.MaterialsUpdated();
			Project.DetermineSaveState();
		}
		public void FolderCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			NotifyPropertyChanged("Items");
			NotifyPropertyChanged("Folders");
			Project.MaterialsUpdated();
			Project.DetermineSaveState();
		}
		public bool IsNewNameValid(out string message)
		{
			// Checks run in order, and the first failure sets the message: blank name, then
			// invalid file or path characters, then a sibling with the same name. For example,
			// "a/b" fails the second check.
			if (string.IsNullOrWhiteSpace(NewName))
			{
				message = "Name is a mandatory field";
				return false;
			}
			if (NewName.IndexOfAny(System.IO.Path.GetInvalidFileNameChars()) >= 0 || NewName.IndexOfAny(System.IO.Path.GetInvalidPathChars()) >= 0)
			{
				message = "Name contains invalid characters";
				return false;
			}
			// Duplicates are checked against the siblings' current Name. This folder is excluded by
			// Id. Parent must be non-null here.
			if (Parent.Folders.Where((MaterialFolderModel x) => x.Id != Id).Select((MaterialFolderModel x) => x.Name).ToList().Contains(NewName))
			{
				message = string.Format("Folder {0} already exists", NewName);
				return false;
			}
			message = "";
			return true;
		}
		public void NotifyNameChanged()
		{
			NotifyPropertyChanged("Name");
			NotifyPropertyChanged("Path");
			Project.MaterialsUpdated();
			// Every material in the subtree is notified, not only direct children, because
			// AllMaterials recurses.
			foreach (MaterialModel material in AllMaterials)
			{
				material.NotifyNameChanged();
			}
		}
		private void Init(ProjectModel project, long id, string name)
		{
			Project = project;
			// An id of zero or below is replaced by one from GenerateUniqueId. For example, a
			// serialized folder with Id 0 gets a new id.
			Id = ((id > 0) ? id : project.GenerateUniqueId());
			Name = name;
			Materials = new ObservableItemCollection<MaterialModel>();
			Folders = new ObservableItemCollection<MaterialFolderModel>();
			SelectedItem = Items.FirstOrDefault();
			RenameCommand = new DelegateCommand(delegate
			{
				ApplicationState.RenameMaterialFolderHandler(this);
			}, false);
			// Delete goes through the parent's RemoveFolder, which asks for confirmation before
			// removing this folder from its parent.
			DeleteCommand = new DelegateCommand(delegate
			{
				Parent.RemoveFolder(this);
			}, false);
		}
	}
}

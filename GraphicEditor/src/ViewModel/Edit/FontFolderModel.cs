/*
 * A node in the project's font tree that holds fonts and subfolders in observable collections,
 * knows its parent, and builds a combined Items list for display. Changes to either collection, or
 * to any item's properties, are passed to the owning ProjectModel, which is told the fonts changed
 * and asked to work out its save state again. Folders are either built recursively from serialized
 * FontFolder data or created empty. Every constructor runs Init first, because the Name and
 * collection setters call into Project. A rename raises Name and Path changes and notifies every
 * font in the subtree.
 */
using Sybefen.GraphicSDK;
using GraphicEditor.App.ViewModel;
using GraphicEditor.App.ViewModel.Edit;
using RMUtility;
using RMUtility.Collections;
using RMUtility.ViewModel;
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;

namespace GraphicEditor.ViewModel.Edit
{
    public class FontFolderModel : ModelBase, IFontFolder
    {
        public ProjectModel Project { get; private set; }
        /// <summary>
        /// Used instead of a null or empty name when loading from serialized data.
        /// </summary>
        public static string DefaultName = "Home";
        /// <summary>
        /// Init keeps a positive id and generates one otherwise. IsNewNameValid uses it to leave
        /// this folder out of the sibling name check.
        /// </summary>
        public long Id { get; private set; }


        string _Name;
        public string Name
        {
            get => _Name;
            set
            {
                // The equality check skips NotifyNameChanged, which walks every font in the
                // subtree.
                if (_Name == value) return;
                _Name = value;
                NotifyNameChanged();
            }
        }
        string _NewName;
        /// <summary>
        /// Holds the pending rename text that IsNewNameValid checks. It has no equality check, so
        /// every assignment raises a change.
        /// </summary>
        public string NewName
        {
            get => _NewName;
            set
            {
                _NewName = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Built from the root down. Example: Home &gt; Serif &gt; Bold gives "Home\Serif\Bold" on
        /// Windows. A folder with no parent returns just its Name.
        /// </summary>
        public string Path => Parent == null ? Name : System.IO.Path.Combine(Parent.Path, Name);
        public FontFolderModel Parent { get; set; }

        #region Font Information
        IEnumerable<IFont> IFontFolder.Fonts => Fonts;
        ObservableItemCollection<FontModel> _fonts;
        /// <summary>
        /// The setter moves the project's dirty tracking and this folder's change handler from the
        /// old collection to the new one, so a replaced collection stops affecting the project.
        /// Project must already be set.
        /// </summary>
        public ObservableItemCollection<FontModel> Fonts
        {
            get => _fonts;
            set
            {
                if (_fonts == value) return;
                
                if (_fonts != null)
                {
                    _fonts.ItemPropertyChanged -= Project.DirtyProjectOnPropertyChanged;
                    _fonts.CollectionChanged -= FontCollectionChanged;
                }

                _fonts = value;

                _fonts.ItemPropertyChanged += Project.DirtyProjectOnPropertyChanged;
                _fonts.CollectionChanged += FontCollectionChanged;
                Project.DetermineSaveState();
            }
        }
        /// <summary>
        /// Depth first, building a new list on each read. Example: Home with fonts a and b and a
        /// subfolder X holding c gives [a, b, c].
        /// </summary>
        public IEnumerable<IFont> AllFonts
        {
            get
            {
                List<IFont> fonts = new List<IFont>();

                if (Fonts != null)
                    fonts.AddRange(Fonts);

                if (Folders != null)
                {
                    foreach (var folder in Folders)
                    {
                        fonts.AddRange(folder.AllFonts);
                    }
                }

                return fonts;
            }
        }
        #endregion

        #region Folder Information
        IEnumerable<IFontFolder> IFontFolder.Folders => Folders;
        ObservableItemCollection<FontFolderModel> _folders;
        public ObservableItemCollection<FontFolderModel> Folders
        {
            get => _folders;
            set
            {
                if (_folders == value) return;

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
        #endregion
        #region ItemViewModels
        /// <summary>
        /// Builds a new collection on every read, subfolders first and then fonts. The change
        /// handlers raise "Items" so that bindings read it again.
        /// </summary>
        public ObservableItemCollection<ModelBase> Items
        {
            get
            {
                ObservableItemCollection<ModelBase> collection = new ObservableItemCollection<ModelBase>();
                collection.AddRange(Folders);
                collection.AddRange(Fonts);
                return collection;
            }
        }
        #endregion
        #region Selected Item
        ModelBase _SelectedItem;
        /// <summary>
        /// Setting this also makes the project work out its save state again.
        /// </summary>
        public ModelBase SelectedItem
        {
            get => _SelectedItem;
            set
            {
                if (_SelectedItem == value) return;
                _SelectedItem = value;
                NotifyPropertyChanged();
                Project.DetermineSaveState();
            }
        }
        #endregion
        #region Commands
        public ICommand RenameCommand { get; set; }
        public ICommand DeleteCommand { get; set; }
        #endregion
        #region Constructors
        public FontFolderModel(ProjectModel project, Sybefen.GraphicSDK.Serialization.FontFolder source)
        {
            Init(project, source.Id, source.Name);
            // Assigning DefaultName raises NotifyNameChanged a second time.
            if (Name == null || Name.Length == 0)
                Name = DefaultName;


            Fonts.AddRange(source.Fonts.Select(x => new FontModel( project, null, x)));
            // Each loaded font is given this folder as its Folder after it is constructed.
            foreach (var font in Fonts)
            {
                font.Folder = this;
            }

            // Each child runs this constructor before its Parent is set, so the child's Parent is
            // still null while its own subtree is built.
            Folders.AddRange(source.FontFolders.Select(x => new FontFolderModel(project, x, this)));

            // The first item is the first subfolder if there is one, otherwise the first font.
            SelectedItem = Items.FirstOrDefault();
        }

        public FontFolderModel(ProjectModel project, Sybefen.GraphicSDK.Serialization.FontFolder source, FontFolderModel parent) : this( project, source)
        {
            Parent = parent;
        }
        /// <summary>
        /// Creates an empty folder with no parent. An id of zero or less is replaced by a generated
        /// one.
        /// </summary>
        public FontFolderModel(ProjectModel project, long id, string name)
        {
            Init(project, id, name);
        }
        /// <summary>
        /// Creates an empty child with a new id and the default name that GraphicManager gives for
        /// this parent.
        /// </summary>
        public FontFolderModel(ProjectModel project, FontFolderModel parent)
        {
            Init( project, project.GenerateUniqueId(), Sybefen.GraphicSDK.GraphicManager.GetDefaultFontFolderName(parent));
            Parent = parent;
        }

        void Init(ProjectModel project, long id, string name)
        {
            // Project is set first because the Name and collection setters below call into it.
            // SelectedItem ends up null here, since both collections are still empty.
            Project = project;
            // Example: an id of 0 is treated as unassigned and becomes project.GenerateUniqueId().
            Id = id > 0 ? id : project.GenerateUniqueId();
            Name = name;
            Fonts = new ObservableItemCollection<FontModel>();
            Folders = new ObservableItemCollection<FontFolderModel>();
            SelectedItem = Items.FirstOrDefault();
            RenameCommand = new DelegateCommand((x) =>
            {
                ApplicationState.RenameFontFolderHandler(this);
            }, false);
            DeleteCommand = new DelegateCommand((x) =>
            {
                Parent.RemoveFolder(this);

            }, false);
        }

        #endregion
        #region Item Management
        /// <summary>
        /// Asks for confirmation first. On Yes the folder and all its contents are removed, which
        /// raises FolderCollectionChanged. If the removed folder was selected, the selection moves
        /// to the first remaining item.
        /// </summary>
        public void RemoveFolder(IFontFolder folder)
        {
            if (folder == null) return;
            if (MessageBox.Show($"Are you sure you want to delete {folder.Name} and its contents?", "Delete Folder", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
            {
                Folders.Remove(folder as FontFolderModel);
                if (SelectedItem == folder)
                    SelectedItem = Items.FirstOrDefault();
            }
        }
        #endregion
        #region Events

        public void FontCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Items is rebuilt on each read, so raising its change is enough to refresh bound
            // lists.
            NotifyPropertyChanged("Items");
            Project.FontsUpdated();
            Project.DetermineSaveState();

        }
        public void FolderCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            NotifyPropertyChanged("Items");
            // Folders is also raised here so that bindings to the subfolder list refresh.
            NotifyPropertyChanged("Folders");
            Project.FontsUpdated();
            Project.DetermineSaveState();
        }
        
        /// <summary>
        /// Checks NewName before a rename. It must not be blank and must differ from the Name of
        /// every sibling except this folder. On failure the message says why; on success it is
        /// empty.
        /// </summary>
        public bool IsNewNameValid(out String message)
        {
            if (string.IsNullOrWhiteSpace(NewName))
            {
                message = $"Name is a mandatory field";
                return false;
            }
            // Compares by exact string equality against sibling names, skipping this folder by Id.
            // Example: with siblings "Serif" and "Mono", "Mono" fails and "mono" passes. The
            // folder's own current name passes.
            if (Parent.Folders.Where(x => x.Id != Id).Select(x => x.Name).ToList().Contains(NewName))
            {
                message = $"Folder {NewName} already exists";
                return false;
            }

            message = "";
            return true;
        }
        #endregion
        /// <summary>
        /// Path depends on Name, so both are raised. The fonts are reached through AllFonts, so
        /// fonts in nested subfolders are notified as well.
        /// </summary>
        public void NotifyNameChanged()
        {
            NotifyPropertyChanged("Name");
            NotifyPropertyChanged("Path");
            Project.FontsUpdated();
            foreach (FontModel font in this.AllFonts)
            {
                font.NotifyNameChanged();
            }
        }
    }
}

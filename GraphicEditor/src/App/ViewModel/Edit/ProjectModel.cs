/*
 * Editor model of a whole project: canvas size, zoom, graphics, and trees of material and font
 * folders. It is built either from a Project read from disk, through LoadProject, or as a new
 * project seeded with one material, one font and one graphic. Property setters, selection changes
 * and change events from the graphics collection call DetermineSaveState. That method serialises
 * the model, compares the result token by token with the file on disk, and sets Saved.
 * GenerateUniqueId hands out ids that no graphic, font or material already uses. The Loading flag
 * starts true and makes DetermineSaveState return early; only the new-project constructor clears
 * it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using Sybefen.GraphicSDK;
using Sybefen.GraphicSDK.Serialization;
using Sybefen.ProductSDK;
using BLSoft;
using RMUtility.Collections;
using RMUtility.TypeConversion;
using RMUtility.ViewModel;
using GraphicEditor.ViewModel.Edit;

namespace GraphicEditor.App.ViewModel.Edit
{
    public class ProjectModel : ModelBase, IProject
    {
        #region Funcs

        /// <summary>
        /// Returns null when GraphicManager cannot produce a project from the file.
        /// </summary>
        public static ProjectModel LoadProject(string filename)
        {
            var project = GraphicManager.LoadProject(filename);

            if (project != null)
            {
                return new ProjectModel(project, filename);
            }

            return null;
        }

        /// <summary>
        /// While true, DetermineSaveState returns at once, so building the model does not compare
        /// against the file for every assignment.
        /// </summary>
        public bool Loading = true;

        #endregion
        #region Base Variables

        private bool _Saved;
        private string _Name, _Filename;
        private int _Width, _Height, _Zoom;
        private ObservableItemCollection<GraphicModel> _GraphicModels;
        private FontFolderModel _SelectedFontFolder;
        private MaterialFolderModel _SelectedMaterialFolder;
        private FontModel _SelectedFontModel;
        private MaterialModel _SelectedMaterialModel;
        private GraphicModel _SelectedGraphicModel;
        private long _NextObjectId;

        #endregion
        #region Object Model

        public ProjectModel(Project project, string filename)
        {
            // Filename's setter also sets Name from the file name, so the later Name assignment
            // finds the same value and returns early.
            Filename = filename;

            // Copied before any graphics are built, so ids handed out later continue from the
            // stored counter.
            NextObjectId = project.NextObjectId;

            Name = Path.GetFileNameWithoutExtension(filename);
            Width = project.Width;
            Height = project.Height;

            // A stored zoom of zero or less is ignored and Zoom keeps its field default of 0.
            if (project.Zoom > 0)
            {
                Zoom = project.Zoom;
            }

            GraphicModels = new ObservableItemCollection<GraphicModel>();

            // The folder trees are read from the file's root folders. A file without them gets
            // new roots that hold its flat material and font lists.
            RootMaterialFolder = project.RootMaterialFolder != null ? new MaterialFolderModel(this, project.RootMaterialFolder) : new MaterialFolderModel(this, 0, ResourceFolderName);
            // Must be set before the AddRange below, because MaterialModels reads the selected
            // folder's collection and is null without it.
            SelectedMaterialFolder = RootMaterialFolder;
            if (project.RootMaterialFolder == null)
            {
                MaterialModels.AddRange(
                    project.Materials.Select(x => new MaterialModel(this, RootMaterialFolder, x)));
            }

            RootFontFolder = project.RootFontFolder != null ? new FontFolderModel(this, project.RootFontFolder) : new FontFolderModel(this, 0, FontFolderModel.DefaultName);
            // Must be set before the AddRange below, because FontModels reads the selected
            // folder's collection and is null without it.
            SelectedFontFolder = RootFontFolder;
            if (project.RootFontFolder == null)
            {
                FontModels.AddRange(
                    project.Fonts.Select(x => new FontModel(this, RootFontFolder, x)));
            }

            GraphicModels.AddRange(
                project.Graphics.Select(x => new GraphicModel(this, x)));

            if (GraphicModels.Count > 0)
            {
                // Picks the graphic whose id was saved as selected, or the first graphic when that
                // id is not found.
                SelectedGraphicModel = GraphicModels.FirstOrDefault(x => x.Id == project.SelectedGraphic) ?? GraphicModels.First();
            }

            if (Fonts.Any())
            {
                // Searches fonts across the whole folder tree; if the saved id is missing, the
                // selection becomes null.
                SelectedFontModel = Fonts.FirstOrDefault(x => x.Id == project.SelectedFont) as FontModel;
            }

            if (Materials.Any())
            {
                // Searches materials across the whole folder tree; if the saved id is missing, the
                // selection becomes null.
                SelectedMaterialModel = Materials.FirstOrDefault(x => x.Id == project.SelectedMaterial) as MaterialModel;
            }
        }

        public ProjectModel(string name, int width, int height)
        {
            // With a null name the filename becomes "Untitled", so Name is "Untitled" and Folder
            // is an empty string.
            Filename = name ?? "Untitled";

            // Ids in a new project start at 1000.
            NextObjectId = 1000;

            Width = width;
            Height = height;
            Zoom = 100;

            GraphicModels = new ObservableItemCollection<GraphicModel>();
            RootMaterialFolder = new MaterialFolderModel(this, 0, ResourceFolderName);
            SelectedMaterialFolder = RootMaterialFolder;
            RootFontFolder = new FontFolderModel(this, 0, FontFolderModel.DefaultName);
            SelectedFontFolder = RootFontFolder;

            // These calls add to the selected folders, so the folders must be assigned first.
            // Their save checks do nothing while Loading is still true.
            AddMaterial();
            AddFont();
            AddGraphic();

            Loading = false;

            // Called once Loading is false. It still returns early when no file exists at
            // Filename, leaving Saved false.
            DetermineSaveState();
        }

        #endregion
        #region Public Members

        public bool Saved
        {
            get { return _Saved; }
            set
            {
                if (_Saved == value) return;
                _Saved = value;
                NotifyPropertyChanged("Saved");
            }
        }
        public string Name
        {
            get { return _Name; }
            set
            {
                if (_Name == value) return;
                _Name = value;
                NotifyPropertyChanged("Name");
                DetermineSaveState();
            }
        }
        public string Filename
        {
            get { return _Filename; }
            set
            {
                // There is no equality check here, so assigning the same path still raises
                // Filename and recomputes Name.
                _Filename = value;
                Name = Path.GetFileNameWithoutExtension(value);
                NotifyPropertyChanged("Filename");
            }
        }
        public string Folder
        {
            // Derived from Filename each time it is read, so it follows renames and Save As.
            get { return Path.GetDirectoryName(Filename); }
        }
        /// <summary>
        /// The folder that holds the project file; material folder paths are relative to it.
        /// </summary>
        public string ProjectFolder => Folder;
        public string ResourceFolderName => "Resources";
        public string ResourceFolder
        {
            // For example, a project at C:\Work\a.proj gives C:\Work\Resources.
            get { return Path.Combine(Folder, ResourceFolderName); }
        }
        public int Width
        {
            get { return _Width; }
            set
            {
                if (_Width == value) return;
                _Width = value;
                NotifyPropertyChanged("Width");
                DetermineSaveState();
            }
        }
        public int Height
        {
            get { return _Height; }
            set
            {
                if (_Height == value) return;
                _Height = value;
                NotifyPropertyChanged("Height");
                DetermineSaveState();
            }
        }
        public int Zoom
        {
            get { return _Zoom; }
            set
            {
                if (_Zoom == value) return;
                _Zoom = value;
                NotifyPropertyChanged("Zoom");
                DetermineSaveState();
            }
        }
        public ObservableItemCollection<GraphicModel> GraphicModels
        {
            get { return _GraphicModels; }
            set
            {
                // Handlers are moved from the old collection to the new one, so a replaced
                // collection no longer marks the project dirty.
                if (_GraphicModels == value) return;
                if (_GraphicModels != null)
                {
                    _GraphicModels.ItemPropertyChanged -= DirtyProjectOnPropertyChanged;
                    _GraphicModels.CollectionChanged -= DirtyProjectOnCollectionChanged;
                }
                _GraphicModels = value;
                _GraphicModels.ItemPropertyChanged += DirtyProjectOnPropertyChanged;
                _GraphicModels.CollectionChanged += DirtyProjectOnCollectionChanged;

                DetermineSaveState();
            }
        }
        /// <summary>
        /// The fonts of the selected font folder; the folder's own collection marks the project
        /// dirty when it changes.
        /// </summary>
        public ObservableItemCollection<FontModel> FontModels
        {
            // Null when no font folder is selected; callers such as AddFont then fail on Add.
            get { return SelectedFontFolder?.Fonts; }
        }
        /// <summary>
        /// The materials of the selected material folder.
        /// </summary>
        public ObservableItemCollection<MaterialModel> MaterialModels
        {
            // Null when no material folder is selected; callers such as AddMaterial then fail on
            // Add.
            get { return SelectedMaterialFolder?.Materials; }
        }

        #endregion
        #region Folders

        /// <summary>
        /// The root of the font folder tree, read from and written to the project file.
        /// </summary>
        public FontFolderModel RootFontFolder { get; private set; }

        /// <summary>
        /// The root of the material folder tree; its name is the resource folder's name.
        /// </summary>
        public MaterialFolderModel RootMaterialFolder { get; private set; }

        IFontFolder IProject.RootFontFolder => RootFontFolder;

        IMaterialFolder IProject.RootMaterialFolder => RootMaterialFolder;

        /// <summary>
        /// The font folder whose items the font list shows.
        /// </summary>
        public FontFolderModel SelectedFontFolder
        {
            get { return _SelectedFontFolder; }
            set
            {
                if (_SelectedFontFolder == value) return;
                _SelectedFontFolder = value;
                NotifyPropertyChanged("SelectedFontFolder");
                NotifyPropertyChanged("FontModels");
            }
        }

        /// <summary>
        /// The material folder whose items the material list shows.
        /// </summary>
        public MaterialFolderModel SelectedMaterialFolder
        {
            get { return _SelectedMaterialFolder; }
            set
            {
                if (_SelectedMaterialFolder == value) return;
                _SelectedMaterialFolder = value;
                NotifyPropertyChanged("SelectedMaterialFolder");
                NotifyPropertyChanged("MaterialModels");
            }
        }

        /// <summary>
        /// Steps up to the parent of the selected font folder; at the root nothing changes.
        /// </summary>
        public void BackFontFolder()
        {
            // Nothing changes when no folder is selected or the selected folder is the root.
            if (SelectedFontFolder?.Parent != null)
            {
                SelectedFontFolder = SelectedFontFolder.Parent;
            }
        }

        public void BackMaterialFolder()
        {
            // Same as BackFontFolder: it moves up one level only when a parent exists.
            if (SelectedMaterialFolder?.Parent != null)
            {
                SelectedMaterialFolder = SelectedMaterialFolder.Parent;
            }
        }

        /// <summary>
        /// Every font of the folder tree, depth-first.
        /// </summary>
        public IEnumerable<IFont> AllFonts
        {
            // An empty sequence when the tree has not been built yet.
            get { return RootFontFolder?.AllFonts ?? Enumerable.Empty<IFont>(); }
        }

        public IEnumerable<IMaterial> AllMaterials
        {
            // An empty sequence when the tree has not been built yet.
            get { return RootMaterialFolder?.AllMaterials ?? Enumerable.Empty<IMaterial>(); }
        }

        /// <summary>
        /// Called when a font or font folder is added, removed or renamed, so lists of the
        /// project's fonts are read again.
        /// </summary>
        public void FontsUpdated()
        {
            NotifyPropertyChanged("AllFonts");
            NotifyPropertyChanged("FontModels");
        }

        public void MaterialsUpdated()
        {
            NotifyPropertyChanged("AllMaterials");
            NotifyPropertyChanged("MaterialModels");
        }

        #endregion
        #region Interfaced Collections

        public IEnumerable<IGraphic> Graphics
        {
            get { return GraphicModels; }
        }
        public IEnumerable<IFont> Fonts
        {
            get { return AllFonts; }
        }
        public IEnumerable<IMaterial> Materials
        {
            get { return AllMaterials; }
        }

        public List<string> FontNames
        {
            // Font names from the whole folder tree, not just the selected folder.
            get { return Fonts.Select(x => x.Name).ToList(); }
        }

        #endregion
        #region Selections

        public FontModel SelectedFontModel
        {
            get { return _SelectedFontModel; }
            set
            {
                if (_SelectedFontModel == value)
                {
                    return;
                }

                _SelectedFontModel = value;

                NotifyPropertyChanged("SelectedFontModel");

                DetermineSaveState();
            }
        }

        public IFont SelectedFont
        {
            get { return SelectedFontModel; }
        }

        public MaterialModel SelectedMaterialModel
        {
            get { return _SelectedMaterialModel; }
            set
            {
                if (_SelectedMaterialModel == value)
                {
                    return;
                }

                _SelectedMaterialModel = value;

                NotifyPropertyChanged("SelectedMaterialModel");

                DetermineSaveState();
            }
        }

        public IMaterial SelectedMaterial
        {
            get { return SelectedMaterialModel; }
        }

        public GraphicModel SelectedGraphicModel
        {
            get { return _SelectedGraphicModel; }
            set
            {
                if (_SelectedGraphicModel == value)
                {
                    return;
                }

                _SelectedGraphicModel = value;

                NotifyPropertyChanged("SelectedGraphicModel");

                DetermineSaveState();
            }
        }

        public IGraphic SelectedGraphic
        {
            get { return SelectedGraphicModel; }
        }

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

                DetermineSaveState();
            }
        }

        public long GenerateUniqueId()
        {
            // Each increment goes through the setter and so runs DetermineSaveState. For example,
            // with the counter at 1000 and a graphic already using id 1000, the loop tries 1001,
            // returns it, and leaves the counter at 1002.
            var id = NextObjectId++;

            while (Graphics.Any(x => x.Id == id) ||
                   Fonts.Any(x => x.Id == id) ||
                   Materials.Any(x => x.Id == id))
            {
                id = NextObjectId++;
            }

            return id;
        }

        /// <summary>
        /// Null when the project has no fonts; it is the first font of the tree walk.
        /// </summary>
        public IFont DefaultFont => Fonts.FirstOrDefault();

        /// <summary>
        /// Null when the project has no materials; it is the first material of the tree walk.
        /// </summary>
        public IMaterial DefaultMaterial => Materials.FirstOrDefault();

        public IGraphic AddGraphic()
        {
            // A new graphic takes the project's canvas size and becomes the selection.
            var graph = new GraphicModel(this, 0, 0, 0, Width, Height);
            GraphicModels.Add(graph);
            SelectedGraphicModel = graph;
            return graph;
        }

        public void AddGraphic(GraphicModel graphicModel)
        {
            GraphicModels.Add(graphicModel);
            SelectedGraphicModel = graphicModel;
        }

        public IFont AddFont()
        {
            var fontModel = new FontModel(this, SelectedFontFolder);
            FontModels.Add(fontModel);
            SelectedFontModel = fontModel;
            return fontModel;
        }

        public void RemoveGraphic(IGraphic graphicModel)
        {
            if (graphicModel == null)
            {
                return;
            }

            // The argument is cast to GraphicModel; anything else becomes null and nothing is
            // removed.
            GraphicModels.Remove(graphicModel as GraphicModel);

            if (SelectedGraphicModel == graphicModel)
            {
                // When the removed graphic was selected, selection moves to the first remaining
                // one, or null when none are left.
                SelectedGraphicModel = GraphicModels.FirstOrDefault();
            }
            // The core has no command to remove a graphic, so the preview is reloaded.
            ApplicationState.ViewModel.Refresh(null, true);
        }

        public void RemoveFont(IFont fontModel)
        {
            if (fontModel == null)
            {
                return;
            }

            // Only the selected folder's list is searched, then the core is told to drop the font
            // by its id.
            FontModels.Remove(fontModel as FontModel);
            GraphicEditor.Core.CoreAccess.RemoveFont(fontModel.Id);

            if (SelectedFontModel == fontModel)
            {
                // When the removed font was selected, selection moves to the first font of the
                // same folder, or null.
                SelectedFontModel = FontModels.FirstOrDefault();
            }
        }

        public IMaterial AddMaterial()
        {
            // The new material goes into the selected folder and becomes the selection.
            var matModel = new MaterialModel(this, SelectedMaterialFolder);
            MaterialModels.Add(matModel);
            SelectedMaterialModel = matModel;
            return matModel;
        }

        public void RemoveMaterial(IMaterial matModel)
        {
            if (matModel == null)
            {
                return;
            }

            MaterialModels.Remove(matModel as MaterialModel);

            if (SelectedMaterialModel == matModel)
            {
                // When the removed material was selected, selection moves to the first material of
                // the same folder, or null.
                SelectedMaterialModel = MaterialModels.FirstOrDefault();
            }
        }

        #endregion
        #region Dirty / Saved

        public void DirtyProjectOnCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Any add, remove or reset of the graphics collection triggers a full save check.
            DetermineSaveState();
        }
        public void DirtyProjectOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var ignore = new[] {
                "IsRefreshing",
                "CanUndo",
                "CanRedo",
                "SelectedTimelineModel",
                "SelectedAnimationModel",
                "SelectedObjectModels",
                "SelectedObjectModel",
                "Image",
                "ChildModels",
                "ObjectList",
                "Thumbnail",
                "CurrentFrame",
                "RenderedImage",
                "Thumbnail" };

            //Ignore various notifications, because we manually notify Saved at the right time
            if (ignore.Contains(e.PropertyName))
            {
                return;
            }

            // Every other property change from a graphic triggers a full save check.
            DetermineSaveState();
        }
        public void DetermineSaveState()
        {
            // Without a file on disk there is nothing to compare against, so Saved keeps its
            // current value.
            if (!File.Exists(Filename))
            {
                return;
            }

            if(Graphics == null || Fonts == null || Materials == null)
            {
                return;
            }

            // While the model is still being built, no comparison is made.
            if (Loading)
            {
                return;
            }

            //Load the physical file without deserializing it.
            var before = "";
            using (var fileStream = new FileStream(Filename, FileMode.Open, System.IO.FileAccess.Read))
            using (var reader = new StreamReader(fileStream))
            {
                before = reader.ReadToEnd();
            }

            //Serialize the project and compare
            var after = "";
            using (var memStream = new MemoryStream())
            {
                // The current model is serialised to XML in memory, in the same form as the saved
                // file.
                XmlHelper.SerializeToStream(new Project(this), memStream, true);

                // Rewind the stream; otherwise the reader starts at the end and returns an empty
                // string.
                memStream.Seek(0, SeekOrigin.Begin);
                using (var reader = new StreamReader(memStream))
                {
                    after = reader.ReadToEnd();
                }
            }

            //So, there are some things we don't want to report as 'unsaved'. We can't exclude them from serialization, because they're required for final compile

            var beforeArr = before.Split(' ');
            // The texts are compared as space-separated tokens. A different token count means the
            // layout changed, so the project is unsaved.
            var afterArr = after.Split(' ');

            if (beforeArr.Length != afterArr.Length)
            {
                Saved = false;
                return;
            }

            var changed = new List<string>();
            for (int i = 0; i < beforeArr.Length; i++)
            {
                if(afterArr[i] != beforeArr[i])
                {
                    // The token from the new serialisation is kept, so the check below looks at
                    // attribute names as they are now.
                    changed.Add(afterArr[i]);
                }
            }

            // If every differing token is the id counter or a selection, the project counts as
            // saved. For example, if only selectedGraphic differs, Saved becomes true. With no
            // differences, All is also true.
            if(changed.All(x =>
                x.StartsWith("nextObjectId") ||
                x.StartsWith("selectedGraphic") ||
                x.StartsWith("selectedFont") ||
                x.StartsWith("selectedMaterial")))
            {
                Saved = true;
                return;
            }

            // Reached only when some differing token falls outside those names, so the texts
            // differ and Saved becomes false.
            Saved = after == before;
        }

        public void SortMaterialsByName()
        {
            var isAscending = ApplicationState.ViewModel.SortMaterialsAscending;

            // Only the selected folder's materials are sorted, by Name, and the order is reversed
            // when the view model asks for descending.
            var filtered = MaterialModels.OrderBy(x => x.Name).AsEnumerable();

            if (!isAscending)
            {
                filtered = filtered.Reverse();
            }

            // The list is made before Clear, because the query reads MaterialModels itself and
            // would yield nothing once the collection is cleared.
            var list = filtered.ToList();

            MaterialModels.Clear();
            MaterialModels.AddRange(list);
        }
        #endregion
        #region Resources
        #endregion
    }
}

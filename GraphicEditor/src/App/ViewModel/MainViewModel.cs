using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using BLSoft;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Sybefen.GraphicSDK;
using Sybefen.GraphicSDK.Serialization;
using GraphicEditor.App.ViewModel.Edit;
using RMUtility;
using RMUtility.ViewModel;

namespace GraphicEditor.App.ViewModel
{
    /// <summary>
    /// The main window's view model: the open project, the view settings the panes bind to and
    /// the commands of the menu. MainWindow assigns the commands that need its dialogs; the
    /// edit commands (undo, redo, copy, paste) act on the selected graphic.
    /// </summary>
    public class MainViewModel : ModelBase
    {
        #region Members
        private ProjectModel _SelectedProject;
        private List<string> _LayoutList;
        private string _SelectedLayout;
        private bool _IsDarkTheme;
        private bool _IsLightTheme = true;
        private bool _SortMaterialsByName;
        private bool _SortMaterialsAscending = true;
        private string _Filter;
        private bool _ShowGroups = true;
        private bool _ShowText = true;
        private bool _ShowQuads = true;
        private bool _ShowEmbedded = true;
        private double _ZoomLevel;
        private int _PreviewWidth = 1920;
        private int _PreviewHeight = 1080;
        #endregion

        #region Constructors
        public MainViewModel()
        {
            Projects = new ObservableCollection<ProjectModel>();

            Tools = new ObservableCollection<Tool>
            {
                new Tool { Name = "Group", Type = ObjectType.Group, Description = "An empty group." },
                new Tool { Name = "Text", Type = ObjectType.Text, DefaultValue = "Text", Description = "A text object." },
                new Tool { Name = "Quad", Type = ObjectType.Quad, Description = "An image or video through a material." },
                new Tool { Name = "Embedded", Type = ObjectType.Embedded, Description = "An embedded object." }
            };

            UndoCommand = new DelegateCommand(x => SelectedProject?.SelectedGraphicModel?.UndoAndNotify(), false);
            RedoCommand = new DelegateCommand(x => SelectedProject?.SelectedGraphicModel?.RedoAndNotify(), false);
            CopyCommand = new DelegateCommand(x => SelectedProject?.SelectedGraphicModel?.Copy(), false);
            PasteCommand = new DelegateCommand(x => SelectedProject?.SelectedGraphicModel?.Paste(), false);
        }
        #endregion

        #region Projects
        public ObservableCollection<ProjectModel> Projects { get; private set; }

        /// <summary>
        /// The open project. Its Saved and Filename changes are raised again here as
        /// "SelectedProject.Saved" and "SelectedProject.Filename".
        /// </summary>
        public ProjectModel SelectedProject
        {
            get { return _SelectedProject; }
            set
            {
                if (_SelectedProject == value) return;
                if (_SelectedProject != null)
                {
                    _SelectedProject.PropertyChanged -= SelectedProjectPropertyChanged;
                }
                _SelectedProject = value;
                if (_SelectedProject != null)
                {
                    _SelectedProject.PropertyChanged += SelectedProjectPropertyChanged;
                }
                NotifyPropertyChanged("SelectedProject");
            }
        }

        private void SelectedProjectPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "Filename":
                    NotifyPropertyChanged("SelectedProject.Filename");
                    break;
                case "Saved":
                    NotifyPropertyChanged("SelectedProject.Saved");
                    break;
            }
        }

        public EditorSettingsModel EditorSettingsModel { get; set; }

        /// <summary>
        /// A name whose folder does not exist yet in the projects folder: "Untitled1",
        /// "Untitled2" and so on.
        /// </summary>
        public string GetDefaultProjectName()
        {
            string folder = EditorSettingsModel?.ProjectsFolder ?? string.Empty;
            int i = 1;
            while (Directory.Exists(Path.Combine(folder, $"Untitled{i}")))
            {
                i++;
            }
            return $"Untitled{i}";
        }

        /// <summary>
        /// Opens a new default project in the projects folder, laid out like a new project:
        /// ProjectsFolder\Name\Name.xml at 1920 x 1080.
        /// </summary>
        public void RestoreProject(string projectsFolder)
        {
            var projectName = GetDefaultProjectName();
            var project = new ProjectModel(Path.Combine(projectsFolder, projectName, $"{projectName}.xml"), 1920, 1080);
            Projects.Clear();
            Projects.Add(project);
            SelectedProject = project;
        }

        /// <summary>
        /// Asks whether to save an unsaved project. Returns false when the user cancels, so the
        /// caller stops; Yes saves through SaveProjectCommand first.
        /// </summary>
        public bool ShowSaveConfirmationDialog()
        {
            if (SelectedProject == null || SelectedProject.Saved)
            {
                return true;
            }

            var result = MessageBox.Show($"Save changes to {SelectedProject.Name}?", Utilities.ProductName, MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
            if (result == MessageBoxResult.Cancel)
            {
                return false;
            }
            if (result == MessageBoxResult.Yes)
            {
                SaveProjectCommand?.Execute("Save");
                // A cancelled or failed save stops the action that asked.
                return SelectedProject.Saved;
            }
            return true;
        }

        /// <summary>
        /// Writes the project as JSON, the same serialization the preview reads from /current.
        /// </summary>
        public void ExportProject(ProjectModel project, string filename)
        {
            if (project == null || string.IsNullOrEmpty(filename))
            {
                return;
            }

            try
            {
                string json = JsonConvert.SerializeObject(new Project(project), Formatting.Indented, new JsonSerializerSettings { ContractResolver = new CamelCasePropertyNamesContractResolver() });
                File.WriteAllText(filename, json);
            }
            catch (Exception ex)
            {
                ErrorLog.Log("ExportProject", ex);
            }
        }

        /// <summary>
        /// Refreshes the object list of the selected graphic; with reload, the preview also
        /// reloads the project.
        /// </summary>
        public void Refresh(object parameter, bool reload)
        {
            SelectedProject?.SelectedGraphicModel?.RefreshObjectView();
            if (reload)
            {
                ApplicationState.ViewFeedback?.RaiseRefresh(new Brains.RefreshEventArgs());
            }
        }

        /// <summary>
        /// A snapshot of a graphic rendered by the preview: options.graphic is the graphic id and
        /// options.data the image as a data URL (or plain base64). It becomes the graphic's
        /// thumbnail.
        /// </summary>
        public static void ProcessSnapshot(dynamic options)
        {
            var viewModel = ApplicationState.ViewModel;
            if (viewModel?.SelectedProject == null || options == null || options.graphic == null || options.data == null)
            {
                return;
            }

            long graphicId = options.graphic;
            string data = options.data;
            var graphic = viewModel.SelectedProject.GraphicModels.FirstOrDefault(x => x.Id == graphicId);
            if (graphic == null)
            {
                return;
            }

            int comma = data.IndexOf(',');
            byte[] bytes = Convert.FromBase64String(comma >= 0 ? data.Substring(comma + 1) : data);
            viewModel.InvokeAction(() =>
            {
                var image = new BitmapImage();
                image.BeginInit();
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.StreamSource = new MemoryStream(bytes);
                image.EndInit();
                image.Freeze();
                graphic.Thumbnail = image;
            });
        }

        public void Log(string text)
        {
            ErrorLog.Log(ErrorLogType.Debug, text);
        }
        #endregion

        #region Layouts and Themes
        public List<string> LayoutList
        {
            get { return _LayoutList; }
            set
            {
                _LayoutList = value;
                NotifyPropertyChanged("LayoutList");
            }
        }

        /// <summary>
        /// PreviousLayout keeps the value this had before its last change.
        /// </summary>
        public string SelectedLayout
        {
            get { return _SelectedLayout; }
            set
            {
                if (_SelectedLayout == value) return;
                PreviousLayout = _SelectedLayout;
                _SelectedLayout = value;
                NotifyPropertyChanged("SelectedLayout");
            }
        }

        public string PreviousLayout { get; private set; }

        public bool IsDarkTheme
        {
            get { return _IsDarkTheme; }
            set
            {
                if (_IsDarkTheme == value) return;
                _IsDarkTheme = value;
                NotifyPropertyChanged("IsDarkTheme");
            }
        }

        public bool IsLightTheme
        {
            get { return _IsLightTheme; }
            set
            {
                if (_IsLightTheme == value) return;
                _IsLightTheme = value;
                NotifyPropertyChanged("IsLightTheme");
            }
        }
        #endregion

        #region Materials
        public bool SortMaterialsByName
        {
            get { return _SortMaterialsByName; }
            set
            {
                if (_SortMaterialsByName == value) return;
                _SortMaterialsByName = value;
                NotifyPropertyChanged("SortMaterialsByName");
            }
        }

        public bool SortMaterialsAscending
        {
            get { return _SortMaterialsAscending; }
            set
            {
                if (_SortMaterialsAscending == value) return;
                _SortMaterialsAscending = value;
                NotifyPropertyChanged("SortMaterialsAscending");
            }
        }
        #endregion

        #region Object Filter
        /// <summary>
        /// The object list shows objects whose name contains this text, ignoring case.
        /// </summary>
        public string Filter
        {
            get { return _Filter; }
            set
            {
                if (_Filter == value) return;
                _Filter = value;
                NotifyFilterChanged("Filter");
            }
        }

        public bool ShowGroups
        {
            get { return _ShowGroups; }
            set
            {
                if (_ShowGroups == value) return;
                _ShowGroups = value;
                NotifyFilterChanged("ShowGroups");
            }
        }

        public bool ShowText
        {
            get { return _ShowText; }
            set
            {
                if (_ShowText == value) return;
                _ShowText = value;
                NotifyFilterChanged("ShowText");
            }
        }

        public bool ShowQuads
        {
            get { return _ShowQuads; }
            set
            {
                if (_ShowQuads == value) return;
                _ShowQuads = value;
                NotifyFilterChanged("ShowQuads");
            }
        }

        public bool ShowEmbedded
        {
            get { return _ShowEmbedded; }
            set
            {
                if (_ShowEmbedded == value) return;
                _ShowEmbedded = value;
                NotifyFilterChanged("ShowEmbedded");
            }
        }

        /// <summary>
        /// The object list filters through the selected graphic's view, so it is refreshed.
        /// </summary>
        private void NotifyFilterChanged(string propertyName)
        {
            NotifyPropertyChanged(propertyName);
            SelectedProject?.SelectedGraphicModel?.RefreshObjectView();
        }
        #endregion

        #region Toolbox
        /// <summary>
        /// One tool for each kind of object a graphic holds; the toolbox adds it to the selected
        /// graphic.
        /// </summary>
        public ObservableCollection<Tool> Tools { get; private set; }
        #endregion

        #region Preview
        /// <summary>
        /// The address of the preview page served by the program's own web host.
        /// </summary>
        public string Url => $"http://localhost:{ApplicationState.Port}/";

        /// <summary>
        /// The browser's zoom level: 0 is 100%, and each step scales by 1.2.
        /// </summary>
        public double ZoomLevel
        {
            get { return _ZoomLevel; }
            set
            {
                if (_ZoomLevel == value) return;
                _ZoomLevel = value;
                NotifyPropertyChanged("ZoomLevel");
            }
        }

        public double ContainerWidth { get; set; }

        public double ContainerHeight { get; set; }

        public int PreviewWidth => _PreviewWidth;

        public int PreviewHeight => _PreviewHeight;

        /// <summary>
        /// Chooses the preview size (a device or output size) and fits it into the container.
        /// </summary>
        public void UpdatePreviewSize(int width, int height)
        {
            _PreviewWidth = width;
            _PreviewHeight = height;
            NotifyPropertyChanged("PreviewWidth");
            NotifyPropertyChanged("PreviewHeight");
            UpdateDisplaySize();
        }

        /// <summary>
        /// Sets the zoom so that the whole preview size fits the container. For example, 1920 x
        /// 1080 in a 960 x 600 container scales by 0.5, which is zoom level log(0.5) / log(1.2).
        /// </summary>
        public void UpdateDisplaySize()
        {
            if (ContainerWidth <= 0 || ContainerHeight <= 0 || _PreviewWidth <= 0 || _PreviewHeight <= 0)
            {
                return;
            }

            double scale = Math.Min(ContainerWidth / _PreviewWidth, ContainerHeight / _PreviewHeight);
            ZoomLevel = Math.Log(scale) / Math.Log(1.2);
        }
        #endregion

        #region Commands
        public ICommand LoadRecentProjectCommand { get; set; }
        public ICommand NewProjectCommand { get; set; }
        public ICommand LoadProjectCommand { get; set; }
        public ICommand SaveProjectCommand { get; set; }
        public ICommand ImportCommand { get; set; }
        public ICommand ExportCommand { get; set; }
        public ICommand PublishProjectCommand { get; set; }
        public ICommand ProjectSettingsCommand { get; set; }
        public ICommand BrowseForAnimationFolderCommand { get; set; }
        public ICommand BrowseForTextureCommand { get; set; }
        public ICommand SetLightTheme { get; set; }
        public ICommand SetDarkTheme { get; set; }
        public ICommand SetSortMaterialsByName { get; set; }
        public ICommand SetSortMaterialsAscending { get; set; }
        public ICommand SetSortMaterialsDescending { get; set; }
        public ICommand SaveDockLayout { get; set; }
        public ICommand ResetDockLayout { get; set; }

        public DelegateCommand UndoCommand { get; private set; }
        public DelegateCommand RedoCommand { get; private set; }
        public DelegateCommand CopyCommand { get; private set; }
        public DelegateCommand PasteCommand { get; private set; }
        #endregion
    }
}

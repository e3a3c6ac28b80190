/*
 * Hosts the editor's main window. The constructor wires the shared view model, settings, layout
 * list, dialog handlers and commands, then builds the XAML. It then opens the previous project, or
 * restores a default one, and starts a once-per-second autosave thread. Most editing dialogs are
 * reached through delegates stored on ApplicationState; each shows a window on the live model or
 * on a copy, then reverts or applies the edit once it closes. Dock layouts are files in a Layouts
 * folder under the settings folder. Window geometry, theme and current layout are written back to
 * settings whenever the window moves, resizes or closes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media.TextFormatting;
using BLSoft;
using Sybefen.ProductSDK.View;
using Sybefen.ProductSDK.ViewModel;
using GraphicEditor.App.ViewModel;
using GraphicEditor.App.ViewModel.Animation;
using GraphicEditor.App.ViewModel.Brains;
using GraphicEditor.App.ViewModel.Edit;
using GraphicEditor.View;
using GraphicEditor.ViewModel.Edit;
using Microsoft.Win32;
using Microsoft.WindowsAPICodePack.Dialogs;
using RMControls.WPF.ViewModel;
using RMUtility;
using RMUtility.ViewModel;
using Telerik.Windows.Controls;
using DelegateCommand = RMUtility.DelegateCommand;

namespace GraphicEditor.App.View
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// The editor windows are created on first use, owned by this window and reused for later
        /// edits. Of these fields, only the timeline window is set back to null, when it closes.
        /// </summary>
        private GraphicEditWindow _graphicEditor;
        private ProjectSettingsWindow _projectSettingsWindow;
        private GraphicEditor.View.FontEditWindow _fontEditor;
        private FontFolderEditWindow _fontFolderEditor;
        private GraphicEditor.View.MaterialEditWindow _materialEditor;
        private MaterialFolderEditWindow _materialFolderEditor;
        private TimelineWindow _timelinesEditor;
        /// <summary>
        /// Kept across openings of the timeline editor; only its Graphic and SelectedTimeline are
        /// reset each time a graphic is opened.
        /// </summary>
        private TimelineEditorViewModel _timelineViewModel;
        /// <summary>
        /// Taken from _settings.EditorSettingsModel in the constructor and also handed to the view
        /// model, so the window, the autosave thread and the view model all read this one object.
        /// </summary>
        private readonly EditorSettingsModel _editorSettingsModel;
        private readonly SettingsModel _settings;
        /// <summary>
        /// Layout files live here. The constructor creates the folder if it is absent, before
        /// InitLayoutList reads it.
        /// </summary>
        private readonly string _layoutsFolder = Path.Combine(SettingsManager<Settings>.FullSettingsFolder, "Layouts");

        /// <summary>
        /// Written on every window load from the dock's XAML-defined arrangement, so
        /// ResetDockLayout can return to it. InitLayoutList hides it from the combo box.
        /// </summary>
        private const string ResetDefaultLayoutFile = "_default_lyt";
        /// <summary>
        /// The file behind the &lt;default&gt; list entry. Unlike named layouts it carries no .lyt
        /// extension, so GetFileNameWithoutExtension leaves it unchanged and InitLayoutList can
        /// match it.
        /// </summary>
        private const string DefaultLayoutFile = "_last_lyt";
        /// <summary>
        /// Display names in the layout combo box. The Save As entry is always appended last and
        /// opens the save-layout dialog instead of loading a file.
        /// </summary>
        private const string DefaultLayoutListOption = "<default>";
        private const string SaveLayoutListOption = "<Save As...>";


        /// <summary>
        /// Reads ApplicationState.ViewModel on every access, so each handler and command in this
        /// class acts on whatever view model is stored there at the time.
        /// </summary>
        private static MainViewModel ViewModel { get { return ApplicationState.ViewModel; } }

        /// <summary>
        /// Order matters here. RecentProjectsMenuItem and mainDock only exist after
        /// InitializeComponent, so the project load and the menu rebuild come after it.
        /// RestoreWindowState runs last and executes SetDarkTheme or SetLightTheme, which
        /// InitCommands must already have assigned.
        /// </summary>
        public MainWindow()
        {
            Utilities.IsWpfApplication = true;
            // The dispatcher is first taken from the constructing thread, because models may be
            // created before the window exists. It is replaced by the window's own dispatcher once
            // InitializeComponent has run.
            ModelBase.Dispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;
            ErrorLog.SetLogFilter(ErrorLogType.Default);

            // The view model must exist before settings are attached and before InitHandlers and
            // InitCommands write their delegates onto it.
            ApplicationState.ViewModel = new MainViewModel();
            // Keeps the title and ApplicationState.ProjectFolder in step with the selected
            // project, and carries out layout switches made in the combo box.
            ViewModel.PropertyChanged += ViewModelPropertyChangedHandler;

            _settings = new SettingsModel(null);
            _editorSettingsModel = _settings.EditorSettingsModel;
            ApplicationState.ViewModel.EditorSettingsModel = _editorSettingsModel;

            // With no configured projects folder, a Projects folder is created under the settings
            // folder, beside Layouts, and stored in the editor settings.
            if (string.IsNullOrEmpty(_editorSettingsModel.ProjectsFolder))
            {
                string defaultProjectsFolder = Path.Combine(SettingsManager<Settings>.FullSettingsFolder, "Projects");
                if (!Directory.Exists(defaultProjectsFolder)) Directory.CreateDirectory(defaultProjectsFolder);
                _editorSettingsModel.ProjectsFolder = defaultProjectsFolder;
            }
            if (!Directory.Exists(_layoutsFolder)) Directory.CreateDirectory(_layoutsFolder);
            InitLayoutList();

            InitHandlers();
            InitCommands();

            InitializeComponent();
            ModelBase.Dispatcher = Dispatcher;
            DataContext = ApplicationState.ViewModel;
            ApplicationState.ViewFeedback = new ViewFeedback(ViewModel);
            // Passing onStart true suppresses the message boxes in LoadProjectFromFile, so a
            // missing or unreadable previous project falls through quietly to RestoreProject.
            if (_editorSettingsModel.PreviousProject == null || !LoadProjectFromFile(_editorSettingsModel.PreviousProject, true))
            {
                // There is either no previous project or one can't be loaded. So load a default project then.                
                ViewModel.RestoreProject(_editorSettingsModel.ProjectsFolder);
            }
            _editorSettingsModel.PruneRecentProjects();
            // The menu is rebuilt from the pruned list after any change LoadProjectFromFile made
            // to RecentProjects.
            RepopulateRecentProjectsMenuUI();

            CreateSaveThread();

            ViewModel.Refresh(null, true);
            // Applies the saved geometry, theme and layout selection once the window, view model
            // and commands are fully wired.
            RestoreWindowState();
        }

        /// <summary>
        /// Autosave ticks once per second on a background thread, so it never keeps the process
        /// alive. The counter counts seconds: with AutoSaveMinutes = 5, i climbs to 300 and the
        /// save fires on the next tick, about 300 seconds in. A value of zero or less disables
        /// autosave and resets the count.
        /// </summary>
        private void CreateSaveThread()
        {
            new System.Threading.Thread(() =>
            {
                int i = 0;
                while (true)
                {
                    // AutoSaveMinutes is re-read on every tick, so a value changed through the
                    // editor settings takes effect without restarting the thread.
                    if (_editorSettingsModel.AutoSaveMinutes > 0)
                    {
                        if (i >= _editorSettingsModel.AutoSaveMinutes * 60)
                        {
                            // The command runs on the window's dispatcher with the "Save" argument.
                            // It therefore takes the plain-save path unless the file is missing,
                            // the name is empty or the path is relative.
                            Dispatcher.Invoke(() => ViewModel.SaveProjectCommand.Execute("Save"));
                            // Resetting after a save starts the next full interval. With
                            // AutoSaveMinutes = 2, saves fire roughly every 121 seconds, because
                            // 120 increments plus the firing tick each take one sleep.
                            i = 0;
                        }
                        else
                        {
                            i++;
                        }
                    }
                    else
                    {
                        i = 0;
                    }
                    System.Threading.Thread.Sleep(1000);
                }
            })
            { IsBackground = true }.Start();
        }

        /// <summary>
        /// Rebuilds the menu from scratch, walking RecentProjects backwards so the most recently
        /// added file comes first. For a list of A.xml then B.xml, the menu shows B, then A. Each
        /// item shows only the file name without extension, but passes the full path to
        /// LoadRecentProjectCommand.
        /// </summary>
        private void RepopulateRecentProjectsMenuUI()
        {
            RecentProjectsMenuItem.Items.Clear();

            for (int i = _editorSettingsModel.RecentProjects.Count - 1; i >= 0; --i)
            {
                string filename = _editorSettingsModel.RecentProjects[i];
                RadMenuItem menu = new RadMenuItem
                {
                    Header = Path.GetFileNameWithoutExtension(filename),
                    Command = ViewModel.LoadRecentProjectCommand,
                    CommandParameter = filename
                };
                RecentProjectsMenuItem.Items.Add(menu);
            }
        }

        /// <summary>
        /// Returns false and leaves the current project in place when the file is missing or
        /// LoadProject yields null. Only interactive loads, with onStart false, report these
        /// failures in a message box. On success the loaded project becomes the only entry in
        /// Projects and the selected project.
        /// </summary>
        private bool LoadProjectFromFile(string fileName, bool onStart = false)
        {
            if (!File.Exists(fileName))
            {
                if (!onStart)
                {
                    MessageBox.Show($"Unable to find project file: {fileName}", Utilities.ProductName, MessageBoxButton.OK,
                        MessageBoxImage.Exclamation);
                }
                return false;
            }
            
            // If the projects folder is itself named like the project file, the setting moves up
            // to its parent. With folder C:\P\Show and file Show.xml it becomes C:\P, where the
            // new-project, open and Save As dialogs then start.
            if (Path.GetFileNameWithoutExtension(_editorSettingsModel.ProjectsFolder) == Path.GetFileNameWithoutExtension(fileName))
            {
                 _editorSettingsModel.ProjectsFolder = Path.GetDirectoryName(_editorSettingsModel.ProjectsFolder);
            }
            
            // Settings are written before the load is tried, so the folder change above is kept
            // even if the load then fails.
            SettingsManager<Settings>.SaveSettings(_settings.BackingStore);

            ProjectModel newProject = ProjectModel.LoadProject(fileName);
            if (newProject == null)
            {
                if (!onStart)
                {
                    MessageBox.Show($"Unable to load project file: {fileName}", Utilities.ProductName, MessageBoxButton.OK,
                        MessageBoxImage.Exclamation);
                }
                return false;
            }

            // The project being opened is taken out of the recent list, so it does not also appear
            // there while it is open.
            if (_editorSettingsModel.RecentProjects.Contains(newProject.Filename))
            {
                _editorSettingsModel.RecentProjects.Remove(newProject.Filename);
            }

            // The project being closed is appended as the newest entry. PruneRecentProjects is
            // then applied to the list before the menu is rebuilt.
            if (ViewModel.SelectedProject != null)
            {
                _editorSettingsModel.RecentProjects.Add(ViewModel.SelectedProject.Filename);
                _editorSettingsModel.PruneRecentProjects();
            }
            RepopulateRecentProjectsMenuUI();

            ViewModel.Projects.Clear();
            ViewModel.Projects.Add(newProject);
            // The graphic selection is read before the project is selected and written back
            // afterwards. This restores it in case assigning SelectedProject changed it.
            GraphicModel selectedGraphic = newProject.SelectedGraphicModel;
            ViewModel.SelectedProject = newProject;
            ViewModel.SelectedProject.SelectedGraphicModel = selectedGraphic;
            ViewModel.SelectedProject.Loading = false; // because of Telerik gridview magic
            ViewModel.SelectedProject.DetermineSaveState();
            return true;
        }

        /// <summary>
        /// Assigns a new list each time rather than clearing the old one. The reset snapshot is
        /// skipped, _last_lyt shows as &lt;default&gt;, every other file shows by its name without
        /// extension, and &lt;Save As...&gt; is added last. For files _default_lyt, _last_lyt and
        /// Edit.lyt the list is &lt;default&gt; and Edit, in the order the folder returns them,
        /// then &lt;Save As...&gt;.
        /// </summary>
        private void InitLayoutList()
        {
            ViewModel.LayoutList = new List<string>();
            var layoutList = ViewModel.LayoutList;
            foreach (string file in Directory.GetFiles(_layoutsFolder))
            {
                string justFilename = Path.GetFileNameWithoutExtension(file);
                if (justFilename == ResetDefaultLayoutFile)
                    continue;
                if (justFilename == DefaultLayoutFile)
                    justFilename = DefaultLayoutListOption;
                layoutList.Add(justFilename);
            }
            layoutList.Add(SaveLayoutListOption);
        }

        /// <summary>
        /// Returns quietly while the dock does not exist yet. A missing file is reported only when
        /// onStart is false.
        /// </summary>
        private void LoadLayout(string layoutFile, bool onStart = false)
        {
            if (mainDock == null)
            {
                return;
            }
            if (!File.Exists(layoutFile))
            {
                if (!onStart)
                {
                    MessageBox.Show($"Unable to find layout file: {layoutFile}",
                        Utilities.ProductName, MessageBoxButton.OK,
                        MessageBoxImage.Exclamation);
                }
                return;
            }

            // The selected graphic and its selected object are captured before the dock reloads
            // its panes, then put back afterwards in case the reload disturbed the selection.
            GraphicModel selectedGraph = ViewModel.SelectedProject?.SelectedGraphicModel;
            BaseObjectModel selectedObj = selectedGraph?.SelectedObjectModel;
            using (FileStream reader = new FileStream(layoutFile, FileMode.Open, FileAccess.Read))
            {
                mainDock.LoadLayout(reader);
            }
            if (ViewModel.SelectedProject == null)
            {
                return;
            }
            ViewModel.SelectedProject.SelectedGraphicModel = selectedGraph;
            if (selectedGraph == null)
            {
                return;
            }
            if (ViewModel.SelectedProject.SelectedGraphicModel != null)
            {
                ViewModel.SelectedProject.SelectedGraphicModel.SelectedObjectModel = selectedObj;
            }
        }

        /// <summary>
        /// &lt;default&gt; maps to _last_lyt; any other name gains .lyt, so Edit becomes
        /// Layouts\Edit.lyt. SaveLayout and LoadLayout use this to find a layout's file.
        /// </summary>
        private string ConvertLayoutNameToFilename(string layout)
        {
            string filename;
            if (layout == DefaultLayoutListOption)
                filename = DefaultLayoutFile;
            else
                filename = layout + ".lyt";

            return Path.Combine(_layoutsFolder, filename);
        }

        /// <summary>
        /// Handles two groups of names. The three project names refresh the title and the folder
        /// shared with ApplicationState; SelectedLayout performs a layout switch.
        /// </summary>
        private void ViewModelPropertyChangedHandler(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "SelectedProject":
                case "SelectedProject.Saved":
                case "SelectedProject.Filename":
                    Title = GetTitle;
                    // The web bridge serves /project/... from the selected project's folder.
                    ApplicationState.ProjectFolder = ViewModel.SelectedProject?.ProjectFolder;
                    break;
                // A switch acts only once PreviousLayout is known. The outgoing layout is saved to
                // its own file first, so changes made to the panes survive a later return to it.
                // The Save As entry has no file of its own and is not saved.
                case "SelectedLayout":
                    // combobox changed
                    if (ViewModel.PreviousLayout != null)
                    {
                        string prev = ViewModel.PreviousLayout.Clone() as string;
                        if (prev == null)
                            break;
                        if (prev != SaveLayoutListOption)
                        {
                            prev = ConvertLayoutNameToFilename(prev);
                            SaveLayout(prev);
                        }

                        string selected = ViewModel.SelectedLayout.Clone() as string;
                        if (selected == null)
                            break;
                        // Choosing Save As runs SaveDockLayout, which either reverts the combo box
                        // to the previous layout or selects the newly saved one.
                        if (selected == SaveLayoutListOption)
                        {
                            ViewModel.SaveDockLayout.Execute(null);
                        }
                        else
                        {
                            selected = ConvertLayoutNameToFilename(selected);
                            // A named layout whose file is gone falls back to the <default> entry
                            // instead of reporting an error.
                            if (!File.Exists(selected))
                            {
                                ViewModel.SelectedLayout = DefaultLayoutListOption;
                            }
                            else
                            {
                                LoadLayout(selected);
                            }
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Built from the selected project's Filename, with " *" appended while the project is
        /// unsaved. SelectedProject is read without a null check, so the title may only be built
        /// while a project is selected.
        /// </summary>
        public static string GetTitle => $"Chameleon Designer - {ViewModel.SelectedProject.Filename}{(ViewModel.SelectedProject.Saved ? "" : " *")}";

        #region Public Methods

        /// <summary>
        /// A minimized or hidden window is shown and set to Normal before it is activated. A
        /// visible, maximized window keeps its state.
        /// </summary>
        public void BringToForeground()
        {
            if (WindowState == WindowState.Minimized || Visibility == Visibility.Hidden)
            {
                Show();
                WindowState = WindowState.Normal;
            }

            Activate();
            Focus();
        }

        #endregion

        #region Event Handlers

        private void Exit_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Opens the help page through the shell's default handler for web addresses.
        /// </summary>
        private void OnlineHelp_Click(object sender, RoutedEventArgs e)
        {
            System.Diagnostics.Process.Start("http://docs.vendor.example");
        }

        private void EditTimelines_Click(object sender, RoutedEventArgs e)
        {
            // The timeline editor works on the selected graphic; without one there is nothing to edit.
            GraphicModel graphic = ViewModel.SelectedProject?.SelectedGraphicModel;
            if (graphic != null)
            {
                ApplicationState.EditTimelinesHandler(graphic);
            }
        }

        private void EditorSettings_Click(object sender, RoutedEventArgs e)
        {
            ApplicationState.EditorSettingsHandler();
        }

        private void FlowSettings_Click(object sender, RoutedEventArgs e)
        {
            ApplicationState.EditFlowConfigHandler();
        }

        private void CheckForUpdates_Click(object sender, RoutedEventArgs e)
        {
            ApplicationState.CheckForUpdatesHandler();
        }

        #endregion

        /// <summary>
        /// Treats the name chosen in the dialog as a project folder: for C:\P\Show the project is
        /// written to C:\P\Show\Show.xml and exported to C:\P\Show\Show.json. Returns false for a
        /// null name, a cancelled dialog or a failed save, and in each of these cases Filename is
        /// left unchanged.
        /// </summary>
        private bool DoSaveAs(string filename)
        {
            if (filename == null) return false;

            SaveFileDialog sfd = new SaveFileDialog
            {                
                FileName = filename,
                InitialDirectory = _editorSettingsModel.ProjectsFolder,
                Filter = "All files (*) | *"
            };

            if (sfd.ShowDialog() != true)
                return false;

            // Change default project file name from "Default.xml" to "<FoldeName>.xml" which more 
            // closely matches XPression's one folder per project paradigm.
            
            string projectNoExt = Path.GetFileNameWithoutExtension(sfd.FileName);
            string xmlFilename = Path.Combine(sfd.FileName, $"{projectNoExt}.xml");

            // Saving happens before Filename is reassigned, so if it fails the project still
            // points at its old file.
            if (!ApplicationState.SaveProject(ViewModel.SelectedProject, xmlFilename))
                return false;

            // We may have used the existing folder for our save file, so we keep the original
            // resource folder path around to copy over.
            
            string origResourceFolder = ViewModel.SelectedProject.ResourceFolder;

            // origResourceFolder was read before this assignment; ResourceFolder is read again
            // after it and supplies the destination that the next lines create and fill.
            ViewModel.SelectedProject.Filename = xmlFilename;
            
            Directory.CreateDirectory(ViewModel.SelectedProject.ResourceFolder);

            // Old resources are copied only when their folder still exists; the new resource
            // folder is created either way.
            if (Directory.Exists(origResourceFolder))
            {
                Utilities.CopyFolders(origResourceFolder, ViewModel.SelectedProject.ResourceFolder, true);
            }

            // Now save JSON version to match new filename (Save Project As) for consistency.

            string jsonFilename = Path.Combine(sfd.FileName, $"{projectNoExt}.json");
            ViewModel.ExportProject(ViewModel.SelectedProject, jsonFilename);
            return true;
        }

        /// <summary>
        /// FileMode.Create replaces any existing file of that name with the dock's current
        /// arrangement.
        /// </summary>
        private void SaveLayout(string layoutFile)
        {
            using (FileStream writer = new FileStream(layoutFile, FileMode.Create))
            {
                mainDock.SaveLayout(writer);
                writer.Flush();
            }
        }

        #region Dock Commands

        /// <summary>
        /// Each command here needs this window's fields, dialogs or dock, so they are assigned onto
        /// the view model from here.
        /// </summary>
        private void InitCommands()
        {
            // These are here rather than in MainViewModel since they need access to other properties in the MainWindow class
            #region Dock Commands
            // Dock Commands
            ViewModel.LoadRecentProjectCommand = new DelegateCommand(
                x =>
                {
                    // Only an explicit false from the save prompt aborts the load; true, or a null
                    // view model, lets it go on. The other project commands and Window_Closing use
                    // the same check.
                    if (ViewModel?.ShowSaveConfirmationDialog() == false)
                        return;

                    // Menu items pass the full path as CommandParameter; a non-string parameter is
                    // ignored.
                    string pathString = x as string;
                    if (pathString != null)
                    {
                        LoadProjectFromFile(pathString);
                    }
                }, false);


            ViewModel.NewProjectCommand = new DelegateCommand(x =>
            {
                if (ViewModel?.ShowSaveConfirmationDialog() == false)
                    return;

                // The project being replaced is added to the recent list only when it is not
                // already listed, and the menu is rebuilt only in that case.
                if (ViewModel.SelectedProject != null && 
                    !_editorSettingsModel.RecentProjects.Contains(ViewModel.SelectedProject.Filename))
                {
                    _editorSettingsModel.RecentProjects.Add(ViewModel.SelectedProject.Filename);
                    _editorSettingsModel.PruneRecentProjects();
                    RepopulateRecentProjectsMenuUI();
                }

                // Each new project gets its own folder: for name N the path is
                // ProjectsFolder\N\N.xml, with a 1920 by 1080 canvas. Nothing is written here, so
                // unless that file already exists the first Save goes through DoSaveAs, because
                // File.Exists fails.
                var projectName = ApplicationState.ViewModel.GetDefaultProjectName();
                var newProject = new ProjectModel(
                    Path.Combine(_editorSettingsModel.ProjectsFolder, projectName, $"{projectName}.xml"), 1920, 1080);
                    ViewModel.Projects.Clear();
                    ViewModel.Projects.Add(newProject);
                    ViewModel.SelectedProject = newProject;
                }, false);


            ViewModel.LoadProjectCommand = new DelegateCommand(x =>
            {
                if (ViewModel?.ShowSaveConfirmationDialog() == false)
                    return;
                // Offers .xml, .xpf or any file. The chosen path goes through LoadProjectFromFile,
                // which reports failures in a message box because onStart is false.
                OpenFileDialog openFileDialog = new OpenFileDialog
                {
                    DefaultExt = ".xml",
                    InitialDirectory = _editorSettingsModel.ProjectsFolder,
                    Filter = "Xml Project (*.xml)|*.xml|XPression Project (*.xpf)|*.xpf|All Files (*.*)|*.*",
                    Multiselect = false
                };

                if (openFileDialog.ShowDialog() != true)
                    return;

                LoadProjectFromFile(openFileDialog.FileName);
            }, false);


            // Falls back to DoSaveAs, seeded with the project's Name, when the parameter is
            // "SaveAs", when Filename is empty or relative, or when the file is not on disk.
            // Otherwise GraphicManager writes to the existing Filename.
            ViewModel.SaveProjectCommand = new DelegateCommand(
                x =>
                {
                    string how = x as string;

                    ProjectModel selected = ViewModel.SelectedProject;
                    if (!File.Exists(selected.Filename) || String.Equals(how, "SaveAs") ||
                        String.IsNullOrEmpty(selected.Filename) || !Path.IsPathRooted(selected.Filename))
                    {
                        if (!DoSaveAs(selected.Name))
                            return;
                    }
                    else if (!Sybefen.GraphicSDK.GraphicManager.SaveProject(selected, selected.Filename))
                    {
                        return;
                    }

                    // Only a project that was written is marked saved.
                    selected.Saved = true;
                }, false);


            ViewModel.ImportCommand = new DelegateCommand(x => { }, false);


            // The dialog opens in the project folder with the lower-cased project name. The chosen
            // path goes to ExportProject whatever extension it has.
            ViewModel.ExportCommand = new DelegateCommand(x =>
                {
                    SaveFileDialog saveFileDialog = new SaveFileDialog
                    {
                        InitialDirectory = ViewModel.SelectedProject.ProjectFolder,
                        FileName = ViewModel.SelectedProject.Name.ToLower(),
                        DefaultExt = ".json",
                        FilterIndex = 0,
                        Filter = "JSON Project (*.json)|*.json|JSONP Project (*.jsonp)|*.jsonp|XPression Project (*.xpf)|*.xpf|All Files (*.*)|*.*",
                    };

                    if (saveFileDialog.ShowDialog() == true)
                    {
                        ViewModel.ExportProject(ViewModel.SelectedProject, saveFileDialog.FileName);
                    }
                },
                false);

            // Any exception raised while building or showing the publish dialog is caught and
            // shown in a message box, so it does not leave the command.
            ViewModel.PublishProjectCommand = new DelegateCommand(
                x =>
                {
                    try
                    {
                        var publishModel = new PublishDialogViewModel(
                            ViewModel.SelectedProject,
                            Path.GetFileNameWithoutExtension(ViewModel.SelectedProject.Filename),
                            $"CHAM 1.0",
                            _settings.FlowSettingsModel.BackingStore)
                        {
                            ProductManager = ApplicationState.ScorebugManager,
                            PublishControl = ApplicationState.ScorebugManager.GetPublishControl()
                        };

                        // The publish control is bound to the inner PublishModel, not to the
                        // dialog's own view model.
                        publishModel.PublishControl.DataContext = publishModel.PublishModel;

                        var publishDialog = new PublishDialog(publishModel)
                        {
                            Owner = this,
                            WindowStartupLocation = WindowStartupLocation.CenterOwner
                        };

                        publishDialog.ShowDialog();
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message, Utilities.ProductName, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    }
                },
                false);


            ViewModel.ProjectSettingsCommand = new DelegateCommand(x =>
            {
                ApplicationState.ProjectSettingsHandler(ViewModel.SelectedProject);
            }, false);


            // Only a MaterialModel parameter is handled. A rooted animation folder opens the
            // picker at its parent, so C:\P\Show\anim\Intro starts in C:\P\Show\anim. A relative
            // folder starts in the project's resource folder, and no folder starts in the project
            // folder.
            ViewModel.BrowseForAnimationFolderCommand = new DelegateCommand(x =>
            {
                if (!(x is MaterialModel model)) return;

                string initFolder = model.AnimationFolderName;

                CommonOpenFileDialog folderDialog = new CommonOpenFileDialog
                {
                    IsFolderPicker = true
                };

                if (!String.IsNullOrWhiteSpace(initFolder))
                {
                    folderDialog.InitialDirectory = Path.IsPathRooted(initFolder) ?
                        Directory.GetParent(initFolder).FullName : model.Project.ResourceFolder;
                }
                else
                {
                    folderDialog.InitialDirectory = ViewModel.SelectedProject.ProjectFolder;
                }

                folderDialog.Multiselect = false;

                var result = folderDialog.ShowDialog();
                if (result != CommonFileDialogResult.Ok)
                    return;

                SettingsManager<Settings>.SaveSettings(_settings.BackingStore);

                model.ChangeAnimationFolder(folderDialog.FileName);

            }, false);


            // Only a MaterialModel parameter is handled. The dialog opens in the material's
            // destination folder with the current file name filled in. The picked file is then
            // copied by the model into that same folder.
            ViewModel.BrowseForTextureCommand = new DelegateCommand(x =>
            {
                if (!(x is MaterialModel model)) return;

                OpenFileDialog openFileDialog = new OpenFileDialog();
                var destFolder = model.DestinationFolder;
                openFileDialog.InitialDirectory = destFolder;
                if (!String.IsNullOrWhiteSpace(model.Filename))
                    openFileDialog.FileName = Path.GetFileName(model.Filename);
                openFileDialog.Filter = "All Compatible Files|*.png;*.gif;*.jpg;*.webp;*.webm|Image Files|*.png;*.gif;*.jpg;*.webp|Video Files|*.webm|All Files|*.*";
                openFileDialog.Multiselect = false;
                if (openFileDialog.ShowDialog() != true)
                    return;

                SettingsManager<Settings>.SaveSettings(_settings.BackingStore);
                model.CopyFileToMaterialFolder(openFileDialog.FileName, destFolder);
            }, false);

            // Both theme flags are set, so exactly one is true. SaveWindowState stores "dark" or
            // "light" from IsDarkTheme alone.
            ViewModel.SetLightTheme = new DelegateCommand(x =>
            {
                VisualStudio2013Palette.LoadPreset(VisualStudio2013Palette.ColorVariation.Light);
                ViewModel.IsDarkTheme = false;
                ViewModel.IsLightTheme = true;
            }, false);


            ViewModel.SetDarkTheme = new DelegateCommand(x =>
            {
                VisualStudio2013Palette.LoadPreset(VisualStudio2013Palette.ColorVariation.Dark);
                ViewModel.IsDarkTheme = true;
                ViewModel.IsLightTheme = false;
            }, false);

            // Toggles name sorting. The project is re-sorted only when the toggle ends up on.
            ViewModel.SetSortMaterialsByName = new DelegateCommand(x =>
            {
                ViewModel.SortMaterialsByName = !ViewModel.SortMaterialsByName;
                if (ViewModel.SortMaterialsByName)
                {
                    ViewModel.SelectedProject.SortMaterialsByName();
                }
            }, false);

            // The sort direction is always stored, but the project is re-sorted only while name
            // sorting is on.
            ViewModel.SetSortMaterialsAscending = new DelegateCommand(x =>
            {
                ViewModel.SortMaterialsAscending = true;
                if (ViewModel.SortMaterialsByName)
                {
                    ViewModel.SelectedProject.SortMaterialsByName();
                }
            }, false);

            ViewModel.SetSortMaterialsDescending = new DelegateCommand(x =>
            {
                ViewModel.SortMaterialsAscending = false;
                if (ViewModel.SortMaterialsByName)
                {
                    ViewModel.SelectedProject.SortMaterialsByName();
                }
            }, false);

            // Cancelling puts the combo box back on the previous layout. After a save the list is
            // rebuilt from the folder and the new file's name is selected, so it appears as a
            // choice. Saving under an existing layout's name overwrites that file.
            ViewModel.SaveDockLayout = new DelegateCommand(x =>
            { 
                SaveFileDialog sfDialog = new SaveFileDialog
                {
                    DefaultExt = ".lyt",
                    InitialDirectory = _layoutsFolder,
                    Filter = "Layout Files| *.lyt | All Files | *.* ",
                    CheckPathExists = true,
                    Title = "Save Layout As...",
                    FileName = "*.lyt"
                };

                if (sfDialog.ShowDialog() != true)
                {
                    ViewModel.SelectedLayout = ViewModel.PreviousLayout;      // revert selection (to previous selection)
                    return;
                }

                SaveLayout(sfDialog.FileName);
                InitLayoutList();
                ViewModel.SelectedLayout = Path.GetFileNameWithoutExtension(sfDialog.FileName); // set new selection
            }, false);

            // <default> is selected first, then the snapshot taken at window load is loaded over
            // it. The reset arrangement is therefore what gets written to _last_lyt when the
            // layout next changes or the window closes.
            ViewModel.ResetDockLayout = new DelegateCommand(x =>
            {
                ViewModel.SelectedLayout = DefaultLayoutListOption;
                string layoutFile = Path.Combine(_layoutsFolder, ResetDefaultLayoutFile);
                LoadLayout(layoutFile);
            }, false);

            #endregion
        }
        #endregion
        
        #region Handlers
        /// <summary>
        /// Stores the dialog-opening delegates on ApplicationState. Two edit patterns are used.
        /// Graphic, font and project settings bind the dialog to the live model and revert from a
        /// snapshot on Cancel. Materials and the flow and editor settings bind a copy and apply it
        /// only on OK.
        /// </summary>
        private void InitHandlers()
        {
            ApplicationState.EditGraphicHandler = (graphic) =>
            {
                //  assume that model has already been changed to new props before calling this method
                //  and ViewWindow DataContext has be aware of it too.
                if (_graphicEditor == null)
                {
                    _graphicEditor = new GraphicEditWindow {Owner = this};
                }

                _graphicEditor.DataContext = graphic;
                // The clone is taken before the dialog opens, so it holds the pre-edit state that
                // Cancel copies back.
                GraphicModel copy = graphic.Clone();
                copy.Name = graphic.Name; // in case of 'save as' and renaming
                _graphicEditor.ShowDialog();

                // on close
                if (_graphicEditor.DialogResult == false) // Cancel
                {
                    // assume that DataContext hasn't been changed during editions
                    // else dialog can be reopened only if PropChanged event was fired!
                    graphic.Copy(copy); // revert changes
                }

                // Each handler returns focus to the main window once its dialog has closed.
                Activate();
            };

            ApplicationState.EditFontHandler = (font) =>
            {
                //  assume that model has already been changed to new props before calling this method
                //  and ViewWindow DataContext has be aware of it too.
                if (_fontEditor == null)
                {
                    _fontEditor = new GraphicEditor.View.FontEditWindow {Owner = this};
                }
                // The snapshot is built from the font, within the selected project and the font's
                // folder, before editing starts, and it keeps the original name.
                FontModel copy = new FontModel(ApplicationState.ViewModel.SelectedProject, font.Folder, font) {Name = font.Name};
                _fontEditor.DataContext = font;
                _fontEditor.ShowDialog();

                // on close
                if (_fontEditor.DialogResult == false) // Cancel
                {
                    // assume that DataContext hasn't been changed during editions
                    // else dialog can be reopened only if PropChanged event was fired!
                    font.Copy(copy); // revert changes
                }

                Activate();
            };

            ApplicationState.RenameFontFolderHandler = (fontFolder) =>
            {
                //  assume that model has already been changed to new props before calling this method
                //  and ViewWindow DataContext has be aware of it too.
                if (_fontFolderEditor == null)
                {
                    _fontFolderEditor = new FontFolderEditWindow { Owner = this };
                }
                _fontFolderEditor.DataContext = fontFolder;

                // NewName is seeded from the current name. The dialog then reopens until the name
                // validates or the user cancels, showing the validation message after each
                // rejected attempt.
                fontFolder.NewName = fontFolder.Name;
                bool cancelled = false;
                bool valid = false;
                while (!valid && !cancelled)
                {
                    _fontFolderEditor.ShowDialog();
                    if (_fontFolderEditor.DialogResult == false)
                    {
                        cancelled = true;
                    }
                    else
                    {
                        valid = fontFolder.IsNewNameValid(out var msg);
                        if (!valid)
                        {
                            MessageBox.Show(msg, "Input error", MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                    }
                }

                // on close
                if (!cancelled && valid)
                {
                    // modify folder name
                    fontFolder.Name = fontFolder.NewName;
                }

                Activate();
            };
            ApplicationState.EditMaterialHandler = (material) =>
            {
                //  assume that model has already been changed to new props before calling this method
                //  and ViewWindow DataContext has be aware of it too.
                if (_materialEditor == null)
                {
                    _materialEditor = new GraphicEditor.View.MaterialEditWindow {Owner = this};
                }

                // Materials can only be edited once the project file exists on disk; otherwise a
                // message is shown and no dialog opens.
                if (!File.Exists(ApplicationState.ViewModel.SelectedProject.Filename))
                {
                    MessageBox.Show("Please save project before editing materials", "Unable to edit material", MessageBoxButton.OK, MessageBoxImage.Error);
                    Activate();
                    return;
                }

                // The dialog works on a copy, and material.Copy applies it only when the result is
                // OK, so any other close leaves the material untouched.
                MaterialModel copy = new MaterialModel(ApplicationState.ViewModel.SelectedProject, material.Folder, material);
                copy.Name = material.Name;
                _materialEditor.DataContext = copy;
                _materialEditor.ShowDialog();

                // on close
                if (_materialEditor.DialogResult == true) // Ok
                {
                    material.Copy(copy); // update changes
                }

                Activate();
            };

            ApplicationState.RenameMaterialFolderHandler = (materialFolder) =>
            {
                //  assume that model has already been changed to new props before calling this method
                //  and ViewWindow DataContext has be aware of it too.
                if (_materialFolderEditor == null)
                {
                    _materialFolderEditor = new MaterialFolderEditWindow { Owner = this };
                }
                _materialFolderEditor.DataContext = materialFolder;

                materialFolder.NewName = materialFolder.Name;
                bool cancelled = false;
                bool valid = false;
                // The same validate-and-reopen loop as font folders: only a valid name entered
                // without cancelling reaches the rename below.
                while (!valid && !cancelled)
                {
                    _materialFolderEditor.ShowDialog();
                    if (_materialFolderEditor.DialogResult == false)
                    {
                        cancelled = true;
                    }
                    else
                    {
                        valid = materialFolder.IsNewNameValid(out var msg);
                        if (!valid)
                        {
                            MessageBox.Show(msg, "Input error", MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                    }
                }

                // on close
                if (!cancelled && valid)
                {
                    // Renaming keeps disk and model in step only where it can: a failed move
                    // leaves the name unchanged. If the target folder already exists, the old
                    // folder is deleted only when empty, and the model is renamed either way
                    // without moving any files. If the old folder is missing, the model is still
                    // renamed after the warning. When both paths name the same folder (no change,
                    // or letter case only), only the name is set.
                    string oldFolderPath = Path.Combine(materialFolder.Project.ProjectFolder, materialFolder.Path);
                    // Both paths are combined with the project folder. Path Materials\Old and
                    // NewPath Materials\New under C:\P\Show give C:\P\Show\Materials\Old and
                    // C:\P\Show\Materials\New.
                    string newFolderPath = Path.Combine(materialFolder.Project.ProjectFolder, materialFolder.NewPath);

                    if (string.Equals(oldFolderPath, newFolderPath, StringComparison.OrdinalIgnoreCase))
                    {
                        materialFolder.Name = materialFolder.NewName;
                    }
                    else if (Directory.Exists(oldFolderPath))
                    {
                        if (!Directory.Exists(newFolderPath))
                        {
                            try
                            {
                                Directory.Move(oldFolderPath, newFolderPath);
                                materialFolder.Name = materialFolder.NewName;
                            }
                            catch (Exception ex)
                            {
                                MessageBox.Show($"Unable to rename Windows folder: {ex.Message}", "Windows folder rename failed", MessageBoxButton.OK, MessageBoxImage.Warning);
                            }
                        }
                        else
                        {
                            int fileCount = Directory.EnumerateFiles(oldFolderPath).Count();
                            int folderCount = Directory.EnumerateDirectories(oldFolderPath).Count();
                            if (fileCount == 0 && folderCount == 0)
                            {
                                Directory.Delete(oldFolderPath);
                            }
                            // modify folder name
                            materialFolder.Name = materialFolder.NewName;
                        }
                    }
                    else
                    {
                        MessageBox.Show($"Windows folder not found", "Windows folder rename failed", MessageBoxButton.OK, MessageBoxImage.Warning);
                        materialFolder.Name = materialFolder.NewName;
                    }
                }

                Activate();
            };

            // Unlike the other editors, this window is modeless: Show returns at once. A request
            // while it is open reuses it, retargeting the shared view model at the new graphic.
            // The first timeline is selected, or null when there is none or the first is not a
            // TimelineModel.
            ApplicationState.EditTimelinesHandler = (graph) =>
            {
                if (_timelineViewModel == null)
                    _timelineViewModel = new TimelineEditorViewModel();

                if (_timelinesEditor == null)
                {
                    _timelinesEditor = new TimelineWindow { Owner = this };
                    // Closing clears the field, so the next request builds a fresh window instead
                    // of showing a closed one.
                    _timelinesEditor.Closed += (s, e) =>
                    {
                        Activate();
                        _timelinesEditor = null;
                    };
                }

                _timelineViewModel.Graphic = graph;
                _timelineViewModel.SelectedTimeline = graph.Timelines.FirstOrDefault() as TimelineModel;
                _timelinesEditor.DataContext = _timelineViewModel;
                _timelinesEditor.Show();
                _timelinesEditor.BringToFront();
            };


            // The dialog edits a copy of the flow settings. Only OK applies it to the live
            // settings and saves them.
            ApplicationState.EditFlowConfigHandler = () =>
            {
                var flowSettings = new FlowSettingsModel(_settings.FlowSettingsModel);

                FlowSettingsWindow window = new FlowSettingsWindow
                {
                    Owner = this,
                    DataContext = new FlowSettingsViewModel(flowSettings)
                };

                window.ShowDialog();

                if (window.DialogResult == true)
                {
                    _settings.FlowSettingsModel.Apply(flowSettings);
                    _settings.Save();
                }

                Activate();
            };

            // The same copy-then-apply pattern as the flow settings, applied to the editor
            // settings that the constructor and the autosave thread read.
            ApplicationState.EditorSettingsHandler = () =>
            {
                var editorSettings = new EditorSettingsModel(_settings.EditorSettingsModel);

                EditorSettingsWindow window = new EditorSettingsWindow
                {
                    Owner = this,
                    DataContext = new EditorSettingsViewModel(editorSettings)
                };

                window.ShowDialog();

                if (window.DialogResult == true)
                {
                    _settings.EditorSettingsModel.Apply(editorSettings);
                    _settings.Save();
                }

                Activate();
            };

            // Width and Height of the selected project are saved before the dialog opens. Cancel
            // writes them back, and any other result refreshes the view model.
            ApplicationState.ProjectSettingsHandler = (project) =>
            {
                //  assume that model has already been changed to new props before calling this method
                //  and ViewWindow DataContext has be aware of it too.
                if (_projectSettingsWindow == null)
                {
                    _projectSettingsWindow = new ProjectSettingsWindow { Owner = this };
                }
                _projectSettingsWindow.DataContext = project;

                // save copies
                int w = ViewModel.SelectedProject.Width;
                int h = ViewModel.SelectedProject.Height;

                _projectSettingsWindow.ShowDialog();
                if (_projectSettingsWindow.DialogResult == false) // Cancel
                {
                    // assume that DataContext hasn't been changed during editions
                    // else dialog can be reopened only if PropChanged event was fired!
                    ViewModel.SelectedProject.Width = w;
                    ViewModel.SelectedProject.Height = h;
                }
                else
                {
                    // The preview reads the canvas size from /current, so it is reloaded.
                    ViewModel.Refresh(null, true);
                }
                Activate();
            };

            ApplicationState.CheckForUpdatesHandler = () =>
            {
                var updater = new CheckForUpdatesWindow {Owner = this};
                updater.ShowDialog();
                Activate();
            };

        }
        #endregion

        #region Event Handlers
        /// <summary>
        /// Before a saved layout is applied, the dock's XAML-defined arrangement is written to
        /// _default_lyt, which ResetDockLayout later reloads. The layout selected from settings
        /// during construction is then loaded, and skipped quietly if its file is missing.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            string layoutFile = Path.Combine(_layoutsFolder, ResetDefaultLayoutFile);
            SaveLayout(layoutFile);
            layoutFile = ConvertLayoutNameToFilename(ViewModel.SelectedLayout);
            LoadLayout(layoutFile, onStart: true);
        }

        /// <summary>
        /// Declining the save prompt cancels the close before anything is written. Otherwise the
        /// dock state goes into the selected layout's file, so &lt;default&gt; is stored as
        /// _last_lyt and comes back at the next start. The open project's file is recorded for the
        /// constructor to reopen.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            if (ViewModel?.ShowSaveConfirmationDialog() == false)
            {
                e.Cancel = true;
                return;
            }

            if (ViewModel != null)
            {
                string layoutFile = ConvertLayoutNameToFilename(ViewModel?.SelectedLayout);
                SaveLayout(layoutFile);
            }

            // PreviousProject is set before SaveWindowState, whose SaveSettings call then writes
            // the settings.
            _editorSettingsModel.PreviousProject = ViewModel?.SelectedProject.Filename;
            SaveWindowState();
        }

        /// <summary>
        /// Runs on every size change, so settings are written to disk each time, as they are for
        /// moves.
        /// </summary>
        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            SaveWindowState();
        }

        /// <summary>
        /// Applies the saved geometry first, then the theme and the layout selection. The theme
        /// commands update the view model's theme flags, which SaveWindowState reads back.
        /// </summary>
        private void RestoreWindowState()
        {
            Left = _editorSettingsModel.MainWindowPositionX;
            Top = _editorSettingsModel.MainWindowPositionY;
            Width = _editorSettingsModel.MainWindowSizeW;
            Height = _editorSettingsModel.MainWindowSizeH;
            WindowState = _editorSettingsModel.MainWindowState;

            // Re-perform some validations in case the monitor has changed, or used to be a larger resolution, etc.
            double diffX = SystemParameters.VirtualScreenWidth - Left - 100d;
            if (diffX < 0d) Left += diffX;
            double diffY = SystemParameters.VirtualScreenHeight - Top - 100d;
            if (diffY < 0d) Top += diffY;

            Top = Math.Max(0d, Top);
            Left = Math.Max(0d, Left);

            // Any theme value other than "dark", compared ignoring case, selects the light theme,
            // including a missing value.
            if (string.Equals(_editorSettingsModel.CurrentTheme, "dark", StringComparison.CurrentCultureIgnoreCase))
                ViewModel.SetDarkTheme.Execute(null);
            else 
                ViewModel.SetLightTheme.Execute(null);

            // A missing saved layout selects the <default> entry.
            ViewModel.SelectedLayout = _editorSettingsModel.CurrentLayout ?? DefaultLayoutListOption;
        }

        /// <summary>
        /// While maximized, RestoreBounds gives the normal-state rectangle, so the saved position
        /// and size are those to return to after restoring, not the full-screen bounds. The theme
        /// and the current layout are saved along with the geometry.
        /// </summary>
        private void SaveWindowState()
        {
            if (WindowState == WindowState.Maximized)
            {
                _editorSettingsModel.MainWindowPosition = RestoreBounds.TopLeft;
                _editorSettingsModel.MainWindowSize = RestoreBounds.Size;
            }
            else
            {
                _editorSettingsModel.MainWindowPosition = new Point(Left, Top);
                _editorSettingsModel.MainWindowSize = new Size(Width, Height);
            }

            _editorSettingsModel.MainWindowState = WindowState;
            _editorSettingsModel.CurrentTheme = ViewModel.IsDarkTheme ? "dark" : "light";
            _editorSettingsModel.CurrentLayout = ViewModel.SelectedLayout;
            SettingsManager<Settings>.SaveSettings(_settings.BackingStore);
        }

        /// <summary>
        /// Runs on every move, so settings are written to disk each time the window's position
        /// changes.
        /// </summary>
        private void Window_LocationChanged(object sender, EventArgs e)
        {
            SaveWindowState();
        }
        #endregion
    }
}

/*
 * Holds editor-wide state in static members that the static constructor fills once: the Brain and
 * WebFeedback objects, the loaded products with the chosen scorebug product, the built-in font
 * list, and two delegates handed to MasterModule. GetCurrentProject wraps the selected project
 * with its file name, and ProcessClientFeedback turns commands from the client into moves and
 * selection changes on graphic objects. Both delegates read ViewModel, which this class never
 * sets, so it must be assigned before either runs. The remaining properties are folders, a port
 * and edit handlers that other code assigns and reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;


using BLSoft;
using Sybefen.ProductSDK;

using System.Windows;
using System.IO;
using Sybefen.GraphicSDK;
using Sybefen.GraphicSDK.Serialization;
using RMUtility.Collections;
using GraphicEditor.App.ViewModel.Edit;
using GraphicEditor.ViewModel.Edit;

namespace GraphicEditor.App.ViewModel
{
    public static class ApplicationState
    {
        public static MainViewModel ViewModel { get; set; }

        /// <summary>
        /// A static constructor runs before the first access to any static member. Calling Startup,
        /// whose body is empty, is one way to force this setup to happen.
        /// </summary>
        static ApplicationState()
        {
            try
            {
                // A failure is only logged. The products run plug-in code, so they sit in a try
                // block of their own, and a failing product leaves the fonts and handlers set.
                Brain = new Brains.Brain();
                WebFeedback = new Brains.WebFeedback();

                try
                {
                    AvailableProducts = ProductManager.LoadProducts(null);
                    // A product whose name starts with "Chameleon" is preferred; otherwise the first
                    // loaded product is used, and ScorebugManager stays null only when none is loaded.
                    ScorebugManager = AvailableProducts.FirstOrDefault(x => x.ProductName.StartsWith("Chameleon")) ?? AvailableProducts.FirstOrDefault();
                }
                catch (Exception ex)
                {
                    ErrorLog.Log("ApplicationState", ex);
                }

                LoadFonts();
                // Returns null with no selected project; otherwise returns an ExpandoObject
                // carrying a new Project built from the selection and the bare file name, so
                // "Shows/Final.gfx" gives "Show" as "Final".
                GraphicEditor.Core.MasterModule.GetCurrentProject = delegate()
                {
                    var project = ViewModel.SelectedProject;

                    if (project == null)
                        return null;

                    dynamic retval = new System.Dynamic.ExpandoObject();
                    retval.project = new Project(project);
                    retval.filename = System.IO.Path.GetFileNameWithoutExtension(project.Filename);
                    return retval;
                };

                // "snapshot" is passed straight to MainViewModel.ProcessSnapshot. Every other
                // command needs a graphic id in options.graphic.
                GraphicEditor.Core.MasterModule.ProcessClientFeedback = delegate (string command, dynamic options)
                {
                    if (command == "snapshot")
                    {
                        MainViewModel.ProcessSnapshot(options);
                        return;
                    }

                    // A null graphic becomes -1, which skips the lookup and reaches the branch
                    // that handles only "select".
                    long graphicId = options.graphic == null ? -1 : options.graphic;

                    if (graphicId >= 0)
                    {
                        // With no project selected there is no graphic, and the command is ignored.
                        var graphic = ViewModel.SelectedProject?.GraphicModels.FirstOrDefault(x => x.Id == graphicId);

                        if (graphic != null)
                        {
                            switch (command)
                            {
                                // A drag arrives as beginmove, any number of move commands, then
                                // endmove. Only beginmove and endmove call BeginMove and EndMove,
                                // and BeginMove runs before the first SetPosition.
                                case "beginmove":
                                    {
                                        // An id matching no object leaves t null, and the command
                                        // changes nothing on the objects.
                                        var t = graphic.BaseObjectModels.FirstOrDefault(x => x.Id == options.id.Value);

                                        if (t != null)
                                        {
                                            t.BeginMove();
                                            t.SetPosition(options.x.Value, options.y.Value);

                                            // Z is optional; without it the object's depth stays
                                            // as it was.
                                            if (options.z != null)
                                                t.Z = options.z.Value;
                                        }
                                    }
                                    break;

                                case "endmove":
                                    {
                                        var t = graphic.BaseObjectModels.FirstOrDefault(x => x.Id == options.id.Value);

                                        if (t != null)
                                            t.EndMove();
                                    }
                                    break;

                                case "move":

                                    {
                                        var t = graphic.BaseObjectModels.FirstOrDefault(x => x.Id == options.id.Value);

                                        if (t != null)
                                        {
                                            t.SetPosition(options.x.Value, options.y.Value);

                                            if (options.z != null)
                                                t.Z = options.z.Value;
                                        }
                                    }
                                    break;

                                case "select":
                                    // The whole options object goes to UpdateSelection, which
                                    // reads what it needs from it.
                                    graphic.UpdateSelection(options);
                                    break;
                            }

                            // Every command that finds its graphic ends here, unknown commands
                            // included, so the graphic the client touched becomes the selected one
                            // through InvokeAction.
                            ViewModel.InvokeAction(() => ViewModel.SelectedProject.SelectedGraphicModel = graphic);
                            return;
                        }
                    }
                    else if (command == "select")
                    {
                        // A "select" with no graphic clears the object selection of the current
                        // graphic. The null checks let it do nothing when no project, graphic or
                        // selection exists.
                        if (ViewModel.SelectedProject?.SelectedGraphicModel?.SelectedObjectModels != null)
                        {
                            ViewModel.InvokeAction(() => ViewModel.SelectedProject.SelectedGraphicModel.SelectedObjectModels.Clear());
                        }
                    }
                };
            }
            catch (Exception ex)
            {
                ErrorLog.Log("ApplicationState", ex);
            }
        }

        public static void Startup()
        {
        }

        public static Brains.Brain Brain { get; }
        public static Brains.ViewFeedback ViewFeedback { get; set; }
        public static Brains.LogFeedback LogFeedback { get; set; }
        public static Brains.WebFeedback WebFeedback { get; }

        public static IProject LoadProject(string filename)
        {
            return ProjectModel.LoadProject(filename);
        }

        public static bool SaveProject(IProject project, string filename)
        {
            return GraphicManager.SaveProject(project, filename);
        }

        /// <summary>
        /// Stays null if LoadProducts throws, since the catch above leaves it unassigned.
        /// </summary>
        public static List<IProductManager> AvailableProducts { get; set; }

        public static IProductManager ScorebugManager { get; set; }

        public static ObservableCollection<string> Fonts { get; private set; }

        public static string DefaultFont { get; set; }

        private static void LoadFonts()
        {
            // The six built-in names are sorted alphabetically, and DefaultFont is one of them.
            Fonts = new ObservableCollection<string>((new string[] { "Raleway", "Kanit", "Exo", "Roboto", "Lato", "Open Sans" }).OrderBy(x => x));
            DefaultFont = "Open Sans";
        }

        /// <summary>
        /// Blank names and names already listed are ignored. Otherwise the list is rebuilt sorted,
        /// so adding "Montserrat" puts it between "Lato" and "Open Sans".
        /// </summary>
        public static void AddFont(string fontName)
        {
            if (string.IsNullOrWhiteSpace(fontName) || Fonts.Contains(fontName))
                return;

            var f = Fonts.ToList();

            f.Add(fontName);
            f.Sort();

            // Clearing and refilling keeps the same collection instance, so code holding a
            // reference to Fonts sees the new list.
            Fonts.Clear();
            Fonts.AddRange(f);
        }

        /// <summary>
        /// The port of the local web host that serves the preview; the start sets it from the
        /// saved editor settings.
        /// </summary>
        public static int Port { get; set; } = 51000;

        public static string ProjectFolder { get; set; }

        public static string ResourceFolder { get; set; }

        /// <summary>
        /// These handlers are null until other code assigns them, and nothing in this class invokes
        /// them.
        /// </summary>
        public static Action<GraphicModel> EditGraphicHandler { get; set; }

        public static Action<FontModel> EditFontHandler { get; set; }

        public static Action<MaterialModel> EditMaterialHandler { get; set; }

        public static Action<GraphicModel> EditTimelinesHandler { get; set; }

        public static Action<ProjectModel> ProjectSettingsHandler { get; set; }

        public static Action EditFlowConfigHandler { get; set; }

        public static Action<FontFolderModel> RenameFontFolderHandler { get; set; }

        public static Action<MaterialFolderModel> RenameMaterialFolderHandler { get; set; }

        public static Action EditorSettingsHandler { get; set; }

        public static Action CheckForUpdatesHandler { get; set; }
    }
}

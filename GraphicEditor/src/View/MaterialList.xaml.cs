/*
 * Browses the materials and material folders of the project selected in
 * ApplicationState.ViewModel. Double-clicking a material applies it to the selected graphic.
 * Double-clicking a folder makes it the selected folder and shows the back menu item, which later
 * steps back out of it. New materials and folders are added to the selected folder. The list
 * scrolls to follow each selection change.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GraphicEditor.App.ViewModel;
using GraphicEditor.App.ViewModel.Edit;
using GraphicEditor.ViewModel.Edit;
using Telerik.Windows.Controls;

namespace GraphicEditor.View
{
    /// <summary>
    /// MaterialList.xaml 的交互逻辑
    /// </summary>
    public partial class MaterialList : UserControl
    {

        public MaterialList()
        {
            InitializeComponent();
            // Hidden until a folder is opened by double-click, because there is nothing to go back
            // to at first.
            BackMenuItem.Visibility = Visibility.Collapsed;
        }
        private void Material_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Only a left-button double-click acts, so single clicks and other buttons are
            // ignored.
            if (e.ClickCount != 2 || e.LeftButton != MouseButtonState.Pressed)
            {
                return;
            }
            var material = (sender as FrameworkElement)?.DataContext as MaterialModel;
            if (material == null || ApplicationState.ViewModel.SelectedProject == null || ApplicationState.ViewModel.SelectedProject.SelectedGraphic == null)
            {
                return;
            }
            // The cast gives null when the selected graphic is not a GraphicModel, and then
            // nothing is applied.
            var graphic = ApplicationState.ViewModel.SelectedProject.SelectedGraphic as GraphicModel;
            graphic?.ApplyMaterial(material);
        }

        private void Folder_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount != 2 || e.LeftButton != MouseButtonState.Pressed)
            {
                return;
            }
            var fe = sender as FrameworkElement;
            if (fe == null)
            {
                return;
            }
            var folder = fe.DataContext as MaterialFolderModel;
            if (folder == null || ApplicationState.ViewModel.SelectedProject == null)
            {
                return;
            }
            ApplicationState.ViewModel.SelectedProject.SelectedMaterialFolder = folder;
            // Shown because the selected folder is now below the one the user was in.
            BackMenuItem.Visibility = Visibility.Visible;
        }

        private void BackMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // Checked on the current folder before BackMaterialFolder runs. The item is hidden
            // when the folder's parent has no parent, e.g. B in root/B. It stays visible for C in
            // root/B/C. It is also hidden when there is no project.
            if (ApplicationState.ViewModel.SelectedProject?.SelectedMaterialFolder?.Parent?.Parent == null)
            {
                BackMenuItem.Visibility = Visibility.Collapsed;
            }
            else
            {
                BackMenuItem.Visibility = Visibility.Visible;
            }
            ApplicationState.ViewModel.SelectedProject?.BackMaterialFolder();
        }

        /// <summary>
        /// Adds a material to the folder shown and selects it.
        /// </summary>
        private void NewMaterial_Click(object sender, RoutedEventArgs e)
        {
            ApplicationState.ViewModel.SelectedProject?.AddMaterial();
        }

        /// <summary>
        /// Adds a new empty folder to the folder shown and selects it. Its folder on disk is made
        /// under the project folder at its Path, where the material files are looked for.
        /// </summary>
        private void NewFolder_Click(object sender, RoutedEventArgs e)
        {
            var parent = ApplicationState.ViewModel.SelectedProject?.SelectedMaterialFolder;
            if (parent == null)
            {
                return;
            }
            var folder = new MaterialFolderModel(parent.Project, parent);
            // Directory.CreateDirectory also creates missing parent directories and succeeds if
            // the directory already exists. If it throws, the folder is never added to the list.
            System.IO.Directory.CreateDirectory(System.IO.Path.Combine(parent.Project.ProjectFolder, folder.Path));
            parent.Folders.Add(folder);
            parent.SelectedItem = folder;
        }

        private void RadListBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            var listBox = sender as RadListBox;
            if (listBox == null || listBox.SelectedIndex < 0)
            {
                return;
            }
            // Layout is updated first so that an item added and selected in the same step is laid
            // out before the list scrolls to its index.
            listBox.UpdateLayout();
            listBox.ScrollIntoView(listBox.SelectedIndex);
        }
    }
}

/*
 * Code-behind for the font browser panel. Double-clicking a font applies it to the selected
 * graphic, double-clicking a folder makes it the project's selected font folder, and the toolbar
 * handlers add fonts or folders and step back up the tree. Each handler reaches the data through
 * ApplicationState.ViewModel.SelectedProject and does nothing when no project is selected. The
 * Back item's visibility is set here: hidden at start, shown on entering a folder, and hidden
 * again when stepping back from a folder whose parent has no parent.
 */
using GraphicEditor.App.ViewModel;
using GraphicEditor.App.ViewModel.Edit;
using GraphicEditor.Core;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GraphicEditor.ViewModel.Edit;
using Telerik.Windows.Controls;

namespace GraphicEditor.View
{
    /// <summary>
    /// Interaction logic for FontList.xaml
    /// </summary>
    public partial class FontList : UserControl
    {
        public FontList()
        {
            InitializeComponent();
            // Hidden until Folder_MouseDown enters a folder.
            BackMenuItem.Visibility = Visibility.Collapsed;

        }
        #region Mouse Handling

        private void Font_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Only a left-button double click acts; single clicks and other buttons do nothing
            // here.
            if (e.ClickCount == 2 && e.LeftButton == MouseButtonState.Pressed)
            {
                if (sender is FrameworkElement element)
                {
                    // The clicked element's DataContext is the bound list item; anything other
                    // than a FontModel is ignored.
                    if (element.DataContext is FontModel font)
                    {
                        if(ApplicationState.ViewModel.SelectedProject != null)
                        {
                            // Applying needs both a selected project and a selected graphic;
                            // otherwise the double click is dropped.
                            if(ApplicationState.ViewModel.SelectedProject.SelectedGraphic != null)
                            {
                                (ApplicationState.ViewModel.SelectedProject.SelectedGraphic as GraphicModel).ApplyFont(font);
                            }
                        }
                    }
                }

                
            }
        }
        private void Folder_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount == 2 && e.LeftButton == MouseButtonState.Pressed)
            {
                if (sender is FrameworkElement element)
                {
                    if (element.DataContext is FontFolderModel folder)
                    {
                        if(ApplicationState.ViewModel.SelectedProject != null)
                        {
                            ApplicationState.ViewModel.SelectedProject.SelectedFontFolder = folder;
                            BackMenuItem.Visibility = Visibility.Visible;
                        }
                    }
                }
            }
        }
        #endregion
        #region Back Button
        private void BackMenuItem_Click(object sender, RoutedEventArgs e)
        {

            // Tested before BackFontFolder runs, so it looks at the folder being left. Example:
            // with Home > A and A shown, A.Parent.Parent is null and the item hides. A missing
            // project or folder also hides it.
            if (ApplicationState.ViewModel.SelectedProject?.SelectedFontFolder?.Parent?.Parent == null)
            {
                BackMenuItem.Visibility = Visibility.Collapsed;
            }
            else
            {
                BackMenuItem.Visibility = Visibility.Visible;
            }

            if (ApplicationState.ViewModel.SelectedProject != null)
            {
                ApplicationState.ViewModel.SelectedProject.BackFontFolder();
            }
        }
        #endregion
        /// <summary>
        /// Adds a font to the folder shown and selects it.
        /// </summary>
        private void NewFont_Click(object sender, RoutedEventArgs e)
        {
            ApplicationState.ViewModel.SelectedProject?.AddFont();
        }
        /// <summary>
        /// Adds a new empty folder to the folder shown and selects it.
        /// </summary>
        private void NewFolder_Click(object sender, RoutedEventArgs e)
        {
            var parent = ApplicationState.ViewModel.SelectedProject?.SelectedFontFolder;
            if (parent != null)
            {
                // This constructor generates a unique id and takes the default name for the
                // parent. Adding it to Folders then raises FolderCollectionChanged, which
                // refreshes Items and the project's save state.
                var folder = new FontFolderModel(parent.Project, parent);
                parent.Folders.Add(folder);
                parent.SelectedItem = folder;
            }
        }
        private void RadListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (sender is RadListBox lb)
            {
                if (lb.SelectedIndex >= 0)
                {
                    // Layout is refreshed first so the container for a just-added item exists
                    // before ScrollIntoView looks for it.
                    lb.UpdateLayout();
                    lb.ScrollIntoView(lb.SelectedIndex);
                }
            }
        }
    }
}

// Stand-in for RMControls.WPF's FlowSettingsWindow (outside library, not available here): a plain
// dialog editing the publish database connection. Written from its callers in this repository.
using System.Windows;

namespace RMControls.WPF.ViewModel
{
    /// <summary>
    /// OK sets DialogResult to true; Cancel closes with false. The password box cannot be bound,
    /// so it is filled when the window loads and written back on OK.
    /// </summary>
    public partial class FlowSettingsWindow : Window
    {
        public FlowSettingsWindow()
        {
            InitializeComponent();
            Loaded += (s, e) => PasswordBox.Password = ViewModel?.Settings.Password ?? string.Empty;
        }

        private FlowSettingsViewModel ViewModel
        {
            get { return DataContext as FlowSettingsViewModel; }
        }

        private void OkClick(object sender, RoutedEventArgs e)
        {
            if (ViewModel != null)
            {
                ViewModel.Settings.Password = PasswordBox.Password;
            }
            DialogResult = true;
        }
    }
}

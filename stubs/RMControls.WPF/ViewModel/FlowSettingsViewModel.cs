// Stand-in for RMControls.WPF.ViewModel.FlowSettingsViewModel (outside library, not available
// here): the DataContext of FlowSettingsWindow. Written from its callers in this repository.
using RMUtility.ViewModel;

namespace RMControls.WPF.ViewModel
{
    public class FlowSettingsViewModel : ModelBase
    {
        public FlowSettingsViewModel(FlowSettingsModel settings)
        {
            Settings = settings;
        }

        /// <summary>
        /// The settings the window edits.
        /// </summary>
        public FlowSettingsModel Settings { get; private set; }
    }
}

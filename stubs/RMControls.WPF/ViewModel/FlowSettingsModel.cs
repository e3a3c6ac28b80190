// Stand-in for RMControls.WPF.ViewModel.FlowSettingsModel (outside library, not available here):
// the bindable wrapper of FlowSettings. Written from its callers in this repository.
using System;
using RMUtility.ViewModel;

namespace RMControls.WPF.ViewModel
{
    /// <summary>
    /// Each property writes straight through to the backing store and raises a change.
    /// </summary>
    public class FlowSettingsModel : ModelBase<FlowSettings>
    {
        public FlowSettingsModel(FlowSettings data)
            : base(data)
        {
        }

        /// <summary>
        /// A copy for editing: it wraps its own copy of the original's settings.
        /// </summary>
        public FlowSettingsModel(FlowSettingsModel original)
            : base(new FlowSettings(original.BackingStore))
        {
        }

        public void Apply(FlowSettingsModel source)
        {
            source.UpdateBackingStore();
            BackingStore.Apply(source.BackingStore);
        }

        public String Server
        {
            get { return BackingStore.Server; }
            set
            {
                BackingStore.Server = value;
                NotifyPropertyChanged("Server");
            }
        }

        public Int32 Port
        {
            get { return BackingStore.Port; }
            set
            {
                BackingStore.Port = value;
                NotifyPropertyChanged("Port");
            }
        }

        public String Database
        {
            get { return BackingStore.Database; }
            set
            {
                BackingStore.Database = value;
                NotifyPropertyChanged("Database");
            }
        }

        public String User
        {
            get { return BackingStore.User; }
            set
            {
                BackingStore.User = value;
                NotifyPropertyChanged("User");
            }
        }

        public String Password
        {
            get { return BackingStore.Password; }
            set
            {
                BackingStore.Password = value;
                NotifyPropertyChanged("Password");
            }
        }
    }
}

/*
 * Holds the application's saved settings, currently a single Port. SettingsModel wraps them,
 * loading them at construction and raising change notifications when Port is edited.
 */
using RMUtility;
using RMUtility.ViewModel;
using System;
using System.Collections.Generic;

namespace GraphicEditor.ViewModel
{
    [Serializable]
    public class Settings : ISettings
    {
        #region Constructors
        public Settings()
        {
            // A freshly constructed Settings instance starts with Port 51000.
            Port = 51000;
        }
        #endregion

        #region Properties
        public int Port { get; set; }
        #endregion

        #region Methods
        /// <summary>
        /// The save hooks hold nothing: RemoveBeforeSave hands back null and ReturnAfterSave
        /// ignores its argument.
        /// </summary>
        public IList<object> RemoveBeforeSave()
        {
            return null;
        }

        public void ReturnAfterSave(IList<object> items)
        {
            // Do nothing.
        }
        #endregion
    }

    public class SettingsModel : ModelBase<Settings>
    {
        #region Constructors
        public SettingsModel()
            : base()
        {
            BackingStore = SettingsManager<Settings>.LoadSettings(true);
        }
        #endregion

        #region Properties
        public int Port
        {
            get { return BackingStore.Port; }
            // Setting Port writes through to the loaded settings object and notifies listeners; it
            // does not save.
            set
            { 
                BackingStore.Port = value;
                NotifyPropertyChanged("Port");
            }
        }
        #endregion
    }
}

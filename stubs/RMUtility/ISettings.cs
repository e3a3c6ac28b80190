// Stand-in for RMUtility.ISettings (outside library, not available here): hooks that
// SettingsManager<T> calls around a save. Written from its callers in this repository.
using System.Collections.Generic;

namespace RMUtility
{
    public interface ISettings
    {
        /// <summary>
        /// Detaches what must not be written and returns it; null when nothing is detached.
        /// </summary>
        IList<object> RemoveBeforeSave();

        /// <summary>
        /// Puts back what RemoveBeforeSave returned.
        /// </summary>
        void ReturnAfterSave(IList<object> items);
    }
}

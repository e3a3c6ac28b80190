using RMUtility.ViewModel;

namespace GraphicEditor.App.ViewModel
{
	/// <summary>
	/// DataContext of EditorSettingsWindow: the copy of the editor settings that the window edits
	/// and MainWindow applies on OK.
	/// </summary>
	public class EditorSettingsViewModel : ModelBase
	{
		public EditorSettingsViewModel(EditorSettingsModel settings)
		{
			Settings = settings;
		}

		public EditorSettingsModel Settings { get; private set; }
	}
}

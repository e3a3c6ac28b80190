/*
 * Holds the editor's persisted settings and the bindable wrappers around them. EditorSettings is
 * the XML-serialized data; window position and size are stored in private Point and Size structs
 * and exposed as four flat double attributes. EditorSettingsModel wraps an EditorSettings through
 * ModelBase, writing to the backing store and raising change notifications. Settings bundles
 * editor and flow settings and provides static load and save helpers for Settings.xml in the
 * common app path. SettingsModel wraps a loaded Settings, builds the two sub-models, and saves the
 * whole object whenever either one reports a property change.
 */
using BLSoft;
using RMControls.WPF.ViewModel;
using RMUtility;
using RMUtility.ViewModel;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Xml.Serialization;

namespace GraphicEditor.App
{
	[Serializable]
	public class EditorSettings
	{
		private Point MainWindowPosition;
		private Size MainWindowSize;

		[XmlAttribute("AutoSaveMinutes")]
		public Int32 AutoSaveMinutes { get; set; }

		[XmlAttribute("Port")]
		public Int32 Port { get; set; }

		[XmlAttribute("ProjectsFolder")]
		public String ProjectsFolder { get; set; }

		[XmlAttribute("LayoutsFolder")]
		public String LayoutsFolder { get; set; }

		[XmlAttribute("MainWindowPositionX")]
		public Double MainWindowPositionX
		{
			get { return MainWindowPosition.X; }
			// Point is a struct held in a field, so setting X through the field changes the stored
			// value in place. The serializer sets X and Y as separate attributes.
			set { MainWindowPosition.X = value; }
		}

		[XmlAttribute("MainWindowPositionY")]
		public Double MainWindowPositionY
		{
			get { return MainWindowPosition.Y; }
			set { MainWindowPosition.Y = value; }
		}

		[XmlAttribute("MainWindowSizeW")]
		public Double MainWindowSizeW
		{
			get { return MainWindowSize.Width; }
			set { MainWindowSize.Width = value; }
		}

		[XmlAttribute("MainWindowSizeH")]
		public Double MainWindowSizeH
		{
			get { return MainWindowSize.Height; }
			set { MainWindowSize.Height = value; }
		}

		[XmlAttribute("MainWindowState")]
		public WindowState MainWindowState { get; set; }

		[XmlAttribute("CurrentTheme")]
		public String CurrentTheme { get; set; }

		[XmlAttribute("CurrentLayout")]
		public String CurrentLayout { get; set; }

		[XmlAttribute("PreviousProject")]
		public String PreviousProject { get; set; }

		[XmlArray("RecentProjects")]
		public List<String> RecentProjects { get; set; }

		/// <summary>
		/// XmlSerializer calls this constructor before reading attributes, so any attribute missing
		/// from the file keeps these values. App passes Port to the local web host.
		/// </summary>
		public EditorSettings()
		{
			AutoSaveMinutes = 0;
			Port = 51000;
			MainWindowPosition = new Point(200, 200);
			MainWindowSize = new Size(1600, 900);
			MainWindowState = WindowState.Normal;
			CurrentTheme = "light";
			RecentProjects = new List<String>();
		}

		/// <summary>
		/// This constructor does not run the parameterless one. Members that Apply does not copy,
		/// such as RecentProjects and the folders, therefore stay null in the copy.
		/// </summary>
		public EditorSettings(EditorSettings source)
		{
			Apply(source);
		}

		/// <summary>
		/// Copies only the auto-save interval, port, window geometry, window state and theme.
		/// Folders, layout, previous project and recent projects are left as they are.
		/// </summary>
		public void Apply(EditorSettings source)
		{
			AutoSaveMinutes = source.AutoSaveMinutes;
			Port = source.Port;
			MainWindowPosition = new Point(source.MainWindowPosition.X, source.MainWindowPosition.Y);
			MainWindowSize = new Size(source.MainWindowSize.Width, source.MainWindowSize.Height);
			MainWindowState = source.MainWindowState;
			CurrentTheme = source.CurrentTheme;
		}
	}

	public class EditorSettingsModel : ModelBase<EditorSettings>
	{
		public EditorSettingsModel(EditorSettings data)
			: base(data)
		{
		}

		public EditorSettingsModel(EditorSettingsModel original)
			: base(new EditorSettings(original.BackingStore))
		{
		}

		public void Apply(EditorSettingsModel source)
		{
			// The source's UpdateBackingStore is called before its BackingStore is read and
			// copied.
			source.UpdateBackingStore();
			BackingStore.Apply(source.BackingStore);
		}

		public Int32 AutoSaveMinutes
		{
			get { return BackingStore.AutoSaveMinutes; }
			set
			{
				BackingStore.AutoSaveMinutes = value;
				NotifyPropertyChanged("AutoSaveMinutes");
			}
		}

		public String ProjectsFolder
		{
			get { return BackingStore.ProjectsFolder; }
			set
			{
				BackingStore.ProjectsFolder = value;
				NotifyPropertyChanged("ProjectsFolder");
			}
		}
		public String PreviousProject
		{
			get { return BackingStore.PreviousProject; }
			set
			{
				BackingStore.PreviousProject = value;
				NotifyPropertyChanged("PreviousProject");
			}
		}

		public List<String> RecentProjects
		{
			get { return BackingStore.RecentProjects; }
			set
			{
				BackingStore.RecentProjects = value;
				NotifyPropertyChanged("RecentProjects");
			}
		}

		public String CurrentTheme
		{
			get { return BackingStore.CurrentTheme; }
			set
			{
				BackingStore.CurrentTheme = value;
				NotifyPropertyChanged("CurrentTheme");
			}
		}

		public String CurrentLayout
		{
			get { return BackingStore.CurrentLayout; }
			set
			{
				BackingStore.CurrentLayout = value;
				NotifyPropertyChanged("CurrentLayout");
			}
		}

		/// <summary>
		/// The combined property and its X/Y components write the same backing values, and all
		/// three raise MainWindowPosition, so bindings on the combined value refresh when one
		/// component changes. Size follows the same pattern.
		/// </summary>
		public Point MainWindowPosition
		{
			get { return new Point(BackingStore.MainWindowPositionX, BackingStore.MainWindowPositionY); }
			set
			{
				BackingStore.MainWindowPositionX = value.X;
				BackingStore.MainWindowPositionY = value.Y;
				NotifyPropertyChanged("MainWindowPosition");
			}
		}

		public Double MainWindowPositionX
		{
			get { return BackingStore.MainWindowPositionX; }
			set
			{
				BackingStore.MainWindowPositionX = value;
				NotifyPropertyChanged("MainWindowPosition");
			}
		}

		public Double MainWindowPositionY
		{
			get { return BackingStore.MainWindowPositionY; }
			set
			{
				BackingStore.MainWindowPositionY = value;
				NotifyPropertyChanged("MainWindowPosition");
			}
		}

		public Size MainWindowSize
		{
			get { return new Size(BackingStore.MainWindowSizeW, BackingStore.MainWindowSizeH); }
			set
			{
				BackingStore.MainWindowSizeW = value.Width;
				BackingStore.MainWindowSizeH = value.Height;
				NotifyPropertyChanged("MainWindowSize");
			}
		}

		public Double MainWindowSizeW
		{
			get { return BackingStore.MainWindowSizeW; }
			set
			{
				BackingStore.MainWindowSizeW = value;
				NotifyPropertyChanged("MainWindowSize");
			}
		}

		public Double MainWindowSizeH
		{
			get { return BackingStore.MainWindowSizeH; }
			set
			{
				BackingStore.MainWindowSizeH = value;
				NotifyPropertyChanged("MainWindowSize");
			}
		}

		public WindowState MainWindowState
		{
			get { return BackingStore.MainWindowState; }
			set
			{
				BackingStore.MainWindowState = value;
				NotifyPropertyChanged("MainWindowState");
			}
		}

		/// <summary>
		/// First drops entries whose file no longer exists, then removes from the front until at
		/// most ten remain, so index 0 is treated as the oldest. For example, 13 existing entries
		/// lose their first three.
		/// </summary>
		public void PruneRecentProjects()
		{
			RecentProjects.RemoveAll(x => !System.IO.File.Exists(x));
			while (RecentProjects.Count > 10) RecentProjects.RemoveAt(0);
		}
	}

	public class Settings : ISettings
	{
		public static String Filename
		{
			get { return Path.Combine(Utilities.BaseCommonAppPath(), "Settings.xml"); }
		}

		public static Settings LoadSettings()
		{
			return SettingsManager<Settings>.LoadSettings(Filename, true);
		}

		public static bool SaveSettings(Settings settings)
		{
			return SettingsManager<Settings>.SaveSettings(settings, Filename);
		}

		/// <summary>
		/// Each call loads a fresh copy from disk. ReadSettings discards it afterwards, while
		/// UpdateSettings writes it back only when f returns true, so an edit with a false return
		/// is lost.
		/// </summary>
		public static void ReadSettings(Action<Settings> a)
		{
			Settings settings = LoadSettings();
			a(settings);
		}

		public static void UpdateSettings(Func<Settings, Boolean> f)
		{
			Settings settings = LoadSettings();
			if (f(settings))
			{
				SaveSettings(settings);
			}
		}

		public EditorSettings EditorSettings { get; set; }
		public FlowSettings FlowSettings { get; set; }

		/// <summary>
		/// Nothing is held out of serialization: RemoveBeforeSave returns null, and ReturnAfterSave
		/// does nothing.
		/// </summary>
		public IList<Object> RemoveBeforeSave()
		{
			return null;
		}

		public void ReturnAfterSave(IList<Object> items)
		{

		}

		public Settings()
		{
			EditorSettings = new EditorSettings();
			FlowSettings = new FlowSettings();
		}
	}

	public class SettingsModel : ModelBase<Settings>
	{
		public EditorSettingsModel EditorSettingsModel { get; private set; }
		public FlowSettingsModel FlowSettingsModel { get; private set; }

		/// <summary>
		/// With no argument, the settings are loaded from disk. A file without FlowSettings gets a
		/// new one before its model is built, so FlowSettingsModel never wraps null.
		/// </summary>
		public SettingsModel(Settings data = null)
			: base(data ?? Settings.LoadSettings())
		{
			EditorSettingsModel = new EditorSettingsModel(BackingStore.EditorSettings);
			EditorSettingsModel.PropertyChanged += SubSettingChanged;

			if (BackingStore.FlowSettings == null)
			{
				BackingStore.FlowSettings = new FlowSettings();
			}
			FlowSettingsModel = new FlowSettingsModel(BackingStore.FlowSettings);
			FlowSettingsModel.PropertyChanged += SubSettingChanged;
		}

		/// <summary>
		/// Any sub-setting change saves the whole Settings object right away, so every single
		/// property set leads to its own write.
		/// </summary>
		private void SubSettingChanged(object sender, PropertyChangedEventArgs e)
		{
			Save();
		}

		public void Save()
		{
			SettingsManager<Settings>.SaveSettings(BackingStore);
		}
	}
}

/*
 * Holds one project material (id, name, color, texture file, animation frames) for binding. The
 * Color, Filename and AnimationFolderName setters push each change to the core through
 * CoreAccess.UpdateMaterial and rebuild the thumbnail, while renames first go through
 * CoreAccess.RenameMaterial and are dropped if it refuses. A model is built fresh with defaults,
 * from a serialized Material, or as a copy of another model. ChangeFile and ChangeAnimationFolder
 * copy files into the project's resource folder, asking before overwriting, and then set the
 * relative name through InvokeAction.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Sybefen.GraphicSDK;
using GraphicEditor.Core;
using Microsoft.WindowsAPICodePack.Shell;
using RMUtility;
using RMUtility.ViewModel;
using Material = Sybefen.GraphicSDK.Serialization.Material;

namespace GraphicEditor.ViewModel
{
	public class MaterialModel : ModelBase, IMaterial
	{
		private readonly WeakReferenceWrapper<ProjectModel> _Project;
		/// <summary>
		/// Weak references added by AddReference; entries leave only through RemoveReference, and
		/// dead ones are not pruned here.
		/// </summary>
		private readonly List<WeakReference> Objects = new List<WeakReference>();
		private long _Id;
		private string _Name;
		private string _Filename;
		private string _AnimationFolderName;
		private List<string> _AnimationFiles;
		private Color _Color;
		private ImageSource _Thumbnail;

		public MaterialModel(ProjectModel project, long id, string name)
		{
			_Project = new WeakReferenceWrapper<ProjectModel>(project);

			BrowseForTextureCommand = ApplicationState.ViewModel.BrowseForTextureCommand;
			BrowseForAnimationFolderCommand = ApplicationState.ViewModel.BrowseForAnimationFolderCommand;

			Id = id;
			Name = name;
			EditCommand = new DelegateCommand(x => ApplicationState.EditMaterialHandler(this), false);
			DeleteCommand = new DelegateCommand(x => Project.MaterialModels.Remove(this), false);
			DuplicateCommand = new DelegateCommand(x =>
				{
					// The copy gets a new default id and a suffixed name, e.g. "Stone" becomes
					// "Stone (Copy)", and is then selected.
					var materialModel = new MaterialModel(Project, this);
					Project.MaterialModels.Add(materialModel);
					Project.SelectedMaterialModel = materialModel;
				}, false);
		}

		public MaterialModel(ProjectModel project)
			: this(project, GraphicManager.GetDefaultObjectId(project), GraphicManager.GetDefaultMaterialName(project))
		{
			// Set through the property rather than the field, so the core receives the default
			// light grey and a thumbnail is built.
			Color = Color.FromArgb(0xff, 0xe5, 0xe5, 0xe5);
		}

		public MaterialModel(ProjectModel project, Material material)
			: this(project, material.Id, material.Name)
		{
			// Fields are written directly, which skips the setters' per-property core updates and
			// thumbnail rebuilds; one RefreshThumbnail follows instead.
			_Color = Tools.StringToColor(material.Color);
			_Filename = material.Filename;
			_AnimationFolderName = material.AnimationFolderName;
			_AnimationFiles = material.AnimationFiles;

			RefreshThumbnail();
		}

		public MaterialModel(ProjectModel project, MaterialModel source)
			: this(project, GraphicManager.GetDefaultObjectId(project), source.Name + " (Copy)")
		{
			Color = Color.FromArgb(source.Color.A, source.Color.R, source.Color.G, source.Color.B);
			Filename = source.Filename;
			// A new list, so later edits to the copy's frames leave the source's list untouched.
			AnimationFiles = new List<string>();
			if (source.AnimationFiles != null)
				AnimationFiles.AddRange(source.AnimationFiles);
			// Set after the frames, so the core update it sends carries them.
			AnimationFolderName = source.AnimationFolderName;
		}

		public ProjectModel Project
		{
			get { return _Project.Target; }
		}

		public long Id
		{
			get { return _Id; }
			set
			{
				if (_Id == value)
					return;

				_Id = value;
				NotifyPropertyChanged("Id");
			}
		}

		public string Name
		{
			get { return _Name; }
			set
			{
				// An unchanged name returns before the core is called.
				if (string.Equals(_Name, value))
					return;

				// If the core rejects the rename, the old name stays and no change is notified.
				if (!CoreAccess.RenameMaterial(Id, value))
					return;

				_Name = value;

				if (ApplicationState.ViewModel.SortMaterialsByName)
					_Project.Target.SortMaterialsByName();

				NotifyPropertyChanged("Name");
			}
		}

		public string Filename
		{
			get { return _Filename; }
			set
			{
				if (_Filename == value)
					return;

				_Filename = value;
				NotifyPropertyChanged("Filename");

				CoreAccess.UpdateMaterial(this);

				RefreshThumbnail();
			}
		}

		public string AnimationFolderName
		{
			get { return _AnimationFolderName; }
			set
			{
				if (_AnimationFolderName == value)
					return;

				_AnimationFolderName = value;
				NotifyPropertyChanged("AnimationFolderName");

				CoreAccess.UpdateMaterial(this);

				RefreshThumbnail();
			}
		}

		public List<string> AnimationFiles
		{
			get { return _AnimationFiles; }
			set
			{
				// Compared by reference, and no core update is sent, so adding to the current list
				// in place raises nothing.
				if (_AnimationFiles == value)
					return;

				_AnimationFiles = value;
				NotifyPropertyChanged("AnimationFiles");
			}
		}

		public Color Color
		{
			get { return _Color; }
			set
			{
				if (_Color == value)
					return;

				_Color = value;
				NotifyPropertyChanged("Color");

				CoreAccess.UpdateMaterial(this);

				RefreshThumbnail();
			}
		}

		[Browsable(false)]
		public ImageSource Thumbnail
		{
			get
			{
				// RefreshRender is empty, so a null thumbnail stays null until RefreshThumbnail
				// assigns one.
				if (_Thumbnail == null)
					RefreshRender();

				return _Thumbnail;
			}
			set
			{
				_Thumbnail = value;
				NotifyPropertyChanged("Thumbnail");
			}
		}

		private void RefreshThumbnail()
		{
			// Animation frames win over Filename when both a folder and at least one frame exist,
			// e.g. folder "Walk" with ["f0.png"] resolves to ResourceFolder\Walk\f0.png.
			if (!string.IsNullOrEmpty(Filename) || (!string.IsNullOrEmpty(AnimationFolderName) && AnimationFiles.Count > 0))
			{
				string filename = null;
				if (!string.IsNullOrEmpty(AnimationFolderName) && AnimationFiles.Count > 0)
				{
					filename = Path.Combine(Path.Combine(Project.ResourceFolder, AnimationFolderName), AnimationFiles[0]);
				}
				else if (!Uri.IsWellFormedUriString(Filename, UriKind.Absolute))
				{
					filename = Path.Combine(Project.ResourceFolder, Filename);
				}
				else
				{
					// An absolute URI is loaded directly; any other Filename is taken as relative
					// to ResourceFolder.
					Thumbnail = new BitmapImage(new Uri(Filename));
				}

				if (!string.IsNullOrEmpty(filename))
				{
					if (File.Exists(filename))
					{
						var imageFile = ShellFile.FromFilePath(filename);
						Thumbnail = imageFile.Thumbnail.ExtraLargeBitmapSource;
					}
					else
					{
						// A missing file gives a 2x2 one-bit image whose zero pixels all index the
						// single palette entry, the material Color.
						Thumbnail = BitmapSource.Create(2, 2, 96, 96, PixelFormats.Indexed1, new BitmapPalette(new List<Color> { Color }), new byte[4], 1);
					}
				}
			}
			else
			{
				Thumbnail = BitmapSource.Create(2, 2, 96, 96, PixelFormats.Indexed1, new BitmapPalette(new List<Color> { Color }), new byte[4], 1);
			}
		}

		public override string ToString()
		{
			// A null Name shows as "Anonymous".
			if (Name == null)
				return "Anonymous";
			return Name;
		}

		public void AddReference(object obj)
		{
			Objects.Add(new WeakReference(obj));
		}

		public void RemoveReference(object obj)
		{
			// Only the first entry whose target is this exact object is removed.
			var weakref = Objects.FirstOrDefault(x => x.Target == obj);
			if (weakref != null)
				Objects.Remove(weakref);
		}

		protected void RefreshRender()
		{
		}

		[Browsable(false)]
		public ICommand EditCommand { get; set; }
		[Browsable(false)]
		public ICommand DeleteCommand { get; set; }
		[Browsable(false)]
		public ICommand DuplicateCommand { get; set; }

		[Browsable(false)]
		public ICommand BrowseForTextureCommand { get; set; }
		[Browsable(false)]
		public ICommand BrowseForAnimationFolderCommand { get; set; }
		public void ChangeAnimationFolder(string folderName)
		{
			// Only the last folder segment is kept, e.g. C:\Art\Walk is copied to
			// ResourceFolder\Walk.
			string destFolderName = new DirectoryInfo(folderName).Name;
			string destFolderPath = Path.Combine(Project.ResourceFolder, destFolderName);
			// Every file name is listed, including ones that are skipped or already in place.
			AnimationFiles = new List<string>();

			MessageBoxResult replaceResult = MessageBoxResult.None;

			foreach (string filename in Directory.GetFiles(folderName))
			{
				string name = Path.GetFileName(filename);
				string destFilename = Path.Combine(destFolderPath, name);
				AnimationFiles.Add(name);

				// A file already at its destination is not copied.
				if (string.Equals(filename, destFilename, StringComparison.CurrentCultureIgnoreCase))
					continue;

				if (File.Exists(destFilename))
				{
					// The user is asked once; that answer is reused for every later conflict in
					// the folder.
					if (replaceResult == MessageBoxResult.None)
						replaceResult = MessageBox.Show("File already exists. Replace with this file?", "File Copy", MessageBoxButton.YesNoCancel);

					switch (replaceResult)
					{
						case MessageBoxResult.No:
							continue;
						case MessageBoxResult.Yes:
							File.Copy(filename, destFilename, true);
							continue;
						case MessageBoxResult.Cancel:
							// Cancel leaves before AnimationFolderName is assigned.
							return;
						default:
							continue;
					}
				}

				string directoryName = Path.GetDirectoryName(destFilename);
				if (directoryName == null)
					return;
				Directory.CreateDirectory(directoryName);
				File.Copy(filename, destFilename, true);
			}

			// The folder name is set last, after AnimationFiles is complete, so the setter's core
			// update and thumbnail see every frame.
			InvokeAction(() => AnimationFolderName = destFolderName);
		}

		public void ChangeFile(string filename)
		{
			// Only the file name is stored, e.g. C:\Tex\stone.png becomes stone.png, resolved
			// later against ResourceFolder.
			string destFilename = Path.GetFileName(filename);
			if (destFilename == null)
				return;
			string destFilePath = Path.Combine(Project.ResourceFolder, destFilename);

			if (!string.Equals(filename, destFilePath, StringComparison.CurrentCultureIgnoreCase))
			{
				if (File.Exists(destFilePath))
				{
					var result = MessageBox.Show("File already exists. Replace with this file?", "File Copy", MessageBoxButton.YesNoCancel);
					switch (result)
					{
						// No keeps the existing file there, but Filename still switches to it
						// below.
						case MessageBoxResult.No:
							break;
						case MessageBoxResult.Yes:
							File.Copy(filename, destFilePath, true);
							break;
						case MessageBoxResult.Cancel:
							return;
					}
				}
				else
				{
					string directoryName = Path.GetDirectoryName(destFilePath);
					if (directoryName == null)
						return;
					Directory.CreateDirectory(directoryName);
					File.Copy(filename, destFilePath, true);
				}
			}

			// Reached unless the user cancels or no directory name can be found.
			InvokeAction(() => Filename = destFilename);
		}
	}
}

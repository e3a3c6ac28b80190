/*
 * Wraps a project material for editing and keeps the core in step with it. The main constructor
 * wires the commands and thumbnail generator; the other three constructors fill in colour and
 * texture data, then build a thumbnail and call CoreAccess.UpdateMaterial. Setters for name, file,
 * animation folder and colour push their changes to CoreAccess and, where the picture may change,
 * rebuild the thumbnail. The project is held only through a weak reference, so Project and
 * everything derived from it, such as DestinationFolder and FilePath, depend on the project still
 * being alive. ChangeAnimationFolder and CopyFileToMaterialFolder copy source files into the
 * material's folder before pointing the material at them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using Sybefen.GraphicSDK;
using Sybefen.GraphicSDK.Serialization;
using GraphicEditor.ViewModel.Edit;
using RMUtility;
using RMUtility.ViewModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using GraphicEditor.Core;

namespace GraphicEditor.App.ViewModel.Edit
{
	public class MaterialModel : ModelBase, IMaterial
	{
		#region Constructors

		/// <summary>
		/// Shared by every other constructor; it sets identity and commands but leaves colour and
		/// files at their defaults, and neither builds a thumbnail nor informs the core.
		/// </summary>
		public MaterialModel(ProjectModel project, MaterialFolderModel folder, long id, string name)
		{
			_Project = new WeakReferenceWrapper<ProjectModel>(project);
			Folder = folder;

			BrowseForTextureCommand = ApplicationState.ViewModel.BrowseForTextureCommand;
			BrowseForAnimationFolderCommand = ApplicationState.ViewModel.BrowseForAnimationFolderCommand;
			Id = id;
			_Name = name;

			ThumbnailGenerator = new BLSoft.Thumbnail();
			EditCommand = new DelegateCommand(x =>
			{
				ApplicationState.EditMaterialHandler(this);
			});

			// Delete removes the model from the project list first, then removes the material from
			// the core by Id.
			DeleteCommand = new DelegateCommand(x =>
			{
				Project.MaterialModels.Remove(this);
				CoreAccess.RemoveMaterial(Id);
			});

			// The duplicate gets a fresh default Id and a name ending in " (Copy)", joins the same
			// folder, and becomes that folder's selected item.
			DuplicateCommand = new DelegateCommand(x =>
			{
				MaterialModel copy = new MaterialModel(project, Folder, this);
				Project.MaterialModels.Add(copy);
				Project.SelectedMaterialFolder.SelectedItem = copy;
			});
		}

		public MaterialModel(ProjectModel project, MaterialFolderModel folder)
			: this(project, folder, GraphicManager.GetDefaultObjectId(project), GraphicManager.GetDefaultMaterialName(project))
		{
			// A new material starts as fully opaque light grey (229, 229, 229) with no texture.
			_Color = Color.FromArgb(255, 229, 229, 229);

			RefreshThumbnail();
			CoreAccess.UpdateMaterial(this);
		}

		public MaterialModel(ProjectModel project, MaterialFolderModel folder, Material material)
			: this(project, folder, material.Id, material.Name)
		{
			// Builds from serialized data; the colour arrives as a string and is parsed with
			// StringToColor, and the animation file list object is taken over as it is.
			_Color = material.Color.StringToColor();
			_Filename = material.Filename;
			_AnimationFolderName = material.AnimationFolderName;
			_AnimationFiles = material.AnimationFiles;
			RefreshThumbnail();
			CoreAccess.UpdateMaterial(this);
		}

		public MaterialModel(ProjectModel project, MaterialFolderModel folder, MaterialModel source)
			: this(project, folder, GraphicManager.GetDefaultObjectId(project), $"{source.Name} (Copy)")
		{
			// Copies the colour channel by channel and puts the animation names into a new list,
			// so later edits to one material's list do not affect the other; a null source list
			// yields an empty list.
			_Color = Color.FromArgb(source.Color.A, source.Color.R, source.Color.G, source.Color.B);
			_Filename = source.Filename;
			_AnimationFiles = new List<string>();
			_AnimationFolderName = source.AnimationFolderName;
			if (source.AnimationFiles != null)
			{
				_AnimationFiles.AddRange(source.AnimationFiles);
			}
			RefreshThumbnail();
			CoreAccess.UpdateMaterial(this);
		}
		#endregion //Constructors

		#region Methods

		/// <summary>
		/// Takes every editable value from another model; AnimationFiles is assigned by reference,
		/// so both models share one list, and the copied thumbnail is normally replaced by
		/// RefreshThumbnail straight after.
		/// </summary>
		public void Copy(MaterialModel copy)
		{
			Name = copy.Name;
			Filename = copy.Filename;
			AnimationFolderName = copy.AnimationFolderName;
			AnimationFiles = copy.AnimationFiles;
			Color = copy.Color;
			Thumbnail = copy.Thumbnail;
			RefreshThumbnail();
			CoreAccess.UpdateMaterial(this);
		}

		#endregion //Methods

		#region Properties

		public ProjectModel Project => _Project.Target;

		public MaterialFolderModel Folder { get; set; }

		public string DestinationFolder
		{
			get
			{
				// Folder.Path under the project folder is used when that directory exists;
				// otherwise the resource folder is used, and if that is missing too, the project
				// folder itself.
				string dest = Path.Combine(Project.ProjectFolder, Folder.Path);
				if (!Directory.Exists(dest))
				{
					if (Directory.Exists(Project.ResourceFolder))
					{
						dest = Project.ResourceFolder;
					}
					else
					{
						dest = Project.ProjectFolder;
					}
				}

				return dest;
			}
		}

		public long Id
		{
			get { return _Id; }
			set
			{
				if (_Id == value) return;
				_Id = value;
				NotifyPropertyChanged(nameof(Id));
			}
		}

		public string Name
		{
			get => _Name;
			set
			{
				// An equal name is a no-op; if the core refuses the rename, the old name stays and
				// nothing is notified.
				if (String.Equals(_Name, value))
				{
					return;
				}

				if (!CoreAccess.RenameMaterial(Id, value))
				{
					return;
				}

				_Name = value;
				// Re-sorting happens after the field changes, so the new name decides the
				// material's position.
				if (ApplicationState.ViewModel.SortMaterialsByName)
				{
					_Project.Target.SortMaterialsByName();
				}

				NotifyNameChanged();
			}
		}

		/// <summary>
		/// Folder path plus name; for example, folder "Metal" and name "Steel" give "Metal\Steel".
		/// </summary>
		public string FullName => Path.Combine(Folder.Path, Name);

		public string Filename
		{
			get { return _Filename; }
			set
			{
				// The core update comes before the thumbnail rebuild; a bare Filename is resolved
				// against the material folder through FilePath.
				if (_Filename == value) return;
				_Filename = value;
				NotifyPropertyChanged(nameof(Filename));
				CoreAccess.UpdateMaterial(this);
				RefreshThumbnail();
			}
		}

		public string RelativePath
		{
			get
			{
				// Gives the folder-relative path with forward slashes; for example,
				// "Textures\Wood" and "oak.png" become "Textures/Wood/oak.png". If any part is
				// missing, the result is an empty string.
				if ((Project?.ProjectFolder != null) && (Folder?.Path != null) && (Filename != null))
				{
					return Path.Combine(Folder.Path, Filename).Replace('\\', '/');
				}

				return String.Empty;
			}
		}

		public string FilePath
		{
			get
			{
				// The absolute location is the project folder, then the material folder, then the
				// file name; the result is empty if any of them is null.
				if ((Project?.ProjectFolder != null)  &&  (Folder?.Path != null)  &&  (Filename != null))
				{
					return Path.Combine(Path.Combine(Project.ProjectFolder, Folder.Path), Filename);
				}

				return String.Empty;
			}
		}

		public string AnimationFolderName
		{
			get { return _AnimationFolderName; }
			set
			{
				if (_AnimationFolderName == value) return;
				_AnimationFolderName = value;
				NotifyPropertyChanged(nameof(AnimationFolderName));
				CoreAccess.UpdateMaterial(this);
			}
		}

		public List<string> AnimationFiles
		{
			get { return _AnimationFiles; }
			set
			{
				// This setter only notifies, so callers that change the list must update the core
				// and the thumbnail themselves.
				if (_AnimationFiles == value) return;
				_AnimationFiles = value;
				NotifyPropertyChanged(nameof(AnimationFiles));
			}
		}

		public Color Color
		{
			get { return _Color; }
			set
			{
				// The core and the thumbnail are both refreshed because the colour tints the
				// placeholder thumbnail.
				if (_Color == value) return;
				_Color = value;
				NotifyPropertyChanged(nameof(Color));
				CoreAccess.UpdateMaterial(this);
				RefreshThumbnail();
			}
		}

		[Browsable(false)]
		public ImageSource Thumbnail
		{
			get
			{
				if (_Thumbnail == null)
				{
					RefreshRender();
				}
				return _Thumbnail;
			}
			set
			{
				_Thumbnail = value;
				NotifyPropertyChanged(nameof(Thumbnail));
			}
		}

		#region Private Properties

		private BLSoft.Thumbnail ThumbnailGenerator { get; set; }

		#endregion

		#endregion //Properties

		#region Private Methods

		/// <summary>
		/// An animation takes precedence: with a folder name and at least one file, the first
		/// listed file under DestinationFolder is the thumbnail source. Otherwise an absolute URI
		/// in Filename is loaded directly as a bitmap, and a plain name is resolved through
		/// FilePath.
		/// </summary>
		private void RefreshThumbnail()
		{
			// If there is a texture displayed, grab the thumbnail from the file
			if (!String.IsNullOrEmpty(Filename) ||
				(!String.IsNullOrEmpty(AnimationFolderName) && (AnimationFiles.Count > 0)))
			{
				string thumbnailFile = null;
				if (!String.IsNullOrEmpty(AnimationFolderName) && (AnimationFiles.Count > 0))
				{
					thumbnailFile = Path.Combine(Path.Combine(DestinationFolder, AnimationFolderName), AnimationFiles[0]);
				}
				else
				{
					if (Uri.IsWellFormedUriString(Filename, UriKind.Absolute))
					{
						Thumbnail = new System.Windows.Media.Imaging.BitmapImage(new Uri(Filename));
						return;
					}

					thumbnailFile = FilePath;
				}

				if (!String.IsNullOrEmpty(thumbnailFile))
				{
					if (File.Exists(thumbnailFile))
					{
						Thumbnail = ThumbnailGenerator.GetThumbnailBitmap(thumbnailFile);
					}
					else
					{
						// A missing file gives the same placeholder as having no texture: a 2×2
						// one-bit indexed bitmap whose palette holds only the material colour. All
						// pixel bytes are zero, so every pixel shows that colour; the stride is
						// one byte per row.
						Thumbnail = System.Windows.Media.Imaging.BitmapSource.Create(2, 2,
							96, 96, PixelFormats.Indexed1, new System.Windows.Media.Imaging.BitmapPalette(new List<Color>() {Color}),
							new byte[] {0x00, 0x00, 0x00, 0x00}, 1);
					}
				}
			}
			else
			{
				Thumbnail = System.Windows.Media.Imaging.BitmapSource.Create(2, 2,
					96, 96, PixelFormats.Indexed1, new System.Windows.Media.Imaging.BitmapPalette(new List<Color>() {Color}),
					new byte[] {0x00, 0x00, 0x00, 0x00}, 1);
			}
		}

		public override string ToString()
		{
			// Falls back to "Anonymous" when the name is null.
			return Name ?? "Anonymous";
		}

		public void AddReference(object obj)
		{
			// Holds only weak references to the objects using this material, so it does not keep
			// them alive; adding the same object twice makes two entries.
			Objects.Add(new WeakReference(obj));
		}

		public void RemoveReference(object obj)
		{
			// Matches by reference identity and removes only one entry.
			WeakReference removeThis = Objects.FirstOrDefault(x => x.Target == obj);

			if (removeThis != null)
			{
				Objects.Remove(removeThis);
			}
		}

		protected void RefreshRender()
		{
		}

		#endregion

		#region Private Fields

		private readonly WeakReferenceWrapper<ProjectModel> _Project;
		private long _Id;
		private string _Name;
		private string _Filename;
		private string _AnimationFolderName;
		private List<string> _AnimationFiles;
		private Color _Color;

		private readonly List<WeakReference> Objects = new List<WeakReference>();

		private ImageSource _Thumbnail;

		#endregion

		#region Commands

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
			// Only the last segment of the chosen folder is kept, so "D:\Clips\Walk" gives "Walk",
			// and the files are copied to DestinationFolder\Walk.
			string rootFolder = new DirectoryInfo(folderName).Name;
			string destFolderRoot = Path.Combine(DestinationFolder, rootFolder);
			List<string> animationFiles = new List<string>();

			// asks if the user wants to overwrite if the file already exists
			MessageBoxResult messageBoxResult = MessageBoxResult.None;
			// Only files directly in the folder are listed, not subfolders. Each name goes into
			// the list before any copy decision, so skipped files are still listed.
			foreach (string file in Directory.GetFiles(folderName))
			{
				string filename = Path.GetFileName(file);
				string destFile = Path.Combine(destFolderRoot, filename);
				animationFiles.Add(filename);

				// A file that is already at its destination (compared case-insensitively) is
				// neither copied nor asked about.
				if (!String.Equals(file, destFile, StringComparison.CurrentCultureIgnoreCase))
				{
					if (File.Exists(destFile))
					{
						// The first answer is reused for every later conflict, so the user is
						// asked at most once per call.
						if (messageBoxResult == MessageBoxResult.None)
						{
							messageBoxResult = MessageBox.Show("File already exists. Replace with this file?",
								"File Copy", MessageBoxButton.YesNoCancel);
						}

						switch (messageBoxResult)
						{
							case MessageBoxResult.No:
								continue;

							case MessageBoxResult.Yes:
								File.Copy(file, destFile, true);
								continue;

							// Cancel leaves any files copied so far in place but does not change
							// the material.
							case MessageBoxResult.Cancel:
								return;
						}
					}
					else
					{
						string destFolder = Path.GetDirectoryName(destFile);
						if (destFolder == null)
						{
							return;
						}
						Directory.CreateDirectory(destFolder);
						File.Copy(file, destFile, true);
					}
				}
			}

			// The file list and folder name are set together through InvokeAction, and the core
			// update and the thumbnail rebuild run there, also when the folder name is unchanged.
			InvokeAction(() =>
			{
				AnimationFiles = animationFiles;
				AnimationFolderName = rootFolder;
				RefreshThumbnail();
				CoreAccess.UpdateMaterial(this);
			});
		}

		/// <summary>
		/// Copies a single file into materialFolder and asks on every conflict; No keeps the
		/// existing file yet still points the material at it, while Cancel changes nothing.
		/// </summary>
		public void CopyFileToMaterialFolder(string fileName, string materialFolder)
		{
			string destFilename = Path.GetFileName(fileName);
			if (destFilename == null)
			{
				return;
			}
			string destFile = Path.Combine(materialFolder, destFilename);

			// asks if the user wants to overwrite if the file already exists
			if (!String.Equals(fileName, destFile, StringComparison.CurrentCultureIgnoreCase))
			{
				if (File.Exists(destFile))
				{
					MessageBoxResult result = MessageBox.Show("File already exists. Replace with this file?",
						"File Copy", MessageBoxButton.YesNoCancel);
					switch (result)
					{
						case MessageBoxResult.No:
							break;

						case MessageBoxResult.Yes:
							File.Copy(fileName, destFile, true);
							break;

						case MessageBoxResult.Cancel:
							return;
					}
				}
				else
				{
					string destFolder = Path.GetDirectoryName(destFile);
					if (destFolder == null)
					{
						return;
					}
					Directory.CreateDirectory(destFolder);
					File.Copy(fileName, destFile, true);
				}
			}

			InvokeAction(() =>
			{
				// Only the bare file name is stored; FilePath later combines it with the project
				// and material folders.
				Filename = destFilename;
			});
		}
		#endregion

		/// <summary>
		/// FullName is derived from Name, so both are announced, and the project is told that its
		/// materials changed.
		/// </summary>
		public void NotifyNameChanged()
		{
			NotifyPropertyChanged(nameof(Name));
			NotifyPropertyChanged(nameof(FullName));
			Project.MaterialsUpdated();
		}
	} //Class
}

/*
 * Models one font style of a project: typeface settings plus face, edge and shadow sub-models,
 * bindable for the UI and mirrored to core through CoreAccess. A font is created with defaults,
 * from serialized Font data, or as a copy of another font with a fresh id. Every path ends in
 * Init, which forwards the sub-models' change events, builds the edit, delete and duplicate
 * commands and sends the font to core. Most setters skip unchanged values, notify, then call
 * UpdateFont, while Copy writes the fields directly and raises a single all-properties
 * notification.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Sybefen.GraphicSDK;
using Sybefen.GraphicSDK.Serialization;
using GraphicEditor.Core;
using GraphicEditor.ViewModel.Edit;
using RMUtility;
using RMUtility.ViewModel;

namespace GraphicEditor.App.ViewModel.Edit
{
    public class FontModel : ModelBase, IFont
    {
        /// <summary>
        /// Assigned from and read as a ProjectModel through the implicit conversions of
        /// WeakReferenceWrapper.
        /// </summary>
        private readonly WeakReferenceWrapper<ProjectModel> _Project;
        private long _Id;
        private string _FontFamily;
        private int _Kerning;
        private double _Leading;
        private bool _MonoSpace;
        private bool _MonoSpaceNumbers;
        private string _Name;
        private int _Size;
        private int _Slant;
        private int _SmallCaps;
        private double _Spacing;
        private int _Width;
        private ImageSource _RenderedImage;
        private FontWeight _Weight;
        private FontStyle _Style;

        private readonly FaceModel FaceModel;
        private readonly EdgeModel EdgeModel;
        private readonly ShadowModel ShadowModel;
        /// <summary>
        /// Weak references to the text objects using this font. Entries leave the list only through
        /// RemoveTextReference.
        /// </summary>
        private readonly List<WeakReference> TextObjects = new List<WeakReference>();

        public FontModel(ProjectModel project, FontFolderModel folder, Font data = null)
        {
            _Project = project;
            Folder = folder;

            // A new font gets the default family from ApplicationState, size 48, regular weight
            // and style, and a generated name and id. Kerning, leading, spacing, slant, small caps
            // and width stay zero, and both mono-space flags stay false.
            if (data == null)
            {
                _FontFamily = ApplicationState.DefaultFont;
                _Size = 48;
                _Name = GraphicManager.GetDefaultFontName(project);
                _Weight = FontWeight.Regular;
                _Style = FontStyle.Regular;

                // The sub-models get their own defaults. They are built before Init subscribes to
                // them, so changes made during their construction are not forwarded.
                FaceModel = new FaceModel(this);
                EdgeModel = new EdgeModel(this);
                ShadowModel = new ShadowModel(this);

                _Id = GraphicManager.GetDefaultObjectId(project);
            }
            else
            {
                _FontFamily = data.FontFamily;
                _Kerning = data.Kerning;
                _Leading = data.Leading;
                _MonoSpace = data.MonoSpace;
                _MonoSpaceNumbers = data.MonoSpaceNumbers;
                _Name = data.Name;
                _Size = data.Size;
                _Slant = data.Slant;
                _SmallCaps = data.SmallCaps;
                _Spacing = data.Spacing;
                _Weight = data.Weight;
                _Style = data.Style;
                _Width = data.Width;

                // A null Face or Edge in the data falls back to that sub-model's defaults.
                FaceModel = new FaceModel(this, data.Face);
                EdgeModel = new EdgeModel(this, data.Edge);
                ShadowModel = new ShadowModel(this, data.Shadow);
                _Id = data.Id;
            }

            Init(project);
        }

        /// <summary>
        /// Duplicates the source into the given folder. The settings and the three sub-models are
        /// copied, the name gets a suffix ("Title" becomes "Title (Copy)"), and GraphicManager
        /// supplies a new id.
        /// </summary>
        public FontModel(ProjectModel project, FontFolderModel folder, FontModel source)
        {
            _Project = project;
            Folder = folder;

            _FontFamily = source.FontFamily;
            _Kerning = source.Kerning;
            _Leading = source.Leading;
            _MonoSpace = source.MonoSpace;
            _MonoSpaceNumbers = source.MonoSpaceNumbers;
            // Assigned to the field, so CoreAccess.RenameFont is not consulted for the suffixed
            // name.
            _Name = source.Name + " (Copy)";
            _Size = source.Size;
            _Slant = source.Slant;
            _SmallCaps = source.SmallCaps;
            _Spacing = source.Spacing;
            _Weight = source.Weight;
            _Style = source.Style;
            _Width = source.Width;

            FaceModel = new FaceModel(this, source.FaceModel);
            EdgeModel = new EdgeModel(this, source.EdgeModel);
            ShadowModel = new ShadowModel(this, source.ShadowModel);
            _Id = GraphicManager.GetDefaultObjectId(project);

            Init(project);
        }

        /// <summary>
        /// Copies the properties from the input font to this instance. Refreshes the font.
        /// </summary>
        /// <param name="copy"></param>
        public void Copy(FontModel copy)
        {
            // Fields are written directly; face, edge and shadow setters notify, and one change for
            // all properties follows before the UpdateFont at the end.
            _Name = copy.Name;
            _FontFamily = copy.FontFamily;
            _Kerning = copy.Kerning;
            _Leading = copy.Leading;
            _MonoSpace = copy.MonoSpace;
            _MonoSpaceNumbers = copy.MonoSpaceNumbers;
            _Size = copy.Size;
            _Slant = copy.Slant;
            _SmallCaps = copy.SmallCaps;
            _Spacing = copy.Spacing;
            _Width = copy.Width;
            _Weight = copy.Weight;
            _Style = copy.Style;
            // Face.Enabled and the id are not copied here.
            Face.Color = copy.Face.Color;
            // Each changed edge value also calls UpdateFont for this font, so core may be updated
            // several times before the final call below.
            Edge.Enabled = copy.Edge.Enabled;
            Edge.Size = copy.Edge.Size;
            Edge.Color = copy.Edge.Color;
            Shadow.Enabled = copy.Shadow.Enabled;
            Shadow.Angle = copy.Shadow.Angle;
            Shadow.Offset = copy.Shadow.Offset;
            Shadow.Color = copy.Shadow.Color;

            // The font moves to the copy's folder, so FullName then follows that folder's path.
            Folder = copy.Folder;

            NotifyPropertyChanged(string.Empty);
            CoreAccess.UpdateFont(this);
        }

        private void Init(ProjectModel project)
        {
            // Subscribed only after every sub-model exists, so any constructor path must create
            // all three before it calls Init.
            FaceModel.PropertyChanged += TextDesignPropertyChanged;
            EdgeModel.PropertyChanged += TextDesignPropertyChanged;
            ShadowModel.PropertyChanged += TextDesignPropertyChanged;


            EditCommand = new DelegateCommand(
                x => ApplicationState.EditFontHandler(this)
            );

            DeleteCommand = new DelegateCommand(
                x => Project.RemoveFont(this)
            );

            DuplicateCommand = new DelegateCommand(
                x =>
                {
                    // The duplicate is placed in this font's current folder and added to the
                    // project list. It is then selected in the project's selected folder, which
                    // need not be Folder.
                    FontModel model = new FontModel(project, Folder, this);
                    Project.FontModels.Add(model);
                    Project.SelectedFontFolder.SelectedItem = model;
                }
            );

            // Sent to core last, once the id, the sub-models and the commands are set.
            CoreAccess.UpdateFont(this);
        }

        private void TextDesignPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Child property names are prefixed with the sender's ToString. FaceModel and
            // EdgeModel do not override it, so a face color change arrives as
            // "GraphicEditor.App.ViewModel.Edit.FaceModel.Color".
            NotifyPropertyChanged(string.Format("{0}.{1}", sender, e.PropertyName));
        }

        public ProjectModel Project
        {
            get { return _Project; }
        }

        public FontFolderModel Folder { get; set; }

        /// <summary>
        /// Copies and new fonts take their ids from GraphicManager. Changing the id here notifies
        /// and resends the font.
        /// </summary>
        public long Id
        {
            get { return _Id; }
            set
            {
                if (_Id == value)
                {
                    return;
                }

                _Id = value;
                NotifyPropertyChanged("Id");
                CoreAccess.UpdateFont(this);
            }
        }

        public string Name
        {
            get { return _Name; }
            set
            {
                // Core is asked to rename first. If RenameFont returns false, or the name is equal
                // under ordinal comparison, the old name stays and nothing is raised.
                if (string.Equals(_Name, value) || !CoreAccess.RenameFont(Id, value))
                {
                    return;
                }

                _Name = value;
                NotifyNameChanged();
            }
        }

        /// <summary>
        /// The font's name under its folder's path.
        /// </summary>
        public string FullName
        {
            // Path.Combine joins the folder path and the name, so "Titles" and "Bold" give
            // "Titles\Bold" on Windows. This needs Folder to be set.
            get { return System.IO.Path.Combine(Folder.Path, Name); }
        }

        public string FontFamily
        {
            get { return _FontFamily; }
            set
            {
                if (_FontFamily == value)
                {
                    return;
                }
                _FontFamily = value;
                ApplicationState.AddFont(value);
                NotifyPropertyChanged("FontFamily");
                CoreAccess.UpdateFont(this);
            }
        }

        public System.Collections.ObjectModel.ObservableCollection<string> AvailableFonts
        {
            // Every font returns the same application-wide collection.
            get { return ApplicationState.Fonts; }
        }

        /// <summary>
        /// Kerning, Leading and MonoSpace only notify. Unlike the other typeface settings, they do
        /// not call UpdateFont.
        /// </summary>
        public int Kerning
        {
            get { return _Kerning; }
            set
            {
                if (_Kerning == value)
                {
                    return;
                }

                _Kerning = value;
                NotifyPropertyChanged("Kerning");
            }
        }

        public double Leading
        {
            get { return _Leading; }
            set
            {
                // There is no equality check, so assigning the same value still raises a
                // notification.
                _Leading = value;
                NotifyPropertyChanged("Leading");
            }
        }

        public bool MonoSpace
        {
            get { return _MonoSpace; }
            set
            {
                if (_MonoSpace == value)
                {
                    return;
                }

                _MonoSpace = value;
                NotifyPropertyChanged("MonoSpace");
            }
        }

        public bool MonoSpaceNumbers
        {
            get { return _MonoSpaceNumbers; }
            set
            {
                if (_MonoSpaceNumbers == value)
                {
                    return;
                }

                _MonoSpaceNumbers = value;
                NotifyPropertyChanged("MonoSpaceNumbers");
                CoreAccess.UpdateFont(this);
            }
        }

        public int Size
        {
            get { return _Size; }
            set
            {
                if (_Size == value)
                {
                    return;
                }
                
                _Size = value;
                NotifyPropertyChanged("Size");
                CoreAccess.UpdateFont(this);
            }
        }

        public int Slant
        {
            get { return _Slant; }
            set
            {
                if (_Slant == value)
                {
                    return;
                }

                _Slant = value;
                NotifyPropertyChanged("Slant");
                CoreAccess.UpdateFont(this);
            }
        }

        public int SmallCaps
        {
            get { return _SmallCaps; }
            set
            {
                if (_SmallCaps == value)
                {
                    return;
                }

                _SmallCaps = value;
                NotifyPropertyChanged("SmallCaps");
                CoreAccess.UpdateFont(this);
            }
        }

        public double Spacing
        {
            get { return _Spacing; }
            set
            {
                // As with Leading there is no equality check, so every assignment also sends the
                // font to core.
                _Spacing = value;
                NotifyPropertyChanged("Spacing");
                CoreAccess.UpdateFont(this);
            }
        }

        public int Width
        {
            get { return _Width; }
            set
            {
                if (_Width == value)
                {
                    return;
                }

                _Width = value;
                NotifyPropertyChanged("Width");
                CoreAccess.UpdateFont(this);
            }
        }

        public override string ToString()
        {
            return Name;
        }

        [Browsable(false)]
        public ImageSource RenderedImage
        {
            get
            {
                // RefreshRender leaves the field unchanged, so the getter returns null until a
                // value is assigned through the setter.
                if (_RenderedImage == null)
                {
                    RefreshRender();
                }

                return _RenderedImage;
            }
            set
            {
                _RenderedImage = value;

                NotifyPropertyChanged("RenderedImage");
            }
        }

        public void AddTextReference(TextObjectModel text)
        {
            // Appends without checking, so adding the same text twice gives two entries.
            TextObjects.Add(new WeakReference(text));
        }

        public void RemoveTextReference(TextObjectModel text)
        {
            // Target == text compares references. Only the first matching entry is removed, and an
            // entry whose target was collected never matches.
            WeakReference wr = TextObjects.FirstOrDefault(x => x.Target == text);
            if (wr != null)
            {
                TextObjects.Remove(wr);
            }
        }

        public FontWeight Weight
        {
            get { return _Weight; }
            set
            {
                if (_Weight == value)
                {
                    return;
                }

                _Weight = value;
                NotifyPropertyChanged("Weight");
                CoreAccess.UpdateFont(this);
            }
        }

        public FontStyle Style
        {
            get { return _Style; }
            set
            {
                if (_Style == value)
                {
                    return;
                }

                _Style = value;
                NotifyPropertyChanged("Style");
                CoreAccess.UpdateFont(this);
            }
        }

        /// <summary>
        /// The text object's face (fill) properties.
        /// </summary>
        [Description("The text object's face (fill) properties.")]
        [Category("General")]
        public IFace Face
        {
            // Face, Edge and Shadow expose the same readonly sub-model instances for the font's
            // whole lifetime. Callers change the properties of those instances, not the instances.
            get { return FaceModel; }
        }

        /// <summary>
        /// The text object's edge properties.
        /// </summary>
        [Description("The text object's edge properties.")]
        [Category("General")]
        public IEdge Edge
        {
            get { return EdgeModel; }
        }

        /// <summary>
        /// The text object's shadow properties.
        /// </summary>
        [Description("The text object's shadow properties.")]
        [Category("General")]
        public IShadow Shadow
        {
            get { return ShadowModel; }
        }

        public void NotifyNameChanged()
        {
            // FullName is derived from Name, so both are raised, and then Project.FontsUpdated
            // runs.
            NotifyPropertyChanged("Name");
            NotifyPropertyChanged("FullName");
            Project.FontsUpdated();
        }

        protected void RefreshRender()
        {
            // Do not refresh
        }

        public ICommand EditCommand { get; set; }

        public ICommand DeleteCommand { get; set; }

        public ICommand DuplicateCommand { get; set; }
    }
}

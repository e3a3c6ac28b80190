/*
 * Holds an editable font definition for a project, built with defaults, from a serialized Font
 * record, or as a copy of another FontModel, and owns one face, one edge and one shadow sub-model.
 * Most setters skip unchanged values, raise a change notification and then push the whole font to
 * CoreAccess.UpdateFont, while Name goes through CoreAccess.RenameFont and changes only when that
 * returns true. Property changes in the three sub-models are raised again from this object with
 * the sub-model's string form as a prefix, so listeners of the font see them. Init must run after
 * the sub-models exist, because it subscribes to them and builds the edit, delete and duplicate
 * commands.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using System.Windows.Media;
using Sybefen.GraphicSDK;
using GraphicEditor.Core;
using RMUtility;
using RMUtility.Collections;
using RMUtility.IOWrapper;
using RMUtility.ViewModel;
using FontStyle = Sybefen.GraphicSDK.FontStyle;

namespace GraphicEditor.ViewModel
{
    public class FontModel : ModelBase, IFont
    {
        #region Private

        readonly WeakReferenceWrapper<ProjectModel> _Project;
        long _Id;
        string _Name;
        string _FontFamily;
        int _Kerning;
        double _Leading;
        bool _MonoSpace;
        bool _MonoSpaceNumbers;
        int _Size;
        int _Slant;
        int _SmallCaps;
        double _Spacing;
        int _Width;
        
        ImageSource _RenderedImage;


        FontWeight _Weight;

        FontStyle _Style;


        /// <summary>
        /// Each constructor creates these once and they are never replaced; Init subscribes to
        /// their PropertyChanged events, so they must be assigned before Init runs.
        /// </summary>
        readonly FaceModel FaceModel;
        readonly EdgeModel EdgeModel;
        readonly ShadowModel ShadowModel;

        #endregion

        #region Constructors

        /// <summary>
        /// With no data, the font gets the application's default family, size 48, light weight and
        /// normal style; otherwise every value comes from the record, and ShadowModel falls back to
        /// its own defaults when the record's Shadow is null.
        /// </summary>
        public FontModel(ProjectModel project, Sybefen.GraphicSDK.Serialization.Font data = null)
        {
            this._Project = project;

            if (data == null)
            {
                this.FontFamily = ApplicationState.DefaultFont;
                this.Size = 48;
                // Name is assigned while _Id is still 0, so RenameFont is called with id 0 here;
                // if it returns false, the name stays null.
                this.Name = GraphicManager.GetDefaultFontName(project);
                this.Weight = FontWeight.Light;
                this.Style = FontStyle.Normal;
                FaceModel = new FaceModel(this);
                EdgeModel = new EdgeModel(this);
                ShadowModel = new ShadowModel(this);
                // Id is assigned last, so its setter's UpdateFont call sees the finished font with
                // its face, edge and shadow models; earlier setters such as Size have already
                // called UpdateFont on a partly filled object.
                this.Id = GraphicManager.GetDefaultObjectId(project);
            }
            else
            {
                this.FontFamily = data.FontFamily;
                this.Kerning = data.Kerning;
                this.Leading = data.Leading;
                this.MonoSpace = data.MonoSpace;
                this.MonoSpaceNumbers = data.MonoSpaceNumbers;
                // As in the default branch, RenameFont receives id 0 here because data.Id is
                // copied only at the end.
                this.Name = data.Name;
                this.Size = data.Size;
                this.Slant = data.Slant;
                this.SmallCaps = data.SmallCaps;
                this.Spacing = data.Spacing;
                this.Weight = data.Weight;
                this.Style = data.Style;
                this.Width = data.Width;

                FaceModel = new FaceModel(this, data.Face);
                EdgeModel = new EdgeModel(this, data.Edge);
                ShadowModel = new ShadowModel(this, data.Shadow);
                this.Id = data.Id;
            }

            Init(project);
        }

        /// <summary>
        /// Copies every value from source and builds new sub-models from the source's ones. It
        /// appends " (Copy)" to the name, so "Title" becomes "Title (Copy)", and it takes a fresh
        /// id from GraphicManager instead of reusing source.Id.
        /// </summary>
        private FontModel(ProjectModel project, FontModel source)
        {
            this._Project = project;
            this.FontFamily = source.FontFamily;
            this.Kerning = source.Kerning;
            this.Leading = source.Leading;
            this.MonoSpace = source.MonoSpace;
            this.MonoSpaceNumbers = source.MonoSpaceNumbers;
            this.Name = source.Name + " (Copy)";
            this.Size = source.Size;
            this.Slant = source.Slant;
            this.SmallCaps = source.SmallCaps;
            this.Spacing = source.Spacing;
            this.Weight = source.Weight;
            this.Style = source.Style;
            this.Width = source.Width;

            FaceModel = new FaceModel(this, source.FaceModel);
            EdgeModel = new EdgeModel(this, source.EdgeModel);
            ShadowModel = new ShadowModel(this, source.ShadowModel);
            this.Id = GraphicManager.GetDefaultObjectId(project);

            Init(project);
        }

        void Init(ProjectModel project)
        {
            // Forwarding sub-model changes lets anything bound to this font react to face, edge or
            // shadow edits.
            FaceModel.PropertyChanged += TextDesignPropertyChanged;
            EdgeModel.PropertyChanged += TextDesignPropertyChanged;
            ShadowModel.PropertyChanged += TextDesignPropertyChanged;

            // The commands ignore their parameter. DuplicateCommand builds a copy with the private
            // copy constructor, adds it to the project's fonts and makes it the selected font.
            EditCommand = new DelegateCommand(x => ApplicationState.EditFontHandler(this));
            DeleteCommand = new DelegateCommand(x => Project.RemoveFont(this));
            DuplicateCommand = new DelegateCommand(x =>
            {
                var s = new FontModel(project, this);
                Project.FontModels.Add(s);
                Project.SelectedFontModel = s;
            });
        }

        void TextDesignPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Raises a dotted name made of the sender's ToString result and the changed property;
            // for example, a shadow's Angle change becomes "<shadow's string>.Angle".
            NotifyPropertyChanged(String.Format("{0}.{1}", sender, e.PropertyName));
        }

        #endregion

        #region Properties

        public ProjectModel Project
        {
            get { return this._Project; }
        }

        public long Id
        {
            get { return this._Id; }
            set
            {
                if (this._Id == value)
                    return;

                this._Id = value;
                this.NotifyPropertyChanged("Id");
                CoreAccess.UpdateFont(this);
            }
        }

        public string Name
        {
            get { return this._Name; }
            set
            {
                // An unchanged name skips the rename call entirely; when RenameFont rejects the
                // name, nothing is stored and no notification is raised.
                if (String.Equals(this._Name, value))
                    return;

                if (!CoreAccess.RenameFont(this.Id, value))
                    return;

                this._Name = value;
                this.NotifyPropertyChanged("Name");
            }
        }

        public string FontFamily
        {
            get { return _FontFamily; }
            set
            {
                if (_FontFamily == value)
                    return;
                _FontFamily = value;
                // Each new family is passed to ApplicationState.AddFont before listeners are
                // notified and the font is pushed to CoreAccess.
                ApplicationState.AddFont(value);
                NotifyPropertyChanged("FontFamily");
                CoreAccess.UpdateFont(this);
            }
        }
        /// <summary>
        /// Returns ApplicationState.Fonts on every access rather than a list held by this font.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<string> AvailableFonts
        {
            get { return ApplicationState.Fonts; }
        }
        public int Kerning
        {
            get { return _Kerning; }
            set
            {
                if (_Kerning == value)
                    return;
                _Kerning = value;
                NotifyPropertyChanged("Kerning");
            }
        }
        public double Leading
        {
            get { return _Leading; }
            set
            {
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
                    return;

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
                    return;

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
                    return;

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
                    return;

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
                    return;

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
                    return;

                _Width = value;
                NotifyPropertyChanged("Width");
                CoreAccess.UpdateFont(this);
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Lists and other string displays of this font show its Name.
        /// </summary>
        public override string ToString()
        {
            return this.Name;
        }
        #endregion

        #region IText Members

        [Browsable(false)]
        public ImageSource RenderedImage
        {
            get
            {
                // The getter calls RefreshRender the first time it is read, and again whenever the
                // cached image is null.
                if (this._RenderedImage == null)
                    this.RefreshRender();
                return _RenderedImage;
            }
            set
            {
                _RenderedImage = value;
                NotifyPropertyChanged("RenderedImage");
            }
        }

        /// <summary>
        /// Holds weak references, so listing a text object here does not keep it from being
        /// collected; entries are not removed when their targets die.
        /// </summary>
        readonly List<WeakReference> TextObjects = new List<WeakReference>();

        public void AddTextReference(TextObjectModel text)
        {
            // There is no duplicate check, so adding the same text twice stores two entries.
            TextObjects.Add(new WeakReference(text));
        }
        public void RemoveTextReference(TextObjectModel text)
        {
            // Matches by identity. A reference whose target was collected has a null Target and
            // never matches, and only the first match is removed.
            var t = TextObjects.FirstOrDefault(x => ReferenceEquals(x.Target, text));
            if (t != null)
                TextObjects.Remove(t);
        }

        public FontWeight Weight
        {
            get { return _Weight; }
            set
            {
                if (_Weight == value)
                    return;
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
                    return;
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

        #region Protected Methods

        protected void RefreshRender()
        {
        }

        #endregion

        #region ITextReference Members

        public ICommand EditCommand { get; set; }
        public ICommand DeleteCommand { get; set; }
        public ICommand DuplicateCommand { get; set; }

        #endregion

        #endregion


        
    }
}

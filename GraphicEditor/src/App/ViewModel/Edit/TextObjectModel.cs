/*
 * Models one text object of a graphic for editing: its text, font, word wrap, size-to-fit,
 * alignment, format and case. It pushes that state to the core through CoreAccess.UpdateText.
 * There are three constructors, which build the object with defaults, from a serialized
 * TextObject, or as a copy for Clone, and each ends with CoreNotify before marking the object
 * initialized. Each setter first compares against the stored value. It then hands ChangeProperty
 * an action that CreateUpdate builds from a field-assigning lambda and CoreNotify. The Font setter
 * supplies its own action, which also moves this object's text reference between fonts.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Sybefen.GraphicSDK;
using RMUtility.Extensions;
using SerializationContract = Sybefen.GraphicSDK.Serialization;

namespace GraphicEditor.App.ViewModel.Edit
{
    public class TextObjectModel : BaseObjectModel, IDisposable, ITextObject
    {
        #region Constructor
        /// <summary>
        /// Editor defaults are a wrap size and fit width of 400, a fit height of 200, both
        /// thresholds at 1.0 and centered alignment. Word wrap, both size-to-fit flags and upper
        /// case stay false, and Format stays null.
        /// </summary>
        public TextObjectModel(GraphicModel graphic) : base(graphic)
        {
            _Name = GraphicManager.GetDefaultTextName(graphic);
            _Text = "Text";
            // as yields null when the project default is not a FontModel, and the null-conditional
            // call then registers no reference.
            _Font = graphic.Project.DefaultFont as FontModel;
            _Font?.AddTextReference(this);
            _Alignment = Alignment.CenterMiddle;
            _WordWrapSize = 400;
            _SizeToFitWidth = 400;
            _SizeToFitHeight = 200;
            _SizeToFitWidthThreshold = 1.0;
            _SizeToFitHeightThreshold = 1.0;
            // Sends the initial state to the core before _Initialized is set; CoreNotify does
            // nothing when there is no view model or graphic.
            CoreNotify();
            _Initialized = true;
        }

        /// <summary>
        /// textObj is also handed to the base constructor, and this constructor reads only the
        /// text-specific fields.
        /// </summary>
        public TextObjectModel(GraphicModel graphic, SerializationContract.TextObject textObj) 
            : base(graphic, textObj)
        {
            _Text = textObj.Text;
            // A FontId of 0 or more is looked up by Id among all project fonts, and the font is
            // left null when no font has that id. A negative FontId selects the project default.
            // Unlike the as in the first constructor, this explicit cast throws
            // InvalidCastException if the chosen font is not a FontModel.
            _Font = (FontModel)(textObj.FontId >= 0 ? graphic.ProjectModel.AllFonts.FirstOrDefault(x => x.Id == textObj.FontId) : graphic.Project.DefaultFont);
            _Font?.AddTextReference(this);
            _WordWrapEnabled = textObj.WordWrapEnabled;
            _WordWrapSize = textObj.WordWrapSize;
            _SizeToFitWidthEnabled = textObj.SizeToFitWidthEnabled;
            _SizeToFitWidth = textObj.SizeToFitWidth;
            // Only loaded values pass through Clamp(0, 1); the setter and the copy constructor
            // store thresholds as given.
            _SizeToFitWidthThreshold = textObj.SizeToFitWidthThreshold.Clamp(0, 1);
            _SizeToFitHeightEnabled = textObj.SizeToFitHeightEnabled;
            _SizeToFitHeight = textObj.SizeToFitHeight;
            _SizeToFitHeightThreshold = textObj.SizeToFitHeightThreshold.Clamp(0, 1);
            _Alignment = textObj.Alignment;
            _Format = textObj.Format;
            _UpperCase = textObj.UpperCase;
            CoreNotify();
            _Initialized = true;
        }

        /// <summary>
        /// Copies every text setting from source, and graphic, which need not be the source's
        /// graphic, goes to the base constructor.
        /// </summary>
        protected TextObjectModel(TextObjectModel source, GraphicModel graphic) : base(source, graphic)
        {
            _Text = source.Text;
            // The font is shared with the source, not copied, and the clone is added to its text
            // references.
            _Font = (FontModel)source.Font;
            _Font?.AddTextReference(this);
            _WordWrapEnabled = source.WordWrapEnabled;
            _WordWrapSize = source.WordWrapSize;
            _SizeToFitWidthEnabled = source.SizeToFitWidthEnabled;
            _SizeToFitWidth = source.SizeToFitWidth;
            _SizeToFitWidthThreshold = source.SizeToFitWidthThreshold;
            _SizeToFitHeightEnabled = source.SizeToFitHeightEnabled;
            _SizeToFitHeight = source.SizeToFitHeight;
            _SizeToFitHeightThreshold = source.SizeToFitHeightThreshold;
            _Alignment = source.Alignment;
            _Format = source.Format;
            _UpperCase = source.UpperCase;
            CoreNotify();
            _Initialized = true;
        }
        #endregion // Constructor

        #region Properties
        public override ObjectType Type => ObjectType.TextObject;

        private string _Text;
        [Description("The tagged text contents.")]
        [Category("Text Properties")]
        [DisplayName("Text")]
        public string Text
        {
            get { return _Text; }
            set
            {
                // For an equal value no action is built and ChangeProperty is not called, so
                // setting the same text again has no effect and does not reach the core.
                if (_Text != value)
                {
                    // The lambda assigns the backing field directly, so applying it does not
                    // re-enter this setter, its check or CreateUpdate.
                    Action<string> undo = x => { _Text = x; };
                    Action updateCore = CoreNotify;
                    // The string passed to CreateUpdate is the name raised in the change
                    // notification, so it must match the property name.
                    var action = CreateUpdate("Text", undo, updateCore);
                    ChangeProperty(nameof(Text), ref _Text, value, action);
                }
            }
        }

        private FontModel _Font;
        [Description("The text font properties.")]
        [Category("Text Properties")]
        [DisplayName("Font")]
        public IFont Font
        {
            get { return _Font; }
            set
            {
                // Any IFont that is not a FontModel becomes null here, so assigning one clears the
                // font just as assigning null does.
                var font = value as FontModel;
                if (_Font != font)
                {
                    // Unlike the CreateUpdate actions of the other setters, this one also moves
                    // the reference. It leaves the old font's list and joins the new font's list,
                    // and only then raises the Font notification and CoreNotify through
                    // InvokeAction.
                    Action<FontModel> undo = x =>
                    {
                        _Font?.RemoveTextReference(this);
                        _Font = x;
                        _Font?.AddTextReference(this);
                        InvokeAction(() =>
                        {
                            // This is raised here because the action is not built by CreateUpdate,
                            // and the name must match the property.
                            NotifyPropertyChanged("Font");
                            CoreNotify();
                        });
                    };
                    ChangeProperty(nameof(Font), ref _Font, font, undo);
                }
            }
        }

        private bool _WordWrapEnabled;
        [DisplayName("Use Word Wrap")]
        [Description("True to enabled word wrap, false otherwise.")]
        [Category("Text Properties")]
        public bool WordWrapEnabled
        {
            get { return _WordWrapEnabled; }
            set
            {
                if (_WordWrapEnabled != value)
                {
                    Action<bool> undo = x => { _WordWrapEnabled = x; };
                    Action updateCore = CoreNotify;
                    var action = CreateUpdate("WordWrapEnabled", undo, updateCore);
                    ChangeProperty(nameof(WordWrapEnabled), ref _WordWrapEnabled, value, action);
                }
            }
        }

        private double _WordWrapSize;
        [DisplayName("Word Wrap Size")]
        [Description("The maximum size (in pixels) for the text object before wrapping to the next line.")]
        [Category("Text Properties")]
        public double WordWrapSize
        {
            get { return _WordWrapSize; }
            set
            {
                // Doubles are compared exactly, so 400 and 400.0001 count as a change.
                if (_WordWrapSize != value)
                {
                    Action<double> undo = x => { _WordWrapSize = x; };
                    Action updateCore = CoreNotify;
                    var action = CreateUpdate("WordWrapSize", undo, updateCore);
                    ChangeProperty(nameof(WordWrapSize), ref _WordWrapSize, value, action);
                }
            }
        }
        
        private bool _SizeToFitWidthEnabled;
        [DisplayName("SizeToFit Width Enabled")]
        [Description("True to enabled horizontal auto-scaling of text object, false otherwise.")]
        [Category("Text Properties")]
        public bool SizeToFitWidthEnabled
        {
            get { return _SizeToFitWidthEnabled; }
            set
            {
                if (_SizeToFitWidthEnabled != value)
                {
                    Action<bool> undo = x => { _SizeToFitWidthEnabled = x; };
                    Action updateCore = CoreNotify;
                    var action = CreateUpdate("SizeToFitWidthEnabled", undo, updateCore);
                    ChangeProperty(nameof(SizeToFitWidthEnabled), ref _SizeToFitWidthEnabled, value, action);
                }
            }
        }

        private double _SizeToFitWidth;
        [DisplayName("SizeToFit Width")]
        [Description("The maximum width of the object. The object will be scaled to enforce this value.")]
        [Category("Text Properties")]
        public double SizeToFitWidth
        {
            get { return _SizeToFitWidth; }
            set
            {
                if (_SizeToFitWidth != value)
                {
                    Action<double> undo = x => { _SizeToFitWidth = x; };
                    Action updateCore = CoreNotify;
                    var action = CreateUpdate("SizeToFitWidth", undo, updateCore);
                    ChangeProperty(nameof(SizeToFitWidth), ref _SizeToFitWidth, value, action);
                }
            }
        }

        private double _SizeToFitWidthThreshold;
        [DisplayName("SizeToFit Width Threshold")]
        [Category("Text Properties")]
        public double SizeToFitWidthThreshold
        {
            get { return _SizeToFitWidthThreshold; }
            set
            {
                if (_SizeToFitWidthThreshold != value)
                {
                    Action<double> undo = x => { _SizeToFitWidthThreshold = x; };
                    Action updateCore = CoreNotify;
                    var action = CreateUpdate("SizeToFitWidthThreshold", undo, updateCore);
                    ChangeProperty(nameof(SizeToFitWidthThreshold), ref _SizeToFitWidthThreshold, value, action);
                }
            }
        }

        private bool _SizeToFitHeightEnabled;
        [DisplayName("SizeToFit Height Enabled")]
        [Description("True to enabled vertical auto-scaling of text object, false otherwise.")]
        [Category("Text Properties")]
        public bool SizeToFitHeightEnabled
        {
            get { return _SizeToFitHeightEnabled; }
            set
            {
                if (_SizeToFitHeightEnabled != value)
                {
                    Action<bool> undo = x => { _SizeToFitHeightEnabled = x; };
                    Action updateCore = CoreNotify;
                    var action = CreateUpdate("SizeToFitHeightEnabled", undo, updateCore);
                    ChangeProperty(nameof(SizeToFitHeightEnabled), ref _SizeToFitHeightEnabled, value, action);
                }
            }
        }

        private double _SizeToFitHeight;
        [DisplayName("SizeToFit Height")]
        [Description("The maximum height of the object. The object will be scaled to enforce this value.")]
        [Category("Text Properties")]
        public double SizeToFitHeight
        {
            get { return _SizeToFitHeight; }
            set
            {
                if (_SizeToFitHeight != value)
                {
                    Action<double> undo = x => { _SizeToFitHeight = x; };
                    Action updateCore = CoreNotify;
                    var action = CreateUpdate("SizeToFitHeight", undo, updateCore);
                    ChangeProperty(nameof(SizeToFitHeight), ref _SizeToFitHeight, value, action);
                }
            }
        }

        private double _SizeToFitHeightThreshold;
        [DisplayName("SizeToFit Height Threshold")]
        [Category("Text Properties")]
        public double SizeToFitHeightThreshold
        {
            get { return _SizeToFitHeightThreshold; }
            set
            {
                if (_SizeToFitHeightThreshold != value)
                {
                    Action<double> undo = x => { _SizeToFitHeightThreshold = x; };
                    Action updateCore = CoreNotify;
                    var action = CreateUpdate("SizeToFitHeightThreshold", undo, updateCore);
                    ChangeProperty(nameof(SizeToFitHeightThreshold), ref _SizeToFitHeightThreshold, value, action);
                }
            }
        }

        /// <summary>
        /// Format is null for new objects. The != is string inequality, so null and an empty string
        /// count as different values.
        /// </summary>
        private string _Format;
        [Description("Optional custom formatting for the object.")]
        [Category("Text Properties")]
        public string Format
        {
            get { return _Format; }
            set
            {
                if (_Format != value)
                {
                    Action<string> undo = x => { _Format = x; };
                    Action updateCore = CoreNotify;
                    var action = CreateUpdate("Format", undo, updateCore);
                    ChangeProperty(nameof(Format), ref _Format, value, action);
                }
            }
        }

        private bool _UpperCase;
        [DisplayName("Upper Case")]
        [Description("Force all characters to upper case.")]
        [Category("Text Properties")]
        public bool UpperCase
        {
            get { return _UpperCase; }
            set
            {
                if (_UpperCase != value)
                {
                    Action<bool> undo = x => { _UpperCase = x; };
                    Action updateCore = CoreNotify;
                    var action = CreateUpdate("UpperCase", undo, updateCore);
                    ChangeProperty(nameof(UpperCase), ref _UpperCase, value, action);
                }
            }
        }

        private Alignment _Alignment;
        [DisplayName("Alignment")]
        [Description("The alignment to use for the text object.")]
        [Category("Text Properties")]
        public Alignment Alignment
        {
            get { return _Alignment; }
            set
            {
                if (_Alignment != value)
                {
                    Action<Alignment> undo = x => { _Alignment = x; };
                    Action updateCore = CoreNotify;
                    var action = CreateUpdate("Alignment", undo, updateCore);
                    ChangeProperty(nameof(Alignment), ref _Alignment, value, action);
                }
            }
        }
        #endregion // Properties

        #region Methods
        /// <summary>
        /// This goes through the Font setter rather than clearing _Font, so the setter's action
        /// removes this object from the current font's text references. With no font set, the
        /// setter's equality check makes the call a no-op.
        /// </summary>
        public void Dispose()
        {
            Font = null;
        }

        /// <summary>
        /// The copy is built by the protected constructor, so it sends its own state to the core as
        /// it is built.
        /// </summary>
        public override BaseObjectModel Clone(GraphicModel graphic)
        {
            return new TextObjectModel(this, graphic);
        }

        /// <summary>
        /// When ApplicationState.ViewModel or Graphic is null the call is skipped, so models can be
        /// built before either exists without touching the core.
        /// </summary>
        private void CoreNotify()
        {
            if (ApplicationState.ViewModel != null && Graphic != null)
            {
                // Passes the whole object, so the core reads all current values at call time, and
                // one call covers any property that changed.
                GraphicEditor.Core.CoreAccess.UpdateText(Graphic.Id, Id, this);
            }
        }
        #endregion // Methods
    }
}

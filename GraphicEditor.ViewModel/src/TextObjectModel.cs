/*
 * View model for a text object in a graphic, holding its text, font, word-wrap, size-to-fit,
 * format, case and alignment values. Every property setter stores the value, raises
 * PropertyChanged and then sends the whole object to the core through CoreAccess.UpdateText, so
 * the core copy follows each edit. Three constructors build it: with defaults for a new object,
 * from a serialized TextObject, or as a copy for Clone. Fonts are FontModel instances that keep
 * track of the text objects referencing them, and the Font setter and Dispose keep those
 * references in step.
 */
using Sybefen.GraphicSDK;
using Sybefen.GraphicSDK.Serialization;
using GraphicEditor.Core;
using RMUtility;
using RMUtility.Extensions;
using System;
using System.ComponentModel;
using System.Linq;

namespace GraphicEditor.ViewModel
{
    public class TextObjectModel : BaseObjectModel, IDisposable, ITextObject, INotifyPropertyChanged
    {
        #region Members
        private string _Text;
        private FontModel _Font;
        private bool _WordWrapEnabled;
        private double _WordWrapSize;
        private bool _SizeToFitWidthEnabled;
        private double _SizeToFitWidth;
        private double _SizeToFitWidthThreshold;
        private bool _SizeToFitHeightEnabled;
        private double _SizeToFitHeight;
        private double _SizeToFitHeightThreshold;
        private string _Format;
        private bool _UpperCase;
        private Alignment _Alignment;
        #endregion

        #region Constructors
        /// <summary>
        /// A new object takes its name from GraphicManager and its defaults are set on fields, so
        /// no change notifications fire. Word wrap and size-to-fit stay off because bool fields
        /// start false.
        /// </summary>
        public TextObjectModel(GraphicModel graphic)
            : base(graphic)
        {
            _Name = GraphicManager.GetDefaultTextName(graphic);
            _Text = "Text";
            // The "as" cast leaves the font null if the project default is not a FontModel.
            // The field is assigned directly, so the font reference is registered here.
            _Font = graphic.Project.DefaultFont as FontModel;
            _Font?.AddTextReference(this);
            _Alignment = Alignment.MIDDLELEFT;
            _WordWrapSize = 400;
            _SizeToFitWidth = 400;
            _SizeToFitHeight = 200;
            _SizeToFitWidthThreshold = 1.0;
            _SizeToFitHeightThreshold = 1.0;

            // A single core update sends all the defaults at once.
            CoreNotify();
        }

        /// <summary>
        /// Loading goes through the property setters, so each assignment raises a notification and
        /// a core update before the final CoreNotify.
        /// </summary>
        public TextObjectModel(GraphicModel graphic, TextObject textObj)
            : base(graphic, textObj)
        {
            Text = textObj.Text;
            // A FontId of zero or more is looked up in the project's fonts and gives null if none
            // matches; a negative id falls back to the project default font.
            Font = (textObj.FontId >= 0)
                        ? graphic.Project.Fonts.FirstOrDefault(x => x.Id == textObj.FontId)
                        : graphic.Project.DefaultFont;
            WordWrapEnabled = textObj.WordWrapEnabled;
            WordWrapSize = textObj.WordWrapSize;
            SizeToFitWidthEnabled = textObj.SizeToFitWidthEnabled;
            SizeToFitWidth = textObj.SizeToFitWidth;
            // Loaded thresholds are clamped to the range 0 to 1, so 1.5 becomes 1.0 and -0.2
            // becomes 0.0.
            SizeToFitWidthThreshold = textObj.SizeToFitWidthThreshold.Clamp(0.0, 1.0);
            SizeToFitHeightEnabled = textObj.SizeToFitHeightEnabled;
            SizeToFitHeight = textObj.SizeToFitHeight;
            SizeToFitHeightThreshold = textObj.SizeToFitHeightThreshold.Clamp(0.0, 1.0);
            Alignment = textObj.Alignment;
            Format = textObj.Format;
            UpperCase = textObj.UpperCase;

            CoreNotify();
        }

        /// <summary>
        /// Copy constructor used by Clone; the target graphic may differ from the source's. Values
        /// are copied unclamped, and assigning Font through the setter registers the copy as a
        /// second reference on the same font.
        /// </summary>
        protected TextObjectModel(TextObjectModel source, GraphicModel graphic)
            : base(source, graphic)
        {
            Text = source.Text;
            Font = source.Font;
            WordWrapEnabled = source.WordWrapEnabled;
            WordWrapSize = source.WordWrapSize;
            SizeToFitWidthEnabled = source.SizeToFitWidthEnabled;
            SizeToFitWidth = source.SizeToFitWidth;
            SizeToFitWidthThreshold = source.SizeToFitWidthThreshold;
            SizeToFitHeightEnabled = source.SizeToFitHeightEnabled;
            SizeToFitHeight = source.SizeToFitHeight;
            SizeToFitHeightThreshold = source.SizeToFitHeightThreshold;
            Alignment = source.Alignment;
            Format = source.Format;
            UpperCase = source.UpperCase;

            CoreNotify();
        }

        public void Dispose()
        {
            // Going through the Font setter removes this object's reference from its font.
            Font = null;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Reporting Text lets type-based dispatch, such as the switch in WebFeedback.Update, route
        /// this object to the text update call.
        /// </summary>
        public override ObjectType Type { get { return ObjectType.Text; } }
        #endregion

        #region Methods
        /// <summary>
        /// The clone is a new object for the given graphic, built by the protected copy
        /// constructor.
        /// </summary>
        public override BaseObjectModel Clone(GraphicModel graphic)
        {
            return new TextObjectModel(this, graphic);
        }
        #endregion

        #region Public
        [Description("The tagged text contents.")]
        [Category("Text Properties")]
        [DisplayName("Text")]
        public string Text
        {
            get { return _Text; }
            set 
            { 
                _Text = value;
                NotifyPropertyChanged("Text");
                // Setters do not compare the new value with the old one, so assigning the same
                // text still notifies and updates the core.
                CoreNotify();
            }
        }

        [Description("The text font properties.")]
        [Category("Text Properties")]
        [DisplayName("Font")]
        public IFont Font 
        {
            get { return _Font; }
            set 
            {
                // The old font drops this object before the new one is stored, so a text object is
                // listed by at most one font at a time.
                if (_Font != null)
                {
                    _Font.RemoveTextReference(this);
                }

                // Any IFont that is not a FontModel is stored as null and gets no reference.
                _Font = value as FontModel;

                if (_Font != null)
                {
                    _Font.AddTextReference(this);
                }

                NotifyPropertyChanged("Font");
                CoreNotify();
            }
        }

        /// <summary>
        /// Raises change notifications for Width, Height, X, Y and Font without sending anything to
        /// the core.
        /// </summary>
        public void RefreshFont()
        {
            NotifyPropertyChanged("Width");
            NotifyPropertyChanged("Height");
            NotifyPropertyChanged("X");
            NotifyPropertyChanged("Y");
            NotifyPropertyChanged("Font");
        }

        [DisplayName("Use Word Wrap")]
        [Description("True to enabled word wrap, false otherwise.")]
        [Category("Text Properties")]
        public bool WordWrapEnabled
        {
            get { return _WordWrapEnabled; }
            set
            {
                _WordWrapEnabled = value;
                NotifyPropertyChanged("WordWrapEnabled");
                CoreNotify();
            }
        }

        [DisplayName("Word Wrap Size")]
        [Description("The maximum size (in pixels) for the text object before wrapping to the next line.")]
        [Category("Text Properties")]
        public double WordWrapSize
        {
            get { return _WordWrapSize; }
            set
            {
                _WordWrapSize = value;
                NotifyPropertyChanged("WordWrapSize");
                CoreNotify();
            }
        }

        [DisplayName("SizeToFit Width Enabled")]
        [Description("True to enabled horizontal auto-scaling of text object, false otherwise.")]
        [Category("Text Properties")]
        public bool SizeToFitWidthEnabled
        {
            get { return _SizeToFitWidthEnabled; }
            set
            {
                _SizeToFitWidthEnabled = value;
                NotifyPropertyChanged("SizeToFitWidthEnabled");
                CoreNotify();
            }
        }

        [DisplayName("SizeToFit Width")]
        [Description("The maximum width of the object. The object will be scaled to enforce this value.")]
        [Category("Text Properties")]
        public double SizeToFitWidth
        {
            get { return _SizeToFitWidth; }
            set
            {
                _SizeToFitWidth = value;
                NotifyPropertyChanged("SizeToFitWidth");
                CoreNotify();
            }
        }

        [DisplayName("SizeToFit Width Threshold")]
        [Category("Text Properties")]
        public double SizeToFitWidthThreshold
        {
            get { return _SizeToFitWidthThreshold; }
            set
            {
                // Only the TextObject constructor clamps thresholds; this setter stores any value
                // it is given.
                _SizeToFitWidthThreshold = value;
                NotifyPropertyChanged("SizeToFitWidthThreshold");
                CoreNotify();
            }
        }

        [DisplayName("SizeToFit Height Enabled")]
        [Description("True to enabled vertical auto-scaling of text object, false otherwise.")]
        [Category("Text Properties")]
        public bool SizeToFitHeightEnabled
        {
            get { return _SizeToFitHeightEnabled; }
            set
            {
                _SizeToFitHeightEnabled = value;
                NotifyPropertyChanged("SizeToFitHeightEnabled");
                CoreNotify();
            }
        }

        [DisplayName("SizeToFit Height")]
        [Description("The maximum height of the object. The object will be scaled to enforce this value.")]
        [Category("Text Properties")]
        public double SizeToFitHeight
        {
            get { return _SizeToFitHeight; }
            set
            {
                _SizeToFitHeight = value;
                NotifyPropertyChanged("SizeToFitHeight");
                CoreNotify();
            }
        }

        [DisplayName("SizeToFit Height Threshold")]
        [Category("Text Properties")]
        public double SizeToFitHeightThreshold
        {
            get { return _SizeToFitHeightThreshold; }
            set
            {
                _SizeToFitHeightThreshold = value;
                NotifyPropertyChanged("SizeToFitHeightThreshold");
                CoreNotify();
            }
        }

        [Description("Optional custom formatting for the object.")]
        [Category("Text Properties")]
        public string Format
        {
            get { return _Format; }
            set 
            { 
                _Format = value;
                NotifyPropertyChanged("Format");
                CoreNotify();
            }
        }

        [DisplayName("Upper Case")]
        [Description("Force all characters to upper case.")]
        [Category("Text Properties")]
        public bool UpperCase 
        {
            get { return _UpperCase; }
            set 
            { 
                _UpperCase = value;
                NotifyPropertyChanged("UpperCase");
                CoreNotify();
            }
        }

        private void CoreNotify()
        {
            // Nothing is sent when there is no ApplicationState.ViewModel or the object has no
            // Graphic. Otherwise the core receives the graphic id, this object's id and the object
            // itself as the text properties.
            if (ApplicationState.ViewModel != null && Graphic != null)
            {
                CoreAccess.UpdateText(Graphic.Id, Id, this);
            }
        }

        [DisplayName("Alignment")]
        [Description("The alignment to use for the text object.")]
        [Category("Text Properties")]
        public Alignment Alignment
        {
            get { return _Alignment; }
            set
            {
                _Alignment = value;
                NotifyPropertyChanged("Alignment");
                CoreNotify();
            }
        }
        #endregion
    }
}

/*
 * Holds a font's drop-shadow settings: whether it is on, its angle, offset and color. A
 * ShadowModel is created with defaults, from a serialized Shadow record, or as a copy of another
 * ShadowModel. Each setter skips unchanged values, raises a change notification and asks
 * CoreAccess.UpdateFont to refresh the owning font. The owning font is held only through a weak
 * reference, so Font returns null once that font has been collected.
 */
using System;
using System.Windows.Media;
using Sybefen.GraphicSDK;
using GraphicEditor.Core;
using RMUtility.ViewModel;

namespace GraphicEditor.ViewModel
{
    public class ShadowModel : ModelBase, IShadow
    {
        #region Private

        WeakReference _Font;
        bool _Enabled;
        int _Angle;
        int _Offset;
        Color _Color;

        #endregion

        #region Constructors
        public ShadowModel(FontModel font, Sybefen.GraphicSDK.Serialization.Shadow data = null)
        {
            // The defaults are disabled, angle 0, offset 0 and opaque black; a record's Color
            // string is turned into a Color by Tools.StringToColor.
            if (data == null)
            {
                this.Enabled = false;
                this.Angle = 0;
                this.Color = Color.FromArgb(0xff, 0, 0, 0);
                this.Offset = 0;
            }
            else
            {
                this.Enabled = data.Enabled;
                this.Angle = data.Angle;
                this.Color = Tools.StringToColor(data.Color);
                this.Offset = data.Offset;
            }

            // Font is set after the other properties, so any setter above that changes a value
            // passes null to CoreAccess.UpdateFont.
            this.Font = font;
        }
        public ShadowModel(FontModel font, ShadowModel source)
        {
            this.Enabled = source.Enabled;
            this.Angle = source.Angle;
            this.Color = Color.FromArgb(source.Color.A, source.Color.R, source.Color.G, source.Color.B);
            this.Offset = source.Offset;
            this.Font = font;
        }
        #endregion

        #region Properties

        public FontModel Font
        {
            get
            {
                if (_Font == null || !_Font.IsAlive)
                    return null;

                return _Font.Target as FontModel;
            }
            set { _Font = new WeakReference(value); }
        }

        public bool Enabled
        {
            get { return _Enabled; }
            set
            {
                if (_Enabled == value)
                    return;
                _Enabled = value;
                NotifyPropertyChanged("Enabled");
                CoreAccess.UpdateFont(Font);
            }
        }
        public int Angle
        {
            get { return _Angle; }
            set
            {
                if (_Angle == value)
                    return;
                // The stored angle is the remainder by 360 and keeps its sign: 450 becomes 90, 360
                // becomes 0 and -30 stays -30. The equality check compares the raw value, so
                // setting 360 over a stored 0 still notifies.
                _Angle = value % 360;
                NotifyPropertyChanged("Angle");
                CoreAccess.UpdateFont(Font);
            }
        }
        public int Offset
        {
            get { return _Offset; }
            set
            {
                if (_Offset == value)
                    return;
                _Offset = value;
                NotifyPropertyChanged("Offset");
                CoreAccess.UpdateFont(Font);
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
                CoreAccess.UpdateFont(Font);
            }
        }
        #endregion

        #region Methods
        #endregion
    }
}

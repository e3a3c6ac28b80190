/*
 * Holds one font's face (fill) settings, an on/off flag and a color, as a bindable model with a
 * weakly held owning font. Changing Color notifies and passes the font to CoreAccess.UpdateFont.
 * Changing Enabled only raises a notification, which the owning FontModel re-raises under its own
 * name.
 */
using System;
using System.Windows.Media;
using Sybefen.GraphicSDK;
using Sybefen.GraphicSDK.Serialization;
using GraphicEditor.Core;
using RMUtility.ViewModel;

namespace GraphicEditor.App.ViewModel.Edit
{
    public class FaceModel : ModelBase, IFace
    {
        private WeakReference _Font;
        private bool _Enabled;
        private Color _Color;

        public FaceModel(FontModel font, Face data = null)
        {
            // Without serialized data the face is enabled with an opaque default color. Serialized
            // colors are strings converted by Tools.StringToColor.
            if (data == null)
            {
                Enabled = true;
                Color = Color.FromArgb(255, 229, 229, 229);
            }
            else
            {
                Enabled = data.Enabled;
                Color = Tools.StringToColor(data.Color);
            }

            Font = font;
        }

        public FaceModel(FontModel font ,FaceModel source)
        {
            Enabled = source.Enabled;
            Color = Color.FromArgb(source.Color.A, source.Color.R, source.Color.G, source.Color.B);
            Font = font;
        }

        public FontModel Font
        {
            // Null when no font was set or the font has been collected.
            get { return _Font != null && _Font.IsAlive ? _Font.Target as FontModel : null; }
            set { _Font = new WeakReference(value); }
        }

        public bool Enabled
        {
            get { return _Enabled; }
            set
            {
                if (_Enabled == value)
                {
                    return;
                }

                _Enabled = value;
                NotifyPropertyChanged("Enabled");
            }
        }

        public Color Color
        {
            get { return _Color; }
            set
            {
                if (_Color == value)
                {
                    return;
                }

                _Color = value;
                NotifyPropertyChanged("Color");
                CoreAccess.UpdateFont(Font);
            }
        }
    }
}

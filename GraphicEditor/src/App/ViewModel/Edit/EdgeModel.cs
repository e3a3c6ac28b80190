/*
 * Holds one font's edge settings (an on/off flag, a size and a color) as a bindable model. Each
 * setter ignores an unchanged value. Otherwise it stores the value, raises a property-changed
 * notification and passes the owning font to CoreAccess.UpdateFont. The owning font is held weakly
 * and is assigned last in both constructors, so updates raised while a constructor sets the other
 * properties pass a null font.
 */
using System;
using System.Windows.Media;
using Sybefen.GraphicSDK;
using Sybefen.GraphicSDK.Serialization;
using GraphicEditor.Core;
using RMUtility.ViewModel;

namespace GraphicEditor.App.ViewModel.Edit
{
    public class EdgeModel : ModelBase, IEdge
    {
        /// <summary>
        /// Weak, so the edge does not keep its font alive. It is read through Font, which yields
        /// null once the target is collected.
        /// </summary>
        private WeakReference _Font;
        private bool _Enabled;
        private int _Size;
        private Color _Color;

        public EdgeModel(FontModel font, Edge data = null)
        {
            // Without serialized data the edge is disabled, size 3 and opaque black. Enabled =
            // false equals the field's default, so that setter returns without notifying.
            if (data == null)
            {
                Enabled = false;
                Size = 3;
                Color = Color.FromArgb(255, 0, 0, 0);
            }
            else
            {
                Enabled = data.Enabled;
                Size = data.Size;
                // The serialized color is a string, which Tools.StringToColor turns into a Color.
                Color = Tools.StringToColor(data.Color);
            }

            Font = font;
        }

        public EdgeModel(FontModel font, EdgeModel source)
        {
            Enabled = source.Enabled;
            Size = source.Size;
            Color = Color.FromArgb(source.Color.A, source.Color.R, source.Color.G, source.Color.B);
            Font = font;
        }

        public FontModel Font
        {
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
                CoreAccess.UpdateFont(Font);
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
                CoreAccess.UpdateFont(Font);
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

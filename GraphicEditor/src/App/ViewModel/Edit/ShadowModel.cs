/*
 * Holds a font's drop-shadow settings; every real change to a value is announced and sent to the
 * core through CoreAccess.UpdateFont for the owning font, which is held only weakly.
 */
using System;
using RMUtility.ViewModel;
using Sybefen.GraphicSDK;
using Sybefen.GraphicSDK.Serialization;
using System.Windows.Media;
using GraphicEditor.Core;

namespace GraphicEditor.App.ViewModel.Edit
{
	public class ShadowModel : ModelBase, IShadow
	{
		#region Constructors

		public ShadowModel(FontModel font, Shadow data = null)
		{
			// Without data, the shadow is disabled, at angle 0 and offset 0, in opaque black.
			if (data == null)
			{
				Enabled = false;
				Angle = 0;
				Color = Color.FromArgb(0xff, 0, 0, 0);
				Offset = 0;
			}
			else
			{
				Enabled = data.Enabled;
				Angle = data.Angle;
				Color = data.Color.StringToColor();
				Offset = data.Offset;
			}

			Font = font;
		}

		public ShadowModel(FontModel font, ShadowModel source)
		{
			Enabled = source.Enabled;
			Angle = source.Angle;
			// Copies the colour channel by channel instead of reusing the source's value.
			Color = Color.FromArgb(source.Color.A, source.Color.R, source.Color.G, source.Color.B);
			Offset = source.Offset;
			Font = font;
		}

		#endregion //Constructors

		#region Properties

		public FontModel Font
		{
			// Returns null once the font has been collected, so a shadow never keeps its font
			// alive.
			get { return _Font?.IsAlive == true ? _Font.Target as FontModel : null; }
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
				NotifyPropertyChanged(nameof(Enabled));
				CoreAccess.UpdateFont(Font);
			}
		}

		public int Angle
		{
			get { return _Angle;} 
			set
			{
				if (_Angle == value)
				{
					return;
				}
				// Stored modulo 360 with C# remainder rules, so 370 becomes 10 while -30 stays
				// -30.
				_Angle = value % 360;
				NotifyPropertyChanged(nameof(Angle));
				CoreAccess.UpdateFont(Font);
			}
		}

		public int Offset
		{
			get { return _Offset; }
			set
			{
				if (_Offset == value)
				{
					return;
				}
				_Offset = value;
				NotifyPropertyChanged(nameof(Offset));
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
				NotifyPropertyChanged(nameof(Color));
				CoreAccess.UpdateFont(Font);
			}
		}
		#endregion //Properties

		#region Private Fields

		private WeakReference _Font;
		private bool _Enabled;
		private int _Angle;
		private int _Offset;
		private Color _Color;
		#endregion
	}
}

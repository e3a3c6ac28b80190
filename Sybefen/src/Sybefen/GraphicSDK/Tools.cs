using System;
using System.Windows.Media;

namespace Sybefen.GraphicSDK
{
	/// <summary>
	/// Conversions between colours and the text that project files hold for them.
	/// </summary>
	public static class Tools
	{
		/// <summary>
		/// Reads a colour written by ColorToString ("#AARRGGBB"); "#RRGGBB" and colour names are
		/// read too. Null, empty or unreadable text gives transparent black.
		/// </summary>
		public static Color StringToColor(this string s)
		{
			if (string.IsNullOrWhiteSpace(s))
			{
				return default(Color);
			}

			try
			{
				return (Color)ColorConverter.ConvertFromString(s.Trim());
			}
			catch (Exception ex) when (ex is FormatException || ex is NotSupportedException)
			{
				return default(Color);
			}
		}

		/// <summary>
		/// Writes a colour as "#AARRGGBB".
		/// </summary>
		public static string ColorToString(Color color)
		{
			return string.Format("#{0:X2}{1:X2}{2:X2}{3:X2}", color.A, color.R, color.G, color.B);
		}
	}
}

// Stand-in for the outside library BLSoft (written from its callers, not the original).
using System;
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace BLSoft
{
	/// <summary>
	/// Makes small preview images of picture files with WPF's own imaging.
	/// </summary>
	public class Thumbnail
	{
		/// <summary>
		/// Width of a thumbnail in pixels; the height follows the picture's proportions.
		/// </summary>
		private const int Width = 256;

		/// <summary>
		/// Decodes the picture at path down to the thumbnail width. Returns null for a file that
		/// cannot be read or that no installed WPF codec decodes (a video, for example).
		/// </summary>
		public ImageSource GetThumbnailBitmap(string path)
		{
			try
			{
				var bitmap = new BitmapImage();
				bitmap.BeginInit();
				bitmap.UriSource = new Uri(Path.GetFullPath(path));
				bitmap.DecodePixelWidth = Width;
				bitmap.CacheOption = BitmapCacheOption.OnLoad;
				bitmap.EndInit();
				bitmap.Freeze();
				return bitmap;
			}
			catch (Exception ex) when (ex is IOException || ex is NotSupportedException || ex is UnauthorizedAccessException || ex is ArgumentException)
			{
				ErrorLog.Log("Thumbnail.GetThumbnailBitmap", ex);
				return null;
			}
		}
	}
}

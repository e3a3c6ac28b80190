// Stand-in for the outside library BLSoft (written from its callers, not the original).
using System;
using System.Diagnostics;
using System.IO;

namespace BLSoft
{
	/// <summary>
	/// Appends time-stamped entries to a log file in the user's local application data folder
	/// (BLSoft\&lt;process name&gt;.log). A failure to write is never passed on to the caller.
	/// </summary>
	public static class ErrorLog
	{
		private static readonly object Sync = new object();
		private static ErrorLogType Filter = ErrorLogType.Debug;

		private static readonly string LogFile = Path.Combine(
			Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
			"BLSoft", Process.GetCurrentProcess().ProcessName + ".log");

		/// <summary>
		/// Entries of a type below the filter are dropped from then on.
		/// </summary>
		public static void SetLogFilter(ErrorLogType filter)
		{
			Filter = filter;
		}

		public static void Log(string message)
		{
			Log(ErrorLogType.Default, message);
		}

		public static void Log(string source, Exception ex)
		{
			Log(ErrorLogType.Default, string.Format("{0}: {1}", source, ex));
		}

		public static void Log(ErrorLogType type, string message)
		{
			if (type < Filter)
			{
				return;
			}

			lock (Sync)
			{
				try
				{
					Directory.CreateDirectory(Path.GetDirectoryName(LogFile));
					File.AppendAllText(LogFile, string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} [{1}] {2}{3}", DateTime.Now, type, message, Environment.NewLine));
				}
				catch (IOException)
				{
				}
				catch (UnauthorizedAccessException)
				{
				}
			}
		}
	}
}

// Stand-in for the outside library BLSoft (written from its callers, not the original).
namespace BLSoft
{
	/// <summary>
	/// Kind of a log entry, from the least to the most important. The filter set through
	/// ErrorLog.SetLogFilter drops every entry below it.
	/// </summary>
	public enum ErrorLogType
	{
		Debug,
		Default,
		Warning
	}
}

// Stand-in for Nancy's NancyContext, Request and Url (Nancy is not served here): what a route and
// a static-content convention read of the request being served.
using System;
using System.IO;
using System.Text;

namespace Nancy
{
	public class NancyContext
	{
		public Request Request { get; set; }

		/// <summary>
		/// The conventions and root folder of the host serving the request, used to find views.
		/// </summary>
		internal Hosting.Self.NancyHost Host { get; set; }
	}

	public class Request
	{
		public string Method { get; set; }

		/// <summary>
		/// The unescaped path, without the query, e.g. "/project/img/a.png".
		/// </summary>
		public string Path { get; set; }

		/// <summary>
		/// The query's names and values, e.g. Query["since"].
		/// </summary>
		public dynamic Query { get; set; }

		public Stream Body { get; set; }

		public Url Url { get; set; }
	}

	public class Url
	{
		/// <summary>
		/// Scheme, host and port, without a closing slash, e.g. "http://localhost:51000".
		/// </summary>
		public string SiteBase { get; set; }
	}

	public static class RequestBodyExtensions
	{
		/// <summary>
		/// Reads the whole body as UTF-8 text.
		/// </summary>
		public static string AsString(this Stream stream)
		{
			stream.Position = 0;
			using (var reader = new StreamReader(stream, Encoding.UTF8, true, 4096, true))
			{
				return reader.ReadToEnd();
			}
		}
	}
}

// Stand-in for Nancy's Response and Nancy.Responses.StreamResponse / GenericFileResponse (Nancy is
// not served here): a status, a content type, headers and a body written to the client's stream.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

namespace Nancy
{
	public class Response
	{
		public Response()
		{
			StatusCode = HttpStatusCode.OK;
			ContentType = "text/html";
			Headers = new Dictionary<string, string>();
			Contents = stream => { };
		}

		public HttpStatusCode StatusCode { get; set; }
		public string ContentType { get; set; }
		public IDictionary<string, string> Headers { get; set; }
		public Action<Stream> Contents { get; set; }

		/// <summary>
		/// A text body (UTF-8) with status 200.
		/// </summary>
		public static implicit operator Response(string contents)
		{
			var bytes = Encoding.UTF8.GetBytes(contents ?? String.Empty);
			return new Response { Contents = stream => stream.Write(bytes, 0, bytes.Length) };
		}
	}
}

namespace Nancy.Responses
{
	public class StreamResponse : Response
	{
		/// <summary>
		/// The source is opened only when the body is written, and closed after it.
		/// </summary>
		public StreamResponse(Func<Stream> source, string contentType)
		{
			ContentType = contentType;
			Contents = stream =>
			{
				using (var input = source())
				{
					input.CopyTo(stream);
				}
			};
		}
	}

	public class GenericFileResponse : Response
	{
		/// <summary>
		/// The file, with a content type from its extension; 404 when it does not exist.
		/// </summary>
		public GenericFileResponse(string filePath)
		{
			if (!File.Exists(filePath))
			{
				StatusCode = HttpStatusCode.NotFound;
				return;
			}
			ContentType = System.Web.MimeMapping.GetMimeMapping(filePath);
			Contents = stream =>
			{
				using (var input = File.OpenRead(filePath))
				{
					input.CopyTo(stream);
				}
			};
		}
	}
}

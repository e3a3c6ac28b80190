// Stand-in for Nancy's DefaultNancyBootstrapper, Nancy.Conventions (NancyConventions,
// StaticContentConventionBuilder) and Nancy.ViewEngines.ViewLocationContext (Nancy is not served
// here): the program's bootstrapper subclass adds its view-location and static-content conventions.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Nancy.Conventions;
using Nancy.Responses;
using Nancy.ViewEngines;

namespace Nancy
{
	public class DefaultNancyBootstrapper
	{
		/// <summary>
		/// Views are looked up first as "Views/{name}" beside the program, then as "{name}".
		/// </summary>
		protected virtual void ConfigureConventions(NancyConventions nancyConventions)
		{
			nancyConventions.ViewLocationConventions.Add((viewName, model, context) => "Views/" + viewName);
			nancyConventions.ViewLocationConventions.Add((viewName, model, context) => viewName);
		}

		internal NancyConventions GetConventions()
		{
			var conventions = new NancyConventions();
			ConfigureConventions(conventions);
			return conventions;
		}
	}
}

namespace Nancy.Conventions
{
	public class NancyConventions
	{
		public NancyConventions()
		{
			ViewLocationConventions = new List<Func<string, dynamic, ViewLocationContext, string>>();
			StaticContentsConventions = new List<Func<NancyContext, string, Response>>();
		}

		/// <summary>
		/// Each gives a path, relative to the root folder, without extension; tried in order.
		/// </summary>
		public IList<Func<string, dynamic, ViewLocationContext, string>> ViewLocationConventions { get; private set; }

		/// <summary>
		/// Each is handed the request and the root folder; tried in order before routing, the first
		/// response that is not null is sent.
		/// </summary>
		public IList<Func<NancyContext, string, Response>> StaticContentsConventions { get; private set; }
	}

	public static class StaticContentConventionBuilder
	{
		/// <summary>
		/// Serves "/{requestedPath}/..." from "{root}/{contentPath}/...", only files with one of the
		/// allowed extensions (any file when none is given) that lie inside that folder.
		/// </summary>
		public static Func<NancyContext, string, Response> AddDirectory(string requestedPath, string contentPath, params string[] allowedExtensions)
		{
			var prefix = "/" + requestedPath.Trim('/') + "/";
			return (context, rootPath) =>
			{
				var path = context.Request.Path;
				if (!path.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
				{
					return null;
				}
				var folder = Path.GetFullPath(Path.Combine(rootPath, contentPath)) + Path.DirectorySeparatorChar;
				var localPath = Path.GetFullPath(Path.Combine(folder, path.Substring(prefix.Length)));
				var extension = Path.GetExtension(localPath).TrimStart('.');
				if (!localPath.StartsWith(folder, StringComparison.OrdinalIgnoreCase) || !File.Exists(localPath) ||
					(allowedExtensions.Length > 0 && !allowedExtensions.Any(x => String.Equals(x.TrimStart('.'), extension, StringComparison.OrdinalIgnoreCase))))
				{
					return null;
				}
				return new GenericFileResponse(localPath);
			};
		}
	}
}

namespace Nancy.ViewEngines
{
	public class ViewLocationContext
	{
		public NancyContext Context { get; set; }
	}
}

/*
 * Configures Nancy so views are looked up in the Debug or Release output Views folder. Static
 * content comes from three sources: an images directory, script and view files beside the entry
 * assembly, and files under the current project folder. Each custom static-content convention
 * checks the request path and returns null when it does not apply, so Nancy moves on to the next
 * convention. IsInsideFolder checks both file-system mappings by resolving the full path and
 * requiring it to start with the base folder. Video extensions are streamed with a matching MIME
 * type, and other project files are written as raw bytes.
 */
using BLSoft;
using GraphicEditor.App.ViewModel;
using Nancy;
using Nancy.Conventions;
using Nancy.Responses;
using Nancy.ViewEngines;
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;

namespace GraphicEditor.App
{
	public class Bootstrapper : DefaultNancyBootstrapper
	{
		protected override void ConfigureConventions(NancyConventions nancyConventions)
		{
			base.ConfigureConventions(nancyConventions);
			nancyConventions.ViewLocationConventions.Add((viewName, model, context) => "bin/Debug/Views/" + viewName);
			nancyConventions.ViewLocationConventions.Add((viewName, model, context) => "bin/Release/Views/" + viewName);
			nancyConventions.StaticContentsConventions.Add(StaticContentConventionBuilder.AddDirectory("images", "images", new string[0]));
			nancyConventions.StaticContentsConventions.Add(ScriptFolder);
			nancyConventions.StaticContentsConventions.Add(ProjectFolder);
		}
		protected Response ScriptFolder(NancyContext context, string rootPath)
		{
			try
			{
				var path = context.Request.Path;
				if (path.StartsWith("/designer-scripts/", StringComparison.CurrentCultureIgnoreCase))
				{
					var extension = Path.GetExtension(path);
					string mimeType = "application/javascript";
					var directory = new DirectoryInfo(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location));
					// The path becomes relative by dropping the leading slash and switching to
					// backslashes. For example, /designer-scripts/a/b.js becomes
					// designer-scripts\a\b.js under the exe folder.
					var localPath = Path.Combine(directory.FullName, path.TrimStart('/').Replace('/', '\\'));
					if (IsInsideFolder(directory.FullName, localPath) && File.Exists(localPath))
					{
						// The Cache-Control header makes the browser revalidate on each use, so a
						// script edited on disk is picked up on reload.
						return new StreamResponse(() => new FileStream(localPath, FileMode.Open, FileAccess.Read), mimeType) { Headers = { { "Cache-Control", "no-cache, must-revalidate" } } };
					}
					// A script that is outside the exe folder or missing is logged, and the method
					// then falls through to return null.
					ErrorLog.Log(ErrorLogType.Warning, String.Format("Could not load script: {0}", localPath));
				}
				else if (path.StartsWith("/views/", StringComparison.CurrentCultureIgnoreCase))
				{
					var extension = Path.GetExtension(path);
					var directory = new DirectoryInfo(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location));
					var localPath = Path.Combine(directory.FullName, path.TrimStart('/').Replace('/', '\\'));
					if (!IsInsideFolder(directory.FullName, localPath))
					{
						return null;
					}
					return new GenericFileResponse(localPath);
				}
			}
			catch (Exception ex)
			{
				ErrorLog.Log("ScriptFolder", ex);
			}
			return null;
		}

		// maps /project/... to the project folder
		protected Response ProjectFolder(NancyContext context, string rootPath)
		{
			var path = context.Request.Path;
			if (path.StartsWith("/project/", StringComparison.CurrentCultureIgnoreCase))
			{
				var extension = Path.GetExtension(path);
				// Substring(9) drops the nine characters of "/project/". For example,
				// /project/media/clip.mp4 maps to media\clip.mp4 under
				// ApplicationState.ProjectFolder.
				var localPath = Path.Combine(ApplicationState.ProjectFolder, path.Substring(9)).Replace('/','\\');
				if (!IsInsideFolder(ApplicationState.ProjectFolder, localPath))
				{
					return null;
				}
				// check for videos
				if (String.Equals(extension, ".mp4") || 
					String.Equals(extension, ".avi") || 
					String.Equals(extension, ".mpg") || 
					String.Equals(extension, ".mov") ||
                    String.Equals(extension, ".webm"))
				{
					return ReturnVideo(localPath);
				}
				return ReturnImage(localPath);
			}
			return null;
		}

		private static bool IsInsideFolder(String baseFolder, String localPath)
		{
			try
			{
				// An empty base folder resolves to the working directory. Appending the separator
				// stops a sibling such as C:\Proj2 from matching the root C:\Proj. Any path that
				// throws while resolving counts as outside.
				var root = Path.GetFullPath(String.IsNullOrEmpty(baseFolder) ? "." : baseFolder);
				if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
				{
					root += Path.DirectorySeparatorChar;
				}
				var fullPath = Path.GetFullPath(localPath);
				return fullPath.StartsWith(root, StringComparison.OrdinalIgnoreCase);
			}
			catch (Exception)
			{
				return false;
			}
		}

		private static Response ReturnImage(String localPath)
		{
			return new Response
			{
				ContentType = "application/octet-stream",
				Contents = s =>
				{
					// The existence check and the read run only when Nancy writes the body, so a
					// missing file gives an empty body.
					if (File.Exists(localPath))
					{
						var bytes = File.ReadAllBytes(localPath);
						s.Write(bytes, 0, bytes.Length);
					}
				}
			};
		}

		private static Response ReturnVideo(String localPath)
		{
			var extension = Path.GetExtension(localPath);
			var mimeType = "application/octet-stream";
			// .avi and .mpg have no branch here and keep the generic octet-stream type.
			if (String.Equals(extension, ".mov"))
			{
				mimeType = "video/quicktime";
			}
			else if (String.Equals(extension, ".mp4"))
			{
				mimeType = "video/mp4";
			}
			else if (String.Equals(extension, ".webm"))
			{
				mimeType = "video/webm";
			}
			if (File.Exists(localPath))
			{
				return new StreamResponse(() => new FileStream(localPath, FileMode.Open, FileAccess.Read), mimeType);
			}
			// A missing video gives an empty default response.
			return new Response { };
		}
	}
}

// Stand-in for Nancy's view engine (Nancy is not served here): finds a view through the
// view-location conventions (the path they give, or that path with ".html", under the root folder)
// and fills each @Model.Name or @ViewBag.Name, dotted paths allowed, with the model's value as text.
// @ViewBag reads the model's own ViewBag.
using System;
using System.IO;
using System.Text.RegularExpressions;

namespace Nancy.ViewEngines
{
	internal static class ViewEngine
	{
		private static readonly Regex Token = new Regex(@"@(Model|ViewBag)((?:\.\w+)+)");

		public static Response Render(string viewName, object model, NancyContext context)
		{
			var location = new ViewLocationContext { Context = context };
			foreach (var convention in context.Host.Conventions.ViewLocationConventions)
			{
				var relativePath = convention(viewName, model, location);
				if (String.IsNullOrEmpty(relativePath))
				{
					continue;
				}
				var path = Path.Combine(context.Host.RootPath, relativePath);
				foreach (var file in new[] { path, path + ".html" })
				{
					if (File.Exists(file))
					{
						return Fill(File.ReadAllText(file), model);
					}
				}
			}
			throw new FileNotFoundException("View not found: " + viewName);
		}

		private static string Fill(string template, object model)
		{
			return Token.Replace(template, match =>
			{
				object value = match.Groups[1].Value == "Model" ? model : Member(model, "ViewBag");
				foreach (var name in match.Groups[2].Value.Substring(1).Split('.'))
				{
					value = Member(value, name);
				}
				return value == null ? String.Empty : value.ToString();
			});
		}

		private static object Member(object source, string name)
		{
			var dictionary = source as DynamicDictionary;
			if (dictionary != null)
			{
				return ((DynamicDictionaryValue)dictionary[name]).Value;
			}
			var property = source == null ? null : source.GetType().GetProperty(name);
			return property == null ? null : property.GetValue(source, null);
		}
	}
}

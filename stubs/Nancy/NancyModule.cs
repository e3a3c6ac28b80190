// Stand-in for Nancy's NancyModule with the route indexers of its synchronous API
// (Get["/path/{name}"] = parameters => ...) and its View[viewName, model] (Nancy is not served here).
// The host makes an instance per request and sets its Context before the route runs.
using System;
using System.Collections.Generic;
using Nancy.ViewEngines;

namespace Nancy
{
	public abstract class NancyModule
	{
		private readonly List<Tuple<string, string, Func<dynamic, dynamic>>> _Routes = new List<Tuple<string, string, Func<dynamic, dynamic>>>();

		protected NancyModule()
		{
			Get = new RouteBuilder("GET", this);
			Put = new RouteBuilder("PUT", this);
			View = new ViewRenderer(this);
		}

		public RouteBuilder Get { get; private set; }
		public RouteBuilder Put { get; private set; }
		public ViewRenderer View { get; private set; }
		public NancyContext Context { get; set; }

		public Request Request
		{
			get { return Context.Request; }
		}

		/// <summary>
		/// Finds the route for the method and path; segments match case-insensitively, and each
		/// "{name}" segment takes any one segment, handed to the route as parameters.name.
		/// </summary>
		internal bool TryMatch(string method, string path, out Func<dynamic, dynamic> action, out DynamicDictionary parameters)
		{
			var segments = path.Trim('/').Split('/');
			foreach (var route in _Routes)
			{
				var routeSegments = route.Item2.Trim('/').Split('/');
				if (route.Item1 != method || routeSegments.Length != segments.Length)
				{
					continue;
				}
				parameters = new DynamicDictionary();
				int index = 0;
				for (; index < segments.Length; index++)
				{
					if (routeSegments[index].StartsWith("{") && routeSegments[index].EndsWith("}"))
					{
						parameters.Add(routeSegments[index].Trim('{', '}'), segments[index]);
					}
					else if (!String.Equals(routeSegments[index], segments[index], StringComparison.OrdinalIgnoreCase))
					{
						break;
					}
				}
				if (index == segments.Length)
				{
					action = route.Item3;
					return true;
				}
			}
			action = null;
			parameters = null;
			return false;
		}

		public class RouteBuilder
		{
			private readonly string _Method;
			private readonly NancyModule _Module;

			internal RouteBuilder(string method, NancyModule module)
			{
				_Method = method;
				_Module = module;
			}

			public Func<dynamic, dynamic> this[string path]
			{
				set { _Module._Routes.Add(Tuple.Create(_Method, path, value)); }
			}
		}

		public class ViewRenderer
		{
			private readonly NancyModule _Module;

			internal ViewRenderer(NancyModule module)
			{
				_Module = module;
			}

			public Response this[string viewName, object model]
			{
				get { return ViewEngine.Render(viewName, model, _Module.Context); }
			}
		}
	}
}

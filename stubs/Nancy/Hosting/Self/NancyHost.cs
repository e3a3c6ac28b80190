// Stand-in for Nancy.Hosting.Self.NancyHost (Nancy is not served here): an HttpListener at the
// given addresses that serves each request on a pool thread. It finds the program's
// DefaultNancyBootstrapper subclass and the NancyModule subclasses in the loaded assemblies, tries
// the static-content conventions first, then the modules' routes; a route's result that is not a
// Response or a string is sent as JSON (Newtonsoft, camel-cased names).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
using Nancy.Conventions;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Nancy.Hosting.Self
{
	public class NancyHost
	{
		private readonly HttpListener _Listener = new HttpListener();
		private readonly List<Type> _Modules;

		public NancyHost(params Uri[] baseUris)
		{
			foreach (var uri in baseUris)
			{
				_Listener.Prefixes.Add(uri.ToString().TrimEnd('/') + "/");
			}
			RootPath = AppDomain.CurrentDomain.BaseDirectory;
			var types = NancyTypes();
			var bootstrapper = types.FirstOrDefault(x => x.IsSubclassOf(typeof(DefaultNancyBootstrapper)) && !x.IsAbstract) ?? typeof(DefaultNancyBootstrapper);
			// Only the bootstrapper's conventions are taken here. The real NancyHost initialises
			// its bootstrapper, running its startup and container setup, and this stub never does.
			Conventions = ((DefaultNancyBootstrapper)Activator.CreateInstance(bootstrapper)).GetConventions();
			_Modules = types.Where(x => x.IsSubclassOf(typeof(NancyModule)) && !x.IsAbstract).ToList();
		}

		internal NancyConventions Conventions { get; private set; }

		/// <summary>
		/// The program's folder; static content and views are found under it.
		/// </summary>
		internal string RootPath { get; private set; }

		public void Start()
		{
			_Listener.Start();
			new Thread(() =>
			{
				while (_Listener.IsListening)
				{
					HttpListenerContext client;
					try
					{
						client = _Listener.GetContext();
					}
					catch (Exception)
					{
						return;
					}
					ThreadPool.QueueUserWorkItem(x => Serve((HttpListenerContext)x), client);
				}
			}) { IsBackground = true }.Start();
		}

		/// <summary>
		/// The types of the loaded assemblies that use Nancy, and of the assemblies those reference.
		/// </summary>
		private static List<Type> NancyTypes()
		{
			var assemblies = AppDomain.CurrentDomain.GetAssemblies().ToList();
			foreach (var assembly in assemblies.Where(UsesNancy).ToArray())
			{
				foreach (var name in assembly.GetReferencedAssemblies())
				{
					try
					{
						assemblies.Add(Assembly.Load(name));
					}
					catch (Exception)
					{
					}
				}
			}
			var types = new List<Type>();
			foreach (var assembly in assemblies.Distinct().Where(UsesNancy))
			{
				try
				{
					types.AddRange(assembly.GetTypes());
				}
				catch (ReflectionTypeLoadException ex)
				{
					types.AddRange(ex.Types.Where(x => x != null));
				}
			}
			return types;
		}

		private static bool UsesNancy(Assembly assembly)
		{
			return assembly.GetReferencedAssemblies().Any(x => x.Name == "Nancy");
		}

		private void Serve(HttpListenerContext client)
		{
			Response response;
			try
			{
				var body = new MemoryStream();
				client.Request.InputStream.CopyTo(body);
				var query = new DynamicDictionary();
				foreach (string name in client.Request.QueryString)
				{
					if (name != null)
					{
						query.Add(name, client.Request.QueryString[name]);
					}
				}
				var context = new NancyContext
				{
					Host = this,
					Request = new Request
					{
						Method = client.Request.HttpMethod,
						Path = Uri.UnescapeDataString(client.Request.Url.AbsolutePath),
						Query = query,
						Body = body,
						Url = new Url { SiteBase = client.Request.Url.GetLeftPart(UriPartial.Authority) }
					}
				};
				response = Dispatch(context);
			}
			catch (Exception ex)
			{
				response = ex.ToString();
				response.StatusCode = HttpStatusCode.InternalServerError;
				response.ContentType = "text/plain";
			}
			try
			{
				client.Response.StatusCode = (int)response.StatusCode;
				if (response.ContentType != null)
				{
					client.Response.ContentType = response.ContentType;
				}
				foreach (var header in response.Headers)
				{
					client.Response.Headers[header.Key] = header.Value;
				}
				response.Contents(client.Response.OutputStream);
				client.Response.Close();
			}
			catch (Exception)
			{
				client.Response.Abort();
			}
		}

		private Response Dispatch(NancyContext context)
		{
			if (context.Request.Method == "GET")
			{
				foreach (var convention in Conventions.StaticContentsConventions)
				{
					var response = convention(context, RootPath);
					if (response != null)
					{
						return response;
					}
				}
			}
			foreach (var type in _Modules)
			{
				// Modules are built with their parameterless constructor. Real Nancy resolves them
				// from the bootstrapper's container, so a module whose constructor takes
				// dependencies works there but makes Activator throw here.
				var module = (NancyModule)Activator.CreateInstance(type);
				module.Context = context;
				Func<dynamic, dynamic> action;
				DynamicDictionary parameters;
				if (module.TryMatch(context.Request.Method, context.Request.Path, out action, out parameters))
				{
					object result = action(parameters);
					if (result is Response || result is string)
					{
						return result as Response ?? (string)result;
					}
					Response json = JsonConvert.SerializeObject(result, new JsonSerializerSettings { ContractResolver = new CamelCasePropertyNamesContractResolver() });
					json.ContentType = "application/json; charset=utf-8";
					return json;
				}
			}
			// This 404 has an empty body, whereas real Nancy's default status-code handler sends
			// an error page.
			return new Response { StatusCode = HttpStatusCode.NotFound };
		}
	}
}

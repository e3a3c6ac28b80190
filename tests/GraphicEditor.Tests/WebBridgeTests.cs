/*
 * Exercises the editor's web bridge over real HTTP: one self-hosted server is started on a
 * loopback port, CoreAccess calls queue commands, and WebClient requests to monitor, current,
 * notify, the root page and project read the results back. Each monitor test first records the
 * last command id, so it sees only commands queued after that point. All tests share the static
 * host, the command queue and the static MasterModule hooks.
 */
using System;
using System.Diagnostics;
using System.Dynamic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using GraphicEditor.App.ViewModel;
using GraphicEditor.Core;
using Nancy.Hosting.Self;
using Newtonsoft.Json.Linq;
using Xunit;

/// <summary>
/// Disabling parallel runs stops tests from interleaving commands in the shared queue or
/// overwriting hooks that another test has set.
/// </summary>
[CollectionDefinition("WebBridge", DisableParallelization = true)]
public class WebBridgeCollection { }

/// <summary>
/// The web bridge (CoreAccess, MasterModule) served by the Nancy stand-in on a free localhost port,
/// with the program's Bootstrapper. Its Windows paths resolve under Mono with MONO_IOMAP=all.
/// </summary>
[Collection("WebBridge")]
public class WebBridgeTests
{
	/// <summary>
	/// The static initializer runs StartHost once, before any test reads BaseUrl, so every test
	/// talks to the same host.
	/// </summary>
	private static readonly string BaseUrl = StartHost();

	private static string StartHost()
	{
		// Binding port 0 lets the OS choose a free port, which is read and then released so
		// NancyHost can claim it.
		var finder = new TcpListener(IPAddress.Loopback, 0);
		finder.Start();
		var url = String.Format("http://localhost:{0}/", ((IPEndPoint)finder.LocalEndpoint).Port);
		finder.Stop();
		// Referencing these types makes sure their assemblies are loaded before the host starts
		// looking for modules and a bootstrapper.
		GC.KeepAlive(typeof(MasterModule));
		GC.KeepAlive(typeof(GraphicEditor.App.Bootstrapper));
		new NancyHost(new Uri(url)).Start();
		return url;
	}

	private static WebClient Client()
	{
		return new WebClient { Encoding = Encoding.UTF8 };
	}

	private static string Get(string path)
	{
		using (var client = Client())
			return client.DownloadString(BaseUrl + path);
	}

	[Fact]
	public void Monitor_ReturnsQueuedCommandAfterSinceToEveryPoller()
	{
		long since = CoreAccess.GetLastCommandId();
		CoreAccess.RenameTimeline(7, "Intro");

		// If since is 40, the rename becomes id 41 and is the only entry returned. Polling again
		// returns the same command, so reading does not consume it. Polling from 41 finds nothing
		// and answers {}.
		var command = Assert.Single(JArray.Parse(Get("monitor?since=" + since + "&timeout=1000")));
		Assert.Equal(since + 1, (long)command["id"]);
		Assert.Equal("rename", (string)command["method"]);
		Assert.Equal("Intro", (string)command["data"]["name"]);
		Assert.Equal(command.ToString(), Assert.Single(JArray.Parse(Get("monitor?since=" + since + "&timeout=1000"))).ToString());
		Assert.Equal("{}", Get("monitor?since=" + (since + 1) + "&timeout=100"));
	}

	[Fact]
	public void PlayAndStop_ReachThePreviewWithGraphicTimelineAndFrame()
	{
		long since = CoreAccess.GetLastCommandId();
		CoreAccess.Play(3, 9, 25);
		CoreAccess.Stop(3, 9);

		var commands = JArray.Parse(Get("monitor?since=" + since + "&timeout=1000"));
		Assert.Equal(new[] { "play", "stop" }, new[] { (string)commands[0]["method"], (string)commands[1]["method"] });
		Assert.Equal(3, (long)commands[0]["graphicId"]);
		Assert.Equal(9, (long)commands[0]["data"]["id"]);
		Assert.Equal(25, (int)commands[0]["data"]["frame"]);
		Assert.Equal(9, (long)commands[1]["data"]["id"]);
	}

	[Fact]
	public void Monitor_WithNothingQueued_AnswersEmptyAfterTimeout()
	{
		var watch = Stopwatch.StartNew();
		// With nothing after the current id, the server waits out the full timeout before
		// answering {}, hence the elapsed-time check.
		Assert.Equal("{}", Get("monitor?since=" + CoreAccess.GetLastCommandId() + "&timeout=300"));
		Assert.True(watch.ElapsedMilliseconds >= 300);
	}

	[Fact]
	public async Task Monitor_WaitingPoll_GetsCommandQueuedMeanwhile()
	{
		long since = CoreAccess.GetLastCommandId();
		// The poll starts first and Dump is queued 500 ms later, well inside the 5000 ms timeout,
		// so the waiting request must pick up a command that arrived during the wait.
		var poll = Task.Run(() => Get("monitor?since=" + since + "&timeout=5000"));
		await Task.Delay(500);
		CoreAccess.Dump();

		Assert.Equal("dump", (string)JArray.Parse(await poll)[0]["method"]);
	}

	[Fact]
	public void Current_ReturnsSnapshotWithLastCommandId()
	{
		// The static hook is set before Reload. The test expects current to echo the hook's
		// project with camel-cased names, plus the last command id as since.
		MasterModule.GetCurrentProject = () =>
		{
			dynamic current = new ExpandoObject();
			current.project = new { Graphics = new[] { new { Name = "Demo" } } };
			return current;
		};
		CoreAccess.Reload();

		var current = JObject.Parse(Get("current"));
		Assert.Equal("Demo", (string)current["project"]["graphics"][0]["name"]);
		Assert.Equal(CoreAccess.GetLastCommandId(), (long)current["since"]);
	}

	[Fact]
	public void Notify_HandsCommandAndParsedBodyToFeedback()
	{
		string command = null;
		object feedback = null;
		MasterModule.ProcessClientFeedback = (name, options) => { command = name; feedback = options; };

		// The PUT body is JSON, and the assertions expect it to reach the feedback hook as a
		// JObject with ids parsed as numbers.
		using (var client = Client())
			client.UploadString(BaseUrl + "notify/select", "PUT", "{\"graphicId\":3,\"ids\":[5]}");

		Assert.Equal("select", command);
		Assert.Equal(5, (long)((JObject)feedback)["ids"][0]);
	}

	[Fact]
	public void Root_RendersEditorPageWithModelValues()
	{
		var page = Get("");

		// The page must embed the server root, and no @Model placeholder may be left unrendered.
		Assert.Contains("var root = \"" + BaseUrl.TrimEnd('/') + "/\";", page);
		Assert.Matches(new Regex("<title>[^<@]+</title>"), page);
		Assert.DoesNotContain("@Model", page);
	}

	[Fact]
	public void Project_ServesFileFromProjectFolderOnlyInsideIt()
	{
		var folder = Path.Combine(Path.GetTempPath(), "WebBridgeTests-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(Path.Combine(folder, "Show", "img"));
		File.WriteAllText(Path.Combine(folder, "Show", "img", "a.png"), "inside");
		File.WriteAllText(Path.Combine(folder, "secret.txt"), "outside");
		try
		{
			ApplicationState.ProjectFolder = Path.Combine(folder, "Show");

			Assert.Equal("inside", Get("project/img/a.png"));
			// An absolute path outside ProjectFolder must be refused with 404 instead of being
			// read.
			var refused = Assert.Throws<WebException>(() => Get("project/" + Path.Combine(folder, "secret.txt")));
			Assert.Equal(HttpStatusCode.NotFound, ((HttpWebResponse)refused.Response).StatusCode);
		}
		finally
		{
			// The temporary folder is removed even when an assertion fails.
			Directory.Delete(folder, true);
		}
	}
}

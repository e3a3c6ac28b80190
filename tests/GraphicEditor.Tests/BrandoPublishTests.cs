/*
 * Checks a product plug-in's publishing and scene classification against a MySQL test database.
 * CreatePublisher builds the publisher by reflection and polls until its snipes are loaded. Each
 * test then publishes and reads the tables back through Scalar and Snipes, while Execute seeds
 * them. Every helper opens its own connection and binds its values in order as @p0, @p1 and so on.
 * TestProject, TestGraphic and TestObject are fakes that return fixed defaults. Only the graphic
 * list, names and ids can change, which lets a test edit the project between publishes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using Gears;
using MySql.Data.MySqlClient;
using Sybefen.GraphicSDK;
using Sybefen.ProductSDK;
using Xunit;

/// <summary>
/// Brando's publishing of a project's graphics as snipes, against the test database on this
/// machine that .ci/run creates from Sybefen/src/Gears/brando.sql.
/// Brando's ProductManager overrides a member typed with WPF's UserControl and cannot load under
/// Mono, so the publisher is made through the same ProjectPublishModel constructor that its
/// CreatePublisher calls, and its FormatTagName mend is checked by reading.
/// </summary>
public class BrandoPublishTests
{
	/// <summary>
	/// Connection settings shared by Connect and handed to the publisher, so the test and the
	/// publisher read and write the same database.
	/// </summary>
	private static readonly DatabaseInfo Database = new DatabaseInfo
	{
		Server = "localhost",
		Port = 3306,
		Database = "brando_test",
		User = "brando_test",
		Password = "brando_test"
	};

	[Fact]
	public void PublishWritesOneSnipePerGraphicAndReconcilesThemOnTheNextPublish()
	{
		// Clears the tables, deleting snipe_named before the snipe rows it points to by snipeID.
		// It then seeds three channels: B and A live, and Closed marked deleted (@p4 is true).
		Execute("DELETE FROM snipe_named; DELETE FROM snipe; DELETE FROM channel;" +
			"INSERT INTO channel (name, deleted) VALUES (@p0, @p3), (@p1, @p3), (@p2, @p4)", "B", "A", "Closed", false, true);
		TestObject title = new TestObject("^Title", ObjectType.Text);
		TestGraphic gone = new TestGraphic("Gone", new TestObject("^Name", ObjectType.Text), new TestObject("^name", ObjectType.Text));
		TestProject project = new TestProject("Show",
			new TestGraphic("Snipe1", title, new TestObject("^Logo1", ObjectType.Quad), new TestObject("Background", ObjectType.Quad)),
			new TestGraphic("Promo", new TestObject("NextShow", ObjectType.Text), new TestObject("^channel", ObjectType.Text)),
			new TestGraphic("Headline", new TestObject("^Now1", ObjectType.Text)),
			gone);

		IPublisher publisher = CreatePublisher(project);
		// Channels lists only undeleted channels, sorted: they were inserted as B, A, they read as
		// A, B, and Closed is left out.
		Assert.Equal(new[] { "A", "B" }, (IEnumerable<string>)Property(publisher, "Channels"));
		publisher.Publish(null);

		// Each row reads scene, available, nextTags, tagCount, then key:type tags. Only
		// caret-named objects become tags, lower-cased: Snipe1 gets title:text and logo1:logo, and
		// Background gets none. Gone's ^Name and ^name count 2 but store a single name row. Promo
		// and Headline get nextTags 1 and no tag rows.
		Assert.Equal("Gone 1 0 2 name:text|Headline 1 1 0 |Promo 1 1 0 |Snipe1 1 0 2 logo1:logo title:text", Snipes());
		// After a publish, no channel row is left with graphicsNeedUpdating false.
		Assert.Equal("0", Scalar("SELECT COUNT(*) FROM channel WHERE graphicsNeedUpdating = @p0", false));

		// Kept to prove that the second publish updates Snipe1 in place rather than recreating it
		// under a new id.
		string snipeId = Scalar("SELECT id FROM snipe WHERE scene = @p0", "Snipe1");
		// A snipe_named row pointing at Gone's snipe, which the next publish must remove along
		// with the snipe itself.
		Execute("INSERT INTO snipe_named (snipeID) SELECT id FROM snipe WHERE scene = @p0", "Gone");
		project.GraphicList.Remove(gone);
		// Renames a tag object through the same instance the publisher has already seen.
		title.Name = "^Subtitle";
		publisher.Publish(null);

		Assert.Equal("Headline 1 1 0 |Promo 1 1 0 |Snipe1 1 0 2 logo1:logo subtitle:text", Snipes());
		Assert.Equal(snipeId, Scalar("SELECT id FROM snipe WHERE scene = @p0", "Snipe1"));
		// Two tag rows remain, logo1 and subtitle, so the old title row was deleted rather than
		// kept beside the new one.
		Assert.Equal("2", Scalar("SELECT COUNT(*) FROM snipe_tag"));
		Assert.Equal("0", Scalar("SELECT COUNT(*) FROM snipe_named"));

		// A graphic whose name the scene column cannot hold fails the publish, leaving the snipes as they were.
		project.GraphicList.Insert(0, new TestGraphic(new string('L', 256)));
		publisher.Publish(null);
		Assert.Equal("Headline 1 1 0 |Promo 1 1 0 |Snipe1 1 0 2 logo1:logo subtitle:text", Snipes());
	}

	[Fact]
	public void ReadProjectsClassifiesGraphicsByPrefixForEachChannel()
	{
		// One graphic for each kind of scene the classification tells apart by name prefix; Other
		// matches none of them.
		TestProject project = new TestProject("Show",
			new TestGraphic("Bug1", new TestObject("^Countdown", ObjectType.Text), new TestObject("^Score", ObjectType.Text), new TestObject("NextUp", ObjectType.Text)),
			new TestGraphic("L3Name", new TestObject("^Logo", ObjectType.Quad)),
			new TestGraphic("SnipeX"),
			new TestGraphic("NextGame", new TestObject("^next1", ObjectType.Text)),
			new TestGraphic("Bumper1"),
			new TestGraphic("Switcher1", new TestObject("caption1", ObjectType.Text)),
			new TestGraphic("Switcher2", new TestObject("^Caption", ObjectType.Text)),
			new TestGraphic("Rating"),
			new TestGraphic("Other"));

		// Two channels are given. The second comes back shared, with its scene names prefixed by
		// the channel name, as in B:.
		List<Channel> channels = new Gears.Brando(project).ReadProjects(new List<string> { "A", "B" }, project);

		Channel first = channels[0];
		Assert.False(first.shared);
		Bug bug = first.bugScenes.Single();
		Assert.Equal("Bug1", bug.name);
		// ^Countdown sets hasCountdown and NextUp sets hasNextTags. Neither appears among the
		// dynamic tags; only ^Score does, lower-cased to score.
		Assert.True(bug.hasCountdown && bug.hasNextTags);
		Assert.Equal("score", bug.dynamicTags.Single().name);
		// Both L3Name and SnipeX land among the L3 scenes, in project order.
		Assert.Equal(new[] { "L3Name", "SnipeX" }, first.L3Scenes.Select(x => x.name));
		// ^Logo is a quad, so its dynamic tag is not text.
		Assert.False(first.L3Scenes[0].dynamicTags.Single().isText);
		Assert.True(first.nextScenes.Single().hasNextTags);
		Assert.Equal("Bumper1", first.bumperScenes.Single().name);
		// Switcher1's caption1 and Switcher2's ^Caption each count as one caption, with or without
		// the caret.
		Assert.Equal(new[] { 1, 1 }, first.switcherScenes.Select(x => x.captions));
		Assert.Equal("Rating", first.rating);

		// For the second channel only the prefixed names of its L3, bug, switcher and rating
		// scenes are checked.
		Channel second = channels[1];
		Assert.True(second.shared);
		Assert.Equal(new[] { "B:L3Name", "B:SnipeX" }, second.L3Scenes.Select(x => x.name));
		Assert.Equal("B:Bug1", second.bugScenes.Single().name);
		Assert.Equal(new[] { "B:Switcher1", "B:Switcher2" }, second.switcherScenes.Select(x => x.name));
		Assert.Equal("B:Rating", second.rating);
	}

	/// <summary>
	/// Makes the publisher as Brando's CreatePublisher does and waits for its queued load.
	/// </summary>
	private static IPublisher CreatePublisher(IProject project)
	{
		// The type is looked up by name with throwOnError true, so a missing class fails here
		// rather than later with a null.
		Type type = typeof(Gears.Brando).Assembly.GetType("Sybefen.Brando.ViewModel.ProjectPublishModel", true);
		// NonPublic is included in the binding flags, so a constructor that is not public is still
		// found.
		IPublisher publisher = (IPublisher)Activator.CreateInstance(type, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null,
			new object[] { Database, null, project, "Show", "CHAM 1.0" }, null);
		Stopwatch watch = Stopwatch.StartNew();
		// Polls every 20 ms for up to 30 s. On timeout it returns anyway, so a load that never
		// finishes fails the asserts instead of hanging the test.
		while (Property(publisher, "Snipes") == null && watch.Elapsed < TimeSpan.FromSeconds(30))
			Thread.Sleep(20);
		return publisher;
	}

	private static object Property(object target, string name)
	{
		// GetProperty finds only public properties and gives null for an unknown name, which ends
		// in a NullReferenceException here.
		return target.GetType().GetProperty(name).GetValue(target);
	}

	private static string Snipes()
	{
		// Flattens each snipe and its tags into one line, sorts the lines by text and joins them
		// with |. The LEFT JOIN keeps snipes without tags, and IFNULL turns their NULL tag list
		// into '', which CONCAT_WS keeps, giving the trailing space in 'Headline 1 1 0 '.
		return Scalar("SELECT GROUP_CONCAT(line ORDER BY line SEPARATOR '|') FROM (" +
			"SELECT CONCAT_WS(' ', s.scene, s.available, s.nextTags, s.tagCount, IFNULL(GROUP_CONCAT(CONCAT(t.`key`, ':', t.`type`) ORDER BY t.`key` SEPARATOR ' '), '')) AS line " +
			"FROM snipe s LEFT JOIN snipe_tag t ON t.resourceID = s.id GROUP BY s.id) snipes");
	}

	private static string Scalar(string sql, params object[] values)
	{
		// Opens and disposes its own connection. Convert.ToString turns a COUNT result into text
		// such as "0".
		using (MySqlConnection connection = Connect())
			return Convert.ToString(Command(sql, connection, values).ExecuteScalar());
	}

	private static void Execute(string sql, params object[] values)
	{
		using (MySqlConnection connection = Connect())
			Command(sql, connection, values).ExecuteNonQuery();
	}

	private static MySqlCommand Command(string sql, MySqlConnection connection, object[] values)
	{
		MySqlCommand command = new MySqlCommand(sql, connection);
		// Values bind by position: the first value after the SQL is @p0, the next @p1, and so on.
		for (int i = 0; i < values.Length; i++)
			command.Parameters.AddWithValue("@p" + i, values[i]);
		return command;
	}

	private static MySqlConnection Connect()
	{
		MySqlConnection connection = new MySqlConnection(new MySqlConnectionStringBuilder
		{
			Server = Database.Server,
			Port = (uint)Database.Port,
			Database = Database.Database,
			UserID = Database.User,
			Password = Database.Password
		}.ConnectionString);
		connection.Open();
		return connection;
	}

	internal class TestProject : IProject
	{
		public TestProject(string name, params TestGraphic[] graphics)
		{
			Name = name;
			GraphicList = graphics.ToList<IGraphic>();
		}

		/// <summary>
		/// A mutable list, so tests can add or remove graphics. Graphics returns this same list, so
		/// a publisher already holding the project sees the change.
		/// </summary>
		public List<IGraphic> GraphicList { get; }
		public string Name { get; }
		public IEnumerable<IGraphic> Graphics => GraphicList;
		public int Width => 1920;
		public int Height => 1080;
		public int Zoom => 100;
		public long NextObjectId { get; set; }
		public IEnumerable<IFont> Fonts => Enumerable.Empty<IFont>();
		public IEnumerable<IMaterial> Materials => Enumerable.Empty<IMaterial>();
		public IFontFolder RootFontFolder => null;
		public IMaterialFolder RootMaterialFolder => null;
		public IFont DefaultFont => null;
		public IGraphic SelectedGraphic => null;
		public IFont SelectedFont => null;
		public IMaterial SelectedMaterial => null;
	}

	internal class TestGraphic : IGraphic
	{
		public TestGraphic(string name, params TestObject[] objects)
		{
			Name = name;
			Objects = objects;
		}

		public string Name { get; }
		public IEnumerable<IBaseObject> Objects { get; }
		public IProject Project => null;
		public long Id { get; set; }
		public long NextObjectId { get; set; }
		public int X => 0;
		public int Y => 0;
		public int Z => 0;
		public int Width => 0;
		public int Height => 0;
		public string Zone => null;
		public bool Visible => true;
		public bool Locked => false;
		public int DataCount => 0;
		public int PopCount => 0;
		public bool IsAsset => false;
		public bool IsCrawl => false;
		public double CrawlSpeed => 0;
		public bool IsCrawlBackground => false;
		public IEnumerable<ITimeline> Timelines => Enumerable.Empty<ITimeline>();
	}

	internal class TestObject : IBaseObject
	{
		public TestObject(string name, ObjectType type)
		{
			Name = name;
			Type = type;
		}

		/// <summary>
		/// Settable so a test can rename an object after handing it to the publisher.
		/// </summary>
		public string Name { get; set; }
		public ObjectType Type { get; }
		public IGraphic Graphic => null;
		public IBaseObject Parent => null;
		public long Id { get; set; }
		public bool Visible => true;
		public bool Locked => false;
		public double Alpha => 1;
		public double X => 0;
		public double Y => 0;
		public double Z => 0;
		public double RotationZ => 0;
		public double ScaleX => 1;
		public double ScaleY => 1;
		public string MaskFile => null;
		public double? MaskRectWidth => null;
		public double? MaskRectHeight => null;
		public bool SkipLastCrawlItem => false;
	}
}

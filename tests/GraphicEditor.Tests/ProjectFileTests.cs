/*
 * Round-trips project XML through GraphicManager's static load and save, and checks its helpers
 * for default ids and names. Each test gets a fresh temporary folder from the constructor, which
 * xUnit disposes after the test, and WriteFile puts files there. The fakes from BrandoPublishTests
 * come in through using static. Serialize produces the same serialization SaveProject writes, so
 * the saved text can be compared exactly.
 */
using System;
using System.IO;
using System.Linq;
using BLSoft;
using Sybefen.GraphicSDK;
using Sybefen.GraphicSDK.Serialization;
using Xunit;
using static BrandoPublishTests;

/// <summary>
/// Project files read and written through GraphicManager, and its default ids and names.
/// </summary>
public class ProjectFileTests : IDisposable
{
	// A project in the format SaveProject writes, with the elements left out that hold defaults.
	private const string ProjectXml = @"<?xml version=""1.0"" encoding=""utf-8""?>
<Project xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"" nextObjectId=""1010"" selectedGraphic=""1001"" selectedFont=""1003"" selectedMaterial=""1004"">
  <Width>1920</Width>
  <Height>1080</Height>
  <Graphics>
    <Graphic>
      <Id>1001</Id>
      <NextObjectId>1006</NextObjectId>
      <Name>Lower Third</Name>
      <Objects>
        <BaseObject xsi:type=""TextObject"">
          <Id>1001</Id>
          <ParentId>1000</ParentId>
          <Name>Title1</Name>
          <Position X=""10"" Y=""20"" Z=""0"" />
          <Text>Hello</Text>
          <FontId>1003</FontId>
        </BaseObject>
        <BaseObject>
          <Id>1000</Id>
          <Name>Group1</Name>
        </BaseObject>
        <BaseObject xsi:type=""QuadObject"">
          <Id>1002</Id>
          <Name>Quad1</Name>
          <MaterialId>1004</MaterialId>
        </BaseObject>
        <BaseObject xsi:type=""EmbeddedObject"">
          <Id>1003</Id>
          <Name>Embedded1</Name>
          <Location>http://localhost/page</Location>
        </BaseObject>
      </Objects>
      <Timelines>
        <Timeline>
          <Id>1004</Id>
          <Name>In</Name>
          <Animations>
            <Animation>
              <Id>1005</Id>
              <AnimatedObjects>
                <AnimatedObject>
                  <ObjectId>1001</ObjectId>
                  <AnimatedChannels>
                    <AnimatedChannel>
                      <IsEnabled>true</IsEnabled>
                      <Channel>IsVisible</Channel>
                      <KeyFrames><KeyFrame><Time>0.5</Time><Value>1</Value></KeyFrame></KeyFrames>
                    </AnimatedChannel>
                  </AnimatedChannels>
                </AnimatedObject>
              </AnimatedObjects>
            </Animation>
          </Animations>
        </Timeline>
      </Timelines>
    </Graphic>
  </Graphics>
  <RootFontFolder>
    <Id>1002</Id>
    <Name>Home</Name>
    <FontFolders>
      <FontFolder>
        <Id>1006</Id>
        <Name>Titles</Name>
        <Fonts>
          <Font><Id>1003</Id><Name>Font1</Name><FontFamily>Arial</FontFamily><Face><Enabled>true</Enabled><Color>#FFE5E5E5</Color></Face></Font>
        </Fonts>
      </FontFolder>
    </FontFolders>
  </RootFontFolder>
  <RootMaterialFolder>
    <Id>1007</Id>
    <Name>Resources</Name>
    <Materials>
      <Material><Id>1004</Id><Name>Material1</Name><Filename>logo.png</Filename></Material>
    </Materials>
  </RootMaterialFolder>
</Project>";

	/// <summary>
	/// A new GUID per test instance, and xUnit builds one instance per test, so tests never share
	/// files.
	/// </summary>
	private readonly string Folder = Path.Combine(Path.GetTempPath(), "ProjectFileTests-" + Guid.NewGuid().ToString("N"));

	public ProjectFileTests()
	{
		Directory.CreateDirectory(Folder);
	}

	public void Dispose()
	{
		// Deletes recursively, since the save test creates a subfolder.
		Directory.Delete(Folder, true);
	}

	private string WriteFile(string name, string text)
	{
		var path = Path.Combine(Folder, name);
		File.WriteAllText(path, text);
		return path;
	}

	[Fact]
	public void LoadProject_ReadsGraphicsObjectsFontsMaterialsAndTimelines()
	{
		var project = GraphicManager.LoadProject(WriteFile("Show.xml", ProjectXml));

		// The root attributes nextObjectId, selectedGraphic, selectedFont and selectedMaterial map
		// onto these four properties.
		Assert.Equal(new long[] { 1010, 1001, 1003, 1004 }, new[] { project.NextObjectId, project.SelectedGraphic, project.SelectedFont, project.SelectedMaterial });
		Assert.Equal(1920, project.Width);

		var graphic = Assert.Single(project.Graphics);
		Assert.Equal("Lower Third", graphic.Name);
		// Objects keep file order even though Title1 names Group1 as its parent before Group1
		// appears. A BaseObject with no xsi:type reads as a group.
		Assert.Equal(new[] { ObjectType.Text, ObjectType.Group, ObjectType.Quad, ObjectType.Embedded }, graphic.Objects.Select(x => x.Type).ToArray());
		var text = Assert.IsType<TextObject>(graphic.Objects[0]);
		Assert.Equal(1000, text.ParentId);
		// Group1 has no ParentId element, so it loads as 0.
		Assert.Equal(0, graphic.Objects[1].ParentId);
		Assert.Equal("Hello", text.Text);
		Assert.Equal(1003, text.FontId);
		Assert.Equal(20, text.Position.Y);
		Assert.Equal(1004, Assert.IsType<QuadObject>(graphic.Objects[2]).MaterialId);
		Assert.Equal("http://localhost/page", Assert.IsType<EmbeddedObject>(graphic.Objects[3]).Location);

		var animatedObject = Assert.Single(Assert.Single(Assert.Single(graphic.Timelines).Animations).AnimatedObjects);
		Assert.Equal(1001, animatedObject.ObjectId);
		var channel = Assert.Single(animatedObject.AnimatedChannels);
		Assert.Equal(AnimationChannel.IsVisible, channel.Channel);
		Assert.Equal(0.5, Assert.Single(channel.KeyFrames).Time);

		var font = Assert.Single(Assert.Single(project.RootFontFolder.FontFolders).Fonts);
		Assert.Equal("Arial", font.FontFamily);
		Assert.Equal("#FFE5E5E5", font.Face.Color);
		// The font gives only a Face, so Edge stays null rather than becoming a default instance.
		Assert.Null(font.Edge);
		Assert.Equal("logo.png", Assert.Single(project.RootMaterialFolder.Materials).Filename);
	}

	[Fact]
	public void LoadProject_MissingOrForeignFile_GivesNull()
	{
		// A missing file, a file that is not XML, and XML with another root element each give null
		// instead of throwing.
		Assert.Null(GraphicManager.LoadProject(Path.Combine(Folder, "Missing.xml")));
		Assert.Null(GraphicManager.LoadProject(WriteFile("Notes.xml", "not a project")));
		Assert.Null(GraphicManager.LoadProject(WriteFile("Settings.xml", "<?xml version=\"1.0\"?><Settings><Port>51000</Port></Settings>")));
	}

	/// <summary>
	/// The editor's DetermineSaveState compares the saved file with the same serialization, token by
	/// token between spaces, and ignores a change of nextObjectId alone.
	/// </summary>
	[Fact]
	public void SaveProject_WritesWhatTheEditorComparesInFoldersItCreates()
	{
		var project = new TestProject("Show", new TestGraphic("Lower Third", new TestObject("Title1", ObjectType.Text))) { NextObjectId = 1010 };
		// The Show subfolder does not exist yet, so SaveProject must create it.
		var filename = Path.Combine(Folder, "Show", "Show.xml");

		Assert.True(GraphicManager.SaveProject(project, filename));
		var before = File.ReadAllText(filename);
		// The saved text equals Serialize's output character for character.
		Assert.Equal(Serialize(project), before);

		project.NextObjectId = 1011;
		// Splits both texts at spaces and keeps the new token wherever they differ. Zip stops at
		// the shorter sequence, but 1010 and 1011 have the same length, so the token counts match.
		var changed = before.Split(' ').Zip(Serialize(project).Split(' '), (x, y) => x == y ? null : y).Where(x => x != null);
		Assert.Equal(new[] { "nextObjectId=\"1011\"" }, changed);
		// The saved file loads back with the same object.
		Assert.Equal("Title1", GraphicManager.LoadProject(filename).Graphics.Single().Objects.Single().Name);
	}

	private static string Serialize(IProject project)
	{
		using (var stream = new MemoryStream())
		{
			XmlHelper.SerializeToStream(new Project(project), stream, true);
			// Rewinds after writing; otherwise ReadToEnd would start at the end and return an
			// empty string.
			stream.Position = 0;
			return new StreamReader(stream).ReadToEnd();
		}
	}

	[Fact]
	public void DefaultIdsAndNames_SkipWhatTheirArgumentHolds()
	{
		// Ids 1000 and 1001 are held by the objects, and 1001 also by the graphic. The names
		// Graphic1, Graphic3, Text1 and Text2 are taken.
		var graphic = new TestGraphic("Graphic1",
			new TestObject("Text1", ObjectType.Text) { Id = 1000 },
			new TestObject("Text2", ObjectType.Text) { Id = 1001 }) { Id = 1001, NextObjectId = 1000 };
		var project = new TestProject("Show", graphic, new TestGraphic("Graphic3")) { NextObjectId = 1001 };

		// The project counter 1001 is already held, so the result is 1002, and the counter moves
		// past it to 1003.
		Assert.Equal(1002, GraphicManager.GetDefaultObjectId(project));
		Assert.Equal(1003, project.NextObjectId);
		// The graphic's counter starts at 1000, but 1000 and 1001 are held by its objects, so 1002
		// is returned.
		Assert.Equal(1002, GraphicManager.GetDefaultObjectId(graphic));
		// The lowest free number wins: Graphic2 fills the gap between Graphic1 and Graphic3.
		Assert.Equal("Graphic2", GraphicManager.GetDefaultGraphicName(project));
		// Text1 and Text2 exist, so the next default name is Text3.
		Assert.Equal("Text3", GraphicManager.GetDefaultTextName(graphic));
	}
}

/*
 * Round-trips a story with one resource through the VS4J and enciphered VS4C saves of Loader. It
 * builds VS4X and broken packages by hand with PackageWriter, and checks that Resource.Load reads
 * a single file. Stories are compared by the JSON text of their ToHash dictionaries.
 */
using System.IO;
using System.Text;
using Cyvanor;
using Melvemex;
using Xunit;

public class PackageTests {
  static readonly byte[] Png = { 0x89, 0x50, 0x4e, 0x47, 0x00, 0xff };

  static VStory4 StoryWithResource() {
    var story = PlayerTests.Story();
    story.Resources.Add("bg.png", new Resource { Name = "bg.png", Ext = "png", Data = Png });
    return story;
  }

  static void AssertSameStory(VStory4 expected, VStory4 actual) {
    // Units have no equality of their own, so the trees are compared as serialized ToHash output.
    Assert.Equal(Util.MiniJson.Serialize(expected.ToHash()), Util.MiniJson.Serialize(actual.ToHash()));
    var res = Assert.Single(actual.Resources).Value;
    Assert.Equal(("bg.png", "png"), (res.Name, res.Ext));
    Assert.Equal(Png, res.Data);
  }

  /// <summary>
  /// Writes the header and then each entry in order; with no entries only the 4 header bytes are
  /// written.
  /// </summary>
  static byte[] Package(string header, params (string name, string content)[] entries) {
    var memory = new MemoryStream();
    var writer = new PackageWriter(memory);
    writer.PushHeader(header);
    foreach(var (name, content) in entries)
      writer.Push(name, content);
    return memory.ToArray();
  }

  [Fact]
  public void Vs4jRoundTrips() {
    var story = StoryWithResource();
    var path = Path.GetTempFileName();
    new Loader(story).SaveVs4j(path);
    var loader = new Loader();
    AssertSameStory(story, loader.TryLoad(path));
    Assert.Equal(Loader.HeaderType.JSON, loader.Header);

    // A read-only file loads too; root is refused writing only to an immutable file.
    void Chattr(string flag) {
      if(System.Environment.UserName == "root")
        System.Diagnostics.Process.Start("chattr", new[] { flag, path }).WaitForExit();
    }
    File.SetUnixFileMode(path, UnixFileMode.UserRead);
    Chattr("+i");
    try {
      Assert.NotNull(new Loader().TryLoad(path));
    }
    finally {
      // The immutable flag is removed in finally, even if the load fails.
      Chattr("-i");
    }
  }

  [Fact]
  public void Vs4cRoundTripsEnciphered() {
    var story = StoryWithResource();
    var path = Path.GetTempFileName();
    new Loader(story).SaveVs4c(path);
    var bytes = File.ReadAllBytes(path);
    Assert.Equal("VS4C", Encoding.ASCII.GetString(bytes, 0, 4));
    // No unit type name shows in the raw bytes, so the index is not stored as plain text.
    Assert.DoesNotContain("ArticlePiece", Encoding.ASCII.GetString(bytes));
    AssertSameStory(story, new Loader().TryLoad(bytes));
  }

  [Fact]
  public void Vs4xLoadsItsXmlIndex() {
    // Attribute names are lower case because Unit.Parse looks properties up by lower-cased name;
    // "BASE_C" becomes an enum and "2" an int through that parse.
    var xml = @"<story title=""X""><Sheet number=""1""><ArticleBlock>
      <ArticlePiece label=""a""><ArticleImage name=""bg.png""><ActFix far=""BASE_C""/></ArticleImage></ArticlePiece>
      <ArticlePiece label=""b""><ArticleSelector><ArticleChoice text=""go"" tosheet=""2""/></ArticleSelector></ArticlePiece>
      </ArticleBlock></Sheet></story>";
    var loader = new Loader();
    // The "bg.png" entry's content "png" becomes that resource's bytes.
    var story = loader.TryLoad(new MemoryStream(Package("VS4X", ("index.xml", xml), ("bg.png", "png"))));
    Assert.Equal(Loader.HeaderType.XML, loader.Header);
    Assert.Equal("X", story.Title);
    Assert.Equal("png", Encoding.UTF8.GetString(story.Resources["bg.png"].Data));
    var image = story.Sheets[1].Search<ArticleImage>();
    Assert.Equal(("bg.png", FarType.BASE_C), (image.Name, image.Search<ActFix>().Far));
    Assert.Equal(2, story.Sheets[1].Search<ArticleChoice>().ToSheet);
  }

  [Fact]
  public void ResourceLoadReadsOneFile() {
    var path = Path.Combine(Path.GetTempPath(), "cyvanor-test.wav");
    File.WriteAllBytes(path, Png);
    var res = Resource.Load(path);
    Assert.Equal(("cyvanor-test.wav", "wav"), (res.Name, res.Ext));
    Assert.Equal(Png, res.Data);

    // A missing file gives null and leaves a "Resource.Load()" message in the log.
    Assert.Null(Resource.Load(path + ".missing"));
    Assert.Contains("Resource.Load()", Log.Singleton().Error);
  }

  [Fact]
  public void BrokenPackagesGiveNull() {
    var index = Util.MiniJson.Serialize(PlayerTests.Story().ToHash());
    var loader = new Loader();
    // A valid package loads first, so each null below comes from its one change: an unknown
    // header, no entries, or two resources with the same name.
    Assert.NotNull(loader.TryLoad(Package("VS4J", ("index.json", index))));

    Assert.Null(loader.TryLoad(Package("ABCD", ("index.json", index))));
    // A failed load clears Story even after an earlier success.
    Assert.Null(loader.Story);
    Assert.Null(loader.TryLoad(Package("VS4J")));
    Assert.Null(loader.TryLoad(Package("VS4J", ("index.json", index), ("a.png", "1"), ("a.png", "2"))));
    Assert.Contains("Loader.Load()", Log.Singleton().Error);
  }
}

/*
 * Builds stories from an inline JSON text and checks, step by step, what a Player shows while it
 * plays them. Story parses the text through MiniJson into a VStory4. Start then registers two
 * speaker names, sets the user's first and last name and loads the story into a new Player. The
 * tests drive Next, Back, SelectChoice, JumpToLabel and JumpToSheet, and compare text, images,
 * sounds, pointer, status and history with values traced by hand from the JSON. Other tests cover
 * parse failures, turning a story back into a dictionary, and pruning resources.
 */
using System.Collections.Generic;
using Cyvanor;
using Melvemex;
using Util;
using Xunit;

// Log is one singleton that several tests read.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test builds its own story and player from Json or from an edited copy of it.
/// </summary>
public class PlayerTests {
  // Sheet 1 shows every kind of unit, then a choice; sheet 2 ends with an END jump.
  // Enums and numbers come both as names and as numbers or strings.
  internal const string Json = @"{""title"": ""T"", ""sheets"": [
    {""type"": ""Sheet"", ""number"": 1, ""units"": [{""type"": ""ArticleBlock"", ""label"": ""p"", ""units"": [
      {""type"": ""ArticleImage"", ""name"": ""bg.png"", ""units"": [{""type"": ""ActFix"", ""far"": 0}]},
      {""type"": ""ArticleSound"", ""name"": ""main.wav""},
      {""type"": ""ArticlePiece"", ""label"": ""a"", ""units"": [
        {""type"": ""ArticleText"", ""speaker"": ""[0]"", ""message"": ""Hi [USER_FIRST_NAME] [USER_LAST_NAME]""},
        {""type"": ""ArticleImage"", ""name"": ""face.png"", ""units"": [{""type"": ""ActFix"", ""far"": ""BASE_C""}]},
        {""type"": ""ArticleImage"", ""name"": ""rain.png"", ""units"": [{""type"": ""ActParticles""}]},
        {""type"": ""ArticleSound"", ""name"": ""sub.wav"", ""units"": [{""type"": ""ActFar"", ""far"": ""FRONT""}]},
        {""type"": ""ArticleCamera""}, {""type"": ""ArticleMovie"", ""name"": ""mv.mp4""}]},
      {""type"": ""ArticlePiece"", ""label"": ""b"", ""units"": [{""type"": ""ArticleText"", ""speaker"": ""[1]"", ""message"": ""B""}]},
      {""type"": ""ArticlePiece"", ""label"": ""c"", ""units"": [{""type"": ""ArticleSelector"", ""units"": [
        {""type"": ""ArticleChoice"", ""text"": ""X"", ""tosheet"": ""2"", ""tolabel"": ""x"", ""tonextsheet"": 4},
        {""type"": ""ArticleChoice"", ""text"": ""Y"", ""tosheet"": 2, ""tolabel"": ""y""}]}]}]}]},
    {""type"": ""Sheet"", ""number"": 2, ""units"": [{""type"": ""ArticleBlock"", ""units"": [
      {""type"": ""ArticlePiece"", ""label"": ""x"", ""units"": [{""type"": ""ArticleText"", ""message"": ""X""}]},
      {""type"": ""ArticlePiece"", ""label"": ""end"", ""units"": [{""type"": ""ArticleText"", ""message"": ""E""},
        {""type"": ""ActJump"", ""switch"": ""END""}]},
      {""type"": ""ArticlePiece"", ""label"": ""y"", ""units"": [{""type"": ""ArticleText"", ""message"": ""Y""}]}]}]},
    {""type"": ""Sheet"", ""number"": 3, ""units"": [{""type"": ""ArticleBlock"", ""units"": [
      {""type"": ""ArticlePiece"", ""label"": ""three"", ""units"": [{""type"": ""ArticleText"", ""message"": ""3""}]}]}]},
    {""type"": ""Sheet"", ""number"": 4, ""units"": [{""type"": ""ArticleBlock"", ""units"": [
      {""type"": ""ArticlePiece"", ""label"": ""four"", ""units"": [{""type"": ""ArticleText"", ""message"": ""4""}]}]}]}]}";

  /// <summary>
  /// The MiniJson result is cast to a dictionary, so the text must have an object at its top.
  /// Callers pass edited copies of Json to move choice targets or to insert an unknown unit type.
  /// </summary>
  internal static VStory4 Story(string json = Json) {
    return VStory4.Parse((Dictionary<string, object>)MiniJson.Deserialize(json));
  }

  static Player Start(VStory4 story) {
    // The speaker fields "[0]" and "[1]" in the JSON resolve against this list, giving Ann and
    // Bob; it is filled after parsing and before Load.
    story.SpeakerNames.AddRange(new[] { "Ann", "Bob" });
    var player = new Player();
    // These names replace [USER_FIRST_NAME] and [USER_LAST_NAME], so "Hi [USER_FIRST_NAME]
    // [USER_LAST_NAME]" is shown as "Hi Ken Sato".
    player.SetConfig(new GameConfig { UserFirstName = "Ken", UserLastName = "Sato" });
    // Load must succeed, and afterwards the player stands on the first text, in piece a of sheet
    // 1.
    Assert.True(player.Load(story));
    return player;
  }

  [Fact]
  public void PlaysPiecesInOrderAcrossSheetsToTheEnd() {
    var player = Start(Story());
    var first = player.CurrentText;
    Assert.StartsWith("1.a[0/1]", player.CurrentPointerString);
    Assert.Equal(("Ann", "Hi Ken Sato"), (first.Speaker, first.Message));
    // The far of bg.png is given as the number 0 and the far of face.png as the name BASE_C; both
    // place the image in CurrentImages at that far's index.
    Assert.Equal("bg.png", player.CurrentImages[(int)FarType.BACKGROUND].Name);
    Assert.Equal("face.png", player.CurrentImages[(int)FarType.BASE_C].Name);
    // ActParticles routes rain.png to ParticlesImage, and ActFar FRONT routes sub.wav to the sub
    // BGM slot, while main.wav has no units and takes the main slot.
    Assert.Equal("rain.png", player.ParticlesImage.Name);
    Assert.Equal("main.wav", player.BgmMainSound.Name);
    Assert.Equal("sub.wav", player.BgmSubSound.Name);
    Assert.NotNull(player.CurrentCamera);
    Assert.Equal("mv.mp4", player.CurrentMovie.Name);

    // Moving to piece b clears the BASE_C image that piece a set, and NeedToClean stays false for
    // a step within the same sheet.
    Assert.True(player.Next());
    Assert.Equal("Bob", player.CurrentText.Speaker);
    Assert.Null(player.CurrentImages[(int)FarType.BASE_C]);
    Assert.False(player.NeedToClean);

    // Back shows copies of the text and images, without sounds.
    Assert.True(player.Back());
    // Back sets NeedToClean even though the sheet has not changed.
    Assert.True(player.NeedToClean);
    Assert.NotSame(first, player.CurrentText);
    Assert.Equal("Hi Ken Sato", player.CurrentText.Message);
    Assert.Equal("face.png", player.CurrentImages[(int)FarType.BASE_C].Name);
    Assert.Null(player.BgmMainSound);

    // Two steps lead through b to c, whose selector holds two choices; Next returns false while
    // the selector waits for an answer.
    Assert.True(player.Next());
    Assert.True(player.Next());
    Assert.Equal(2, player.CurrentSelector.Units.Count);
    Assert.False(player.Next());
    // Choice 1 targets y on sheet 2; y is the last piece of that sheet and has no jump, so the
    // next step opens sheet 3.
    player.SelectChoice(1);
    Assert.Equal("Y", player.CurrentText.Message);
    Assert.True(player.Next());
    Assert.Equal("3", player.CurrentText.Message);
    // A new sheet tells the view to clean.
    Assert.True(player.NeedToClean);
    Assert.True(player.Next());
    Assert.Equal("4", player.CurrentText.Message);
    Assert.False(player.Next());
    Assert.Equal(Player.StatusType.Finished, player.Status);
    // History holds one entry per text shown, with speaker and message joined by a newline, and a
    // text without a speaker starts with an empty line. The texts shown again by Back are not
    // added twice.
    Assert.Equal(new[] { "Ann\nHi Ken Sato", "Bob\nB", "\nY", "\n3", "\n4" },
      player.History.ConvertAll(h => h.Replace(System.Environment.NewLine, "\n")));
  }

  [Fact]
  public void ChoiceJumpsAndSetsWhereTheEndJumpLeads() {
    var player = Start(Story());
    // Goes straight to piece c, whose only unit is the selector.
    player.JumpToLabel(new ActJump { ToSheet = 1, ToLabel = "c" });
    Assert.NotNull(player.CurrentSelector);

    // Choice 0 gives tosheet as the string "2", and this works like the number used by choice 1.
    player.SelectChoice(0);
    Assert.StartsWith("2.x", player.CurrentPointerString);
    Assert.Equal("1", player.Choiced["1"]);
    // The piece before holds a choice, so there is no way back.
    Assert.False(player.Back());

    // The END jump leads to ToNextSheet (4), not to sheet 3.
    Assert.True(player.Next());
    Assert.StartsWith("4.four", player.CurrentPointerString);

    // Starts sheet 3 at its first piece, whatever the current position.
    player.JumpToSheet(3);
    Assert.Equal("3", player.CurrentText.Message);
  }

  [Fact]
  public void ChoiceLeadingToAnotherChoiceOrToAnEndWaitsOrKeepsItInHistory() {
    // In this copy, choice 1 leads back to piece c itself, and choice 0 leads to piece end instead
    // of x.
    var player = Start(Story(Json
      .Replace(@"""tosheet"": 2, ""tolabel"": ""y""", @"""tosheet"": 1, ""tolabel"": ""c""")
      .Replace(@"""tolabel"": ""x""", @"""tolabel"": ""end""")));
    player.JumpToLabel(new ActJump { ToSheet = 1, ToLabel = "c" });
    player.SelectChoice(1);
    // The player lands on the same selector again and waits for a new answer.
    Assert.StartsWith("1.c", player.CurrentPointerString);
    Assert.NotNull(player.CurrentSelector);
    Assert.False(player.Next());

    // The chosen piece ends its sheet with a jump, and both pieces stay in the history.
    player.SelectChoice(0);
    Assert.Equal("3", player.CurrentText.Message);
    // History gains E from the chosen piece and then 3; returning to c adds nothing, since c holds
    // no text.
    Assert.Equal(new[] { "Ann\nHi Ken Sato", "\nE", "\n3" },
      player.History.ConvertAll(h => h.Replace(System.Environment.NewLine, "\n")));
  }

  [Fact]
  public void ChoiceOutOfRangeSetsError() {
    var player = Start(Story());
    player.JumpToLabel(new ActJump { ToSheet = 1, ToLabel = "c" });
    // Index 5 is beyond the two choices. Status becomes Error, the shared log names the method,
    // and Next then refuses to move.
    player.SelectChoice(5);
    Assert.Equal(Player.StatusType.Error, player.Status);
    Assert.Contains("Player.SelectChoice()", Log.Singleton().Error);
    Assert.False(player.Next());
  }

  [Fact]
  public void StoryRoundTripsThroughItsHash() {
    var story = Story();
    // The serialized hash is compared after reparsing both from the dictionary and from the JSON
    // text, so Parse and ToHash must keep every field they handle.
    var hash = MiniJson.Serialize(story.ToHash());
    Assert.Equal(hash, MiniJson.Serialize(VStory4.Parse(story.ToHash()).ToHash()));
    Assert.Equal(hash, MiniJson.Serialize(VStory4.Parse((Dictionary<string, object>)MiniJson.Deserialize(hash)).ToHash()));

    var added = new VStory4 { Title = "A" };
    // Sheets created with no number get the keys 1 and 2, in the order they are added.
    added.AddSheet(new Sheet());
    added.AddSheet(new Sheet());
    Assert.Equal(new[] { 1, 2 }, added.Sheets.Keys);
  }

  [Fact]
  public void StoryWithoutTitleOrSheetsOrWithUnknownUnitIsNull() {
    // Parse returns null when the title is missing, when the sheets are missing, or when a unit
    // has an unknown type, here Loader in place of ArticleCamera.
    Assert.Null(VStory4.Parse(new Dictionary<string, object> { { "sheets", new List<object>() } }));
    Assert.Null(VStory4.Parse(new Dictionary<string, object> { { "title", "T" } }));
    Assert.Null(Story(Json.Replace("ArticleCamera", "Loader")));
  }

  [Fact]
  public void GarbageCollectionKeepsOnlyImageResources() {
    var story = Story();
    // Of these names, only bg.png is named by an image unit. main.wav is used by a sound unit yet
    // is dropped as well, and unused.png is named by no unit at all.
    foreach(var name in new[] { "bg.png", "main.wav", "unused.png" })
      story.Resources.Add(name, new Resource { Name = name });
    story.GarbageCollectResources();
    Assert.Equal(new[] { "bg.png" }, story.Resources.Keys);
  }
}

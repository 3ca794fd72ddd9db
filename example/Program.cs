// The host's part, as the game's scenes do it: loads a story package or a JSON index and plays it
// from typed commands, one a line.
// Usage: FILE [RESOURCE...] [--name FIRST LAST]
using System;
using System.Collections.Generic;
using System.IO;
using Cyvanor;
using Melvemex;
using Util;

var files = new List<string>(args);
var config = new GameConfig { TempDir = Path.Combine(Path.GetTempPath(), "cyvanor-movies") };
var nameAt = files.IndexOf("--name");
// Both names must follow the flag, so with "a.vs4j --name Ann Lee" nameAt is 1, 1 + 2 < 4 holds,
// and indexes 1 to 3 are removed, leaving only "a.vs4j"; a flag with fewer than two words after it
// stays in the list and is read as a file or resource.
if(nameAt >= 0 && nameAt + 2 < files.Count) {
  config.UserFirstName = files[nameAt + 1];
  config.UserLastName = files[nameAt + 2];
  files.RemoveRange(nameAt, 3);
}
// Exit code 2 marks bad usage, while 1 marks a story that failed to load.
if(files.Count == 0) {
  Console.WriteLine("usage: FILE [RESOURCE...] [--name FIRST LAST]");
  return 2;
}

// A path ending in ".json" is read as a bare index, with no resources; any other path goes through
// Loader.TryLoad.
var story = files[0].EndsWith(".json") ?
  VStory4.Parse(MiniJson.Deserialize(File.ReadAllText(files[0])) as Dictionary<string, object>) :
  new Loader().TryLoad(files[0]);
if(story == null) {
  // The loader's messages gather in the log's Error text, so it tells why the load gave null.
  Console.WriteLine("Cannot load " + files[0] + ": " + Log.Singleton().Error);
  return 1;
}
// The remaining arguments are loose resource files, an empty range when only the story was given;
// a resource whose name is already in the story replaces the earlier one, and a file that fails to
// load is skipped.
foreach(var path in files.GetRange(1, files.Count - 1)) {
  var res = Resource.Load(path);
  if(res != null)
    story.Resources[res.Name] = res;
}

VLRemarketingPlugin.ReportAppStart();
var movies = new MovieDownload();
movies.SetConfig(config);
movies.Initialize();
var player = new Player();
player.SetConfig(config);
player.Load(story);
// How much of the log's Error text has already been printed, so that Show prints only what is new.
var errors = 0;
Show();

string line;
while((line = Console.ReadLine()) != null) {
  // An empty or blank line has no words and counts as "next".
  var words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
  var command = words.Length == 0 ? "next" : words[0];
  if(command == "quit")
    break;
  // A missing argument (words[1]) or a bad number throws here; the message is printed and the loop
  // goes on.
  try {
    switch(command) {
      case "next": player.Next(); break;
      case "back": player.Back(); break;
      // Choices are shown and typed from 1, so "choose 1" selects index 0.
      case "choose": player.SelectChoice(int.Parse(words[1]) - 1); break;
      case "jump":
        player.JumpToLabel(new ActJump { ToSheet = int.Parse(words[1]), ToLabel = words.Length > 2 ? words[2] : null });
        break;
      case "history": Console.WriteLine(string.Join(Environment.NewLine, player.History)); break;
      case "choices":
        foreach(var choice in player.Choiced)
          Console.WriteLine("sheet " + choice.Key + ": choice " + choice.Value);
        break;
      case "gc":
        story.GarbageCollectResources();
        Console.WriteLine("resources: " + string.Join(", ", story.Resources.Keys));
        break;
      case "save":
        var loader = new Loader(story);
        var ext = Path.GetExtension(words[1]);
        // The extension picks the format; any other extension, or none, is saved as VS4J.
        if(ext == ".vs4c") loader.SaveVs4c(words[1]);
        else if(ext == ".vs4x") loader.SaveVs4x(words[1]);
        else loader.SaveVs4j(words[1]);
        break;
      case "movie": movies.Download(words[1]); break;
      case "tag":
        if(words[1] == "name") VLRemarketingPlugin.ReportNameRegister();
        else if(words[1] == "prologue") VLRemarketingPlugin.ReportReadPrologue();
        else if(words[1] == "free") VLRemarketingPlugin.ReportReadFree();
        else Console.WriteLine(VLRemarketingPlugin.GetTagPurchase());
        break;
      case "webview":
        if(words.Length > 1) VLWebViewPrefs.FullWebViewUrl = words[1];
        if(words.Length > 2) VLWebViewPrefs.TmplFileName = words[2];
        Console.WriteLine("web view: " + VLWebViewPrefs.FullWebViewUrl + " " + VLWebViewPrefs.TmplFileName);
        break;
      default:
        Console.WriteLine("commands: next (or empty), back, choose N, jump SHEET [LABEL], history, choices, gc, " +
          "save FILE.vs4j|.vs4c|.vs4x, movie URL, tag name|prologue|free|purchase, webview [URL [TMPL]], quit");
        break;
    }
  }
  catch(Exception e) {
    Console.WriteLine("error: " + e.Message);
  }
  // The state is shown after every command, including one that failed.
  Show();
}
return 0;

// Shows what a screen would.
void Show() {
  Console.WriteLine("-- " + player.CurrentPointerString + " " + player.Status);
  if(player.NeedToClean)
    Console.WriteLine("(screen cleared)");
  if(player.CurrentText != null)
    Console.WriteLine(player.CurrentText.Speaker + ": " + player.CurrentText.Message);
  // Each image slot's index is a FarType value, so the cast prints the slot's name.
  for(var i = 0; i < player.CurrentImages.Length; i++) {
    if(player.CurrentImages[i] != null)
      Console.WriteLine("image " + (FarType)i + ": " + player.CurrentImages[i].Name);
  }
  if(player.ParticlesImage != null)
    Console.WriteLine("particles: " + player.ParticlesImage.Name);
  if(player.BgmMainSound != null)
    Console.WriteLine("bgm: " + player.BgmMainSound.Name);
  if(player.BgmSubSound != null)
    Console.WriteLine("sub bgm: " + player.BgmSubSound.Name);
  if(player.CurrentCamera != null)
    Console.WriteLine("camera");
  if(player.CurrentMovie != null)
    Console.WriteLine("movie: " + player.CurrentMovie.Name + " at " + movies.GetPath(player.CurrentMovie.Name));
  if(player.CurrentSelector != null) {
    for(var i = 0; i < player.CurrentSelector.Units.Count; i++)
      Console.WriteLine("  " + (i + 1) + ". " + ((ArticleChoice)player.CurrentSelector.Units[i]).Text);
  }
  var error = Log.Singleton().Error;
  // Error only grows as messages are added, so Substring prints the part since the last Show: with
  // 20 characters shown before and 35 now, the last 15 are printed.
  if(error.Length > errors)
    Console.WriteLine("log: " + error.Substring(errors).Trim());
  errors = error.Length;
}

/*
 * Checks the remarketing tags by capturing the console, where the AndroidJavaClass stub prints
 * each plug-in call. It also checks the web view prefs, which the PlayerPrefs stub keeps in
 * memory, and how the Log singleton keeps info and errors.
 */
using System;
using System.IO;
using Melvemex;
using Xunit;

public class AppTests {
  [Fact]
  public void RemarketingTagsGoToTheAndroidPlugin() {
    var output = new StringWriter();
    var console = Console.Out;
    // Console output is redirected into a buffer and restored in finally, even when a call throws.
    Console.SetOut(output);
    try {
      VLRemarketingPlugin.ReportAppStart();
      VLRemarketingPlugin.ReportNameRegister();
      VLRemarketingPlugin.ReportReadPrologue();
      VLRemarketingPlugin.ReportReadFree();
    }
    finally {
      Console.SetOut(console);
    }
    var text = output.ToString();
    Assert.Contains("Google Remarketing Tag : vlapp_starting", text);
    foreach(var tag in new[] { "starting", "username", "prologue", "finishedreading-free" })
      Assert.Contains("(" + "{\"screen_name\":\"vlapp_" + tag + "\"})", text);
    Assert.Equal("vlapp_purchase", VLRemarketingPlugin.GetTagPurchase());
  }

  [Fact]
  public void WebViewPrefsKeepWhatIsSet() {
    Assert.Equal("", VLWebViewPrefs.TmplFileName);
    VLWebViewPrefs.FullWebViewUrl = "http://127.0.0.1/view";
    VLWebViewPrefs.TmplFileName = "t.html";
    Assert.Equal(("http://127.0.0.1/view", "t.html"), (VLWebViewPrefs.FullWebViewUrl, VLWebViewPrefs.TmplFileName));
  }

  [Fact]
  public void LogKeepsTheLastInfosAndEveryError() {
    var log = Log.Singleton();
    // Reading Info empties it, as the last assertion shows, so this drops text left by earlier
    // code.
    _ = log.Info;
    for(var i = 0; i < 40; i++)
      log.Info = "info " + i;
    log.Error = "first";
    log.Error = "broken";

    var info = log.Info;
    // After 40 infos, 0 to 9 are gone and 10 remains, so only the last 30 are kept; errors show in
    // Info too.
    Assert.DoesNotContain("info 9" + Environment.NewLine, info);
    Assert.Contains("info 10" + Environment.NewLine, info);
    Assert.Contains("broken", info);
    Assert.Equal("", log.Info);
    // Every error stays in Error, in order.
    Assert.EndsWith("first" + Environment.NewLine + "\nbroken" + Environment.NewLine, log.Error);
  }
}

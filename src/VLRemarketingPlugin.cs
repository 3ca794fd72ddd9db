using UnityEngine;
using System.Collections.Generic;

public class VLRemarketingPlugin
{
    /// <summary>
    /// The private constructor prevents instances, so every member is reached through the class
    /// itself.
    /// </summary>
    private VLRemarketingPlugin() { }
    
    /// <summary>
    /// Each tag joins the site's remarketing domain with a fixed suffix and is computed once, when
    /// the static fields initialize.
    /// </summary>
    private static string TagAppStart = VLSiteData.Site.RemarketingDomain + "_starting";
    private static string TagNameRegister = VLSiteData.Site.RemarketingDomain + "_username";
    private static string TagReadPrologue = VLSiteData.Site.RemarketingDomain + "_prologue";
    private static string TagReadFree = VLSiteData.Site.RemarketingDomain + "_finishedreading-free";
    private static string TagPurchase = VLSiteData.Site.RemarketingDomain + "_purchase";
    
    public static void ReportAppStart()
    {
        Report(TagAppStart);
    }
    
    public static void ReportNameRegister()
    {
        Report(TagNameRegister);
    }
    
    public static void ReportReadPrologue()
    {
        Report(TagReadPrologue);
    }
    
    public static void ReportReadFree()
    {
        Report(TagReadFree);
    }
    
    /// <summary>
    /// The purchase tag is only returned here and is not reported by this class.
    /// </summary>
    public static string GetTagPurchase()
    {
        return TagPurchase;
    }
    
    private static void Report(string screenName)
    {
        VLLogUtil.Log("Google Remarketing Tag : ", screenName);
        
        // Wraps the screen name in a one-key map, so the JSON handed to the Android remarketing
        // call has the form {"screen_name":"<domain>_starting"}.
        var map = new Dictionary<string, object>();
        map["screen_name"] = screenName;
        var jsonString = Util.MiniJson.Serialize(map);
        VLAndroidPlugin.Remarketing.Call(jsonString);
    }
}

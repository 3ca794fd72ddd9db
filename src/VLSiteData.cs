/*
 * Reads the site settings lazily and keeps one shared instance for the rest of the process. The
 * first read of Site parses site.json from the program's folder through MiniJson and builds the
 * instance. Only RemarketingDomain is taken from the file; every other property has no setter, so
 * it stays null, false or 0.
 */
using System;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// The site's settings, read on first use from site.json beside the program. Members that the file
/// does not hold keep their defaults.
/// </summary>
public class VLSiteData : IVLSiteData
{
    private const string FILE_NAME = "site.json";

    /// <summary>
    /// Null until the first successful load.
    /// </summary>
    private static IVLSiteData site;

    public static IVLSiteData Site
    {
        get
        {
            if (site == null)
            {
                // If Load throws, site stays null and the next read of Site tries the file again.
                site = Load(Path.Combine(AppContext.BaseDirectory, FILE_NAME));
            }
            return site;
        }
    }

    private VLSiteData()
    {
    }

    private static VLSiteData Load(string path)
    {
        // A missing file throws from File.ReadAllText, a missing key throws KeyNotFoundException,
        // and a value that is not a string throws InvalidCastException.
        var hash = (Dictionary<string, object>)Util.MiniJson.Deserialize(File.ReadAllText(path));
        var data = new VLSiteData();
        data.RemarketingDomain = (string)hash["RemarketingDomain"];
        return data;
    }

    public IVLEnvironment Environment { get; }
    public IVLLanguage Language { get; }
    public bool SkipChargeFlag { get; }
    public bool LogFlag { get; }
    public bool MemoryDisplayFlag { get; }
    public string Version { get; }
    public string ExtraSeasonId { get; }
    public string Domain { get; }
    public string SubDomain { get; }
    public string SiteName { get; }
    public string RemarketingDomain { get; private set; }
    public string ComCompany { get; }
    public string Package { get; }
    public int ConnectTryLimit { get; }
    public int ConnectTimeout { get; }
    public string MenuBgm { get; }
    public string DiskSpace { get; }
    public string StoreURL { get; }
    public int ReviewCount { get; }
    public string AssetExtension { get; }
    public string KcafePath { get; }
    public bool isQualityReviewFlag { get; }
    public bool isCheckSupportModelsFlag { get; }
    public string PlatformId { get; }
    public string ContentsId { get; }
    public string BundleSeasonId { get; }
}

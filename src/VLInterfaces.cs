/*
 * Declares contracts with no implementations: site settings, environment and language suffixes,
 * CGI request descriptions, scenes, dialogs and messages. IVLSiteData exposes an IVLEnvironment
 * and an IVLLanguage alongside its own settings, and IVLScene exposes an AbstractVLCgiDao.
 */
using System.Collections.Generic;

public interface IVLCgi
{
    string Url { get; }
    string UrlWithParams { get; }
    string Name { get; }
    /// <summary>
    /// Params is keyed by VLCgiParams with object values, so a reader must cast each value to the
    /// type it expects.
    /// </summary>
    Dictionary<VLCgiParams, object> Params { get; }
}

public interface IVLDialog
{
    void Show();
    void Show(string objectName, string methodName);
}

public interface IVLDirectory
{
    string Url { get; }
}

public interface IVLEnvironment
{
    string Domain { get; }
    string Suffix { get; }
}

/// <summary>
/// Implementers supply a predicate over a VLExtraSelectStoryDto and, through the inherited
/// IComparer, a Compare that orders two of them.
/// </summary>
public interface IVLExtraGenre : IComparer<VLExtraSelectStoryDto>
{
    bool IsExtract(VLExtraSelectStoryDto storyDto);
}

public interface IVLLanguage
{
    string UnderScoreSuffix { get; }
    string PeriodSuffix { get; }
    string HyphenSuffix { get; }
    string NoneSuffix { get; }
}

/// <summary>
/// The three lead members return VLCgiParams values rather than strings.
/// </summary>
public interface IVLLeadType
{
    int Id { get; }
    VLCgiParams LeadImgPath { get; }
    VLCgiParams LeadUrl { get; }
    VLCgiParams LeadTxt { get; }
}

public interface IVLMessage
{
    string Message { get; }
}

public interface IVLScene
{
    string Name { get; }
    AbstractVLCgiDao Dao { get; }
}

public interface IVLSiteData
{
    IVLEnvironment Environment { get; }
    IVLLanguage Language { get; }
    bool SkipChargeFlag { get; }
    bool LogFlag { get; }
    bool MemoryDisplayFlag { get; }
    string Version { get; }
    string ExtraSeasonId { get; }
    string Domain { get; }
    string SubDomain { get; }
    string SiteName { get; }
    string RemarketingDomain { get; }
    string ComCompany { get; }
    string Package { get; }
    int ConnectTryLimit { get; }
    int ConnectTimeout { get; }
    string MenuBgm { get; }
    string DiskSpace { get; }
    string StoreURL { get; }
    int ReviewCount { get; }
    string AssetExtension { get; }
    string KcafePath { get; }
    bool isQualityReviewFlag { get; }
    bool isCheckSupportModelsFlag { get; }
    string PlatformId { get; }
    string ContentsId { get; }
    string BundleSeasonId { get; }
}

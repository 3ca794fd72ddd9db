/// <summary>
/// Two value-type records with identical field layouts, one holding a bundle story dto and the
/// other an extra story dto.
/// </summary>
public struct StructBundleStoryItemData
{
    public string assetBundle_url;
    public VLBundleSelectStoryDto dto;
    public UIAtlas atlas;
    public int index;
    public bool displayOrder;
}

public struct StructExtraStoryItemData
{
    public string assetBundle_url;
    public VLExtraSelectStoryDto dto;
    public UIAtlas atlas;
    public int index;
    public bool displayOrder;
}

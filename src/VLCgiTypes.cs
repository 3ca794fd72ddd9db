/// <summary>
/// A story of a bundle, as the CGI lists it.
/// </summary>
public class VLBundleSelectStoryDto
{
}

/// <summary>
/// An extra story, as the CGI lists it.
/// </summary>
public class VLExtraSelectStoryDto
{
}

/// <summary>
/// The CGI access of a scene.
/// </summary>
public abstract class AbstractVLCgiDao
{
}

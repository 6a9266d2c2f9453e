using System.Collections.Generic;

namespace DrasaLio.Localization;

/// <summary>
/// The language resource files of a localizer: the main file and the files of other cultures
/// </summary>
public class ResourcePath : IResourcePath
{
    public List<IResourceFile> AdditionalResourceFiles { get; } = new List<IResourceFile>();

    public IResourceFile MainResourceFile { get; }

    public ResourcePath(IResourceFile mainResourceFile)
    {
        MainResourceFile = mainResourceFile;
    }
}

using System.IO;

namespace DrasaLio.Localization;

/// <summary>
/// A language resource file in resx format, read from the file system or from a resource embedded in this assembly
/// </summary>
public class ResourceFile : IResourceFile
{
    private readonly string _name;
    private readonly ResourceFileSource _source;

    public string Culture { get; }

    public ResourceFile(string culture, string name, ResourceFileSource source)
    {
        Culture = culture;
        _name = name;
        _source = source;
    }

    public string GetResourceFileContents()
    {
        if (_source == ResourceFileSource.FileSystem)
        {
            return File.ReadAllText(_name);
        }
        using (Stream stream = typeof(ResourceFile).Assembly.GetManifestResourceStream(_name))
        {
            return stream == null ? null : new StreamReader(stream).ReadToEnd();
        }
    }
}

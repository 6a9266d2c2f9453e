using System.Reflection;
using Microsoft.Extensions.Logging;

namespace DrasaLio.Plugins;

public class UDFHandler : IUDFHandler
{
    private List<string> _functionDirectories = [];

    public List<string> FunctionDirectories
    {
        get { return _functionDirectories; }
        set
        {
            if (!_hasImported)
            {
                _functionDirectories = value;
            }
        }
    }
    private readonly List<IUDFType> _functionTypes = [];
    private readonly List<IFormatter> _formatters = [];

    private bool _hasImported = false;
    public List<IFormatter> Formatters
    {
        get { return _formatters; }
    }

    public bool HasImported => _hasImported;
    public List<IUDFType> FunctionTypes => _functionTypes;

    public UDFHandler()
    {
    }

    public UDFHandler(List<string> functionDirectories, bool importImmediately = true)
    {
        _functionDirectories = functionDirectories;
        if (importImmediately) { Import(); }
    }

    

    public bool Import()
    {
        if(_hasImported) {  return false; }
        var t = typeof(Functions);
        _functionTypes.Add(new UDFType(t, "DrasaLio", this));

        // if we have a list of function directories, load from those
        if (!_hasImported && _functionDirectories != null && _functionDirectories.Count > 0)
        {
            for (int i = 0; i < _functionDirectories.Count; i++)
            {
                if(!string.IsNullOrEmpty(_functionDirectories[i]) && Directory.Exists(_functionDirectories[i]))
                {
                    foreach (var f in Directory.EnumerateFiles(_functionDirectories[i], "*.dll"))
                    {
                        try
                        {
                            Assembly dllf = Assembly.LoadFrom(f);
                            AddForAssembly(dllf, f);
                        }
                        catch (Exception)
                        {
                            continue;
                        }
                    }
                }
            }

        }

        _hasImported = true;
        return true;
    }

    private void AddForAssembly(Assembly a, string assemblyFile = "")
    {
        var assemblyTypes = a.GetTypes();
        for (int i = 0; i < assemblyTypes.Length; i++)
        {
            Type t = assemblyTypes[i];
            if (t.IsAbstract //The type must be abstract because UDFs need to be static
                && t.IsSealed
                && !t.IsNested //Nested types are not allowed.
                && !_functionTypes.Where(f => f.FullName == t.FullName).Any() //no type with duplicate names allowed
                )
            {
                _functionTypes.Add(new UDFType(t, assemblyFile, this));
            }
        }
    }
}


public class UDFType : IUDFType
{

    private readonly Type _functionType;
    private readonly string _assemblyFile;
    private string _fullName;

    public Type FunctionType { get { return _functionType; } }

    public string AssemblyFile { get { return _assemblyFile; } }

    public string FullName
    {
        get
        {
            if(_fullName == null)
            { 
                _fullName = _functionType.FullName;
            }
            return _fullName;
        }
    }



    private List<MethodInfo> _staticMethods;

    public List<MethodInfo> StaticMethods
    {
        get
        {
            if (_staticMethods == null)
            {
                PopulateStaticMethods();
            }
            return _staticMethods;
        }
    }

    private readonly UDFHandler _handler;
    public UDFType(Type functionType, string assemblyFile, UDFHandler handler)
    {
        _functionType = functionType;
        _assemblyFile = assemblyFile;
        _handler = handler;
        PopulateStaticMethods();
    }

    private void PopulateStaticMethods()
    {
        _staticMethods = new List<MethodInfo>();
        var allMethodsInfo = _functionType.GetMethods();
        for (int i = 0; i < allMethodsInfo.Length; i++)
        {
            if (allMethodsInfo[i].IsStatic)
            {
                _staticMethods.Add(allMethodsInfo[i]);

                var formatterAttribute = Attribute.GetCustomAttribute(allMethodsInfo[i], typeof(FormatterAttribute)) as FormatterAttribute;
                if (formatterAttribute != null)
                {
                    Formatter f = new Formatter(allMethodsInfo[i].Name, formatterAttribute.Description, formatterAttribute.Types);
                    _handler.Formatters.Add(f);
                }
            }
        }
    }
}

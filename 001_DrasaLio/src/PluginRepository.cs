/*
 * Compiles C# sources found in "Source" subfolders of the function and plugin folders into DLLs,
 * then loads plugins through MEF and exposes one handler per plugin kind, plus a handler for user
 * functions. The constructor runs everything in a fixed order: it collects the folders, compiles
 * the sources, then composes. Compiling first matters because each new DLL is written next to its
 * "Source" folder, and DirectoryCatalog only sees files that exist when it scans. Composition
 * happens at most once, guarded by _hasBeenComposed. All compilations share one lazily built
 * reference list, CompilationReferences.
 */
using System.Diagnostics;
using System.Reflection;
using System.Text;
using Microsoft.CodeAnalysis;
using Microsoft.Extensions.Logging;
using Microsoft.CodeAnalysis.CSharp;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using Microsoft.CodeAnalysis.Text;
using DrasaLio.ConfigurationManager;
using DrasaLio.Library;

namespace DrasaLio.Plugins;

public class PluginRepository : IPluginRepository
{
    /// <summary>
    /// Plugin folders are filled in order: the application plugins folder first, then the project
    /// plugins folder. Each is added only if it exists.
    /// </summary>
    private List<string> _pluginDirectories = [];
    private List<string> _functionDirectories = [];
    /// <summary>
    /// Optional parent provider. When it is set, the container also resolves exports from it as
    /// well as from the plugin catalog.
    /// </summary>
    private readonly ExportProvider? _exportprovider;
    private PluginHandler<IApplicationPlugin, IApplicationPluginMetaData>? _application;
    private PluginHandler<ICustomDataProviderPlugin, ICustomDataProviderPluginMetaData>? _customDataProvider;
    private PluginHandler<ICustomReportOutputPlugin, ICustomReportOutputPluginMetaData>? _customReportOutput;
    private PluginHandler<IDataEnginePlugin, IDataEnginePluginMetaData>? _dataEngine;
    private PluginHandler<IDataDictionaryPlugin, IDataDictionaryPluginMetaData>? _dataDictionary;
    private PluginHandler<ILinkActionPlugin, ILinkActionPluginMetaData>? _linkActions;
    private PluginHandler<IReportEnginePlugin, IReportEnginePluginMetaData>? _reportEngine;
    private PluginHandler<IReportPostProcessingPlugin, IReportPostProcessingPluginMetadata>? _reportPostProcessing;
    private PluginHandler<ISetupPlugin, ISetupPluginMetaData>? _setup;
    private PluginHandler<IValueConverterPlugin, IValueConverterPluginMetaData>? _valueConverters;
    private PluginHandler<IValuesMethodPlugin, IValuesMethodPluginMetaData>? _valuesMethods;
    private PluginHandler<IVirtualTablePlugin, IVirtualTablePluginMetaData>? _virtualTables;
    private PluginHandler<IWebActionPlugin, IWebActionPluginMetaData>? _webActions;
    private UDFHandler? _udf;
    private bool _errorExecuteEndUserFunction = false;
    private string _errorMessageExecuteEndUserFunction = String.Empty;
    private bool _errorExecute = false;
    private string _errorMessageExecute = String.Empty;  
    /// <summary>
    /// Set only after InitializePluginHandlers finishes, so a throw during composition leaves it
    /// false.
    /// </summary>
    private bool _hasBeenComposed = false;

    private ILogger _logger { get; set; }
        
    /// <summary>
    /// The order of steps here matters: compile, then compose. A failure inside Compose is logged
    /// and swallowed, so the object is still built and any handler not yet created stays null.
    /// </summary>
    public PluginRepository(IProjectSettings projsettings, IApplicationSettings applicationSettings, ILogger<PluginRepository> logger, ExportProvider? exportprovider)
    {
        _logger = logger;
        _exportprovider = exportprovider;

        _functionDirectories = new List<string>();
        _pluginDirectories = new List<string>();

        // A missing FunctionsFolder is skipped silently. When it exists, its compiled output lands
        // in FunctionsFolder itself, because the output folder is the parent of "Source".
        if (Directory.Exists(projsettings.FunctionsFolder))
        {
            _functionDirectories.Add(projsettings.FunctionsFolder);

            var functionssourcefolder = Path.Combine(projsettings.FunctionsFolder, "Source");
            if (Directory.Exists(functionssourcefolder))
            {
                CompileSourceFolder(functionssourcefolder);
            }
        }

        // Listed before the project folder, so the application plugin folder is scanned first by
        // CreateCatalogOfDirectories.
        if (Directory.Exists(applicationSettings.PluginsFolder))
        {
            _pluginDirectories.Add(applicationSettings.PluginsFolder);
        }

        if (Directory.Exists(projsettings.PluginsFolder))
        {
            _pluginDirectories.Add(projsettings.PluginsFolder);

            var pluginsourcefolder = Path.Combine(projsettings.PluginsFolder, "Source");
            if (Directory.Exists(pluginsourcefolder))
            {
                CompileSourceFolder(pluginsourcefolder);
            }
        }

        // Compose catches nothing itself; this catch keeps plugin loading failures from breaking
        // construction.
        try
        {
            Compose();
        }
        catch (Exception ex)
        {
            _logger.Error("An error occurred while loading the plugins: ", ex);    
        }
    }


    /// <summary>
    /// Each .cs file is compiled on its own into a separate assembly named after the file. Every
    /// .dll in the source folder becomes an extra reference. For example, Source/Report.cs produces
    /// Report.dll and Report.pdb in the parent folder, or Source/Report.log listing errors if
    /// compilation fails.
    /// </summary>
    private void CompileSourceFolder(string pluginsourcefolder)
    {
        var files = Directory.GetFiles(pluginsourcefolder, "*.cs");
        var refsdlls = Directory.GetFiles(pluginsourcefolder, "*.dll");
        var refList = new List<MetadataReference>();
        foreach (var r in refsdlls)
        {
            refList.Add(MetadataReference.CreateFromFile(r));
        }
        // The parent of the "Source" folder, where compiled DLLs and PDBs are written so the
        // directory scans can pick them up.
        var opFolder = Directory.GetParent(pluginsourcefolder).FullName;
        foreach (var file in files)
        {
            // Started for every file, but ended and logged only when compilation succeeds.
            var diagnostics = new Diagnostics();
            diagnostics.Start();
            var code = File.ReadAllText(file);
            var op = new FileInfo(file).Name.Replace(".cs", ".dll");
            var an = new FileInfo(file).Name.Replace(".cs", "");
            var outfile1 = file.Replace(".cs", ".log");
            op = Path.Combine(opFolder, op);
            try
            {
                // An existing DLL is never rebuilt, so an edited source is only recompiled after
                // its DLL is deleted. The continue is inside try, so the loop just moves on.
                if (File.Exists(op)) { continue; }
                // The local DLL references join the shared list only when none of them is already
                // in it. Because the list is shared, references added for one folder stay in use
                // for every later compilation, including other folders.
                if (refList.Intersect(CompilationReferences).Count() == 0)
                {
                    CompilationReferences.AddRange(refList);
                }
                // CreateAssembly writes the DLL and PDB only when emit succeeds.
                var result = CreateAssembly(code, op, an);
                if (!result.Success)
                {
                    if (Debugger.IsAttached) { Debugger.Break(); }
                    // Each diagnostic goes on its own CRLF-separated line in a .log file beside
                    // the source, replacing any earlier log.
                    File.WriteAllText(outfile1, result.Diagnostics.Select(x => x.ToString()).Aggregate((concat,str) => concat + "\r\n" + str));
                    try{
                        // Errors while deleting are ignored, so a failed cleanup does not stop the
                        // remaining files.
                        File.Delete(op);
                    }
                    catch (Exception){}
                }
                else
                {
                    diagnostics.End();
                    _logger.InfoFormat("Compiled {0} in {1} seconds", file, diagnostics.ElapsedTime);
                }
            }
            catch (Exception ex)
            {
                if (Debugger.IsAttached) { Debugger.Break(); }
                _logger.Error("Error compiling source file " + file, ex);
            }            
        }
    }

    

    /// <summary>
    /// Builds a debug-optimised, AnyCpu class library with unsafe code disallowed. It emits a
    /// portable PDB and embeds the source text, so a debugger can show the code without the
    /// original .cs file. Nothing is written to disk unless emit succeeds, and the EmitResult is
    /// returned either way for the caller to inspect.
    /// </summary>
    private Microsoft.CodeAnalysis.Emit.EmitResult CreateAssembly(string source, string outputfile, string assemblyName)
    {
        var encoding = Encoding.UTF8;
        // pdbfilename is the bare name recorded inside the DLL (for example "Report" becomes
        // "Report.pdb"). pdbPath is where the PDB is actually written, beside the DLL.
        string pdbfilename = Path.ChangeExtension(assemblyName, "pdb");
        var pdbPath = outputfile.Replace(".dll", ".pdb");
        var sourceName = Path.ChangeExtension(assemblyName, "cs");
        byte[] encodedsource = encoding.GetBytes(source);
        // The text is built from bytes with an explicit encoding and a SHA-1 checksum.
        // EmbeddedText.FromSource needs text that carries an encoding before it can embed it.
        SourceText srctext = SourceText.From(encodedsource, encodedsource.Length, encoding, SourceHashAlgorithm.Sha1);
        // The tree is parsed under the path "<assemblyName>.cs" and then rebuilt with the encoding
        // attached. This keeps the document name in the PDB matching the embedded text's name.
        var dbgSyntTree = CSharpSyntaxTree.Create(
                    (
                        CSharpSyntaxTree.ParseText(srctext, path: sourceName)
                        .GetRoot()
                        as CSharpSyntaxNode
                    )
                    , encoding: encoding, path: sourceName);

        // Uses the shared CompilationReferences. Any DLLs from the source folder must therefore
        // already be added before this call.
        CSharpCompilation compilationobj = CSharpCompilation.Create(assemblyName, syntaxTrees: [dbgSyntTree],
                                                references: CompilationReferences,
                                                options: new CSharpCompilationOptions(
                                                    outputKind: OutputKind.DynamicallyLinkedLibrary,
                                                    optimizationLevel: OptimizationLevel.Debug,
                                                    allowUnsafe: false)
                                                        .WithPlatform(Microsoft.CodeAnalysis.Platform.AnyCpu));

        using var ms = new MemoryStream();
        using (var pdbms = new MemoryStream())
        {
            // Positional EmitOptions: not metadata-only, portable PDB format, with pdbfilename
            // recorded as the PDB path.
            var opt = new Microsoft.CodeAnalysis.Emit.EmitOptions(
                    false, Microsoft.CodeAnalysis.Emit.DebugInformationFormat.PortablePdb, pdbfilename, null, 0, 0UL, false, default, null, false, true);
            List<EmbeddedText> lstembtext =
                [
                    EmbeddedText.FromSource(sourceName, srctext),
                ];

            // The assembly goes into ms and the symbols into pdbms. lstembtext puts the source
            // inside the PDB.
            var compilationResult = compilationobj.Emit(ms, pdbms, null, null, null, opt, null, null, lstembtext);
            if (compilationResult.Success)
            {
                WriteStream(ms, outputfile);
                WriteStream(pdbms, pdbPath);
            }
            return compilationResult;
        }
    }

    /// <summary>
    /// Rewinds first because Emit leaves the stream positioned at its end, and copying from there
    /// would write an empty file. FileMode.Create overwrites any existing file.
    /// </summary>
    private static void WriteStream(MemoryStream ms, string outputfile)
    {
        using (var f = new FileStream(outputfile, FileMode.Create, FileAccess.Write))
        {
            ms.Seek(0, SeekOrigin.Begin);
            ms.CopyTo(f);
            f.Close();
        }
    }


    /// <summary>
    /// Framework references come from embedded resources. The MEF assembly and DrasaLio.dll are
    /// added from the application base directory.
    /// </summary>
    private static List<MetadataReference> GetMetadataReferences()
    {
        var refs = new List<MetadataReference>();
        AddFrameworkRefs(refs);
        // BaseDirectory ends with a separator, so GetDirectoryName returns the directory itself:
        // "C:\app\" gives "C:\app".
        var bp = Path.GetDirectoryName(AppDomain.CurrentDomain.BaseDirectory);
        refs.Add(MetadataReference.CreateFromFile(Path.Combine(bp, "System.ComponentModel.Composition.dll")));
        refs.Add(MetadataReference.CreateFromFile(Path.Combine(bp, "DrasaLio.dll")));
        return refs;
    }

    /// <summary>
    /// Every manifest resource whose name contains "PLUGINMANAGER" in any letter case is added as a
    /// metadata reference. Resources not matching that text are ignored.
    /// </summary>
    private static void AddFrameworkRefs(List<MetadataReference> refs)
    {
        var t = typeof(PluginRepository);
        var ri = t.Assembly.GetManifestResourceNames();
        foreach (var resource in ri)
        {
            if (resource.ToUpper().Contains("PLUGINMANAGER"))
            {
                // The stream can be disposed right after, because CreateFromStream reads the image
                // into its own copy.
                using (var stream = t.Assembly.GetManifestResourceStream(resource))
                {
                    stream.Seek(0, SeekOrigin.Begin);
                    refs.Add(MetadataReference.CreateFromStream(stream));
                }
            }
        }
    }

    /// <summary>
    /// True until the first composition has finished.
    /// </summary>
    private bool CanComposeNow()
    {
        return !_hasBeenComposed;
    }

    /// <summary>
    /// Returns false without doing anything on any call after a successful composition.
    /// </summary>
    private bool Compose()
    {
        if (!CanComposeNow()) { return false; }
        InitializePluginHandlers();
        _hasBeenComposed = true;
        return true;
    }


    /// <summary>
    /// Function folders are logged and stripped like plugin folders, but they are not part of the
    /// MEF catalog. They are passed only to UDFHandler. One container is shared by every handler,
    /// and the handlers are created in a fixed order, so an exception leaves the later ones null.
    /// </summary>
    private void InitializePluginHandlers()
    {
        var sb = new StringBuilder();
        foreach (var p in _pluginDirectories)
        {
            sb.AppendLine(p);
            // Alternate data streams exist only on NTFS, so stripping is limited to Windows.
            if (OperatingSystem.IsWindows())
            {
                StripZoneIdentifierFromPlugins(p);
            }
        }
        _logger.Info("Starting InitializePluginHandlers using plugin folders: \r\n" + sb.ToString());
        sb.Clear();

        foreach (var p in _functionDirectories)
        {
            sb.AppendLine(p);
            if (OperatingSystem.IsWindows())
            {
                StripZoneIdentifierFromPlugins(p);
            }
        }
        _logger.Info("Using functions folders: \r\n" + sb.ToString());
        
        var pluginCatalog = CreateCatalogOfDirectories(_pluginDirectories);

        // isThreadSafe: true lets the shared container be used from several threads.
        CompositionContainer container = null;

        if (_exportprovider != null)
        {
            container = new CompositionContainer(pluginCatalog, isThreadSafe: true, _exportprovider);
        }
        else
        {
            // With no parent provider, an empty provider array is passed so the container uses
            // only the plugin catalog.
            container = new CompositionContainer(pluginCatalog, isThreadSafe: true, []);
        } 

        // Each loop below logs the Name and Version from the metadata of every instance the
        // handler exposes.
        _application = new PluginHandler<IApplicationPlugin, IApplicationPluginMetaData>(container, _logger);
        foreach (var a in _application.Instances)
        {
            _logger.InfoFormat("Loaded plugin {0} with version {1}", args: [a.Metadata.Name, a.Metadata.Version]);
        }
               

        _dataEngine = new PluginHandler<IDataEnginePlugin, IDataEnginePluginMetaData>(container, _logger);
        foreach (var de in _dataEngine.Instances)
        {
            _logger.InfoFormat("Loaded plugin {0} with version {1}", args: [de.Metadata.Name, de.Metadata.Version]);
        }       

        // This handler is created without logging its instances.
        _customDataProvider = new PluginHandler<ICustomDataProviderPlugin, ICustomDataProviderPluginMetaData>(container, _logger);

        _customReportOutput = new PluginHandler<ICustomReportOutputPlugin, ICustomReportOutputPluginMetaData>(container, _logger);
        foreach (var rop in _customReportOutput.Instances)
        {
            _logger.InfoFormat("Loaded plugin {0} with version {1}", args: [rop.Metadata.Name, rop.Metadata.Version]);
        }
               

        _dataDictionary = new PluginHandler<IDataDictionaryPlugin, IDataDictionaryPluginMetaData>(container, _logger);
        foreach (var dd in _dataDictionary.Instances)
        {
            _logger.InfoFormat("Loaded plugin {0} with version {1}", args: [dd.Metadata.Name, dd.Metadata.Version]);
        }     

        _linkActions = new PluginHandler<ILinkActionPlugin, ILinkActionPluginMetaData>(container, _logger);
        foreach (var la in _linkActions.Instances)
        {
            _logger.InfoFormat("Loaded plugin {0} with version {1}", args: [la.Metadata.Name, la.Metadata.Version]);
        }     

        _reportEngine = new PluginHandler<IReportEnginePlugin, IReportEnginePluginMetaData>(container, _logger);
        foreach (var rep in _reportEngine.Instances)
        {
            _logger.InfoFormat("Loaded plugin {0} with version {1}", args: [rep.Metadata.Name, rep.Metadata.Version]);
        } 

        _reportPostProcessing = new PluginHandler<IReportPostProcessingPlugin, IReportPostProcessingPluginMetadata>(container, _logger);
        foreach (var rpp in _reportPostProcessing.Instances)
        {
            _logger.InfoFormat("Loaded plugin {0} with version {1}", args: [rpp.Metadata.Name, rpp.Metadata.Version]);
        } 

        _setup = new PluginHandler<ISetupPlugin, ISetupPluginMetaData>(container, _logger);
        foreach (var s in _setup.Instances)
        {
            _logger.InfoFormat("Loaded plugin {0} with version {1}", args: [s.Metadata.Name, s.Metadata.Version]);
        } 

        _valueConverters = new PluginHandler<IValueConverterPlugin, IValueConverterPluginMetaData>(container, _logger);
        foreach (var vc in _valueConverters.Instances)
        {
            _logger.InfoFormat("Loaded plugin {0} with version {1}", args: [vc.Metadata.Name, vc.Metadata.Version]);
        }            

        _valuesMethods = new PluginHandler<IValuesMethodPlugin, IValuesMethodPluginMetaData>(container, _logger);
        foreach (var vm in _valuesMethods.Instances)
        {
            _logger.InfoFormat("Loaded plugin {0} with version {1}", args: [vm.Metadata.Name, vm.Metadata.Version]);
        }            

        _virtualTables = new PluginHandler<IVirtualTablePlugin, IVirtualTablePluginMetaData>(container, _logger);
        foreach (var vt in _virtualTables.Instances)
        {
            _logger.InfoFormat("Loaded plugin {0} with version {1}", args: [vt.Metadata.Name, vt.Metadata.Version]);
        }  

        _webActions = new PluginHandler<IWebActionPlugin, IWebActionPluginMetaData>(container, _logger);
        foreach (var wa in _webActions.Instances)
        {
            _logger.InfoFormat("Loaded plugin {0} with version {1}", args: [wa.Metadata.Name, wa.Metadata.Version]);
        }   

        // User functions are handled from the function folders, independent of the MEF container.
        _udf = new UDFHandler(_functionDirectories);
    }

    /// <summary>
    /// Removes the Zone.Identifier alternate data stream, which Windows attaches to downloaded
    /// files, from each DLL directly in the folder. Subfolders are not touched.
    /// </summary>
    private static void StripZoneIdentifierFromPlugins(string folder)
    {
        foreach (var f in Directory.EnumerateFiles(folder, "*.dll", SearchOption.TopDirectoryOnly))
        {
            Trinet.Core.IO.Ntfs.FileSystem.DeleteAlternateDataStream(new FileInfo(f), "Zone.Identifier");
        }
    }
    

    /// <summary>
    /// A null list gives an empty catalog. Each folder becomes a DirectoryCatalog, and a folder
    /// whose catalog throws is logged and left out while the others still load.
    /// </summary>
    private AggregateCatalog CreateCatalogOfDirectories(List<string> catalogDirectories)
    {
        AggregateCatalog returnValue = new AggregateCatalog();

        if (catalogDirectories == null)
        {
            return returnValue;
        }

        for (int directoryIndex = 0; directoryIndex < catalogDirectories.Count; directoryIndex++)
        {
            try
            {
                var directoryCatalog = new DirectoryCatalog(catalogDirectories[directoryIndex]);           
                // Each loaded DLL is opened again as an AssemblyCatalog only to count and log its
                // parts. A per-DLL load failure is logged without removing the DLL from the
                // directory catalog.
                foreach (var catdll in directoryCatalog.LoadedFiles)
                {
                    try
                    {
                        var catalogparts = new AssemblyCatalog(catdll).Parts.ToArray();
                        _logger.InfoFormat("Loaded {0} types from catalog {1}", args: [catalogparts.Length, catdll.ToString()]);
                    }
                    catch (ReflectionTypeLoadException rte)
                    {
                        _logger.ErrorFormat("There was an error loading plugin {0}", exception: rte, args: [catdll.ToString()]);
                    }
                    catch (Exception ex)
                    {
                        _logger.ErrorFormat("There was an error loading plugin {0}", ex, [catdll.ToString()]);
                    }
                }
                // Added even if some of its DLLs failed the check above.
                returnValue.Catalogs.Add(directoryCatalog);
            }
            catch (Exception ex)
            {
                _logger.Error("There was an error loading one of the plugins in folder: " + catalogDirectories[directoryIndex], ex);
            }
        }

        return returnValue;
    }



    /// <summary>
    /// This and the handler properties below return null if composition failed before that handler
    /// was created.
    /// </summary>
    public IPluginHandler<IApplicationPlugin, IApplicationPluginMetaData> Application
    {
        get { return _application; }
    }

    public IPluginHandler<ICustomDataProviderPlugin, ICustomDataProviderPluginMetaData> CustomDataProvider
    {
        get { return _customDataProvider; }
    }

    public IPluginHandler<ICustomReportOutputPlugin, ICustomReportOutputPluginMetaData> CustomReportOutput
    {
        get { return _customReportOutput; }
    }

    public IPluginHandler<IDataEnginePlugin, IDataEnginePluginMetaData> DataEngine
    {
        get { return _dataEngine; }
    }
    public IPluginHandler<IDataDictionaryPlugin, IDataDictionaryPluginMetaData> DataDictionary
    {
        get { return _dataDictionary; }
    }
    public IPluginHandler<ILinkActionPlugin, ILinkActionPluginMetaData> LinkActions
    {
        get { return _linkActions; }
    }
    public IPluginHandler<IReportEnginePlugin, IReportEnginePluginMetaData> ReportEngine
    {
        get { return _reportEngine; }
    }

    public IPluginHandler<IReportPostProcessingPlugin, IReportPostProcessingPluginMetadata> ReportPostProcessing
    {
        get { return _reportPostProcessing; }
    }

    public IPluginHandler<ISetupPlugin, ISetupPluginMetaData> Setup
    {
        get { return _setup; }
    }

    public IPluginHandler<IValueConverterPlugin, IValueConverterPluginMetaData> ValueConverters
    {
        get { return _valueConverters; }
    }

    public IPluginHandler<IValuesMethodPlugin, IValuesMethodPluginMetaData> ValuesMethods
    {
        get { return _valuesMethods; }
    }

    public IPluginHandler<IVirtualTablePlugin, IVirtualTablePluginMetaData> VirtualTables
    {
        get { return _virtualTables; }
    }

    public IPluginHandler<IWebActionPlugin, IWebActionPluginMetaData> WebActions
    {
        get { return _webActions; }
    }   

    public IUDFHandler UDF
    {
        get { return _udf; }
    }

    /// <summary>
    /// Built on first use by the first compilation. Later compilations reuse the same list,
    /// including any source-folder DLLs added by CompileSourceFolder.
    /// </summary>
    private List<MetadataReference> CompilationReferences
    {
        get
        {
            if (_compilationRefs == null)
            {
                _compilationRefs = GetMetadataReferences();
            }
            return _compilationRefs;
        }
    }
    private List<MetadataReference> _compilationRefs = null;


    public bool ErrorEndUserFunction
    {
        get { return _errorExecuteEndUserFunction; }
    }

    public string ErrorMessageEndUserFunction
    {
        get { return _errorMessageExecuteEndUserFunction; }
    }


    public bool ErrorExecute
    {
        get { return _errorExecute; }
    }

    public string ErrorMessageExecute
    {
        get { return _errorMessageExecute; }
    }
}

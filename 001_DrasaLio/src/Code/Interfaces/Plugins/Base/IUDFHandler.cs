using System;
using System.Collections.Generic;
using System.Reflection;
using DrasaLio.Plugins;

namespace DrasaLio.Plugins {
    public interface IUDFType {
        string AssemblyFile { get; }
        string FullName { get; }
        Type FunctionType { get; }
        List<MethodInfo> StaticMethods { get; }
    }

    public interface IUDFHandler {
        List<string> FunctionDirectories { get; set; }
        List<IUDFType> FunctionTypes { get; }
        List<IFormatter> Formatters { get; }
        bool HasImported { get; }

        bool Import();
    }
}

// Stand-in for Westwind.Utilities (not served for this framework): the two ReflectionUtils
// members that Providers/Provider.cs calls to find a DbProviderFactory by its type name.
using System;
using System.Linq;
using System.Reflection;

namespace Westwind.Utilities
{
	public static class ReflectionUtils
	{
		/// <summary>Value of a public static property of the type named (searched in every loaded assembly); null if either is not found.</summary>
		public static object GetStaticProperty(string typeName, string property)
		{
			var type = GetTypeFromName(typeName);
			if (type == null)
				return null;
			var prop = type.GetProperty(property, BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy);
			if (prop != null)
				return prop.GetValue(null);
			var field = type.GetField(property, BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy);
			return field?.GetValue(null);
		}

		/// <summary>Loads an assembly by its name or file path; null when it cannot be loaded.</summary>
		public static Assembly LoadAssembly(string assemblyName)
		{
			if (string.IsNullOrEmpty(assemblyName))
				return null;
			try
			{
				if (assemblyName.EndsWith(".dll", StringComparison.OrdinalIgnoreCase) && System.IO.File.Exists(assemblyName))
					return Assembly.LoadFrom(assemblyName);
				return Assembly.Load(new AssemblyName(assemblyName));
			}
			catch (Exception)
			{
				return null;
			}
		}

		static Type GetTypeFromName(string typeName)
		{
			var type = Type.GetType(typeName, false);
			if (type != null)
				return type;
			return AppDomain.CurrentDomain.GetAssemblies()
				.Select(a => a.GetType(typeName, false))
				.FirstOrDefault(t => t != null);
		}
	}
}

// Stand-in for DevExpress.Security.Resources (not served): the access rules Startup sets for the
// resources the reporting controls may load (data URLs, static folders, report serialization formats).
// Rules are set once per resource kind: SetRules throws and TrySetRules answers false after that.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace DevExpress.Security.Resources
{
	public abstract class AccessRule
	{
		protected AccessRule(bool allow)
		{
			IsAllow = allow;
		}

		public bool IsAllow { get; }
	}

	public class UrlAccessRule : AccessRule
	{
		UrlAccessRule(bool allow, string[] urls) : base(allow)
		{
			Urls = urls;
		}

		/// <summary>The URLs the rule names; none means every URL.</summary>
		public IReadOnlyList<string> Urls { get; }

		public static UrlAccessRule Allow(params string[] urls) => new UrlAccessRule(true, urls ?? Array.Empty<string>());
	}

	public class DirectoryAccessRule : AccessRule
	{
		DirectoryAccessRule(bool allow, string[] directories) : base(allow)
		{
			Directories = directories.Select(Path.GetFullPath).ToArray();
		}

		public IReadOnlyList<string> Directories { get; }

		public static DirectoryAccessRule Allow(params string[] directories) => new DirectoryAccessRule(true, directories ?? Array.Empty<string>());
	}

	public class ResourceAccessSettings
	{
		readonly object sync = new object();
		AccessRule[] rules;

		public IReadOnlyList<AccessRule> Rules => rules ?? Array.Empty<AccessRule>();

		public void SetRules(params AccessRule[] rules)
		{
			if (!TrySetRules(rules))
				throw new InvalidOperationException("The access rules of this resource kind have already been set.");
		}

		public bool TrySetRules(params AccessRule[] rules)
		{
			lock (sync)
			{
				if (this.rules != null)
					return false;
				this.rules = rules ?? Array.Empty<AccessRule>();
				return true;
			}
		}
	}

	public static class AccessSettings
	{
		public static ResourceAccessSettings DataResources { get; } = new ResourceAccessSettings();
		public static ResourceAccessSettings StaticResources { get; } = new ResourceAccessSettings();
		public static ResourceAccessSettings ReportingSpecificResources { get; } = new ResourceAccessSettings();
	}
}

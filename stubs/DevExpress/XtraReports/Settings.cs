// Stand-in for the smaller DevExpress.XtraReports parts: .Security (ScriptPermissionManager), .Configuration
// (Settings), and the namespaces that files import without using their types (DevExpress.XtraReports itself,
// .Expressions, .Native.Parameters).
namespace DevExpress.XtraReports
{
	internal static class NamespaceMarker
	{
	}
}

namespace DevExpress.XtraReports.UI
{
	public enum DataBindingMode { Bindings, Expressions, ExpressionsAdvanced }
	public enum SerializationFormat { CodeDom, Xml, Json }
}

namespace DevExpress.XtraReports.Security
{
	public enum ExecutionMode { Unrestricted, Deny }

	/// <summary>Whether report scripts may run; layouts here hold no scripts, so it is only kept.</summary>
	public class ScriptPermissionManager
	{
		public ScriptPermissionManager() : this(ExecutionMode.Unrestricted) { }
		public ScriptPermissionManager(ExecutionMode mode) { ExecutionMode = mode; }
		public ExecutionMode ExecutionMode { get; }
		public static ScriptPermissionManager GlobalInstance { get; set; } = new ScriptPermissionManager();
	}
}

namespace DevExpress.XtraReports.Configuration
{
	public class UserDesignerOptions
	{
		public DevExpress.XtraReports.UI.DataBindingMode DataBindingMode { get; set; } = DevExpress.XtraReports.UI.DataBindingMode.Expressions;
	}

	public class Settings
	{
		public static Settings Default { get; } = new Settings();
		public UserDesignerOptions UserDesignerOptions { get; } = new UserDesignerOptions();
	}
}

namespace DevExpress.XtraReports.Expressions
{
	internal static class NamespaceMarker
	{
	}
}

namespace DevExpress.XtraReports.Native.Parameters
{
	internal static class NamespaceMarker
	{
	}
}

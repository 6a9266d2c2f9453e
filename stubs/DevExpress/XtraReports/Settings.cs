// Stand-in for the smaller DevExpress.XtraReports parts: .Security (ScriptPermissionManager),
// .Configuration (Settings), .Expressions, .Native.Parameters, and the namespace DevExpress.XtraReports itself.
namespace DevExpress.XtraReports
{
	/// <summary>Version of the report object model this stand-in writes into layouts.</summary>
	public static class XtraReportsInfo
	{
		public const string LayoutFormatVersion = "1";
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
	/// <summary>Names of the summary functions that report expressions understand.</summary>
	public static class SummaryFunctionNames
	{
		public static readonly string[] All = { "sumSum", "sumCount", "sumDCount", "sumAvg", "sumMax", "sumMin", "sumMedian", "sumRecordNumber" };
	}
}

namespace DevExpress.XtraReports.Native.Parameters
{
	/// <summary>Turns parameter values into the invariant text that layouts and URLs carry.</summary>
	public static class ParameterValueSerializer
	{
		public static string Serialize(object value)
		{
			switch (value)
			{
				case null: return "";
				case DateTime d: return d.ToString("o", System.Globalization.CultureInfo.InvariantCulture);
				case IFormattable f: return f.ToString(null, System.Globalization.CultureInfo.InvariantCulture);
				default: return value.ToString();
			}
		}
	}
}

namespace DevExpress.XtraReports.Localization
{
	public enum ReportStringId { Msg_FileNotFound, Msg_WrongReportClassName, Msg_CreateReportInstance, Msg_InvalidReportSource }

	/// <summary>Report engine texts; the stand-in gives the names of the string ids.</summary>
	public class ReportLocalizer
	{
		public static ReportLocalizer Active { get; set; } = new ReportLocalizer();
		public virtual string GetLocalizedString(ReportStringId id) => id.ToString();
	}
}

namespace DevExpress.XtraReports.UserDesigner
{
	/// <summary>Commands of the report designer (no designer runs here).</summary>
	public enum ReportCommand { None, NewReport, OpenFile, SaveFile, SaveFileAs, Undo, Redo, Cut, Copy, Paste, Delete }
}

namespace DevExpress.XtraReports.Design
{
	/// <summary>Kinds of designer panels (no designer runs here; the web imports the namespace).</summary>
	public enum DesignDockPanelType { FieldList, PropertyGrid, ReportExplorer, ToolBox, GroupAndSort, ErrorList }
}

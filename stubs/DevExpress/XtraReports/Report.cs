// Stand-in for DevExpress.XtraReports.UI (XtraReport, bands, group fields, calculated fields) and
// DevExpress.XtraReports.Parameters: the report object model; layout XML in LayoutXml.cs, exports in Export.cs.
using System.Collections;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using DevExpress.Drawing;
using DevExpress.Drawing.Printing;
using DevExpress.XtraPrinting;
using DevExpress.XtraReports.Parameters;

namespace DevExpress.XtraReports.UI
{
	public enum BandKind { TopMargin, ReportHeader, PageHeader, GroupHeader, Detail, DetailReport, GroupFooter, ReportFooter, PageFooter, BottomMargin, SubBand, None }
	public enum PageBreak { None, BeforeBand, AfterBand, BeforeBandExceptFirstEntry, AfterBandExceptLastEntry }
	public enum GroupUnion { None, WholePage, WithFirstDetail }
	public enum GroupFooterUnion { None, WithLastDetail }
	public enum XRColumnSortOrder { None, Ascending, Descending }
	public enum SortingSummaryFunction { Avg, Count, DCount, Max, Min, Sum, Median, StdDev, StdDevP, Var, VarP, Custom }
	public enum MultiColumnMode { None, UseColumnCount, UseColumnWidth }
	public enum ColumnLayout { DownThenAcross, AcrossThenDown }
	public enum ColumnDirection { DownThenAcross = 0, AcrossThenDown = 1 }
	public enum FieldType { None, String, DateTime, TimeSpan, Byte, Int16, Int32, Int = Int32, Float, Double, Decimal, Boolean, Guid, Int64, UInt16, UInt32, UInt64, SByte, Char, DateOnly, TimeOnly }

	public abstract class Band : XRControl
	{
		protected Band() { WidthF = 650f; HeightF = 100f; }
		public abstract BandKind BandKind { get; }
		public PageBreak PageBreak { get; set; }
		public bool RepeatEveryPage { get; set; }
		public bool PrintAtBottom { get; set; }
		[NotInLayout] public override string Text { get => ""; set { } }
		[NotInLayout] public SubBandCollection SubBands { get; } = new SubBandCollection();
	}
	public class SubBandCollection : Collection<SubBand> { }
	public class SubBand : Band { public override BandKind BandKind => BandKind.SubBand; }

	public class TopMarginBand : Band { public override BandKind BandKind => BandKind.TopMargin; }
	public class BottomMarginBand : Band { public override BandKind BandKind => BandKind.BottomMargin; }
	public class ReportHeaderBand : Band { public override BandKind BandKind => BandKind.ReportHeader; }
	public class ReportFooterBand : Band { public override BandKind BandKind => BandKind.ReportFooter; }
	public class PageHeaderBand : Band { public override BandKind BandKind => BandKind.PageHeader; }
	public class PageFooterBand : Band { public override BandKind BandKind => BandKind.PageFooter; }

	public class MultiColumn
	{
		public MultiColumnMode Mode { get; set; }
		public ColumnLayout Layout { get; set; }
		public ColumnDirection ColumnDirection { get => (ColumnDirection)(int)Layout; set => Layout = (ColumnLayout)(int)value; }
		public float ColumnWidth { get; set; }
		public float ColumnSpacing { get; set; }
		public int ColumnCount { get; set; } = 1;
	}

	public class DetailBand : Band
	{
		public override BandKind BandKind => BandKind.Detail;
		[NotInLayout] public GroupFieldCollection SortFields { get; } = new GroupFieldCollection();
		[LayoutObject] public MultiColumn MultiColumn { get; } = new MultiColumn();
		public bool KeepTogetherWithDetailReports { get; set; }
	}

	public abstract class GroupBand : Band
	{
		private int _level;
		public virtual int Level { get => _level; set => _level = value; }
	}

	public class GroupSortingSummary
	{
		public bool Enabled { get; set; }
		public string FieldName { get; set; } = "";
		public SortingSummaryFunction Function { get; set; }
		public XRColumnSortOrder SortOrder { get; set; } = XRColumnSortOrder.Ascending;
		public bool IgnoreNullValues { get; set; }
	}

	public class GroupHeaderBand : GroupBand
	{
		public override BandKind BandKind => BandKind.GroupHeader;
		[NotInLayout] public GroupFieldCollection GroupFields { get; } = new GroupFieldCollection();
		public GroupUnion GroupUnion { get; set; }
		[LayoutObject] public GroupSortingSummary SortingSummary { get; } = new GroupSortingSummary();
	}

	public class GroupFooterBand : GroupBand
	{
		public override BandKind BandKind => BandKind.GroupFooter;
		public GroupFooterUnion GroupUnion { get; set; }
	}

	public class DetailReportBand : XtraReportBase
	{
		public override BandKind BandKind => BandKind.DetailReport;
		public int Level { get; set; }
	}

	public class GroupField
	{
		public GroupField() { }
		public GroupField(string fieldName) : this(fieldName, XRColumnSortOrder.Ascending) { }
		public GroupField(string fieldName, XRColumnSortOrder sortOrder) { FieldName = fieldName; SortOrder = sortOrder; }
		public string FieldName { get; set; } = "";
		public XRColumnSortOrder SortOrder { get; set; } = XRColumnSortOrder.Ascending;
	}
	public class GroupFieldCollection : Collection<GroupField>
	{
		public void AddRange(GroupField[] fields) { foreach (var f in fields) Add(f); }
	}

	public class BandCollection : IEnumerable
	{
		private readonly XtraReportBase _owner;
		internal BandCollection(XtraReportBase owner) { _owner = owner; }
		public Band this[int index] => (Band)_owner.Controls[index];
		public Band this[string name] => _owner.Controls.Cast<XRControl>().OfType<Band>().FirstOrDefault(b => b.Name == name);
		public Band this[BandKind kind] => _owner.Controls.Cast<XRControl>().OfType<Band>().FirstOrDefault(b => b.BandKind == kind);
		public Band GetBandByType(Type bandType) => _owner.Controls.Cast<XRControl>().OfType<Band>().FirstOrDefault(b => bandType.IsInstanceOfType(b));
		public int Count => _owner.Controls.Count;
		public int Add(Band band)
		{
			if (string.IsNullOrEmpty(band.Name))
				band.Name = _owner.UniqueBandName(band);
			return _owner.Controls.Add(band);
		}
		public void AddRange(Band[] bands) { foreach (var b in bands) Add(b); }
		public void Remove(Band band) => _owner.Controls.Remove(band);
		public bool Contains(Band band) => _owner.Controls.Contains(band);
		public IEnumerator GetEnumerator() => _owner.Controls.GetEnumerator();
	}

	public class CalculatedField
	{
		public CalculatedField() { }
		public CalculatedField(object dataSource, string dataMember) { DataSource = dataSource; DataMember = dataMember; }
		public string Name { get; set; } = "";
		public string DisplayName { get; set; } = "";
		public string Expression { get; set; } = "";
		public FieldType FieldType { get; set; }
		public string DataMember { get; set; } = "";
		[NotInLayout] public object DataSource { get; set; }
		public event GetValueEventHandler GetValue;
		internal bool HasGetValue => GetValue != null;
		internal object RaiseGetValue(object row)
		{
			var e = new GetValueEventArgs(row);
			GetValue?.Invoke(this, e);
			return e.Value;
		}
	}
	public delegate void GetValueEventHandler(object sender, GetValueEventArgs e);
	public class GetValueEventArgs : EventArgs
	{
		public GetValueEventArgs(object row) { Row = row; }
		public object Row { get; }
		public object Value { get; set; }
	}

	public class CalculatedFieldCollection : Collection<CalculatedField>
	{
		public CalculatedField this[string name] => this.FirstOrDefault(f => f.Name == name);
		public void AddRange(CalculatedField[] fields) { foreach (var f in fields) Add(f); }
	}

	public class ReportPrintOptions
	{
		public bool PrintOnEmptyDataSource { get; set; } = true;
		public int DetailCountOnEmptyDataSource { get; set; } = 1;
		public int DetailCount { get; set; }
		public bool BlankDetailCount { get; set; }
	}

	/// <summary>Report or detail report: a band container with data.</summary>
	public abstract class XtraReportBase : Band
	{
		protected XtraReportBase() { Bands = new BandCollection(this); }
		[NotInLayout] public BandCollection Bands { get; }
		[NotInLayout] public object DataSource { get; set; }
		public string DataMember { get; set; } = "";
		[NotInLayout] public object DataAdapter { get; set; }
		public string FilterString { get; set; } = "";
		[LayoutObject] public ReportPrintOptions ReportPrintOptions { get; } = new ReportPrintOptions();

		internal string UniqueBandName(Band band)
		{
			var baseName = band.GetType().Name.Replace("Band", "");
			if (baseName.Length == 0) baseName = "Band";
			var names = new HashSet<string>(AllBandNames());
			if (!(band is GroupBand) && !names.Contains(baseName)) return baseName;
			int i = 1;
			while (names.Contains(baseName + i)) i++;
			return baseName + i;
		}
		private IEnumerable<string> AllBandNames()
		{
			var root = RootReport ?? (this as XtraReport);
			if (root == null) return Controls.Cast<XRControl>().Select(c => c.Name);
			return new[] { root.Name }.Concat(root.AllControls<XRControl>().Select(c => c.Name));
		}
	}

	public partial class XtraReport : XtraReportBase
	{
		public XtraReport()
		{
			// a report made in code starts with no bands: the builders add the ones they need
			Name = "XtraReport";
			PaperKind = DXPaperKind.Letter;
		}

		public override BandKind BandKind => BandKind.None;

		private DXPaperKind _paperKind;
		private float _pageWidth = 850, _pageHeight = 1100;
		private bool _landscape;

		public DXPaperKind PaperKind
		{
			get => _paperKind;
			set
			{
				_paperKind = value;
				if (value != DXPaperKind.Custom)
				{
					var s = DXPaperSizes.GetSize(value);
					_pageWidth = _landscape ? s.Height : s.Width;
					_pageHeight = _landscape ? s.Width : s.Height;
				}
			}
		}
		public string PaperName { get; set; } = "";
		public bool Landscape
		{
			get => _landscape;
			set
			{
				if (value != _landscape)
				{
					var w = _pageWidth; _pageWidth = _pageHeight; _pageHeight = w;
				}
				_landscape = value;
			}
		}
		public float PageWidthF { get => _pageWidth; set => _pageWidth = value; }
		public float PageHeightF { get => _pageHeight; set => _pageHeight = value; }
		[NotInLayout] public int PageWidth { get => (int)_pageWidth; set => _pageWidth = value; }
		[NotInLayout] public int PageHeight { get => (int)_pageHeight; set => _pageHeight = value; }
		[NotInLayout] public SizeF PageSizeF { get => new SizeF(_pageWidth, _pageHeight); set { _pageWidth = value.Width; _pageHeight = value.Height; } }
		[NotInLayout] public Size PageSize { get => Size.Round(PageSizeF); set => PageSizeF = value; }
		public DXMargins Margins { get; set; } = new DXMargins(100, 100, 100, 100);
		public string DisplayName { get; set; } = "";
		public string Version { get; set; } = "";
		public ReportUnit ReportUnit { get; set; } = ReportUnit.HundredthsOfAnInch;
		public bool RequestParameters { get; set; } = true;
		public string ScriptsSource { get; set; } = "";
		public string ScriptLanguage { get; set; } = "";
		public string Watermark { get; set; } = "";
		public bool RollPaper { get; set; }
		public DevExpress.XtraPrinting.VerticalContentSplitting VerticalContentSplitting { get; set; }
		public HorizontalContentSplitting HorizontalContentSplitting { get; set; } = HorizontalContentSplitting.Exact;
		[NotInLayout] public XRControlStyleSheet StyleSheet { get; } = new XRControlStyleSheet();
		[NotInLayout] public FormattingRuleSheet FormattingRuleSheet { get; } = new FormattingRuleSheet();
		[NotInLayout] public ParameterCollection Parameters { get; } = new ParameterCollection();
		[NotInLayout] public CalculatedFieldCollection CalculatedFields { get; } = new CalculatedFieldCollection();
		[NotInLayout] public Dictionary<string, string> Extensions { get; } = new Dictionary<string, string>();
		[NotInLayout] public ExportOptions ExportOptions { get; } = new ExportOptions();
		[NotInLayout] public XtraReport MasterReport { get; internal set; }

		public event EventHandler DataSourceDemanded;
		public event EventHandler ParametersRequestBeforeShow;
		internal void RaiseDataSourceDemanded() => DataSourceDemanded?.Invoke(this, EventArgs.Empty);

		public static Band CreateBand(BandKind kind)
		{
			switch (kind)
			{
				case BandKind.TopMargin: return new TopMarginBand();
				case BandKind.BottomMargin: return new BottomMarginBand();
				case BandKind.ReportHeader: return new ReportHeaderBand();
				case BandKind.ReportFooter: return new ReportFooterBand();
				case BandKind.PageHeader: return new PageHeaderBand();
				case BandKind.PageFooter: return new PageFooterBand();
				case BandKind.GroupHeader: return new GroupHeaderBand();
				case BandKind.GroupFooter: return new GroupFooterBand();
				case BandKind.DetailReport: return new DetailReportBand();
				case BandKind.SubBand: return new SubBand();
				default: return new DetailBand();
			}
		}

		public void CreateDocument() { }
		public void CreateDocument(bool buildPagesInBackground) { }
	}

	public enum ReportUnit { HundredthsOfAnInch, TenthsOfAMillimeter, Pixels }
	public enum HorizontalContentSplitting { Exact, Smart }
}

namespace DevExpress.XtraReports.Parameters
{
	public class LookUpValue
	{
		public LookUpValue() { }
		public LookUpValue(object value, string description) { Value = value; Description = description; }
		public object Value { get; set; }
		public string Description { get; set; }
	}
	public class LookUpValueCollection : Collection<LookUpValue> { }
	public abstract class LookUpSettings { public string FilterString { get; set; } = ""; }
	public class StaticListLookUpSettings : LookUpSettings { public LookUpValueCollection LookUpValues { get; } = new LookUpValueCollection(); }
	public class DynamicListLookUpSettings : LookUpSettings
	{
		public object DataSource { get; set; }
		public string DataMember { get; set; } = "";
		public string ValueMember { get; set; } = "";
		public string DisplayMember { get; set; } = "";
	}
	public class RangeParametersSettings : ValueSourceSettings { }
	public abstract class ValueSourceSettings { }

	public class Parameter
	{
		public Parameter() { }
		public string Name { get; set; } = "";
		public string Description { get; set; } = "";
		public Type Type { get; set; } = typeof(string);
		public object Value { get; set; }
		public bool Visible { get; set; } = true;
		public bool Enabled { get; set; } = true;
		public bool MultiValue { get; set; }
		public bool AllowNull { get; set; }
		public object Tag { get; set; }
		public LookUpSettings LookUpSettings { get; set; }
		public ValueSourceSettings ValueSourceSettings { get; set; }
		public string ExpressionBindingsText { get; set; }
		public override string ToString() => Name;
	}

	public class ParameterCollection : Collection<Parameter>
	{
		public Parameter this[string name] => this.FirstOrDefault(p => p.Name == name);
		public void AddRange(Parameter[] parameters) { foreach (var p in parameters) Add(p); }
		public bool TryGetValue(string name, out Parameter parameter) { parameter = this[name]; return parameter != null; }
	}
}

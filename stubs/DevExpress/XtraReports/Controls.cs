// Stand-in for DevExpress.XtraReports.UI (report controls): the object model of a report layout that
// the report builders create and read back. Rendering is done by ReportRenderer (Export.cs).
using System.Collections;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using DevExpress.Drawing;
using DevExpress.XtraPrinting;

namespace DevExpress.XtraReports.UI
{
	/// <summary>Marks a property that the layout XML does not write.</summary>
	[AttributeUsage(AttributeTargets.Property)]
	public sealed class NotInLayoutAttribute : Attribute { }

	/// <summary>Marks a get-only sub-object whose properties the layout XML writes.</summary>
	[AttributeUsage(AttributeTargets.Property)]
	public sealed class LayoutObjectAttribute : Attribute { }

	public enum VerticalAnchorStyles { None = 0, Top = 1, Bottom = 2, Both = 3 }
	public enum HorizontalAnchorStyles { None = 0, Left = 1, Right = 2, Both = 3 }
	public enum ProcessDuplicatesMode { Leave, Merge, Suppress, SuppressAndShrink }
	public enum ProcessDuplicatesTarget { Value, Tag }
	public enum ValueSuppressType { Leave, Suppress, SuppressAndShrink, MergeByValue, MergeByTag }
	public enum ProcessNullValuesMode { Leave, Suppress, SuppressAndShrink }
	public enum CheckBoxState { Unchecked, Checked, Indeterminate }
	public enum TextAdjustMode { None, GrowOnly, ShrinkOnly, AutoScaleText }
	public enum SummaryRunning { None, Group, Page, Report }
	public enum SummaryFunc { Sum, Avg, Count, DCount, Max, Min, Median, Var, VarP, StdDev, StdDevP, RunningSum, RecordNumber, Percentage, Custom }

	public delegate void BeforePrintEventHandler(object sender, CancelEventArgs e);
	public class PrintOnPageEventArgs : EventArgs { public int PageIndex { get; set; } public int PageCount { get; set; } }

	public class XRControlStyles
	{
		private readonly XRControl _owner;
		internal XRControlStyles(XRControl owner) { _owner = owner; }
		public XRControlStyle Style { get => _owner.FindStyle(_owner.StyleName); set => _owner.StyleName = value?.Name ?? ""; }
		public XRControlStyle EvenStyle { get => _owner.FindStyle(_owner.EvenStyleName); set => _owner.EvenStyleName = value?.Name ?? ""; }
		public XRControlStyle OddStyle { get => _owner.FindStyle(_owner.OddStyleName); set => _owner.OddStyleName = value?.Name ?? ""; }
	}

	public class StylePriority
	{
		public bool UseFont { get; set; } = true;
		public bool UseForeColor { get; set; } = true;
		public bool UseBackColor { get; set; } = true;
		public bool UseBorderColor { get; set; } = true;
		public bool UseBorders { get; set; } = true;
		public bool UseBorderWidth { get; set; } = true;
		public bool UseBorderDashStyle { get; set; } = true;
		public bool UsePadding { get; set; } = true;
		public bool UseTextAlignment { get; set; } = true;
	}

	public class XRControl : Component, IEnumerable
	{
		private XRControlCollection _controls;
		private string _name = "";

		public XRControl()
		{
			_controls = new XRControlCollection(this);
			Styles = new XRControlStyles(this);
		}

		public virtual string Name { get => _name; set => _name = value ?? ""; }
		public virtual string Text { get; set; } = "";
		[NotInLayout] public object Tag { get; set; } = "";
		[NotInLayout] public XRControlCollection Controls => _controls;
		[NotInLayout] public XRControl Parent { get; internal set; }
		[NotInLayout] public virtual XtraReport Report
		{
			get
			{
				for (var c = this; c != null; c = c.Parent)
					if (c is XtraReport r) return r;
				return null;
			}
		}
		[NotInLayout] public XtraReport RootReport { get { var r = Report; while (r?.Parent != null && r.Parent.Report != null) r = r.Parent.Report; return r; } }
		[NotInLayout] public Band Band { get { for (var c = this; c != null; c = c.Parent) if (c is Band b) return b; return null; } }

		public virtual float LeftF { get; set; }
		public virtual float TopF { get; set; }
		public virtual float WidthF { get; set; } = 100f;
		public virtual float HeightF { get; set; } = 23f;
		[NotInLayout] public float RightF => LeftF + WidthF;
		[NotInLayout] public float BottomF => TopF + HeightF;
		[NotInLayout] public int Left { get => (int)LeftF; set => LeftF = value; }
		[NotInLayout] public int Top { get => (int)TopF; set => TopF = value; }
		[NotInLayout] public int Width { get => (int)WidthF; set => WidthF = value; }
		[NotInLayout] public int Height { get => (int)HeightF; set => HeightF = value; }
		[NotInLayout] public SizeF SizeF { get => new SizeF(WidthF, HeightF); set { WidthF = value.Width; HeightF = value.Height; } }
		[NotInLayout] public Size Size { get => new Size(Width, Height); set { WidthF = value.Width; HeightF = value.Height; } }
		[NotInLayout] public PointF LocationF { get => new PointF(LeftF, TopF); set { LeftF = value.X; TopF = value.Y; } }
		[NotInLayout] public PointFloat LocationFloat { get => new PointFloat(LeftF, TopF); set { LeftF = value.X; TopF = value.Y; } }
		[NotInLayout] public Point Location { get => new Point(Left, Top); set { LeftF = value.X; TopF = value.Y; } }
		[NotInLayout] public RectangleF BoundsF { get => new RectangleF(LeftF, TopF, WidthF, HeightF); set { LeftF = value.X; TopF = value.Y; WidthF = value.Width; HeightF = value.Height; } }
		[NotInLayout] public Rectangle Bounds { get => Rectangle.Round(BoundsF); set => BoundsF = value; }
		public float Dpi { get; set; } = 100f;

		public DXFont Font { get; set; }
		public Color ForeColor { get; set; } = Color.Empty;
		public Color BackColor { get; set; } = Color.Empty;
		public Color BorderColor { get; set; } = Color.Empty;
		public BorderSide Borders { get; set; } = BorderSide.None;
		public float BorderWidth { get; set; } = 1f;
		public BorderDashStyle BorderDashStyle { get; set; }
		public PaddingInfo Padding { get; set; }
		public TextAlignment TextAlignment { get; set; } = TextAlignment.TopLeft;
		public string StyleName { get; set; } = "";
		public string EvenStyleName { get; set; } = "";
		public string OddStyleName { get; set; } = "";
		[NotInLayout] public XRControlStyles Styles { get; }
		[LayoutObject] public StylePriority StylePriority { get; } = new StylePriority();
		[NotInLayout] public ExpressionBindingCollection ExpressionBindings { get; } = new ExpressionBindingCollection();
		[NotInLayout] public XRBindingCollection DataBindings { get; } = new XRBindingCollection();
		[NotInLayout] public FormattingRuleCollection FormattingRules { get; } = new FormattingRuleCollection();

		public bool Visible { get; set; } = true;
		public bool CanGrow { get; set; } = true;
		public bool CanShrink { get; set; }
		public bool KeepTogether { get; set; }
		public bool WordWrap { get; set; } = true;
		public bool CanPublish { get; set; } = true;
		public VerticalAnchorStyles AnchorVertical { get; set; }
		public HorizontalAnchorStyles AnchorHorizontal { get; set; }
		public string TextFormatString { get; set; } = "";
		public string XlsxFormatString { get; set; } = "";
		public string NavigateUrl { get; set; } = "";
		public string Target { get; set; } = "";
		public string Bookmark { get; set; } = "";
		[NotInLayout] public XRControl BookmarkParent { get; set; }
		public float SnapLineMargin { get; set; }
		public PaddingInfo SnapLinePadding { get; set; }
		public bool LockedInUserDesigner { get; set; }
		public TextAdjustMode TextFitMode { get; set; }
		public ProcessDuplicatesMode ProcessDuplicatesMode { get; set; }
		public ProcessDuplicatesTarget ProcessDuplicatesTarget { get; set; }
		public ValueSuppressType ProcessNullValues { get; set; }

		public event BeforePrintEventHandler BeforePrint;
		public event EventHandler AfterPrint;
		public event EventHandler<PrintOnPageEventArgs> PrintOnPage;

		internal bool RaiseBeforePrint()
		{
			var e = new CancelEventArgs();
			BeforePrint?.Invoke(this, e);
			return !e.Cancel;
		}
		internal void RaiseAfterPrint() => AfterPrint?.Invoke(this, EventArgs.Empty);

		internal XRControlStyle FindStyle(string name)
		{
			if (string.IsNullOrEmpty(name)) return null;
			return RootReport?.StyleSheet[name] ?? Report?.StyleSheet[name];
		}
		private XRControlStyle EffectiveStyle => FindStyle(StyleName);

		/// <summary>
		/// A style's value wins over the control's own where StylePriority says so; otherwise the control's own
		/// value, then its style's, then the parent's.
		/// </summary>
		private T FromParents<T>(Func<XRControl, T> own, Func<XRControlStyle, T> style, Func<T, bool> isSet, Func<StylePriority, bool> priority, T fallback)
		{
			for (var c = this; c != null; c = c.Parent)
			{
				var st = c.EffectiveStyle;
				var v = own(c);
				if (st != null && isSet(style(st)) && (priority(c.StylePriority) || !isSet(v)))
					return style(st);
				if (isSet(v)) return v;
			}
			return fallback;
		}

		public DXFont GetEffectiveFont() => FromParents(c => c.Font, s => s.Font, f => f != null, p => p.UseFont, new DXFont("Arial", 9.75f));
		public Color GetEffectiveForeColor() => FromParents(c => c.ForeColor, s => s.ForeColor, c => !c.IsEmpty, p => p.UseForeColor, Color.Black);
		public Color GetEffectiveBackColor() => FromParents(c => c.BackColor, s => s.BackColor, c => !c.IsEmpty, p => p.UseBackColor, Color.Transparent);
		public Color GetEffectiveBorderColor() => FromParents(c => c.BorderColor, s => s.BorderColor, c => !c.IsEmpty, p => p.UseBorderColor, Color.Black);
		public BorderSide GetEffectiveBorders() => (StylePriority.UseBorders ? EffectiveStyle?.Borders : null) ?? Borders;
		public float GetEffectiveBorderWidth() => (StylePriority.UseBorderWidth ? EffectiveStyle?.BorderWidth : null) ?? BorderWidth;
		public BorderDashStyle GetEffectiveBorderDashStyle() => (StylePriority.UseBorderDashStyle ? EffectiveStyle?.BorderDashStyle : null) ?? BorderDashStyle;
		public PaddingInfo GetEffectivePadding() => StylePriority.UsePadding && EffectiveStyle != null && EffectiveStyle.Padding != PaddingInfo.Empty ? EffectiveStyle.Padding : Padding;
		public TextAlignment GetEffectiveTextAlignment() => (StylePriority.UseTextAlignment ? EffectiveStyle?.TextAlignment : null) ?? TextAlignment;

		public XRControl FindControl(string name, bool ignoreCase)
		{
			foreach (XRControl c in Controls)
			{
				if (string.Equals(c.Name, name, ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal))
					return c;
				var found = c.FindControl(name, ignoreCase);
				if (found != null) return found;
			}
			return null;
		}

		public IEnumerable<T> AllControls<T>() where T : XRControl
		{
			foreach (XRControl c in Controls)
			{
				if (c is T t) yield return t;
				foreach (var sub in c.AllControls<T>())
					yield return sub;
			}
		}

		public void BringToFront() { Parent?.Controls.MoveTo(this, Parent.Controls.Count - 1); }
		public void SendToBack() { Parent?.Controls.MoveTo(this, 0); }

		public IEnumerator GetEnumerator() => Controls.GetEnumerator();
		public override string ToString() => Name;
	}

	public struct PointFloat
	{
		public PointFloat(float x, float y) { X = x; Y = y; }
		public float X { get; set; }
		public float Y { get; set; }
	}

	public class XRControlCollection : CollectionBase
	{
		private readonly XRControl _owner;
		public XRControlCollection(XRControl owner) { _owner = owner; }
		public XRControl Owner => _owner;
		public XRControl this[int index] => (XRControl)List[index];
		public XRControl this[string name] => List.Cast<XRControl>().FirstOrDefault(c => c.Name == name);
		public int Add(XRControl control) => List.Add(control);
		public void AddRange(XRControl[] controls) { foreach (var c in controls) Add(c); }
		public void Remove(XRControl control) => List.Remove(control);
		public bool Contains(XRControl control) => List.Contains(control);
		public int IndexOf(XRControl control) => List.IndexOf(control);
		public void Insert(int index, XRControl control) => List.Insert(index, control);
		internal void MoveTo(XRControl control, int index) { InnerList.Remove(control); InnerList.Insert(Math.Min(index, InnerList.Count), control); }
		protected override void OnInsertComplete(int index, object value) { ((XRControl)value).Parent = _owner; }
		protected override void OnRemoveComplete(int index, object value) { if (((XRControl)value).Parent == _owner) ((XRControl)value).Parent = null; }
		protected override void OnClear() { foreach (XRControl c in InnerList) c.Parent = null; }
	}

	#region controls

	public class XRLabel : XRControl
	{
		public XRLabel() { }
		public bool Multiline { get; set; }
		public bool AutoWidth { get; set; }
		public float Angle { get; set; }
		public string[] Lines { get => (Text ?? "").Split('\n'); set => Text = string.Join("\n", value ?? new string[0]); }
		public string NullValueText { get; set; } = "";
		[LayoutObject] public XRSummary Summary { get; set; } = new XRSummary();
		public bool AllowMarkupText { get; set; }
	}

	public class XRSummary
	{
		public SummaryRunning Running { get; set; } = SummaryRunning.None;
		public SummaryFunc Func { get; set; } = SummaryFunc.Sum;
		public string FormatString { get; set; } = "";
		public bool IgnoreNullValues { get; set; }
		public XRSummary() { }
		public XRSummary(SummaryRunning running) { Running = running; }
		public XRSummary(SummaryRunning running, SummaryFunc func, string formatString) { Running = running; Func = func; FormatString = formatString; }
	}

	public class XRPanel : XRControl
	{
		public XRPanel() { WidthF = 300f; HeightF = 75f; }
	}

	public class XRPageInfo : XRLabel
	{
		public PageInfo PageInfo { get; set; } = PageInfo.NumberOfTotal;
		public string Format { get => TextFormatString; set => TextFormatString = value; }
		public int StartPageNumber { get; set; } = 1;
		[NotInLayout] public Band RunningBand { get; set; }
	}

	public class XRCheckBox : XRControl
	{
		public bool Checked { get => CheckBoxState == CheckBoxState.Checked; set => CheckBoxState = value ? CheckBoxState.Checked : CheckBoxState.Unchecked; }
		public CheckBoxState CheckBoxState { get; set; }
		public CheckBoxState CheckState { get => CheckBoxState; set => CheckBoxState = value; }
		public GlyphAlignment GlyphAlignment { get; set; }
	}
	public enum GlyphAlignment { Near, Center, Far }

	public class XRPictureBox : XRControl
	{
		public ImageSizeMode Sizing { get; set; } = ImageSizeMode.Normal;
		public string ImageUrl { get; set; } = "";
		[NotInLayout] public ImageSource ImageSource { get; set; }
		public ImageAlignment ImageAlignment { get; set; }
	}
	public enum ImageAlignment { Default, TopLeft, TopCenter, TopRight, MiddleLeft, MiddleCenter, MiddleRight, BottomLeft, BottomCenter, BottomRight }
	public class ImageSource
	{
		public ImageSource(DXImage image) { Image = image; }
		public ImageSource(bool isSvg, byte[] data) { Data = data; }
		public DXImage Image { get; }
		public byte[] Data { get; }
		public static ImageSource FromFile(string path) => new ImageSource(DXImage.FromFile(path));
	}

	public class XRRichText : XRControl
	{
		public string Html { get; set; } = "";
		public string Rtf { get; set; } = "";
		public void LoadFile(Stream stream, XRRichTextStreamType type) { using (var r = new StreamReader(stream)) { var t = r.ReadToEnd(); if (type == XRRichTextStreamType.HtmlText) Html = t; else if (type == XRRichTextStreamType.RtfText) Rtf = t; else Text = t; } }
	}
	public enum XRRichTextStreamType { RtfText, PlainText, HtmlText, XmlText }

	public class XRBarCode : XRControl
	{
		public XRBarCode() { WidthF = 200f; HeightF = 100f; }
		[NotInLayout] public DevExpress.XtraPrinting.BarCode.BarCodeGeneratorBase Symbology { get; set; } = new DevExpress.XtraPrinting.BarCode.Code128Generator();
		public bool ShowText { get; set; } = true;
		public bool AutoModule { get; set; }
		public float Module { get; set; } = 2f;
		public BarCodeOrientation Orientation { get; set; }
		public TextAlignment Alignment { get; set; } = TextAlignment.TopLeft;
		public byte[] BinaryData { get; set; }
	}
	public enum BarCodeOrientation { Normal, UpsideDown, RotateLeft, RotateRight }

	public class XRZipCode : XRControl
	{
		public int SegmentWidth { get; set; } = 4;
	}

	public enum ShapeKind { Rectangle, Ellipse, Line, Arrow, Star, Polygon, Cross, Bracket, Brace }
	public class XRShape : XRControl
	{
		public int Angle { get; set; }
		public Color FillColor { get; set; } = Color.Transparent;
		public int LineWidth { get; set; } = 1;
		[NotInLayout] public ShapeBase Shape { get; set; } = new ShapeRectangle();
		public bool Stretch { get; set; }
	}
	public abstract class ShapeBase { public virtual ShapeKind Kind => ShapeKind.Rectangle; public int Fillet { get; set; } }
	public class ShapeRectangle : ShapeBase { }
	public class ShapeEllipse : ShapeBase { public override ShapeKind Kind => ShapeKind.Ellipse; }
	public class ShapeLine : ShapeBase { public override ShapeKind Kind => ShapeKind.Line; }

	public class XRLine : XRControl { public int LineWidth { get; set; } = 1; public LineDirection LineDirection { get; set; } }
	public enum LineDirection { Horizontal, Vertical, Slant, BackSlant }

	public class XRSubreport : XRControl
	{
		public string ReportSourceUrl { get; set; } = "";
		[NotInLayout] public XtraReport ReportSource { get; set; }
		[NotInLayout] public ParameterBindingCollection ParameterBindings { get; } = new ParameterBindingCollection();
		public bool GenerateOwnPages { get; set; }
	}

	public class XRSparkline : XRControl
	{
		public string ValueMember { get; set; } = "";
		public string DataMember { get; set; } = "";
		[NotInLayout] public object DataSource { get; set; }
	}

	public class XRPageBreak : XRControl { }

	/// <summary>Cross-tab control: holds its data source; exports print its cells through the pivot grid builder.</summary>
	public class XRCrossTab : XRControl
	{
		[NotInLayout] public object DataSource { get; set; }
		public string DataMember { get; set; } = "";
	}

	#endregion

	#region tables

	public class XRTable : XRControl
	{
		public XRTable() { }
		[NotInLayout] public XRTableRowCollection Rows => new XRTableRowCollection(this);
		public void BeginInit() { }
		public void EndInit() { }
		public void AdjustSize() { HeightF = Rows.Cast<XRTableRow>().Sum(r => r.HeightF); }
	}

	public class XRTableRow : XRControl
	{
		/// <summary>A row sits below the rows before it and is as wide as its table.</summary>
		public override float TopF
		{
			get => Parent is XRTable t ? t.Controls.Cast<XRControl>().TakeWhile(r => r != this).Sum(r => r.HeightF) : base.TopF;
			set => base.TopF = value;
		}
		public override float LeftF { get => Parent is XRTable ? 0 : base.LeftF; set => base.LeftF = value; }
		public override float WidthF { get => Parent is XRTable t ? t.WidthF : base.WidthF; set => base.WidthF = value; }
		[NotInLayout] public XRTableCellCollection Cells => new XRTableCellCollection(this);
		[NotInLayout] public XRTable Table => Parent as XRTable;
		[NotInLayout] public int Index => Parent == null ? -1 : Parent.Controls.IndexOf(this);
		public double Weight { get; set; } = 1;
	}

	public class XRTableCell : XRLabel
	{
		/// <summary>A cell sits right of the cells before it and is as high as its row.</summary>
		public override float LeftF
		{
			get => Parent is XRTableRow r ? r.Controls.Cast<XRControl>().TakeWhile(c => c != this).Sum(c => c.WidthF) : base.LeftF;
			set => base.LeftF = value;
		}
		public override float TopF { get => Parent is XRTableRow ? 0 : base.TopF; set => base.TopF = value; }
		public override float HeightF { get => Parent is XRTableRow r ? r.HeightF : base.HeightF; set { if (Parent is XRTableRow r) r.HeightF = value; else base.HeightF = value; } }
		[NotInLayout] public XRTableRow Row => Parent as XRTableRow;
		[NotInLayout] public int Index => Parent == null ? -1 : Parent.Controls.IndexOf(this);
		public double Weight { get; set; } = 1;
		public int RowSpan { get; set; } = 1;
	}

	public class XRTableRowCollection : IEnumerable
	{
		private readonly XRTable _table;
		internal XRTableRowCollection(XRTable table) { _table = table; }
		public XRTableRow this[int index] => (XRTableRow)_table.Controls[index];
		public int Count => _table.Controls.Count;
		public XRTableRow FirstRow => Count > 0 ? this[0] : null;
		public XRTableRow LastRow => Count > 0 ? this[Count - 1] : null;
		public void Add(XRTableRow row) => _table.Controls.Add(row);
		public void AddRange(XRTableRow[] rows) { foreach (var r in rows) Add(r); }
		public void Remove(XRTableRow row) => _table.Controls.Remove(row);
		public void Insert(int index, XRTableRow row) => _table.Controls.Insert(index, row);
		public IEnumerator GetEnumerator() => _table.Controls.GetEnumerator();
	}

	public class XRTableCellCollection : IEnumerable
	{
		private readonly XRTableRow _row;
		internal XRTableCellCollection(XRTableRow row) { _row = row; }
		public XRTableCell this[int index] => (XRTableCell)_row.Controls[index];
		public int Count => _row.Controls.Count;
		public void Add(XRTableCell cell) => _row.Controls.Add(cell);
		public void AddRange(XRTableCell[] cells) { foreach (var c in cells) Add(c); }
		public void Remove(XRTableCell cell) => _row.Controls.Remove(cell);
		public void Insert(int index, XRTableCell cell) => _row.Controls.Insert(index, cell);
		public IEnumerator GetEnumerator() => _row.Controls.GetEnumerator();
	}

	#endregion

	#region styles, rules, bindings

	public class XRControlStyle : ICloneable
	{
		public XRControlStyle() { }
		public XRControlStyle(XRControlStyle source)
		{
			if (source == null) return;
			Name = source.Name; Font = source.Font; ForeColor = source.ForeColor; BackColor = source.BackColor;
			BorderColor = source.BorderColor; Borders = source.Borders; BorderWidth = source.BorderWidth;
			BorderDashStyle = source.BorderDashStyle; Padding = source.Padding; TextAlignment = source.TextAlignment;
			StyleUsing = source.StyleUsing;
		}
		public string Name { get; set; } = "";
		public DXFont Font { get; set; }
		public Color ForeColor { get; set; } = Color.Empty;
		public Color BackColor { get; set; } = Color.Empty;
		public Color BorderColor { get; set; } = Color.Empty;
		public BorderSide? Borders { get; set; }
		public float BorderWidth { get; set; } = 1f;
		public BorderDashStyle? BorderDashStyle { get; set; }
		public PaddingInfo Padding { get; set; }
		public TextAlignment? TextAlignment { get; set; }
		[LayoutObject] public StyleUsing StyleUsing { get; set; } = new StyleUsing();
		public object Clone() => new XRControlStyle(this);
		public override string ToString() => Name;
	}
	public class StyleUsing
	{
		public bool UseFont { get; set; } = true;
		public bool UseForeColor { get; set; } = true;
		public bool UseBackColor { get; set; } = true;
		public bool UseBorders { get; set; } = true;
		public bool UseBorderColor { get; set; } = true;
		public bool UseBorderWidth { get; set; } = true;
		public bool UsePadding { get; set; } = true;
		public bool UseTextAlignment { get; set; } = true;
	}

	public class XRControlStyleSheet : CollectionBase
	{
		public XRControlStyle this[string name] => List.Cast<XRControlStyle>().FirstOrDefault(s => string.Equals(s.Name, name, StringComparison.Ordinal));
		public XRControlStyle this[int index] => (XRControlStyle)List[index];
		public int Add(XRControlStyle style) { var old = this[style.Name]; if (old != null) List.Remove(old); return List.Add(style); }
		public void AddRange(XRControlStyle[] styles) { foreach (var s in styles) Add(s); }
		public void Remove(XRControlStyle style) => List.Remove(style);
		public bool Contains(string name) => this[name] != null;
	}

	public class XRFormattingRuleFormatting
	{
		public Color ForeColor { get; set; } = Color.Empty;
		public Color BackColor { get; set; } = Color.Empty;
		public DXFont Font { get; set; }
		public bool? Visible { get; set; }
		public TextAlignment? TextAlignment { get; set; }
		public BorderSide? Borders { get; set; }
		public float BorderWidth { get; set; }
		public Color BorderColor { get; set; } = Color.Empty;
		public BorderDashStyle? BorderDashStyle { get; set; }
		public PaddingInfo Padding { get; set; }
	}

	public class FormattingRule
	{
		public string Name { get; set; } = "";
		public string Condition { get; set; } = "";
		public string DataMember { get; set; } = "";
		[NotInLayout] public object DataSource { get; set; }
		[LayoutObject] public XRFormattingRuleFormatting Formatting { get; } = new XRFormattingRuleFormatting();
	}

	public class FormattingRuleCollection : List<FormattingRule> { }

	public class FormattingRuleSheet : List<FormattingRule>
	{
		public FormattingRule this[string name] => this.FirstOrDefault(r => r.Name == name);
	}

	public class ExpressionBinding
	{
		public ExpressionBinding() { }
		public ExpressionBinding(string propertyName, string expression) : this("BeforePrint", propertyName, expression) { }
		public ExpressionBinding(string eventName, string propertyName, string expression) { EventName = eventName; PropertyName = propertyName; Expression = expression; }
		public string EventName { get; set; } = "BeforePrint";
		public string PropertyName { get; set; } = "";
		public string Expression { get; set; } = "";
	}

	public class ExpressionBindingCollection : Collection<ExpressionBinding>
	{
		public ExpressionBinding this[string eventName, string propertyName] => this.FirstOrDefault(b => b.EventName == eventName && b.PropertyName == propertyName);
		public void AddRange(IEnumerable<ExpressionBinding> bindings) { foreach (var b in bindings) Add(b); }
	}

	public class XRBinding
	{
		public XRBinding() { }
		public XRBinding(string propertyName, object dataSource, string dataMember) : this(propertyName, dataSource, dataMember, "") { }
		public XRBinding(string propertyName, object dataSource, string dataMember, string formatString) { PropertyName = propertyName; DataSource = dataSource; DataMember = dataMember; FormatString = formatString; }
		public string PropertyName { get; set; } = "";
		[NotInLayout] public object DataSource { get; set; }
		public string DataMember { get; set; } = "";
		public string FormatString { get; set; } = "";
	}

	public class XRBindingCollection : Collection<XRBinding>
	{
		public XRBinding this[string propertyName] => this.FirstOrDefault(b => b.PropertyName == propertyName);
		public XRBinding Add(string propertyName, object dataSource, string dataMember) => Add(propertyName, dataSource, dataMember, "");
		public XRBinding Add(string propertyName, object dataSource, string dataMember, string formatString)
		{
			var b = new XRBinding(propertyName, dataSource, dataMember, formatString);
			Add(b);
			return b;
		}
	}

	public class ParameterBinding
	{
		public ParameterBinding() { }
		public ParameterBinding(string parameterName, object dataSource, string dataMember) { ParameterName = parameterName; DataSource = dataSource; DataMember = dataMember; }
		public ParameterBinding(string parameterName, DevExpress.XtraReports.Parameters.Parameter parameter) { ParameterName = parameterName; Parameter = parameter; }
		public string ParameterName { get; set; } = "";
		public object DataSource { get; set; }
		public string DataMember { get; set; } = "";
		public DevExpress.XtraReports.Parameters.Parameter Parameter { get; set; }
	}
	public class ParameterBindingCollection : Collection<ParameterBinding> { }

	#endregion
}

// Stand-in for DevExpress.XtraPivotGrid, DevExpress.Data.PivotGrid, DevExpress.PivotGrid.Printing and
// DevExpress.XtraReports.UI.PivotGrid (XRPivotGrid): a pivot engine over the data source that the
// cross-tab builder reads cell by cell (row / column values with totals and grand totals, summaries,
// date group intervals, sorting, sort by summary, percent and variation display types).
using System.Collections;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using DevExpress.Data.PivotGrid;
using DevExpress.Drawing;
using DevExpress.Utils;
using DevExpress.XtraPivotGrid;
using DevExpress.XtraReports.UI;

namespace DevExpress.Data.PivotGrid
{
	public enum PivotSummaryType { Count, Sum, Min, Max, Average, StdDev, StdDevp, Var, Varp, Custom, CountDistinct, Median, Mode }
	public enum PivotSortOrder { Ascending, Descending }
}

namespace DevExpress.Utils
{
	public enum FormatType { None, Numeric, DateTime, Custom }

	public class FormatInfo
	{
		public FormatType FormatType { get; set; }
		public string FormatString { get; set; } = "";
		public IFormatProvider Format { get; set; }
		public string GetDisplayText(object value)
		{
			if (value == null || value is DBNull) return "";
			if (string.IsNullOrEmpty(FormatString) || FormatType == FormatType.None) return Convert.ToString(value, CultureInfo.CurrentCulture);
			var fmt = FormatString.Contains("{0") ? FormatString : "{0:" + FormatString + "}";
			try { return string.Format(Format ?? CultureInfo.CurrentCulture, fmt, value); }
			catch (FormatException) { return Convert.ToString(value, CultureInfo.CurrentCulture); }
		}
	}
}

namespace DevExpress.XtraPivotGrid
{
	public enum PivotArea { RowArea, ColumnArea, FilterArea, DataArea }
	public enum PivotGroupInterval { Default, Date, DateDay, DateDayOfWeek, DateDayOfYear, DateWeekOfMonth, DateWeekOfYear, DateMonth, DateQuarter, DateYear, YearAge, MonthAge, WeekAge, DayAge, Alphabetical, Numeric, Hour, Custom, DateMonthYear, DateQuarterYear, DateHour, DateHourMinute, DateHourMinuteSecond, Minute, Second }
	public enum PivotGridValueType { Value, Total, GrandTotal, CustomTotal }
	public enum PivotTotalsLocation { Near, Far }
	public enum PivotRowTotalsLocation { Near, Far, Tree }
	public enum PivotSummaryDisplayType { Default, AbsoluteVariation, PercentVariation, PercentOfColumn, PercentOfRow, PercentOfColumnGrandTotal, PercentOfRowGrandTotal, PercentOfGrandTotal, RankInColumnSmallestToLargest, RankInColumnLargestToSmallest, RankInRowSmallestToLargest, RankInRowLargestToSmallest, Index }
	public enum PivotSortMode { Default, Value, DisplayText, Key, None, Custom }

	public class PivotGridFieldSortBySummaryInfo
	{
		public PivotGridFieldBase Field { get; set; }
		public string FieldName { get; set; } = "";
		public PivotSummaryType SummaryType { get; set; } = PivotSummaryType.Sum;
	}

	public class PivotGridFieldBase
	{
		public PivotGridFieldBase() { }
		public PivotGridFieldBase(string fieldName, PivotArea area) { FieldName = fieldName; Area = area; }
		public string Name { get; set; } = "";
		public string FieldName { get; set; } = "";
		public string Caption { get; set; } = "";
		public PivotArea Area { get; set; }
		public int AreaIndex { get; set; } = -1;
		public bool Visible { get; set; } = true;
		public string UnboundFieldName { get; set; } = "";
		public string UnboundExpression { get; set; } = "";
		public PivotSummaryType SummaryType { get; set; } = PivotSummaryType.Sum;
		public PivotSummaryDisplayType SummaryDisplayType { get; set; }
		public PivotGroupInterval GroupInterval { get; set; }
		public PivotSortOrder SortOrder { get; set; }
		public PivotSortMode SortMode { get; set; }
		public PivotGridFieldSortBySummaryInfo SortBySummaryInfo { get; } = new PivotGridFieldSortBySummaryInfo();
		public FormatInfo ValueFormat { get; } = new FormatInfo();
		public FormatInfo CellFormat { get; } = new FormatInfo();
		public FormatInfo TotalValueFormat { get; } = new FormatInfo();
		public FormatInfo GrandTotalCellFormat { get; } = new FormatInfo();
		public int Width { get; set; } = 100;
		public int MinWidth { get; set; } = 20;
		public int Index { get; internal set; }

		/// <summary>The text of a row or column value, with the value format and the group interval's names.</summary>
		public string GetDisplayText(object value)
		{
			if (value == null || value is DBNull) return "";
			if (!string.IsNullOrEmpty(ValueFormat.FormatString) && ValueFormat.FormatType != FormatType.None)
			{
				if (ValueFormat.FormatType == FormatType.DateTime && GroupInterval == PivotGroupInterval.DateMonth && value is int m)
					return new DateTime(2000, Math.Max(1, Math.Min(12, m)), 1).ToString(ValueFormat.FormatString, CultureInfo.CurrentCulture);
				return ValueFormat.GetDisplayText(value);
			}
			switch (GroupInterval)
			{
				case PivotGroupInterval.DateMonth when value is int month && month >= 1 && month <= 12:
					return CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(month);
				case PivotGroupInterval.DateDayOfWeek when value is DayOfWeek dw:
					return CultureInfo.CurrentCulture.DateTimeFormat.GetDayName(dw);
				case PivotGroupInterval.DateMonthYear when value is DateTime my:
					return my.ToString("MMMM yyyy", CultureInfo.CurrentCulture);
				case PivotGroupInterval.DateQuarterYear when value is DateTime qy:
					return "Q" + ((qy.Month - 1) / 3 + 1) + " " + qy.Year;
				case PivotGroupInterval.DateQuarter when value is int q:
					return "Qtr " + q;
				case PivotGroupInterval.Date when value is DateTime d:
					return d.ToShortDateString();
			}
			return Convert.ToString(value, CultureInfo.CurrentCulture);
		}
	}

	public class PivotGridOptionsView
	{
		public bool ShowColumnGrandTotals { get; set; } = true;
		public bool ShowColumnTotals { get; set; } = true;
		public bool ShowRowGrandTotals { get; set; } = true;
		public bool ShowRowTotals { get; set; } = true;
		public PivotTotalsLocation ColumnTotalsLocation { get; set; } = PivotTotalsLocation.Far;
		public PivotRowTotalsLocation RowTotalsLocation { get; set; } = PivotRowTotalsLocation.Far;
		public bool ShowDataHeaders { get; set; } = true;
		public bool ShowHorzLines { get; set; } = true;
		public bool ShowVertLines { get; set; } = true;
		public bool ShowColumnHeaders { get; set; } = true;
		public bool ShowRowHeaders { get; set; } = true;
		public bool ShowFilterHeaders { get; set; } = true;
		public bool ShowGrandTotalsForSingleValues { get; set; }
		public bool ShowTotalsForSingleValues { get; set; }
	}

	public class PivotGridOptionsPrint
	{
		public bool PrintHeadersOnEveryPage { get; set; }
		public DefaultBoolean PrintHorzLines { get; set; } = DefaultBoolean.Default;
		public DefaultBoolean PrintVertLines { get; set; } = DefaultBoolean.Default;
		public bool PrintColumnHeaders { get; set; } = true;
		public bool PrintDataHeaders { get; set; } = true;
		public bool PrintFilterHeaders { get; set; } = true;
		public bool PrintRowHeaders { get; set; } = true;
	}

	public enum PivotDataArea { None, ColumnArea, RowArea }
	public class PivotGridOptionsDataField
	{
		public int ColumnValueLineCount { get; set; } = 1;
		public int RowValueLineCount { get; set; } = 1;
		public PivotDataArea Area { get; set; } = PivotDataArea.None;
		public int AreaIndex { get; set; } = -1;
		public string Caption { get; set; } = "";
	}

	/// <summary>The computed pivot: row and column axes of value tuples plus totals, and the cells.</summary>
	internal sealed class PivotEngine
	{
		internal sealed class AxisItem
		{
			public object[] Values;
			public int Level;              // number of fields the item fixes
			public PivotGridValueType Type;
			public int DataIndex;          // data field of this column (when the data fields sit in the column area)
		}

		private readonly List<PivotGridFieldBase> _rowFields, _colFields, _dataFields;
		private readonly List<object[]> _rowKeys = new List<object[]>(), _colKeys = new List<object[]>();
		private readonly List<object> _rows;
		private readonly Func<object, string, object> _get;
		public readonly List<AxisItem> Rows = new List<AxisItem>();
		public readonly List<AxisItem> Columns = new List<AxisItem>();
		private readonly Dictionary<string, object> _cache = new Dictionary<string, object>();

		public PivotEngine(IEnumerable<PivotGridFieldBase> fields, object dataSource, PivotGridOptionsView view)
		{
			var visible = fields.Where(f => f.Visible).ToList();
			List<PivotGridFieldBase> Area(PivotArea a) => visible.Where(f => f.Area == a).Select((f, i) => (f, i)).OrderBy(x => x.f.AreaIndex < 0 ? int.MaxValue : x.f.AreaIndex).ThenBy(x => x.i).Select(x => x.f).ToList();
			_rowFields = Area(PivotArea.RowArea);
			_colFields = Area(PivotArea.ColumnArea);
			_dataFields = Area(PivotArea.DataArea);
			var data = new ReportData(dataSource, "");
			_rows = data.Rows;
			_get = data.Get;

			var rowTuples = _rows.Select(r => _rowFields.Select(f => Key(f, r)).ToArray()).ToList();
			var colTuples = _rows.Select(r => _colFields.Select(f => Key(f, r)).ToArray()).ToList();
			for (int i = 0; i < _rows.Count; i++) { _rowKeys.Add(rowTuples[i]); _colKeys.Add(colTuples[i]); }

			Rows.AddRange(BuildAxis(_rowFields, rowTuples, view.ShowRowTotals, view.ShowRowGrandTotals, view.RowTotalsLocation == PivotRowTotalsLocation.Near, false));
			var cols = BuildAxis(_colFields, colTuples, view.ShowColumnTotals, view.ShowColumnGrandTotals, view.ColumnTotalsLocation == PivotTotalsLocation.Near, true);
			foreach (var c in cols)
				for (int d = 0; d < Math.Max(1, _dataFields.Count); d++)
					Columns.Add(new AxisItem { Values = c.Values, Level = c.Level, Type = c.Type, DataIndex = d });
		}

		private object Key(PivotGridFieldBase f, object row)
		{
			var name = !string.IsNullOrEmpty(f.FieldName) ? f.FieldName : f.UnboundFieldName;
			var v = _get(row, name);
			if (v is DBNull) v = null;
			if (v is DateTime d)
			{
				switch (f.GroupInterval)
				{
					case PivotGroupInterval.Date: return d.Date;
					case PivotGroupInterval.DateDay: return d.Day;
					case PivotGroupInterval.DateDayOfWeek: return d.DayOfWeek;
					case PivotGroupInterval.DateDayOfYear: return d.DayOfYear;
					case PivotGroupInterval.DateMonth: return d.Month;
					case PivotGroupInterval.DateQuarter: return (d.Month - 1) / 3 + 1;
					case PivotGroupInterval.DateYear: return d.Year;
					case PivotGroupInterval.DateMonthYear: return new DateTime(d.Year, d.Month, 1);
					case PivotGroupInterval.DateQuarterYear: return new DateTime(d.Year, (d.Month - 1) / 3 * 3 + 1, 1);
					case PivotGroupInterval.Hour: return d.Hour;
					case PivotGroupInterval.DateHour: return new DateTime(d.Year, d.Month, d.Day, d.Hour, 0, 0);
					case PivotGroupInterval.Minute: return d.Minute;
					case PivotGroupInterval.Second: return d.Second;
				}
			}
			if (f.GroupInterval == PivotGroupInterval.Alphabetical && v != null)
			{
				var s = Convert.ToString(v);
				return s.Length > 0 ? s.Substring(0, 1).ToUpperInvariant() : "";
			}
			return v;
		}

		private static int CompareValues(object x, object y)
		{
			if (x == null) return y == null ? 0 : -1;
			if (y == null) return 1;
			if (x is IComparable cx && x.GetType() == y.GetType()) return cx.CompareTo(y);
			return string.Compare(Convert.ToString(x, CultureInfo.CurrentCulture), Convert.ToString(y, CultureInfo.CurrentCulture), StringComparison.CurrentCulture);
		}

		private IEnumerable<AxisItem> BuildAxis(List<PivotGridFieldBase> fields, List<object[]> tuples, bool totals, bool grandTotal, bool totalsNear, bool isColumn)
		{
			var result = new List<AxisItem>();
			if (fields.Count == 0)
			{
				result.Add(new AxisItem { Values = new object[0], Level = 0, Type = PivotGridValueType.GrandTotal });
				return result;
			}
			void Level(IEnumerable<int> rowIndexes, object[] prefix, int level)
			{
				var f = fields[level];
				var groups = rowIndexes.GroupBy(i => tuples[i][level], new ValueComparer()).ToList();
				IEnumerable<IGrouping<object, int>> ordered;
				var sumField = f.SortBySummaryInfo.Field ?? (string.IsNullOrEmpty(f.SortBySummaryInfo.FieldName) ? null : _dataFields.FirstOrDefault(d => d.FieldName == f.SortBySummaryInfo.FieldName));
				if (sumField != null)
				{
					Func<IGrouping<object, int>, object> key = g => Aggregate(sumField, g);
					ordered = f.SortOrder == PivotSortOrder.Descending ? groups.OrderByDescending(key, Comparer<object>.Create(CompareValues)) : groups.OrderBy(key, Comparer<object>.Create(CompareValues));
				}
				else
					ordered = f.SortOrder == PivotSortOrder.Descending ? groups.OrderByDescending(g => g.Key, Comparer<object>.Create(CompareValues)) : groups.OrderBy(g => g.Key, Comparer<object>.Create(CompareValues));
				foreach (var g in ordered)
				{
					var values = prefix.Concat(new[] { g.Key }).ToArray();
					var isLast = level == fields.Count - 1;
					var total = new AxisItem { Values = values, Level = level + 1, Type = PivotGridValueType.Total };
					if (!isLast && totals && totalsNear) result.Add(total);
					if (isLast)
						result.Add(new AxisItem { Values = values, Level = level + 1, Type = PivotGridValueType.Value });
					else
						Level(g, values, level + 1);
					if (!isLast && totals && !totalsNear) result.Add(total);
				}
			}
			Level(Enumerable.Range(0, tuples.Count), new object[0], 0);
			if (grandTotal)
			{
				var gt = new AxisItem { Values = new object[0], Level = 0, Type = PivotGridValueType.GrandTotal };
				if (totalsNear && isColumn) result.Insert(0, gt); else result.Add(gt);
			}
			return result;
		}

		private sealed class ValueComparer : IEqualityComparer<object>
		{
			public new bool Equals(object x, object y) => CompareValues(x, y) == 0;
			public int GetHashCode(object obj) => obj == null ? 0 : Convert.ToString(obj, CultureInfo.InvariantCulture).GetHashCode();
		}

		private bool Matches(int row, AxisItem item, List<object[]> keys)
		{
			for (int k = 0; k < item.Level; k++)
				if (CompareValues(keys[row][k], item.Values[k]) != 0) return false;
			return true;
		}

		private readonly Dictionary<AxisItem, HashSet<int>> _rowMatches = new Dictionary<AxisItem, HashSet<int>>();
		private readonly Dictionary<AxisItem, HashSet<int>> _colMatches = new Dictionary<AxisItem, HashSet<int>>();

		/// <summary>The data rows that fall under an axis item (kept, as every cell of the item asks again).</summary>
		private HashSet<int> RowsOf(AxisItem item, List<object[]> keys, Dictionary<AxisItem, HashSet<int>> cache)
		{
			if (!cache.TryGetValue(item, out var set))
				cache[item] = set = new HashSet<int>(Enumerable.Range(0, _rows.Count).Where(i => Matches(i, item, keys)));
			return set;
		}

		private object Aggregate(PivotGridFieldBase f, IEnumerable<int> rowIndexes)
		{
			var name = !string.IsNullOrEmpty(f.FieldName) ? f.FieldName : f.UnboundFieldName;
			var values = rowIndexes.Select(i => _get(_rows[i], name)).Where(v => v != null && !(v is DBNull)).ToList();
			if (f.SummaryType == PivotSummaryType.Count) return values.Count;
			if (f.SummaryType == PivotSummaryType.CountDistinct) return values.Select(v => Convert.ToString(v, CultureInfo.InvariantCulture)).Distinct().Count();
			if (values.Count == 0) return null;
			switch (f.SummaryType)
			{
				case PivotSummaryType.Min: return values.Aggregate((x, y) => CompareValues(x, y) <= 0 ? x : y);
				case PivotSummaryType.Max: return values.Aggregate((x, y) => CompareValues(x, y) >= 0 ? x : y);
			}
			var nums = values.Select(v => { try { return Convert.ToDecimal(v, CultureInfo.CurrentCulture); } catch { return 0m; } }).ToList();
			switch (f.SummaryType)
			{
				case PivotSummaryType.Average: return nums.Average();
				case PivotSummaryType.Median:
					var s = nums.OrderBy(x => x).ToList();
					return s.Count % 2 == 1 ? s[s.Count / 2] : (s[s.Count / 2 - 1] + s[s.Count / 2]) / 2;
				case PivotSummaryType.Var: case PivotSummaryType.Varp: case PivotSummaryType.StdDev: case PivotSummaryType.StdDevp:
					var avg = (double)nums.Average();
					var n = nums.Count - (f.SummaryType == PivotSummaryType.Var || f.SummaryType == PivotSummaryType.StdDev ? 1 : 0);
					if (n <= 0) return null;
					var variance = nums.Sum(x => Math.Pow((double)x - avg, 2)) / n;
					return f.SummaryType == PivotSummaryType.Var || f.SummaryType == PivotSummaryType.Varp ? variance : Math.Sqrt(variance);
				default: return nums.Sum();
			}
		}

		private object RawCell(int col, int row, PivotGridFieldBase f)
		{
			var key = col + ":" + row + ":" + f.GetHashCode();
			if (_cache.TryGetValue(key, out var v)) return v;
			var rowSet = RowsOf(Rows[row], _rowKeys, _rowMatches);
			var idx = RowsOf(Columns[col], _colKeys, _colMatches).Where(rowSet.Contains).ToList();
			v = idx.Count == 0 ? null : Aggregate(f, idx);
			_cache[key] = v;
			return v;
		}

		public object Cell(int col, int row)
		{
			if (_dataFields.Count == 0 || col < 0 || col >= Columns.Count || row < 0 || row >= Rows.Count) return null;
			var c = Columns[col];
			var f = _dataFields[c.DataIndex];
			var v = RawCell(col, row, f);
			switch (f.SummaryDisplayType)
			{
				case PivotSummaryDisplayType.PercentOfRow:
				{
					var total = RawCell(Columns.FindIndex(x => x.Type == PivotGridValueType.GrandTotal && x.DataIndex == c.DataIndex) is int gi && gi >= 0 ? gi : col, row, f);
					return Ratio(v, total ?? TotalOf(row, true, f));
				}
				case PivotSummaryDisplayType.PercentOfColumn:
				{
					var gr = Rows.FindIndex(x => x.Type == PivotGridValueType.GrandTotal);
					return Ratio(v, gr >= 0 ? RawCell(col, gr, f) : TotalOf(col, false, f));
				}
				case PivotSummaryDisplayType.PercentOfGrandTotal:
					return Ratio(v, Aggregate(f, Enumerable.Range(0, _rows.Count)));
				case PivotSummaryDisplayType.AbsoluteVariation:
				case PivotSummaryDisplayType.PercentVariation:
				{
					// compared with the previous column of the same kind and data field
					int prev = col - 1;
					while (prev >= 0 && (Columns[prev].Type != c.Type || Columns[prev].DataIndex != c.DataIndex || Columns[prev].Level != c.Level)) prev--;
					if (prev < 0 || c.Type == PivotGridValueType.GrandTotal) return null;
					var pv = RawCell(prev, row, f);
					if (v == null || pv == null) return null;
					var a = Convert.ToDecimal(v); var b = Convert.ToDecimal(pv);
					if (f.SummaryDisplayType == PivotSummaryDisplayType.AbsoluteVariation) return a - b;
					return b == 0 ? (object)null : (a - b) / Math.Abs(b);
				}
			}
			return v;
		}

		private object TotalOf(int index, bool ofRow, PivotGridFieldBase f)
		{
			var item = ofRow ? Rows[index] : Columns[index];
			var keys = ofRow ? _rowKeys : _colKeys;
			return Aggregate(f, Enumerable.Range(0, _rows.Count).Where(i => Matches(i, item, keys)));
		}

		private static object Ratio(object v, object total)
		{
			if (v == null || total == null) return null;
			var t = Convert.ToDecimal(total);
			return t == 0 ? (object)null : Convert.ToDecimal(v) / t;
		}

		public object FieldValue(PivotGridFieldBase field, int index)
		{
			var isColumn = field.Area == PivotArea.ColumnArea;
			var fields = isColumn ? _colFields : _rowFields;
			var axis = isColumn ? Columns : Rows;
			if (field.Area == PivotArea.DataArea)
				return index >= 0 && index < Columns.Count ? _dataFields[Columns[index].DataIndex].Caption : null;
			var pos = fields.IndexOf(field);
			if (pos < 0 || index < 0 || index >= axis.Count) return null;
			var item = axis[index];
			return pos < item.Level ? item.Values[pos] : null;
		}

		public PivotGridFieldBase FieldByArea(PivotArea area, int index)
		{
			var list = area == PivotArea.RowArea ? _rowFields : area == PivotArea.ColumnArea ? _colFields : _dataFields;
			return index >= 0 && index < list.Count ? list[index] : null;
		}
	}
}

namespace DevExpress.PivotGrid.Printing
{
	public class PivotGridPrintData { }
}

namespace DevExpress.XtraReports.UI
{
	using DevExpress.XtraReports.UI.PivotGrid;

	/// <summary>Report pivot grid: computes its cells from the data source when read.</summary>
	public class XRPivotGrid : XRControl
	{
		private PivotEngine _engine;
		private object _dataSource;

		public XRPivotGrid() { WidthF = 400f; HeightF = 100f; }

		[NotInLayout] public XRPivotGridFieldCollection Fields { get; } = new XRPivotGridFieldCollection();
		[NotInLayout] public object DataSource { get => _dataSource; set { _dataSource = value; _engine = null; } }
		public string DataMember { get; set; } = "";
		[NotInLayout] public PivotGridOptionsView OptionsView { get; } = new PivotGridOptionsView();
		[NotInLayout] public PivotGridOptionsPrint OptionsPrint { get; } = new PivotGridOptionsPrint();
		[NotInLayout] public PivotGridOptionsDataField OptionsDataField { get; } = new PivotGridOptionsDataField();
		[NotInLayout] public PivotGridAppearances Appearance { get; } = new PivotGridAppearances();
		public string CellStyleName { get; set; } = "";
		public string FieldHeaderStyleName { get; set; } = "";
		public string FieldValueStyleName { get; set; } = "";
		public string FieldValueGrandTotalStyleName { get; set; } = "";
		public string FieldValueTotalStyleName { get; set; } = "";
		public string GrandTotalCellStyleName { get; set; } = "";
		public string TotalCellStyleName { get; set; } = "";

		private string _signature;

		/// <summary>The engine is rebuilt when the fields, options or data source changed since it was computed.</summary>
		private PivotEngine Current
		{
			get
			{
				var o = OptionsView;
				var sig = string.Join("|", Fields.Select(f => string.Join(",", f.Name, f.FieldName, f.UnboundFieldName, f.Area, f.AreaIndex, f.Visible, f.SummaryType, f.SummaryDisplayType, f.GroupInterval, f.SortOrder, f.SortBySummaryInfo.Field?.Name, f.SortBySummaryInfo.FieldName)))
					+ "|" + o.ShowRowTotals + o.ShowRowGrandTotals + o.ShowColumnTotals + o.ShowColumnGrandTotals + o.RowTotalsLocation + o.ColumnTotalsLocation;
				if (_engine == null || sig != _signature)
				{
					_engine = new PivotEngine(Fields, DataSource, OptionsView);
					_signature = sig;
				}
				return _engine;
			}
		}

		public void BestFit() { }
		public void RefreshData() { _engine = null; }
		public int RowCount => Current.Rows.Count;
		public int ColumnCount => Current.Columns.Count;
		public object GetCellValue(int columnIndex, int rowIndex) => Current.Cell(columnIndex, rowIndex);
		public object GetFieldValue(PivotGridFieldBase field, int index) => Current.FieldValue(field, index);
		public PivotGridValueType GetFieldValueType(bool isColumn, int index)
		{
			var axis = isColumn ? Current.Columns : Current.Rows;
			return index >= 0 && index < axis.Count ? axis[index].Type : PivotGridValueType.Value;
		}
		public PivotGridFieldBase GetFieldByArea(PivotArea area, int index) => Current.FieldByArea(area, index);
		public List<PivotGridFieldBase> GetFieldsByArea(PivotArea area) => Fields.Where(f => f.Area == area).Cast<PivotGridFieldBase>().ToList();
	}

	/// <summary>The appearance (colours, font, alignment) of one part of a pivot grid.</summary>
	public class XRAppearanceObject
	{
		public Color BackColor { get; set; } = Color.Empty;
		public Color ForeColor { get; set; } = Color.Empty;
		public Color BorderColor { get; set; } = Color.Empty;
		public DXFont Font { get; set; }
		public HorzAlignment TextHorizontalAlignment { get; set; }
	}
}

namespace DevExpress.XtraReports.UI.PivotGrid
{
	public class PivotGridAppearances
	{
		public XRAppearanceObject Cell { get; } = new XRAppearanceObject();
		public XRAppearanceObject FieldValue { get; } = new XRAppearanceObject();
		public XRAppearanceObject FieldValueTotal { get; } = new XRAppearanceObject();
		public XRAppearanceObject FieldValueGrandTotal { get; } = new XRAppearanceObject();
		public XRAppearanceObject FieldHeader { get; } = new XRAppearanceObject();
		public XRAppearanceObject TotalCell { get; } = new XRAppearanceObject();
		public XRAppearanceObject GrandTotalCell { get; } = new XRAppearanceObject();
	}

	public class XRPivotGridField : PivotGridFieldBase
	{
		public XRPivotGridField() { }
		public XRPivotGridField(string fieldName, PivotArea area) : base(fieldName, area) { }
		public PivotGridAppearances Appearance { get; } = new PivotGridAppearances();
	}

	public class XRPivotGridFieldCollection : Collection<XRPivotGridField>
	{
		public XRPivotGridField this[string name] => this.FirstOrDefault(f => f.Name == name) ?? this.FirstOrDefault(f => f.FieldName == name);
		public XRPivotGridField Add(string fieldName, PivotArea area) { var f = new XRPivotGridField(fieldName, area); Add(f); return f; }
		public void AddRange(XRPivotGridField[] fields) { foreach (var f in fields) Add(f); }
		protected override void InsertItem(int index, XRPivotGridField item) { item.Index = index; base.InsertItem(index, item); }
	}

}

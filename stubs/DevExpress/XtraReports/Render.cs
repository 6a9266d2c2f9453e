// Stand-in for the DevExpress report document engine: fills each band's controls from the report's
// DataSource rows (DataTable / DataView / DataSet / IList), with groups, sorting, expression and data
// bindings, calculated fields, summaries and subreports, and lays the bands out on pages. The
// writers in Export.cs turn the result into PDF, XLSX, CSV, text, HTML and images.
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using DevExpress.Drawing;
using DevExpress.XtraPrinting;
using DevExpress.XtraReports.Native;

namespace DevExpress.XtraReports.UI
{
	/// <summary>One printed control: bounds in hundredths of an inch, relative to its band (or page once laid out).</summary>
	internal sealed class RenderedItem
	{
		public XRControl Control;
		public RectangleF Bounds;
		public string Text = "";
		public object Value;
		public DXFont Font;
		public Color ForeColor = Color.Black;
		public Color BackColor = Color.Transparent;
		public Color BorderColor = Color.Black;
		public BorderSide Borders;
		public float BorderWidth = 1;
		public TextAlignment Alignment = TextAlignment.TopLeft;
		public bool WordWrap = true;
		public string NavigateUrl;
		public PageInfo PageInfo;
		public string PageInfoFormat;
		public bool IsPicture;
		/// <summary>Encoded image of a picture box (PNG, JPEG, ...), when it has one.</summary>
		public byte[] Image;
		public ImageSizeMode Sizing;
		public RenderedItem Clone() => (RenderedItem)MemberwiseClone();
	}

	internal sealed class RenderedBand
	{
		public Band Band;
		public float Height;
		public List<RenderedItem> Items = new List<RenderedItem>();
	}

	internal sealed class RenderedPage
	{
		public List<RenderedItem> Items = new List<RenderedItem>();
	}

	internal sealed class RenderedDocument
	{
		public XtraReport Report;
		public List<RenderedBand> Bands = new List<RenderedBand>();
		public RenderedBand PageHeader;
		public List<RenderedPage> Pages = new List<RenderedPage>();
		public float PageWidth, PageHeight;
		public DXMargins Margins;
	}

	/// <summary>The rows of a data source with field access by name.</summary>
	internal sealed class ReportData
	{
		public readonly List<object> Rows = new List<object>();
		private readonly PropertyDescriptorCollection _props;

		public ReportData(object dataSource, string dataMember)
		{
			var src = dataSource;
			if (src is DataSet ds)
				src = !string.IsNullOrEmpty(dataMember) && ds.Tables.Contains(dataMember) ? ds.Tables[dataMember] : ds.Tables.Count > 0 ? ds.Tables[0] : null;
			if (src is DataTable dt) src = dt.DefaultView;
			if (src is IListSource ls) src = ls.GetList();
			if (src is DataView dv)
			{
				foreach (DataRowView r in dv) Rows.Add(r);
				_props = ((ITypedList)dv).GetItemProperties(null);
				return;
			}
			if (src is IEnumerable e && !(src is string))
			{
				foreach (var r in e) Rows.Add(r);
				if (src is ITypedList tl) _props = tl.GetItemProperties(null);
				else if (Rows.Count > 0 && !(Rows[0] is IDictionary)) _props = TypeDescriptor.GetProperties(Rows[0]);
				return;
			}
			if (src != null)
			{
				Rows.Add(src);
				_props = TypeDescriptor.GetProperties(src);
			}
		}

		public bool HasField(string name) => _props?.Find(name, true) != null;

		public object Get(object row, string name)
		{
			switch (row)
			{
				case DataRowView drv:
					return drv.Row.Table.Columns.Contains(name) ? drv[name] : null;
				case DataRow dr:
					return dr.Table.Columns.Contains(name) ? dr[name] : null;
				case IDictionary d:
					return d.Contains(name) ? d[name] : null;
			}
			var p = _props?.Find(name, true) ?? (row == null ? null : TypeDescriptor.GetProperties(row).Find(name, true));
			return p?.GetValue(row);
		}
	}

	internal sealed class RowScope : IExpressionScope
	{
		private readonly ReportRenderer _r;
		public readonly int Index;
		public IEnumerable<IExpressionScope> Summary;
		public RowScope(ReportRenderer r, int index, IEnumerable<IExpressionScope> summary) { _r = r; Index = index; Summary = summary; }
		public object GetField(string name) => _r.GetField(Index, name);
		public object GetParameter(string name) => _r.GetParameter(name);
		public IEnumerable<IExpressionScope> SummaryRows => Summary ?? new[] { this };
		public IEnumerable<IExpressionScope> AllRows => _r.AllRowScopes;
		public int RecordNumber => Index + 1;
	}

	internal sealed class ReportRenderer
	{
		private readonly XtraReportBase _report;
		private readonly XtraReport _root;
		private readonly ReportData _data;
		private readonly List<int> _order;
		private readonly HashSet<string> _evaluating = new HashSet<string>();
		private readonly Dictionary<XRControl, string> _lastValues = new Dictionary<XRControl, string>();

		public ReportRenderer(XtraReportBase report, XtraReport root)
		{
			_report = report;
			_root = root;
			if (report is XtraReport xr) xr.RaiseDataSourceDemanded();
			var ds = report.DataSource ?? (report is DetailReportBand ? (report.Parent as XtraReportBase)?.DataSource : null);
			_data = new ReportData(ds, report.DataMember);
			_order = Enumerable.Range(0, _data.Rows.Count).ToList();
			if (!string.IsNullOrWhiteSpace(report.FilterString))
				_order = _order.Where(i => ReportExpression.IsTrue(ReportExpression.Evaluate(report.FilterString, new RowScope(this, i, null)))).ToList();
		}

		private List<IExpressionScope> _allRowScopes;
		public List<IExpressionScope> AllRowScopes => _allRowScopes ??= _order.Select(i => (IExpressionScope)new RowScope(this, i, null)).ToList();

		public object GetField(int index, string name)
		{
			if (name.StartsWith("^.")) name = name.Substring(2);
			if (index < 0 || index >= _data.Rows.Count) return null;
			var row = _data.Rows[index];
			if (_data.HasField(name) || row is DataRowView || row is DataRow || row is IDictionary)
			{
				var v = _data.Get(row, name);
				if (v != null) return v is DBNull ? null : v;
			}
			var calc = FindCalculatedField(name);
			if (calc != null && _evaluating.Add(name))
			{
				try
				{
					if (calc.HasGetValue) return calc.RaiseGetValue(row);
					return ReportExpression.Evaluate(calc.Expression, new RowScope(this, index, null));
				}
				finally { _evaluating.Remove(name); }
			}
			return null;
		}

		private CalculatedField FindCalculatedField(string name)
		{
			for (XRControl c = _report; c != null; c = c.Parent)
				if (c is XtraReport r && r.CalculatedFields[name] is CalculatedField f) return f;
			return _root?.CalculatedFields[name];
		}

		public object GetParameter(string name)
		{
			for (XRControl c = _report; c != null; c = c.Parent)
				if (c is XtraReport r && r.Parameters[name] is DevExpress.XtraReports.Parameters.Parameter p) return p.Value;
			return _root?.Parameters[name]?.Value;
		}

		private IComparer<int> SortBy(IEnumerable<GroupField> fields)
		{
			var list = fields.Where(f => f.SortOrder != XRColumnSortOrder.None && !string.IsNullOrEmpty(f.FieldName)).ToList();
			return Comparer<int>.Create((a, b) =>
			{
				foreach (var f in list)
				{
					var c = CompareValues(GetField(a, f.FieldName), GetField(b, f.FieldName));
					if (c != 0) return f.SortOrder == XRColumnSortOrder.Descending ? -c : c;
				}
				return a.CompareTo(b);
			});
		}

		private static int CompareValues(object x, object y)
		{
			if (x == null) return y == null ? 0 : -1;
			if (y == null) return 1;
			if (x is IComparable cx && x.GetType() == y.GetType()) return cx.CompareTo(y);
			return string.Compare(Convert.ToString(x), Convert.ToString(y), StringComparison.CurrentCulture);
		}

		public List<RenderedBand> Render()
		{
			var result = new List<RenderedBand>();
			var bands = _report.Controls.Cast<XRControl>().OfType<Band>().ToList();
			var headers = bands.OfType<GroupHeaderBand>().OrderByDescending(b => b.Level).ToList();
			var footers = bands.OfType<GroupFooterBand>().ToList();
			var detail = bands.OfType<DetailBand>().FirstOrDefault();
			var detailReports = bands.OfType<DetailReportBand>().OrderBy(b => b.Level).ToList();

			// sort: groups outermost first, then the detail sort fields
			var sortFields = headers.SelectMany(h => h.GroupFields.Select(f => new GroupField(f.FieldName, f.SortOrder == XRColumnSortOrder.None ? XRColumnSortOrder.Ascending : f.SortOrder)))
				.Concat(detail?.SortFields ?? Enumerable.Empty<GroupField>()).ToList();
			if (sortFields.Count > 0)
				_order.Sort(SortBy(sortFields));
			if (headers.Any(h => h.SortingSummary.Enabled))
				SortGroupsBySummary(headers);

			var all = _order.Select(i => (IExpressionScope)new RowScope(this, i, null)).ToList();
			var reportScope = new RowScope(this, _order.Count > 0 ? _order[0] : -1, all);
			var printEmpty = (_report as XtraReport)?.ReportPrintOptions.PrintOnEmptyDataSource ?? true;
			if (_order.Count == 0 && !printEmpty && _report is XtraReport)
				return result;

			Emit(result, bands.OfType<ReportHeaderBand>(), reportScope);

			var groupStart = new int[headers.Count];
			for (int pos = 0; pos < _order.Count; pos++)
			{
				int row = _order[pos];
				int prev = pos > 0 ? _order[pos - 1] : -1;
				int firstChanged = headers.Count;
				for (int g = 0; g < headers.Count; g++)
					if (prev < 0 || headers[g].GroupFields.Any(f => CompareValues(GetField(row, f.FieldName), GetField(prev, f.FieldName)) != 0)) { firstChanged = g; break; }
				if (prev >= 0)
					for (int g = headers.Count - 1; g >= firstChanged; g--)
						EmitFooter(result, footers, headers[g], GroupRows(headers, g, groupStart[g], pos));
				for (int g = firstChanged; g < headers.Count; g++)
				{
					groupStart[g] = pos;
					var end = GroupEnd(headers, g, pos);
					Emit(result, new[] { headers[g] }, new RowScope(this, row, GroupScopes(groupStart[g], end)));
				}
				if (detail != null)
				{
					IEnumerable<IExpressionScope> running = null;
					if (headers.Count > 0) running = GroupScopes(groupStart[headers.Count - 1], pos + 1);
					var detailScope = new RowScope(this, row, null) { Summary = null };
					var rb = RenderBand(detail, detailScope, running, all.Take(pos + 1));
					if (rb != null) result.Add(rb);
				}
				foreach (var dr in detailReports)
				{
					var sub = new ReportRenderer(dr, _root);
					result.AddRange(sub.Render());
				}
			}
			if (_order.Count > 0)
				for (int g = headers.Count - 1; g >= 0; g--)
					EmitFooter(result, footers, headers[g], GroupRows(headers, g, groupStart[g], _order.Count));
			if (_order.Count == 0 && detail != null && _report is XtraReport && printEmpty)
			{
				// a report with no rows still prints its static detail controls once
				Emit(result, new[] { detail }, reportScope);
			}

			Emit(result, bands.OfType<ReportFooterBand>(), reportScope);
			return result;
		}

		private void SortGroupsBySummary(List<GroupHeaderBand> headers)
		{
			// sorts the outermost group that has a sorting summary by the summary of its rows
			var h = headers.First(x => x.SortingSummary.Enabled);
			var g = headers.IndexOf(h);
			var keyFields = headers.Take(g + 1).SelectMany(x => x.GroupFields).Select(f => f.FieldName).ToList();
			string Key(int i) => string.Join("\u0001", keyFields.Select(f => Convert.ToString(GetField(i, f))));
			var func = h.SortingSummary.Function.ToString().ToLowerInvariant();
			var summary = _order.GroupBy(Key).ToDictionary(x => x.Key, x =>
			{
				var scope = new RowScope(this, x.First(), x.Select(i => (IExpressionScope)new RowScope(this, i, null)).ToList());
				return ReportExpression.Evaluate("sum" + func + "([" + h.SortingSummary.FieldName + "])", scope);
			});
			var outerFields = headers.Take(g).SelectMany(x => x.GroupFields).Select(f => f.FieldName).ToList();
			string Outer(int i) => string.Join("\u0001", outerFields.Select(f => Convert.ToString(GetField(i, f))));
			var sorted = _order.Select((row, pos) => (row, pos)).OrderBy(x => Outer(x.row) == Outer(_order[0]) ? 0 : 0)
				.ToList();
			var desc = h.SortingSummary.SortOrder == XRColumnSortOrder.Descending;
			var ordered = _order.GroupBy(Outer).SelectMany(og =>
			{
				var groups = og.GroupBy(Key);
				var s = desc ? groups.OrderByDescending(x => summary[x.Key], Comparer<object>.Create(CompareValues)) : groups.OrderBy(x => summary[x.Key], Comparer<object>.Create(CompareValues));
				return s.SelectMany(x => x);
			}).ToList();
			_order.Clear();
			_order.AddRange(ordered);
		}

		private int GroupEnd(List<GroupHeaderBand> headers, int g, int start)
		{
			int end = start + 1;
			while (end < _order.Count)
			{
				bool same = true;
				for (int k = 0; k <= g && same; k++)
					same = headers[k].GroupFields.All(f => CompareValues(GetField(_order[end], f.FieldName), GetField(_order[start], f.FieldName)) == 0);
				if (!same) break;
				end++;
			}
			return end;
		}

		private List<IExpressionScope> GroupScopes(int start, int end) => _order.Skip(start).Take(end - start).Select(i => (IExpressionScope)new RowScope(this, i, null)).ToList();
		private (int row, List<IExpressionScope> rows) GroupRows(List<GroupHeaderBand> headers, int g, int start, int end) => (_order[end - 1], GroupScopes(start, end));

		private void EmitFooter(List<RenderedBand> result, List<GroupFooterBand> footers, GroupHeaderBand header, (int row, List<IExpressionScope> rows) group)
		{
			var footer = footers.FirstOrDefault(f => f.Level == header.Level);
			if (footer != null)
				Emit(result, new[] { footer }, new RowScope(this, group.row, group.rows));
		}

		private void Emit(List<RenderedBand> result, IEnumerable<Band> bands, RowScope scope)
		{
			foreach (var b in bands)
			{
				var rb = RenderBand(b, scope, null, null);
				if (rb != null) result.Add(rb);
			}
		}

		private RenderedBand RenderBand(Band band, RowScope scope, IEnumerable<IExpressionScope> groupRunning, IEnumerable<IExpressionScope> reportRunning)
		{
			if (!band.Visible || !band.RaiseBeforePrint()) return null;
			var rb = new RenderedBand { Band = band, Height = band.HeightF };
			var subreports = new List<RenderedBand>();
			foreach (XRControl c in band.Controls)
				RenderControl(c, PointF.Empty, scope, groupRunning, reportRunning, rb.Items, subreports);
			if (rb.Items.Count > 0)
				rb.Height = Math.Max(band.CanShrink ? 0 : band.HeightF, rb.Items.Max(i => i.Bounds.Bottom));
			else if (band.CanShrink) rb.Height = 0;
			band.RaiseAfterPrint();
			if (subreports.Count == 0) return rb;
			// subreport bands follow the band that holds them
			var merged = new RenderedBand { Band = band, Height = rb.Height };
			merged.Items.AddRange(rb.Items);
			foreach (var s in subreports)
			{
				foreach (var it in s.Items)
				{
					var c = it.Clone();
					c.Bounds.Offset(0, merged.Height);
					merged.Items.Add(c);
				}
				merged.Height += s.Height;
			}
			return merged;
		}

		private object Bind(XRControl c, string property, RowScope scope, ref bool bound)
		{
			var eb = c.ExpressionBindings.LastOrDefault(b => b.PropertyName == property);
			if (eb != null) { bound = true; return ReportExpression.Evaluate(eb.Expression, scope); }
			var db = c.DataBindings[property];
			if (db != null)
			{
				bound = true;
				var v = GetField(scope.Index, db.DataMember?.Contains('.') == true && GetField(scope.Index, db.DataMember) == null ? db.DataMember.Substring(db.DataMember.LastIndexOf('.') + 1) : db.DataMember);
				return string.IsNullOrEmpty(db.FormatString) ? v : ReportExpression.Format(db.FormatString, v);
			}
			return null;
		}

		private void RenderControl(XRControl c, PointF offset, RowScope scope, IEnumerable<IExpressionScope> groupRunning, IEnumerable<IExpressionScope> reportRunning, List<RenderedItem> items, List<RenderedBand> subreports)
		{
			bool bound = false;
			var visible = Bind(c, "Visible", scope, ref bound);
			if (!(bound ? ReportExpression.IsTrue(visible) : c.Visible)) return;
			if (!c.RaiseBeforePrint()) return;
			var bounds = new RectangleF(offset.X + c.LeftF, offset.Y + c.TopF, c.WidthF, c.HeightF);

			if (c is XRSubreport sub)
			{
				if (sub.ReportSource != null)
				{
					foreach (var pb in sub.ParameterBindings)
					{
						var p = sub.ReportSource.Parameters[pb.ParameterName];
						if (p != null)
							p.Value = pb.Parameter != null ? pb.Parameter.Value : GetField(scope.Index, pb.DataMember?.Substring((pb.DataMember ?? "").LastIndexOf('.') + 1));
					}
					var inner = new ReportRenderer(sub.ReportSource, _root).Render();
					subreports.AddRange(inner.Select(b => { foreach (var i in b.Items) i.Bounds.Offset(bounds.X, 0); return b; }));
				}
				return;
			}

			if (c.Controls.Count > 0 && !(c is XRLabel))
			{
				if (c is XRPanel && (c.GetEffectiveBorders() != BorderSide.None || c.GetEffectiveBackColor().A > 0))
					items.Add(MakeItem(c, bounds, scope, "", null));
				foreach (XRControl child in c.Controls)
					RenderControl(child, bounds.Location, scope, groupRunning, reportRunning, items, subreports);
				return;
			}

			bound = false;
			object value = Bind(c, "Text", scope, ref bound);
			if (c is XRLabel lbl && lbl.Summary.Running != SummaryRunning.None)
			{
				// a running summary re-evaluates its binding over the rows of its range
				var rows = lbl.Summary.Running == SummaryRunning.Group ? groupRunning ?? scope.Summary : reportRunning ?? scope.Summary;
				var eb = c.ExpressionBindings.LastOrDefault(b => b.PropertyName == "Text");
				if (rows != null && eb != null)
				{
					var expr = eb.Expression.TrimStart().StartsWith("sum", StringComparison.OrdinalIgnoreCase) ? eb.Expression : "sum" + lbl.Summary.Func + "(" + eb.Expression + ")";
					value = ReportExpression.Evaluate(expr, new RowScope(this, scope.Index, rows));
				}
				if (!string.IsNullOrEmpty(lbl.Summary.FormatString))
					value = ReportExpression.Format(lbl.Summary.FormatString, value);
			}
			string text;
			if (bound)
				text = value is string s ? s : ReportExpression.Format(string.IsNullOrEmpty(c.TextFormatString) ? null : c.TextFormatString, value);
			else
				text = c.Text ?? "";
			if (c is XRLabel l2 && (value == null || value is DBNull) && bound && !string.IsNullOrEmpty(l2.NullValueText))
				text = l2.NullValueText;
			if (c is XRCheckBox cb)
			{
				bool b2 = false;
				var state = Bind(c, "CheckState", scope, ref b2) ?? Bind(c, "Checked", scope, ref b2);
				var on = b2 ? ReportExpression.IsTrue(state) : cb.Checked;
				text = on ? "☑" : "☐";
				value = on;
			}
			if (c is XRRichText rt)
			{
				bool b3 = false;
				var html = Bind(c, "Html", scope, ref b3) ?? Bind(c, "Rtf", scope, ref b3);
				var raw = b3 ? Convert.ToString(html) : !string.IsNullOrEmpty(rt.Html) ? rt.Html : rt.Text;
				text = System.Text.RegularExpressions.Regex.Replace(raw ?? "", "<[^>]+>|\\{\\\\[^ ]+ ?|\\}", "");
			}
			var item = MakeItem(c, bounds, scope, text, bound ? value : text);
			if (c is XRPageInfo pi)
			{
				item.PageInfo = pi.PageInfo;
				item.PageInfoFormat = pi.Format;
				if (pi.PageInfo == PageInfo.DateTime) item.Text = ReportExpression.Format(string.IsNullOrEmpty(pi.Format) ? "{0}" : pi.Format, DateTime.Now);
				else if (pi.PageInfo == PageInfo.UserName) item.Text = Environment.UserName;
			}
			if (c.ProcessDuplicatesMode != ProcessDuplicatesMode.Leave)
			{
				// a value equal to the one printed just before is suppressed (merged cells print once)
				var key = c.ProcessDuplicatesTarget == ProcessDuplicatesTarget.Tag ? Convert.ToString(c.Tag) : item.Text;
				if (_lastValues.TryGetValue(c, out var last) && last == key)
				{
					item.Text = "";
					if (c.ProcessDuplicatesMode == ProcessDuplicatesMode.SuppressAndShrink) item.Bounds.Height = 0;
				}
				_lastValues[c] = key;
			}
			if (c is XRPictureBox || c is XRChart || c is XRBarCode || c is XRShape || c is XRZipCode)
				item.IsPicture = true;
			if (c is XRPictureBox picture)
			{
				item.Sizing = picture.Sizing;
				item.Text = "";
				item.Image = PictureData(picture, scope);
			}
			bool b4 = false;
			var url = Bind(c, "NavigateUrl", scope, ref b4);
			if (b4) item.NavigateUrl = Convert.ToString(url);
			if (c.CanGrow && item.WordWrap && !string.IsNullOrEmpty(item.Text) && !item.IsPicture)
			{
				var g = new DXGraphics { PageUnit = DXGraphicsUnit.Display };
				var pad = c.GetEffectivePadding();
				var size = g.MeasureString(item.Text, item.Font, Math.Max(1, bounds.Width - pad.Left - pad.Right), null);
				if (size.Height + pad.Top + pad.Bottom > bounds.Height)
					item.Bounds.Height = size.Height + pad.Top + pad.Bottom;
			}
			items.Add(item);
			c.RaiseAfterPrint();
		}

		/// <summary>The picture's bytes: from a bound image / URL (file path or data), else its own image source or URL.</summary>
		private byte[] PictureData(XRPictureBox pb, RowScope scope)
		{
			bool bound = false;
			var v = Bind(pb, "ImageSource", scope, ref bound) ?? Bind(pb, "Image", scope, ref bound) ?? Bind(pb, "ImageUrl", scope, ref bound);
			if (!bound) v = pb.ImageSource?.Data ?? (object)pb.ImageSource?.Image ?? pb.ImageUrl;
			try
			{
				switch (v)
				{
					case byte[] bytes: return bytes.Length > 0 ? bytes : null;
					case DXImage img: { var ms = new MemoryStream(); img.Save(ms, DXImageFormat.Png); return ms.ToArray(); }
					case ImageSource src: return src.Data ?? (src.Image == null ? null : PictureData(new XRPictureBox { ImageSource = src }, scope));
					case string s when s.StartsWith("data:") && s.Contains("base64,"): return Convert.FromBase64String(s.Substring(s.IndexOf("base64,") + 7));
					case string s when !string.IsNullOrWhiteSpace(s) && File.Exists(s): return File.ReadAllBytes(s);
				}
			}
			catch (Exception) { }
			return null;
		}

		private RenderedItem MakeItem(XRControl c, RectangleF bounds, RowScope scope, string text, object value)
		{
			bool sb = false;
			var styleName = Bind(c, "StyleName", scope, ref sb) as string;
			var style = sb && !string.IsNullOrEmpty(styleName) ? (_root?.StyleSheet[styleName] ?? c.Report?.StyleSheet[styleName]) : null;
			if (style == null && (c.OddStyleName != "" || c.EvenStyleName != ""))
				style = _root?.StyleSheet[scope.RecordNumber % 2 == 1 ? c.OddStyleName : c.EvenStyleName];
			var item = new RenderedItem
			{
				Control = c,
				Bounds = bounds,
				Text = text ?? "",
				Value = value,
				Font = style?.Font ?? c.GetEffectiveFont(),
				ForeColor = style != null && !style.ForeColor.IsEmpty ? style.ForeColor : c.GetEffectiveForeColor(),
				BackColor = style != null && !style.BackColor.IsEmpty ? style.BackColor : c.GetEffectiveBackColor(),
				BorderColor = c.GetEffectiveBorderColor(),
				Borders = style?.Borders ?? c.GetEffectiveBorders(),
				BorderWidth = c.GetEffectiveBorderWidth(),
				Alignment = style?.TextAlignment ?? c.GetEffectiveTextAlignment(),
				WordWrap = c.WordWrap && !(c is XRLabel l && l.AutoWidth),
				NavigateUrl = c.NavigateUrl,
			};
			foreach (var rule in c.FormattingRules)
			{
				// a rule kept by name in the report's sheet applies its formatting where its condition holds
				var r = (string.IsNullOrEmpty(rule.Condition) ? _root?.FormattingRuleSheet[rule.Name] : null) ?? rule;
				if (string.IsNullOrEmpty(r.Condition) || !ReportExpression.IsTrue(ReportExpression.Evaluate(r.Condition, scope))) continue;
				var f = r.Formatting;
				if (!f.ForeColor.IsEmpty) item.ForeColor = f.ForeColor;
				if (!f.BackColor.IsEmpty) item.BackColor = f.BackColor;
				if (!f.BorderColor.IsEmpty) item.BorderColor = f.BorderColor;
				if (f.Font != null) item.Font = f.Font;
				if (f.Borders.HasValue) item.Borders = f.Borders.Value;
				if (f.BorderWidth > 0) item.BorderWidth = f.BorderWidth;
				if (f.TextAlignment.HasValue) item.Alignment = f.TextAlignment.Value;
				if (f.Visible == false) { item.Text = ""; item.Borders = BorderSide.None; item.BackColor = Color.Transparent; }
			}
			bool fb = false;
			var fore = Bind(c, "ForeColor", scope, ref fb);
			if (fb && fore is Color fc) item.ForeColor = fc;
			fb = false;
			var back = Bind(c, "BackColor", scope, ref fb);
			if (fb && back is Color bc) item.BackColor = bc;
			return item;
		}

		/// <summary>Lays the rendered bands out on pages, with page headers and footers on each page.</summary>
		public static RenderedDocument Paginate(XtraReport report)
		{
			var doc = new RenderedDocument { Report = report, PageWidth = report.PageWidthF, PageHeight = report.PageHeightF, Margins = report.Margins ?? new DXMargins(100, 100, 100, 100) };
			var renderer = new ReportRenderer(report, report);
			doc.Bands = renderer.Render();
			var bands = report.Controls.Cast<XRControl>().OfType<Band>().ToList();
			var all = renderer._order.Select(i => (IExpressionScope)new RowScope(renderer, i, null)).ToList();
			var scope = new RowScope(renderer, renderer._order.Count > 0 ? renderer._order[0] : -1, all);
			var pageHeader = bands.OfType<PageHeaderBand>().Select(b => renderer.RenderBand(b, scope, null, null)).FirstOrDefault(b => b != null);
			doc.PageHeader = pageHeader;
			var pageFooter = bands.OfType<PageFooterBand>().Select(b => renderer.RenderBand(b, scope, null, null)).FirstOrDefault(b => b != null);
			var topMargin = bands.OfType<TopMarginBand>().Select(b => renderer.RenderBand(b, scope, null, null)).FirstOrDefault(b => b != null);
			var bottomMargin = bands.OfType<BottomMarginBand>().Select(b => renderer.RenderBand(b, scope, null, null)).FirstOrDefault(b => b != null);

			float top = doc.Margins.Top, bottom = doc.PageHeight - doc.Margins.Bottom, left = doc.Margins.Left;
			RenderedPage page = null;
			float y = 0;
			void Place(RenderedBand b, float atY, float atX = 0)
			{
				foreach (var it in b.Items)
				{
					var c = it.Clone();
					c.Bounds.Offset(left + atX, atY);
					page.Items.Add(c);
				}
			}
			void NewPage()
			{
				page = new RenderedPage();
				doc.Pages.Add(page);
				if (topMargin != null) { foreach (var it in topMargin.Items) { var c = it.Clone(); c.Bounds.Offset(left, Math.Max(0, top - topMargin.Height)); page.Items.Add(c); } }
				if (bottomMargin != null) { foreach (var it in bottomMargin.Items) { var c = it.Clone(); c.Bounds.Offset(left, bottom); page.Items.Add(c); } }
				y = top;
				if (pageHeader != null) { Place(pageHeader, y); y += pageHeader.Height; }
				if (pageFooter != null) Place(pageFooter, bottom - pageFooter.Height);
			}
			NewPage();
			var limit = bottom - (pageFooter?.Height ?? 0);
			var usableWidth = doc.PageWidth - doc.Margins.Left - doc.Margins.Right;
			for (int k = 0; k < doc.Bands.Count; k++)
			{
				var b = doc.Bands[k];
				var pb = b.Band.PageBreak;
				if (b.Band is DetailBand db && db.MultiColumn.Mode != MultiColumnMode.None)
				{
					// consecutive detail rows share the width in columns (labels)
					var mc = db.MultiColumn;
					var colWidth = mc.Mode == MultiColumnMode.UseColumnWidth && mc.ColumnWidth > 0 ? mc.ColumnWidth : (usableWidth - mc.ColumnSpacing * (Math.Max(1, mc.ColumnCount) - 1)) / Math.Max(1, mc.ColumnCount);
					var cols = mc.Mode == MultiColumnMode.UseColumnWidth ? Math.Max(1, (int)((usableWidth + mc.ColumnSpacing) / (colWidth + mc.ColumnSpacing))) : Math.Max(1, mc.ColumnCount);
					var run = new List<RenderedBand>();
					while (k < doc.Bands.Count && doc.Bands[k].Band == db) run.Add(doc.Bands[k++]);
					k--;
					var rowHeight = run.Max(x => x.Height);
					var pageTop = top + (pageHeader?.Height ?? 0);
					if (mc.Layout == ColumnLayout.AcrossThenDown)
					{
						for (int i = 0; i < run.Count; i += cols)
						{
							if (y + rowHeight > limit && y > pageTop) NewPage();
							for (int j = 0; j < cols && i + j < run.Count; j++)
								Place(run[i + j], y, j * (colWidth + mc.ColumnSpacing));
							y += rowHeight;
						}
					}
					else
					{
						int col = 0;
						var colTop = y;
						foreach (var item in run)
						{
							if (y + rowHeight > limit && y > colTop)
							{
								if (++col >= cols) { NewPage(); col = 0; colTop = y; }
								else y = colTop;
							}
							Place(item, y, col * (colWidth + mc.ColumnSpacing));
							y += rowHeight;
						}
						if (col > 0) y = Math.Max(y, limit - 0.01f);
					}
					continue;
				}
				bool first = k == 0 || !doc.Bands.Take(k).Any(x => x.Band == b.Band);
				if ((pb == PageBreak.BeforeBand || (pb == PageBreak.BeforeBandExceptFirstEntry && !first)) && y > top + (pageHeader?.Height ?? 0))
					NewPage();
				if (y + b.Height > limit && y > top + (pageHeader?.Height ?? 0))
					NewPage();
				Place(b, y);
				y += b.Height;
				bool last = !doc.Bands.Skip(k + 1).Any(x => x.Band == b.Band);
				if ((pb == PageBreak.AfterBand || (pb == PageBreak.AfterBandExceptLastEntry && !last)) && k < doc.Bands.Count - 1)
					NewPage();
			}
			for (int p = 0; p < doc.Pages.Count; p++)
				foreach (var it in doc.Pages[p].Items.Where(i => i.PageInfo == PageInfo.Number || i.PageInfo == PageInfo.NumberOfTotal || i.PageInfo == PageInfo.Total || i.PageInfo == PageInfo.RomNumber || i.PageInfo == PageInfo.RomLowNumber || i.PageInfo == PageInfo.RomHiNumber))
				{
					var fmt = string.IsNullOrEmpty(it.PageInfoFormat) ? (it.PageInfo == PageInfo.NumberOfTotal ? "{0} / {1}" : "{0}") : it.PageInfoFormat;
					var n = (object)(p + 1);
					it.Text = it.PageInfo == PageInfo.Total ? doc.Pages.Count.ToString() : string.Format(fmt, n, doc.Pages.Count);
				}
			return doc;
		}
	}
}

/*
 * Builds XtraReports layouts from report definitions. CreateReport creates an instance of
 * ReportLayoutType and can copy a template layout into it. It then fills parameters, paper and
 * margins, and gathers the template's tagged controls into per-instance dictionaries. GetTemplate,
 * GetPanel, AddTemplateObjectsToBand and RemoveTemplateObjects read those dictionaries later. The
 * dictionaries are cleared at the start of every CreateReport, so one helper serves one report
 * build at a time and template lookups only mean something after that call. Static helpers create,
 * bind, measure and uniquely name controls, and turn sort, summary, date and conditional-format
 * settings into expression strings, while HandleLinkedReports and PrepareLinkedReport load linked
 * reports and attach them as subreports or hyperlink actions.
 */
using DevExpress.XtraCharts;
using DevExpress.XtraPrinting;

using DevExpress.XtraReports.Localization;
using DevExpress.XtraReports.Parameters;
using DevExpress.XtraReports.UI;

using DrasaLio.ConfigurationManager;
using DrasaLio.DataDictionary;
using DrasaLio.ExpressionEvaluator;
using DrasaLio.Filtering;
using DrasaLio.Library;
using DrasaLio.Localization;
using DrasaLio.Security;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Xml;
using System.Xml.Linq;
using Parameter = DevExpress.XtraReports.Parameters.Parameter;
using CalculatedField = DevExpress.XtraReports.UI.CalculatedField;

namespace DrasaLio.ReportEngine
{
    /// <summary>
    /// Keeps template state per build: each CreateReport call resets the three collections below.
    /// Derived classes customise output through SetObjectProperties, SetReportProperties and the
    /// virtual alignment, wrapping and conditional formatting methods.
    /// </summary>
    public class LayoutHelper
    {
        /// <summary>
        /// Maps an upper-cased template name, taken from a control's Tag by GetTemplateNameFromTag,
        /// to that template control. ProcessControls fills it. For a repeated name, Add throws and
        /// the exception is ignored, so the first control registered under a name stays.
        /// </summary>
        private readonly Dictionary<string, XRControl> _templateControls = new Dictionary<string, XRControl>();
        /// <summary>
        /// Maps upper-cased panel names to panels. It holds template panels from non-group bands,
        /// plus the clones that AddTemplateObjectsToBand places into group bands.
        /// </summary>
        private readonly Dictionary<string, XRControl> _panels = new Dictionary<string, XRControl>();
        /// <summary>
        /// Tagged non-template controls taken from the template's group bands. ProcessTemplate
        /// appends the source band name to each Tag, so AddTemplateObjectsToBand can choose them
        /// per group level.
        /// </summary>
        private readonly List<XRControl> _templateObjects = new List<XRControl>();
        private readonly ILocalizer _localizer;
        public IEvaluator<string> Evaluator;
        /// <summary>
        /// Concrete layout type that CreateReport creates through Activator. It must derive from
        /// ReportLayout and have a public parameterless constructor.
        /// </summary>
        public Type ReportLayoutType;
        /// <summary>
        /// The dynamic-format lambda in GetObjectSizeFromContent writes each raw cell value here
        /// just before it evaluates the format expression.
        /// </summary>
        public object value;
        private readonly IApplicationSettings _appsettings;
        private readonly ISecurity _security;
        private readonly IReportEngine _reportEngine;
        private readonly IUserSettingsCollection _users;


        /// <summary>
        /// Each collaborator is stored as given. HandleParameters skips the custom user settings
        /// when users is null.
        /// </summary>
        public LayoutHelper(ILocalizer localizer, IApplicationSettings appsettings, IUserSettingsCollection users, ISecurity security, IReportEngine reportEngine)
        {
            _localizer = localizer;
            _users = users;            
            _appsettings = appsettings;
            _security = security;
            _reportEngine = reportEngine;
        }

        /// <summary>
        /// Returns a new, fully set-up layout for the report. It applies the template (when asked
        /// for), parameters, paper and margins, processes the template, and finally runs the
        /// virtual SetReportProperties hook.
        /// </summary>
        public ReportLayout CreateReport(IReport report, bool useTemplate)
        {
            // A fresh layout is created on every call. The three template collections are emptied
            // so that lookups never return controls from an earlier report.
            var reportLayout = (ReportLayout)Activator.CreateInstance(ReportLayoutType);
            _panels.Clear();
            _templateControls.Clear();
            _templateObjects.Clear();

            // The template is applied only when the caller asks for it and the report has both a
            // template and a template layout.
            var templateFound = useTemplate && report.Template != null && report.Template.TemplateLayout != null;
            if (templateFound)
            {
                // Loading the template first means its parameters, styles and bands already exist
                // when HandleParameters fills them and when ProcessTemplate gathers the template
                // controls.
                LoadTemplate(reportLayout, report.Template);
            }
            // An empty name falls back to a fixed name. Otherwise the result of CleanName becomes
            // the layout name.
            if (string.IsNullOrEmpty(report.Name))
            {
                reportLayout.Name = "report";
            }
            else
            {
                reportLayout.Name = StringFunctions.CleanName(report.Name);
            }

            HandleParameters(report, reportLayout);

            reportLayout.PaperKind = report.PaperKind;
            // A custom paper kind takes its size from the report only when both dimensions are
            // positive. Otherwise the page keeps the size that PaperKind gives.
            if (report.PaperKind == DevExpress.Drawing.Printing.DXPaperKind.Custom && report.PaperSize.Height > 0 && report.PaperSize.Width > 0)
            {
                reportLayout.PageHeight = report.PaperSize.Height;
                reportLayout.PageWidth = report.PaperSize.Width;
            }

            reportLayout.Landscape = report.Orientation == OrientationType.Landscape;

            // Starts from the layout's current margins, which may come from the template, so a
            // negative report margin means keep the existing value.
            var left = Convert.ToInt32(reportLayout.Margins.Left);
            var right = Convert.ToInt32(reportLayout.Margins.Right);
            var top = Convert.ToInt32(reportLayout.Margins.Top);
            var bottom = Convert.ToInt32(reportLayout.Margins.Bottom);

            if (report.Margins.Left >= 0)
            {
                // Report margins are multiplied by 100 and truncated: 0.75 gives 75 and 0.333
                // gives 33. A margin of exactly 0 sets a zero margin rather than keeping the old
                // one.
                left = (int)(report.Margins.Left * 100);
            }
            if (report.Margins.Right >= 0)
            {
                right = (int)(report.Margins.Right * 100);
            }
            if (report.Margins.Top >= 0)
            {
                top = (int)(report.Margins.Top * 100);
            }
            if (report.Margins.Bottom >= 0)
            {
                bottom = (int)(report.Margins.Bottom * 100);
            }

            // DXMargins takes its arguments in the order left, right, top, bottom.
            reportLayout.Margins = new DevExpress.Drawing.DXMargins(left, right, top, bottom);
            if (templateFound)
            {
                // Template processing runs after page setup, so the gathered controls and the
                // removal of group bands apply to the finished layout.
                ProcessTemplate(reportLayout);
            }
            // The definition is kept on the layout and smart horizontal splitting is turned on for
            // content wider than a page. The virtual hook runs last, so a derived class can
            // override anything set above.
            reportLayout.ReportObject = report;
            reportLayout.HorizontalContentSplitting = HorizontalContentSplitting.Smart;
            SetReportProperties(reportLayout);
            return reportLayout;
        }

        /// <summary>
        /// Fills well-known parameters only when the layout, usually through its template, declares
        /// them. It then applies the user's custom settings and finally the report's own
        /// parameters. A later source overwrites an earlier one that has the same name.
        /// </summary>
        public void HandleParameters(IReport report, ReportLayout reportLayout)
        {
            Parameter param = reportLayout.Parameters["ReportTitle"];
            if (param != null)
            {
                // Localizable reports show DisplayTitle; all others show Title.
                if (report.Localizable)
                {
                    param.Value = report.DisplayTitle;
                }
                else
                {
                    param.Value = report.Title;
                }
            }
            param = reportLayout.Parameters["UserName"];
            if (param != null)
            {
                param.Value = report.UserName;
            }
            param = reportLayout.Parameters["LogoPath"];
            if (param != null)
            {
                // The application logo is the default. A signed-in user who has at least one
                // tenant gets the first tenant's logo instead.
                param.Value = _appsettings.LogoPath;
                if (_security.CurrentUser != null)
                {
                    if (_security.CurrentUser.Tenants.Count > 0)
                    {
                        param.Value = _security.CurrentUser.Tenants[0].LogoPath;
                    }
                }
            }
            param = reportLayout.Parameters["ReportFilter"];
            if (param != null)
            {
                // Builds a multi-line description: the filter text, then the localized Excluding
                // word followed by the exclusions, then the localized GroupFilter word followed by
                // the group filter, each on its own line. For example, filter A with exclusions B
                // and no group filter gives A, a line break, the Excluding resource, a space and
                // B.
                var description = report.FilterConditions.GetDescription();
                var excludesDescription = report.ExcludeConditions.GetDescription();
                if (!string.IsNullOrWhiteSpace(excludesDescription))
                {
                    if (!string.IsNullOrWhiteSpace(description))
                    {
                        description += "\r\n";
                    }
                    description += _localizer.LanguageResources["Excluding"] + " " + excludesDescription;
                }
                excludesDescription = report.GroupFilterConditions.GetDescription();
                if (!string.IsNullOrWhiteSpace(excludesDescription))
                {
                    if (!string.IsNullOrWhiteSpace(description))
                    {
                        description += "\r\n";
                    }
                    description += _localizer.LanguageResources["GroupFilter"] + " " + excludesDescription;
                }
                // A description that is entirely blank sets the parameter to null rather than to
                // an empty string.
                if (string.IsNullOrWhiteSpace(description))
                {
                    param.Value = null;
                }
                else
                {
                    param.Value = description;
                }
            }

            param = reportLayout.Parameters["ReportDatabase"];
            // The data source name is written only when the report asks for it in the header.
            // Otherwise the parameter keeps the value it had in the layout.
            if (param != null && report.ShowDatabaseInHeader)
            {
                param.Value = report.DataSource;
            }

            //add the users custom settings
            if (_users != null && _security != null && _security.CurrentUser != null)
            {
                // Every custom setting whose key matches a layout parameter overrides that
                // parameter's value. Settings without a matching parameter are skipped.
                foreach (var setting in _users[_security.CurrentUser.Name].CustomSettings)
                {
                    param = reportLayout.Parameters[setting.Key];
                    if (param != null)
                    {
                        param.Value = setting.Value;
                    }
                }
            }
            //now add the report parameters
            foreach (var p in report.Parameters)
            {
                // Report parameters come last, so they override any value set above for the same
                // name. Names the layout lacks are added as hidden parameters, so expressions can
                // still refer to them.
                param = reportLayout.Parameters[p.Name];
                if (param != null)
                {
                    param.Value = p.Value;
                }
                else
                {
                    reportLayout.Parameters.Add(new Parameter { Name = p.Name, Value = p.Value, Visible = false });
                }
            }

        }

        public static void SetReportDataBinding(ReportLayout reportLayout, DataTable data)
        {
            // HaveRecords later casts DataSource back to DataTable, so data bound here keeps that
            // contract.
            reportLayout.DataSource = data;
        }

        /// <summary>
        /// Localizes label text, summary and page-number formats, and formatting-rule conditions
        /// that refer to the grand total text.
        /// </summary>
        public void LocalizeReport(ReportLayout reportLayout)
        {
            // Visits each band's direct controls and the direct children of panels one level down.
            // Deeper nesting, such as table cells or panels inside panels, is not visited.
            var en = reportLayout.Bands.Cast<Band>();
            foreach (var band in en)
            {
                foreach (XRControl control in band.Controls)
                {
                    if (control is XRPanel)
                    {
                        foreach (XRControl panelControl in control.Controls)
                        {
                            LocalizeControl(panelControl);
                        }
                    }
                    else
                    {
                        LocalizeControl(control);
                    }
                }
            }

            // Formatting rules that compare against the literal Grand total text get the localized
            // phrase instead, so the rules still match the localized summary labels.
            foreach (FormattingRule formattingRule in reportLayout.FormattingRuleSheet)
            {
                string condition = formattingRule.Condition;
                string validateString = "'Grand total'";
                if (condition.Contains(validateString))
                {
                    string localized = "'" + _localizer.LanguageResources["Grand total"] + "'";
                    formattingRule.Condition = condition.Replace(validateString, localized);
                }
            }
        }

        public void LocalizeControl(XRControl control)
        {
            // Summary format strings are localized word by word, so their placeholders survive.
            XRLabel xrLabel = control as XRLabel;
            if (xrLabel != null)
            {
                if (!string.IsNullOrWhiteSpace(xrLabel.Summary.FormatString))
                {
                    xrLabel.Summary.FormatString = LocalizeWords(xrLabel.Summary.FormatString);
                }
            }
            XRPageInfo xrPageInfo = control as XRPageInfo;
            if (xrPageInfo != null)
            {
                // Only page number formats are translated. Date, time and other page info formats
                // are left as they are.
                if (xrPageInfo.PageInfo == PageInfo.Number || xrPageInfo.PageInfo == PageInfo.NumberOfTotal)
                {
                    xrPageInfo.Format = LocalizeWords(xrPageInfo.Format);
                }
            }
            // Label text is replaced as a whole with the resource lookup for the full text. This
            // runs after the summary format handling above.
            if (control is XRLabel && !string.IsNullOrWhiteSpace(control.Text))
            {
                control.Text = _localizer.LanguageResources[control.Text];
            }
        }

        public string LocalizeWords(string text)
        {
            // Splits on single spaces, looks up each word that does not start with a brace, and
            // replaces every occurrence of that word in the result. For example, Page {0} of {1}
            // looks up Page and of and leaves both placeholders untouched.
            string stringToReturn = text;
            var words = text.Split(' ');
            foreach (string word in words)
            {
                if (!word.StartsWith("{"))
                {
                    string t = _localizer.LanguageResources[word];
                    stringToReturn = stringToReturn.Replace(word, t);
                }
            }
            return stringToReturn;
        }

        public static bool HaveRecords(ReportLayout reportLayout)
        {
            int rowCount = 0;
            // A null data source counts as having no records. A non-null source must be a
            // DataTable, or the cast throws.
            if (reportLayout.DataSource != null)
            {
                rowCount = ((DataTable)reportLayout.DataSource).Rows.Count;
            }
            return rowCount > 0;
        }

        public static void AddSortsToReport(IReport report, ReportLayout reportLayout)
        {
            // Sort fields go on the detail band. Fields are added in ascending SortOrder, and a
            // field with SortOrder 0 or less is not sorted.
            var detailBand = (DetailBand)reportLayout.Bands.GetBandByType(typeof(DetailBand));
            var reportFields = from f in report.GetFields()
                               where (f.SortOrder > 0)
                               orderby f.SortOrder
                               select f;

            foreach (var field in reportFields)
            {
                string resultFieldName;
                // A QuickReportField on a DateTime column with a date format is sorted by a
                // calculated field of the same granularity, for example by year alone for a year
                // format, rather than by the raw timestamp.
                if (field is QuickReportField qrField &&
                    qrField.DateFormat != DateFormats.None &&
                    field.Field.EffectiveDataType == typeof(DateTime))
                {
                    resultFieldName = CreateDateFormatCalcField(field, reportLayout);
                }
                else
                {
                    resultFieldName = field.ResultSetFieldName;
                }
                // A GroupField sorts ascending unless it is set to descending here.
                var sortField = new GroupField(resultFieldName);
                if (field.SortDirection == SortDirection.Descending)
                {
                    sortField.SortOrder = XRColumnSortOrder.Descending;
                }
                detailBand.SortFields.Add(sortField);
            }
        }

        public void AddTemplateObjectsToBand(Band band)
        {
            // Only group header and footer bands receive template objects; other band kinds are
            // left alone.
            if (band is GroupHeaderBand || band is GroupFooterBand)
            {
                string bandNameLevel;
                // The search starts at Level + 1 and walks down to 1. A band with Level 1 tries
                // GroupHeader2 and then GroupHeader1, and takes the first level that has any
                // controls. The break stops lower levels from adding their controls as well.
                var level = ((GroupBand)band).Level + 1;
                string bandName;
                if (band is GroupHeaderBand)
                {
                    bandName = "GroupHeader";
                }
                else
                {
                    bandName = "GroupFooter";
                }

                for (var i = level; i > 0; i--)
                {
                    bandNameLevel = bandName + i;
                    // Matches on a substring of the Tag. ProcessTemplate suffixed each Tag with
                    // the name of the band it came from.
                    List<XRControl> controlsToAdd = _templateObjects.Where(c => c.Tag != null && c.Tag.ToString().Contains(bandNameLevel)).ToList();
                    if (controlsToAdd.Count > 0)
                    {
                        foreach (var control in controlsToAdd)
                        {
                            // Any exception while cloning, adding or registering a control is
                            // swallowed, and the loop moves on to the next control.
                            try
                            {
                                // A clone, not the template control itself, goes into the band, so
                                // each group band gets its own copy. Cloned panels are registered
                                // so that GetPanel finds them for this group.
                                var ctl = CloneControl(control);
                                band.Controls.Add(ctl);
                                control.SendToBack();
                                if (control.Tag != null)
                                {
                                    var tagName = GetTemplateNameFromTag(control.Tag.ToString());
                                    if (tagName.Contains("PANEL"))
                                    {
                                        _panels.Add(tagName, ctl);
                                    }
                                }
                            }
                            catch (Exception) { }
                        }
                        break;
                    }
                }
            }
        }

        public void RemoveTemplateObjects(ReportLayout reportLayout)
        {
            // Removes template placeholders from every band once the real controls have been
            // built.
            foreach (var band in reportLayout.Bands.Cast<Band>())
            {
                RemoveTemplateObjects(band);
            }
        }

        /// <summary>
        /// Walks backwards so that removing a control does not shift indices still to be visited.
        /// Only controls with a Tag are examined or descended into. Returns true when this
        /// container directly holds a TEMPLATE-tagged table cell, or when one of its rows does.
        /// </summary>
        private bool RemoveTemplateObjects(XRControl container)
        {
            XRControl control;
            var control_added = false;
            for (var i = container.Controls.Count - 1; i >= 0; i--)
            {
                control = container.Controls[i];
                if (control.Tag != null)
                {
                    var tag = control.Tag.ToString().ToUpper();
                    if (control is XRPanel || control is XRTable || control is XRTableRow)
                    {
                        // A row that reports a template cell passes true up to its table. A table
                        // or panel whose children reported true is removed outright. For example,
                        // a tagged table with a TEMPLATE-tagged cell in a tagged row disappears
                        // from its band.
                        var sub_control_added = RemoveTemplateObjects(control); // Tells if we've added 1+ TableCells in the Panel / Table or 1+ Labels in the Cell
                        if (sub_control_added && control is XRTableRow)
                        {
                            control_added = true;
                        }
                        else if (sub_control_added)
                        {
                            container.Controls.Remove(control);
                        }
                    }

                    // Template cells stay in place because removing a cell would break its row;
                    // the flag makes the enclosing table go instead. Other TEMPLATE-tagged
                    // controls are removed directly.
                    if (tag.Contains("TEMPLATE"))
                    {
                        if (control is XRTableCell)
                        {
                            control_added = true; // Tell that we've added a Template Cell to a real table
                        }
                        else
                        {
                            container.Controls.Remove(control);
                        }
                    }
                }
            }
            return control_added;
        }

        // Used by GroupFooter-Header where the Template might not exist in the template
        public XRControl GetTemplate(string templateType)
        {
            // A missing name makes the indexer throw, and that is turned into null.
            try
            {
                return _templateControls[templateType];
            }
            catch
            {
                return null;
            }
        }

        // Used by GroupFooter-Header to get the template for the current group level or the parent if the level doesn't have a template
        public XRControl GetTemplate(string templateType, int level)
        {
            // Tries templateType plus a level number, counting down from level to 1, then the bare
            // name. For example, level 3 with only HEADER1 stored returns HEADER1, and level 0
            // goes straight to the bare name. Keys are upper-case, so templateType must be
            // upper-case to match.
            XRControl stored_found = null;
            string tmp;

            for (int x = level; x > 0; x--)
            {
                tmp = templateType + x;
                stored_found = GetTemplate(tmp);
                if (stored_found != null)
                {
                    break;
                }
            }
            if (stored_found == null)
            {
                stored_found = GetTemplate(templateType);
            }
            return stored_found;
        }

        // Used to adjust a width of a column / header. This is provided in this Helper for inherited classes to use
        public PointF GetPositionFromTemplate(string templateName, int level)
        {
            // A table cell's position is relative to its row, so the position of the cell's table
            // (the row's parent) is used. When no template is found, the result is (0,0).
            XRControl template = GetTemplate(templateName, level);
            PointF position = new PointF();
            if (template != null)
            {
                if (template is XRTableCell)
                {
                    template = template.Parent.Parent;
                }
                position.X = template.LeftF;
                position.Y = template.TopF;
            }
            return position;
        }

        public PointF GetPositionFromTemplate(string templateName)
        {
            // Level 0 looks up only the bare template name.
            return GetPositionFromTemplate(templateName, 0);
        }

        public PaddingInfo GetPaddingFromTemplate(string templateName, int level)
        {
            var template = GetTemplate(templateName, level);
            // Without a template the padding is 2 on the left and right and 0 on the top and
            // bottom, at 100 dpi.
            var padding = new PaddingInfo(2, 2, 0, 0, 100);
            if (template != null)
            {
                padding = template.Padding;
            }
            return padding;
        }

        public PaddingInfo GetPaddingFromTemplate(string templateName)
        {
            return GetPaddingFromTemplate(templateName, 0);
        }

        /// <summary>
        /// Repositions only direct band children tagged RIGHT or FILL against the larger of the
        /// content end and the printable width. For example, page width 850 with margins of 100 and
        /// 100 gives 650.
        /// </summary>
        public static void AdjustTemplateObjects(ReportLayout reportLayout, PointF endingPosition)
        {
            // The page UseableWidth doesn't seem to do what I need here so will take the PageWidth and subtract the Margins from it
            var right = Math.Max(endingPosition.X, reportLayout.PageWidth - reportLayout.Margins.Left - reportLayout.Margins.Right);
            foreach (var band in reportLayout.Bands.Cast<Band>())
            {
                string tag;
                foreach (XRControl control in band.Controls)
                {
                    if (control.Tag != null)
                    {
                        tag = control.Tag.ToString().ToUpper();
                        // With a right edge of 650, a RIGHT-tagged control 120 wide moves to left
                        // 530. A FILL or PAGEFILL control at left 50 gets width 600. A tag whose
                        // only fill word is DATAFILL is not stretched.
                        if (tag.Contains("RIGHT"))
                        {
                            control.LeftF = right - control.WidthF;
                        }
                        else if (tag.Contains("PAGEFILL") || (tag.Contains("FILL") && !tag.Contains("DATAFILL")))
                        {
                            control.WidthF = (right - control.LeftF);
                        }
                    }
                }
            }
        }

        public static Band CreateBand(ReportLayout reportLayout, BandKind bandType)
        {
            // Returns the layout's existing band of that kind when there is one. A new band is
            // named after its kind.
            var band = reportLayout.Bands[bandType];
            if (band == null)
            {
                band = XtraReport.CreateBand(bandType);
                band.Name = bandType.ToString();
                reportLayout.Bands.Add(band);
            }
            return band;
        }

        /// <summary>
        /// Sets the height to the lowest bottom edge among the direct children, after shrinking
        /// nested panels first. Panels never shrink below their current height, but bands are set
        /// exactly, so an empty band becomes 0 high. For example, children ending at 40 and 95 make
        /// a band 95 high.
        /// </summary>
        public void SetContainerHeightToMinimum(XRControl container)
        {
            var height = 0f;
            foreach (XRControl ctrl in container.Controls)
            {
                if (ctrl is XRPanel)
                {
                    SetContainerHeightToMinimum(ctrl);
                }
                height = Math.Max(height, ctrl.TopF + ctrl.HeightF);
            }
            if (container is XRPanel)
            {
                container.HeightF = Math.Max(height, container.HeightF);
            }
            else
            {
                container.HeightF = height;
            }
        }

        /// <summary>
        /// For each linked report it picks a band, collects the controls that get link actions, and
        /// builds a condition string from the link parameters. Embedded and drilldown links are
        /// prepared and inserted as subreports. Drilldown and drillthrough links then get
        /// NavigateUrl bindings on the collected controls.
        /// </summary>
        public void HandleLinkedReports(ReportWithLinkedReport report, ReportLayout reportLayout, bool useDataOnlyLayout, CancellationToken ct)
        {
            foreach (var lr in report.LinkedReports)
            {
                var field = lr.Field;
                var refGuid = "";
                Band band = null;
                var refField = "";
                var controls = new List<XRControl>();
                Guid id;
                // With a linked field, the band follows the field's group: group 0 means the
                // detail rows, and any other group means the header or footer band named with that
                // group number.
                if (field != null)
                {
                    if (string.IsNullOrWhiteSpace(field.ResultSetFieldName))
                    {
                        return;
                    }
                    id = field.ID;
                    refGuid = id.ToString();
                    refField = field.ResultSetFieldName;
                    if (field.Group == 0)
                    {
                        band = reportLayout.Bands.GetBandByType(typeof(DetailBand));
                    }
                    else
                    {
                        if (lr.Location == LinkedReportLocation.GroupFooter)
                        {
                            // Footer links use the matching GroupFooter band. A summary-only
                            // QuickReport without that band uses the detail band. Failing both, a
                            // group footer band is fetched or created through CreateBand and named
                            // for the group.
                            band = reportLayout.Bands["GroupFooter" + field.Group];
                            if (band == null)
                            {
                                var quickReport = report as QuickReport;
                                if (quickReport != null && quickReport.Summary)
                                {
                                    band = reportLayout.Bands.GetBandByType(typeof(DetailBand));
                                }
                            }
                            if (band == null)
                            {
                                band = CreateBand(reportLayout, BandKind.GroupFooter);
                                band.Name = "GroupFooter" + field.Group;
                            }
                        }
                        else
                        {
                            // Header links fall back to the detail band when the matching group
                            // header band is absent.
                            band = reportLayout.Bands["GroupHeader" + field.Group];
                            if (band == null)
                            {
                                band = reportLayout.Bands.GetBandByType(typeof(DetailBand));
                            }
                        }

                    }
                }
                else // no field linked
                {
                    // Without a linked field only embedded reports are accepted, because drill
                    // actions need a column to click.
                    if (lr.Type != LinkedReportTypes.Embedded)
                    {
                        throw new InvalidOperationException("A drilldown or drillthrough report needs a linked field.");
                    }
                    if (lr.Location == LinkedReportLocation.ReportHeader)
                    {
                        // The report-header location is placed in the page header band. For
                        // cross-tabs, each page-header instance after the first starts a new page.
                        band = CreateBand(reportLayout, BandKind.PageHeader);
                        if (report is CrossTabReport)
                        {
                            band.PageBreak = PageBreak.BeforeBandExceptFirstEntry;
                        }
                    }
                    else
                    {
                        band = reportLayout.Bands.GetBandByType(typeof(ReportFooterBand));
                        if (band == null)
                        {
                            band = CreateBand(reportLayout, BandKind.ReportFooter);
                        }
                    }
                }
                // Add the controls that can be linked
                if (lr.Type != LinkedReportTypes.Embedded)
                {
                    // QuickReport links attach to the control named after the result-set field.
                    // Cross-tab links attach to cells in the first row of tables in the chosen
                    // band whose first data binding or tag names that field.
                    if (report is QuickReport)
                    {
                        controls.Add(reportLayout.FindControl(refField, true));
                    }
                    else if (report is CrossTabReport)
                    {
                        foreach (var b in band.Controls)
                        {
                            if (b is XRTable tbl)
                            {
                                foreach (XRTableCell c in tbl.Rows[0])
                                {
                                    if (c.DataBindings[0].DataMember == refField || c.Tag.ToString() == refField)
                                    {
                                        controls.Add(c);
                                    }
                                }
                            }
                        }
                    }
                }

                var field_name = StringFunctions.CleanName(lr.Report.Name);
                var condition = new StringBuilder();

                // make a string to pass the relationships and parameters. 
                // The placeholder ie: {0} is so it can be put into the expression.
                // The report ID and information name are in the relationship.
                var firstTime = true;
                var i = 0;
                // Each parameter adds one bracketed entry to a comma-separated list. A filter
                // condition with ID C and values 1 and 2 gives ["C","1","2"]. A field parameter
                // gives ["C","'+[Customer]+'"], whose quotes close and reopen the string literal
                // of the NavigateUrl expression, so each row's own field value is spliced in.
                foreach (LinkedReportParameter param in lr.Parameters)
                {
                    switch (param.Type)
                    {
                        case LinkedReportParameterTypes.FilterCondition:
                            // A filter condition missing from the main report adds no entry.
                            var cond = report.FilterConditions[param.Value];
                            if (cond != null)
                            {
                                if (!firstTime)
                                {
                                    condition.Append(',');
                                }
                                condition.Append("[\"" + param.Condition.ID + "\"");
                                foreach (var val in cond.Values)
                                {
                                    condition.Append(",\"" + val.EvaluatedValue.ToString() + "\"");
                                }
                                condition.Append(']');
                            }
                            break;
                        case LinkedReportParameterTypes.Field:
                            string fieldName = "[" + report.GetField(param.Value).ResultSetFieldName + "]";
                            if (!firstTime)
                            {
                                condition.Append(',');
                            }
                            condition.Append("[\"" + param.Condition.ID + "\"");
                            condition.Append(",\"'+" + fieldName + "+'\"");
                            condition.Append(']');
                            break;
                        case LinkedReportParameterTypes.Ignore:
                            break;
                    }

                    // The linked report needs the condition's field in its data in order to filter
                    // on it, so the field is added hidden when it is absent.
                    if (lr.Report.GetField(param.Condition.Field.Name) == null)
                    {
                        //need to add in the field from the main report.
                        var fld = lr.Report.AddField(param.Condition.Field);
                        fld.Display = false;
                    }
                    firstTime = false;
                    i++;
                }

                // Drillthrough and side-by-side reports are shown elsewhere. Only embedded and
                // drilldown links are prepared and placed here, and they share the main report's
                // data engine.
                if (lr.Type != LinkedReportTypes.Drillthrough && lr.Type != LinkedReportTypes.SideBySide)
                {
                    lr.Report.DataEngine = report.DataEngine;
                    // When preparation fails, no subreport is added, but the link settings below
                    // are still applied.
                    if (!PrepareLinkedReport(lr, report, useDataOnlyLayout, ct))
                    {
                        // there is not data for this linkedReport so don't include it.
                    }
                    else
                    {
                        // add the linked report to the second line)
                        var sub = new XRSubreport();
                        // A linked report built as a MainReportLayout that has no Layout is not
                        // placed in the band. Control jumps straight to the link settings.
                        if (lr.Report.ReportLayoutDataOnly is MainReportLayout || lr.Report.ReportLayout is MainReportLayout)
                        {
                            if (lr.Report.Layout == null)
                            {
                                //this is a report that will be displayed in a new window.
                                goto setLinkSettings;
                            }
                        }

                        sub.Name = "Subreport_" + StringFunctions.CleanName(lr.Report.Name);
                        // The linked report ID is stored in ReportSourceUrl. HandleSubreports
                        // later matches subreports to linked reports by looking for this text.
                        sub.ReportSourceUrl = lr.Report.ID.ToString();
                        sub.ReportSource = useDataOnlyLayout ? lr.Report.ReportLayoutDataOnly : lr.Report.ReportLayout;
                        // Needs a signed-in user. The full layout is cached in the engine's
                        // subreport storage under the upper-cased user name followed by the report
                        // ID.
                        var key = _security.CurrentUser.Name.ToUpper() + lr.Report.ID;                        
                        _reportEngine.SubreportStorage.Set(key, lr.Report.ReportLayout);
                        // The subreport still prints when its data source has no rows.
                        if (sub.ReportSource != null)
                        {
                            (sub.ReportSource).ReportPrintOptions.PrintOnEmptyDataSource = true;
                        }
                        sub.CanShrink = true;

                        if (lr.Type == LinkedReportTypes.Embedded || lr.Type == LinkedReportTypes.Drilldown)
                        {
                            // Each field parameter becomes a hidden subreport parameter named and
                            // typed after the main report's field. A filter term, joined with AND,
                            // compares the linked field with that parameter, and a binding feeds
                            // it the main report's value for the current row. For example, linked
                            // field CUST and source field CustomerID add [CUST] = ?CustomerID.
                            foreach (var param in lr.Parameters.Cast<LinkedReportParameter>())
                            {
                                switch (param.Type)
                                {
                                    case LinkedReportParameterTypes.Field:
                                        var sourceField = report.GetField(param.Value);
                                        var r_param = new Parameter
                                        {
                                            Name = sourceField.ResultSetFieldName,
                                            Visible = false,
                                            Type = sourceField.Field.EffectiveDataType
                                        };
                                        sub.ReportSource.Parameters.Add(r_param);
                                        var linkedField = lr.Report.GetField(param.Condition.Field.Name);
                                        if (!string.IsNullOrEmpty(sub.ReportSource.FilterString))
                                        {
                                            sub.ReportSource.FilterString += " AND ";
                                        }
                                        sub.ReportSource.FilterString += "[" + linkedField.ResultSetFieldName + "] = ?" + sourceField.ResultSetFieldName;
                                        var bind = new ParameterBinding(sourceField.ResultSetFieldName, null, sourceField.ResultSetFieldName);
                                        sub.ParameterBindings.Add(bind);
                                        break;
                                    case LinkedReportParameterTypes.FilterCondition:
                                        break;
                                    case LinkedReportParameterTypes.Ignore:
                                        break;
                                }
                            }
                            if (lr.Type == LinkedReportTypes.Drilldown)
                            {
                                // use expanded custom field to load the Subreport if the group is not expanded.
                                var propertyName = lr.Report.ID + "_Expanded";
                                // the custom field is true in the rows whose linked field holds one of the clicked values
                                var expanded = report.ExpandedValues.Select(x => "ToStr([" + refField + "]) = '" + x.Replace("'", "''") + "'").ToList();
                                // The calculated field is true only in rows whose linked field, as
                                // text, equals one of the expanded values. Quotes inside values
                                // are doubled, so it's becomes 'it''s'. With no expanded values
                                // the expression is the constant False, so every drilldown
                                // subreport starts hidden.
                                reportLayout.CalculatedFields.Add(new CalculatedField(reportLayout.DataSource, "") { Name = propertyName, FieldType = FieldType.Boolean, Expression = expanded.Any() ? string.Join(" Or ", expanded) : "False" });
                                var expression = "[" + propertyName + "]";
                                // The subreport's Visible property is bound to that calculated
                                // field, which is evaluated for each row before printing.
                                var binding = new ExpressionBinding("BeforePrint", "Visible", expression);
                                sub.ExpressionBindings.Add(binding);
                            }
                        }

                        // place it just below everything else on the line to the right it's field link.
                        float top = 0;
                        // The top is the lowest bottom edge in the band: controls ending at 20 and
                        // 45 put the subreport at 45, and an empty band puts it at 0.
                        foreach (XRControl b in band.Controls)
                        {
                            if (b.TopF + b.HeightF > top)
                            {
                                top = b.TopF + b.HeightF;
                            }
                        }
                        sub.TopF = top;
                        band.Controls.Add(sub);
                        // Report header and footer bands are resized to fit the added subreport
                        // exactly.
                        if (band is ReportHeaderBand || band is ReportFooterBand)
                        {
                            //set the report height to the min its height needs to be to print the all controls.
                            SetContainerHeightToMinimum(band);
                        }
                    }
                }
                //add the drilldown / drillthrough settings to the columns linked
                setLinkSettings:
                switch (lr.Type)
                {
                    case LinkedReportTypes.Drilldown:
                        foreach (var ctrl in controls)
                        {
                            var script = "executeDrilldown";
                            // Drilldown URLs carry the linked field's ID and the condition list,
                            // such as 'executeDrilldown;G;[...]'. The outer single quotes make the
                            // whole URL a string expression.
                            var filter = string.Format("'" + script + ";{0};{1}'", refGuid, condition.ToString());
                            var binding = new ExpressionBinding("BeforePrint", "NavigateUrl", filter);
                            ctrl.ExpressionBindings.Add(binding);
                            ctrl.StyleName = "HyperlinkStyle";
                        }
                        break;
                    case LinkedReportTypes.Drillthrough:
                    case LinkedReportTypes.SideBySide:
                        foreach (var ctrl in controls)
                        {
                            var script = "executeDrillthrough";
                            if (lr.Type != LinkedReportTypes.Drillthrough)
                            {
                                script = "executeDrillthroughSideBySide";
                            }
                            // Drillthrough URLs carry the main report ID, the linked report ID and
                            // the condition list. Side-by-side uses the same format and changes
                            // only the script name.
                            var filter = string.Format("'" + script + ";{0};{1};{2}'", report.ID, lr.Report.ID, condition.ToString());
                            var binding = new ExpressionBinding("BeforePrint", "NavigateUrl", filter);
                            ctrl.ExpressionBindings.Add(binding);
                            ctrl.StyleName = "HyperlinkStyle";
                        }
                        break;
                    case LinkedReportTypes.Embedded:
                        //no action need in the embedded condition
                        break;
                }
            }
        }

        /// <summary>
        /// Rebinds subreports already present in a loaded layout. Each subreport is matched to the
        /// first linked report whose ID appears in its ReportSourceUrl, and First throws when none
        /// matches. The linked report is then prepared again, and embedded ones have their
        /// parameters, filter and bindings rebuilt from scratch.
        /// </summary>
        public static void HandleSubreports(ReportWithLinkedReport report, ReportLayout layout, CancellationToken ct)
        {
            //assigns reports for subreports that exist in the layout.  This is something that is needed when coming from a saved pdf document. 
            foreach (var sub in layout.AllControls<XRSubreport>())
            {
                var lr = report.LinkedReports.Where(x => sub.ReportSourceUrl.Contains(x.Report.ID.ToString())).First();
                PrepareLinkedReport(lr, report, false, ct);
                //needed to allow exporting of the report.
                sub.ReportSource = lr.Report.ReportLayout;
                // Here, printing on empty data follows the linked report's AllowEmptyResultSet
                // setting.
                sub.ReportSource.ReportPrintOptions.PrintOnEmptyDataSource = lr.Report.AllowEmptyResultSet;
                sub.CanShrink = true;
                //add the parameters needed for loading embedded subreports
                if (lr.Type == LinkedReportTypes.Embedded)
                {
                    // Clearing first keeps repeated calls from stacking duplicate parameters,
                    // filter terms and bindings.
                    sub.ReportSource.Parameters.Clear();
                    sub.ReportSource.FilterString = string.Empty;
                    sub.ParameterBindings.Clear();
                    foreach (var param in lr.Parameters.Cast<LinkedReportParameter>())
                    {
                        switch (param.Type)
                        {
                            case LinkedReportParameterTypes.Field:
                                var sourceField = report.GetField(param.Value);
                                var r_param = new Parameter
                                {
                                    Name = sourceField.ResultSetFieldName,
                                    Visible = false,
                                    Type = sourceField.Field.EffectiveDataType
                                };
                                sub.ReportSource.Parameters.Add(r_param);
                                var linkedField = lr.Report.GetField(param.Condition.Field.Name);
                                if (!string.IsNullOrEmpty(sub.ReportSource.FilterString))
                                {
                                    sub.ReportSource.FilterString += " AND ";
                                }
                                sub.ReportSource.FilterString += "[" + linkedField.ResultSetFieldName + "] = ?" + sourceField.ResultSetFieldName;
                                var bind = new ParameterBinding(sourceField.ResultSetFieldName, null, sourceField.ResultSetFieldName);
                                sub.ParameterBindings.Add(bind);
                                break;
                            case LinkedReportParameterTypes.FilterCondition:
                                break;
                            case LinkedReportParameterTypes.Ignore:
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        ///     Gets the data ready for the linked reports
        ///     Sets the layout for a linked report.
        /// </summary>
        internal static bool PrepareLinkedReport(LinkedReport linkedReport, ReportWithLinkedReport report, bool useDataOnlyLayout, CancellationToken ct)
        {
            // Main report parameters are copied into the linked report, added by name when
            // missing. Their values always overwrite the linked report's own values.
            foreach (var param in report.Parameters)
            {
                if (!linkedReport.Report.Parameters.Where(x => x.Name == param.Name).Any())
                {
                    linkedReport.Report.Parameters.Add(param);
                }
                // Override the parameter with what has been passed to have been passed in the query.
                linkedReport.Report.Parameters[param.Name].Value = param.Value;
            }
            // Cached layouts are dropped so that CreateLayout below rebuilds them. In data-only
            // mode that is the data-only layout, plus the full layout for chart reports; otherwise
            // it is the full layout.
            if (useDataOnlyLayout)
            {
                linkedReport.Report.ReportLayoutDataOnly = null;
                if(linkedReport.Report is ChartReport)
                {
                    linkedReport.Report.ReportLayout = null;
                }
            }
            else
            {
                linkedReport.Report.ReportLayout = null;
            }

            foreach (LinkedReportParameter param in linkedReport.Parameters)
            {
                switch (param.Type)
                {
                    case LinkedReportParameterTypes.FilterCondition:
                        // The linked condition is reset and refilled from the main report's
                        // matching filter condition. A missing condition leaves it empty.
                        param.Condition.Values.Clear();

                        IFilterCondition cond = report.FilterConditions[param.Value];
                        if (cond != null)
                        {
                            param.Condition.Values.AddValues(cond.Values);
                        }
                        break;
                    case LinkedReportParameterTypes.Field:
                        // A field parameter becomes a hidden one-of condition listing the field's
                        // value from every row of the main result set, with duplicates and DBNull
                        // kept. For example, rows holding 5, 7 and 5 give the values 5, 7 and 5.
                        param.Condition.Values.Clear();
                        param.Condition.Operator = new OperatorOneOf();
                        param.Condition.DisplayCondition = false;
                        var fieldName = report.GetField(param.Value).ResultSetFieldName;
                        foreach (DataRow row in report.ResultSet.Rows)
                        {
                            var value = row[fieldName];
                            param.Condition.Values.Add(value);
                        }
                        break;
                    case LinkedReportParameterTypes.Ignore:
                        // Ignored parameters mark their condition so that it is skipped.
                        param.Condition.Ignore = true;
                        break;

                }

                if (linkedReport.Report.GetField(param.Condition.Field.Name) == null)
                {
                    //need to add in the field from the main report.
                    var fld = linkedReport.Report.AddField(param.Condition.Field);
                    fld.Display = false;
                }
            }
            // Data is fetched by blocking on the async call, so this method runs synchronously.
            // The layout type is switched to SubreportLayout before building, and the method
            // returns true only for ReportResult.Success.
            linkedReport.Report.ResultSet = report.DataEngine.RetrieveDataForReportAsync(linkedReport.Report, ct).Result;
            ((Report)(object)linkedReport.Report).Creator.ReportLayoutType = typeof(SubreportLayout);
            return linkedReport.Report.CreateLayout(true, ct) == ReportResult.Success;
        }

        public XRControl GetPanel(string template)
        {
            // A missing name makes the indexer throw, and null is returned instead.
            XRControl panel = null;
            try
            {
                panel = _panels[template];
            }
            catch (Exception)
            {
                // ignored
            }
            return panel;
        }
        public XRControl GetPanel(string template, int level)
        {
            XRControl panel = null;
            string tmp;
            // Uses the same level walk as GetTemplate: template plus a level number, counting down
            // from level to 1, then the bare name.
            for (int x = level; x > 0; x--)
            {
                tmp = template + x;
                panel = GetPanel(tmp);
                if (panel != null)
                {
                    break;
                }
            }
            if (panel == null)
            {
                panel = GetPanel(template);
            }
            return panel;
        }

        public static string GetStyleForLevel(ReportLayout reportLayout, string styleName, int level, string defaultStyle)
        {
            // Finds the highest level, counting down from level to 1, that has a style named
            // styleName plus the number. If there is none, it tries the bare styleName, then
            // returns defaultStyle. For example, level 3 with styles Group and Group2 returns
            // Group2, and with only Group it returns Group.
            var tempLevel = 0;
            for (var x = level; x > 0; x--)
            {
                var tmp = styleName + x;
                if (reportLayout.StyleSheet[tmp] != null)
                {
                    tempLevel = x;
                    break;
                }
            }
            var styleIncrement = "";
            if (tempLevel != 0)
            {
                styleIncrement = tempLevel.ToString();
            }
            var test = styleName + styleIncrement;
            if (reportLayout.StyleSheet[test] != null)
            {
                return test;
            }
            return defaultStyle;
        }

        public enum StyleType { Style, EvenStyle, OddStyle }

        public static string GetStyleFromTemplate(XRControl template, StyleType type = StyleType.Style)
        {
            // For each kind, the name of the assigned style object wins. Otherwise the name string
            // stored on the control is returned, and that may be empty.
            string returnString = string.Empty;
            switch (type)
            {
                case StyleType.Style:
                    if (template.Styles.Style != null)
                    {
                        returnString = template.Styles.Style.Name;
                    }
                    else
                    {
                        returnString = template.StyleName;
                    }
                    break;
                case StyleType.EvenStyle:
                    if (template.Styles.EvenStyle != null)
                    {
                        returnString = template.Styles.EvenStyle.Name;
                    }
                    else
                    {
                        returnString = template.EvenStyleName;
                    }
                    break;
                case StyleType.OddStyle:
                    if (template.Styles.OddStyle != null)
                    {
                        returnString = template.Styles.OddStyle.Name;
                    }
                    else
                    {
                        returnString = template.OddStyleName;
                    }
                    break;
            }
            return returnString;
        }

        /// <summary>
        /// Creates a control of the given type through its parameterless constructor. It then sets
        /// things up in a fixed order: unique name, parent, Tag, explicit font and colours, style
        /// names, the virtual hook, and finally the data binding.
        /// </summary>
        public XRControl CreateReportObject(IReportField repField, Type controlType, Styles styles, ReportLayout reportLayout, XRControl parent, string name)
        {
            var arguments = new object[] { };
            var reportObject = (XRControl)Activator.CreateInstance(controlType, arguments);
            // The name is made unique before the control joins the parent, so the control cannot
            // collide with its own name.
            reportObject.Name = GetUniqueName(name, reportLayout);
            if (parent != null)
            {
                parent.Controls.Add(reportObject);
                reportObject.BringToFront();
            }
            // The Tag holds the report field object itself.
            reportObject.Tag = repField;
            SetFont(repField, reportObject); // Need to do this here now because of the changes made to BorderLeft, etc
            SetColors(repField, reportObject);
            // The explicit font and colours set their StylePriority flags to false, so they keep
            // winning over the styles assigned here.
            reportObject.StyleName = styles.StyleName;
            reportObject.EvenStyleName = styles.EvenStyleName;
            reportObject.OddStyleName = styles.OddStyleName;
            SetObjectProperties(repField, reportObject, reportLayout);
            var field = GetField(repField);
            SetDataBinding(repField, reportObject, field);
            return reportObject;
        }

        public XRLabel CreateSummaryObject(IReportField repField, ReportLayout reportLayout, XRControl band, Styles styles, string name)
        {
            var summaryObject = (XRLabel)CreateReportObject(repField, typeof(XRLabel), styles, reportLayout, band, name);
            // The data binding added by CreateReportObject is cleared, leaving the summary
            // expression as the only binding.
            summaryObject.ExpressionBindings.Clear();
            SetSummarySettings(summaryObject, repField);
            return summaryObject;
        }

        public static void SetSummarySettings(XRLabel control, IReportField repField)
        {
            string format;
            // Dynamic formats use a plain {0}, because their format is an expression rather than a
            // format string.
            if (repField.DynamicFormat)
            {
                format = "{0}";
            }
            else
            {
                format = repField.EffectiveFormat;
            }
            control.TextFormatString = format;

            var fieldBinding = "[" + repField.ResultSetFieldName + "]";
            var summaryFunc = fieldBinding;
            // A Sum on result field Amount binds Text to sumSum( [Amount] ). SummaryTypes.None
            // binds the raw field.
            switch (repField.SummaryType)
            {
                case SummaryTypes.Count:
                    summaryFunc = "sumCount( " + fieldBinding + " )";
                    break;
                case SummaryTypes.CountDistinct:
                    summaryFunc = "sumDCount( " + fieldBinding + " )";
                    break;
                case SummaryTypes.Sum:
                    summaryFunc = "sumSum( " + fieldBinding + " )";
                    break;
                case SummaryTypes.Max:
                    summaryFunc = "sumMax( " + fieldBinding + " )";
                    break;
                case SummaryTypes.Min:
                    summaryFunc = "sumMin( " + fieldBinding + " )";
                    break;
                case SummaryTypes.Average:
                    summaryFunc = "sumAvg( " + fieldBinding + " )";
                    break;
                case SummaryTypes.None:
                    break;
            }
            control.ExpressionBindings.Add(new ExpressionBinding("BeforePrint", "Text", summaryFunc));
        }

        public static XRLabel CreateLabel(XRControl parent, string name, PointF position, string style)
        {
            // The parent must already belong to a report, because the unique name is checked
            // against parent.Report.
            var label = new XRLabel
            {
                Name = GetUniqueName(name, (XtraReport)parent.Report)
            };
            parent.Controls.Add(label);
            label.LeftF = position.X;
            label.TopF = position.Y;
            label.BringToFront();
            label.StyleName = style;
            return label;
        }

        public static XRLabel CreateColumnHeadingForField(string text, string name, string style, float top, XRControl reportObject, XRControl parent, bool useFieldWidth,
            bool hideColumnHeadings)
        {
            // When headings are hidden, the label is still built and returned but never added to
            // the parent. Its name is still made unique within the parent's report.
            var labelObject = new XRLabel();
            if (!hideColumnHeadings)
            {
                parent.Controls.Add(labelObject);
            }
            labelObject.BringToFront();
            labelObject.Name = GetUniqueName(name, (XtraReport)parent.Report);
            labelObject.Text = text;
            labelObject.StyleName = style;
            labelObject.LeftF = reportObject.LeftF;
            labelObject.TopF = top;
            SizeF size;
            // Either the heading takes the field's width, or both take the larger of the heading
            // text width and the field width. For example, a heading 130 wide over a field 90 wide
            // makes both 130.
            if (useFieldWidth)
            {
                labelObject.WidthF = reportObject.WidthF;
            }
            else
            {
                size = GetObjectSizeFromText(labelObject); // This might cause a problem if a Left or Right are set other than 0.15F, hopefully it's ok
                labelObject.WidthF = Math.Max(size.Width, reportObject.WidthF);
                reportObject.WidthF = labelObject.WidthF; // The label and the data need to be the same size
            }

            // The height is measured with wrapping at the final width, so multi-word headings get
            // enough lines.
            size = GetObjectSizeFromText(labelObject, labelObject.WidthF);
            labelObject.Multiline = true;
            labelObject.HeightF = size.Height;
            // Headings keep the field's horizontal alignment but sit on the bottom line, so
            // headings of different heights line up over the data. StylePriority is then turned
            // off so that the style cannot undo this.
            switch (reportObject.TextAlignment)
            {
                case DevExpress.XtraPrinting.TextAlignment.BottomCenter:
                case DevExpress.XtraPrinting.TextAlignment.MiddleCenter:
                case DevExpress.XtraPrinting.TextAlignment.TopCenter:
                    labelObject.TextAlignment = DevExpress.XtraPrinting.TextAlignment.BottomCenter;
                    break;
                case DevExpress.XtraPrinting.TextAlignment.BottomJustify:

                case DevExpress.XtraPrinting.TextAlignment.MiddleJustify:

                case DevExpress.XtraPrinting.TextAlignment.TopJustify:
                    labelObject.TextAlignment = DevExpress.XtraPrinting.TextAlignment.BottomJustify;
                    break;

                case DevExpress.XtraPrinting.TextAlignment.BottomLeft:

                case DevExpress.XtraPrinting.TextAlignment.MiddleLeft:

                case DevExpress.XtraPrinting.TextAlignment.TopLeft:
                    labelObject.TextAlignment = DevExpress.XtraPrinting.TextAlignment.BottomLeft;
                    break;

                case DevExpress.XtraPrinting.TextAlignment.BottomRight:

                case DevExpress.XtraPrinting.TextAlignment.MiddleRight:

                case DevExpress.XtraPrinting.TextAlignment.TopRight:
                    labelObject.TextAlignment = DevExpress.XtraPrinting.TextAlignment.BottomRight;
                    break;
            }
            labelObject.StylePriority.UseTextAlignment = false;
            labelObject.CanGrow = false;
            return labelObject;
        }

        public static SizeF GetObjectSizeFromText(XRControl reportObject)
        {
            // Measures in inches, multiplies by 100 to get hundredths, and adds padding plus a
            // border on both sides, rounded to two decimals. For example, text 1.2 in wide with
            // padding 2 and 2 and border 1 gives 120 + 4 + 2 = 126.
            var fontTest = new TextMeasurer(reportObject.GetEffectiveFont(), DevExpress.Drawing.DXGraphicsUnit.Inch);
            var size = fontTest.MeasureString(reportObject.Text);
            var padding = reportObject.GetEffectivePadding();
            var borderWidth = reportObject.GetEffectiveBorderWidth() * 2;
            size.Width = (float)Math.Round(size.Width * 100 + padding.Left + padding.Right + borderWidth, 2);
            size.Height = (float)Math.Round(size.Height * 100 + padding.Top + padding.Bottom + borderWidth, 2);
            // Documents are displayed in inches @ 100th of an inch and fonts use Double,
            // even though the available UI for changing the font size allows half values.
            return size;
        }

        public static SizeF GetObjectSizeFromText(XRControl reportObject, float widthConstraint)
        {
            var textMeasurer = new TextMeasurer(reportObject.GetEffectiveFont(), DevExpress.Drawing.DXGraphicsUnit.Inch);
            var padding = reportObject.GetEffectivePadding();
            var borderWidth = 0f;
            // The border width counts only when the borders are exactly left and right. Any other
            // combination is measured as borderless.
            if (reportObject.Borders == (BorderSide.Left | BorderSide.Right))
            {
                borderWidth = reportObject.GetEffectiveBorderWidth() * 2;
            }
            // The wrap width is the control width minus padding and borders, floored, then divided
            // by 100 to get inches. For example, width 126.7 with padding totalling 4 gives
            // floor(122.7) = 122, a constraint of 1.22 in.
            var constraint = (float)Math.Floor(widthConstraint - (padding.Left + padding.Right) - borderWidth);
            var size = textMeasurer.MeasureString(reportObject.Text, constraint / 100);
            size.Width = (float)Math.Round(size.Width * 100 + padding.Left + padding.Right + borderWidth, 2);
            size.Height = (float)Math.Round(size.Height * 100 + padding.Top + padding.Bottom + borderWidth, 2);
            // Documents are displayed in inches @ 100th of an inch and fonts use Double,
            // even though the available UI for changing the font size allows half values.
            return size;
        }

        public static SizeF GetObjectSizeFromString(XRControl reportObject, string textForObject)
        {
            // Same arithmetic as GetObjectSizeFromText, but for an arbitrary string and without
            // rounding.
            var fontTest = new TextMeasurer(reportObject.GetEffectiveFont(), DevExpress.Drawing.DXGraphicsUnit.Inch);
            var size = fontTest.MeasureString(textForObject);
            var padding = reportObject.GetEffectivePadding();
            var borderWidth = reportObject.GetEffectiveBorderWidth() * 2;
            size.Width = size.Width * 100 + padding.Left + padding.Right + borderWidth;
            size.Height = size.Height * 100 + padding.Top + padding.Bottom + borderWidth;
            // Documents are displayed in inches @ 100th of an inch and fonts use Double,
            // even though the available UI for changing the font size allows half values.
            return size;
        }

        public SizeF GetObjectSizeFromContent(XRControl reportObject, DataTable table, IReportField field, IEvaluator<string> evaluator)
        {
            // This function lives here because
            // - It should be in this library as it is very specific to DevExpress Reports.
            // - The dependency injection is handled differently by the DX Report Designer and this reduces the changes.
            var font = reportObject.GetEffectiveFont();
            // The field must be a ReportField, or the cast throws.
            var repField = (ReportField)field;
            // Results are cached on the ReportField. A later call with the same font name, size
            // and style returns the stored size without scanning the table again.
            if (repField.textSize.Font != null
                && repField.textSize.Font.Name == font.Name
                && repField.textSize.Font.Size == font.Size
                && repField.textSize.Font.Style == font.Style)       
            {
                // We already have the results
                return repField.size;
            }

            string format = repField.EffectiveFormat;
            TextSize textSize;
            if (repField.DynamicFormat)
            {
                // Dynamic formats drop their first and last characters, so {Expr} becomes Expr.
                // Each cell is then evaluated through that expression while the value field holds
                // the raw cell value.
                format = format.Substring(1, format.Length - 2);
                textSize = StringFunctions.FindWidestValueInField(table, field.ResultSetFieldName, font, DevExpress.Drawing.DXGraphicsUnit.Inch, (object valueToFormat) => {
                    value = valueToFormat;
                    return evaluator.Evaluate(format);
                });
            }
            else
            {
                textSize = StringFunctions.FindWidestValueInField(table, field.ResultSetFieldName, font, DevExpress.Drawing.DXGraphicsUnit.Inch, format);
            }

            // Count, CountDistinct and Sum footers can be wider than any row value. A sample
            // footer text is built here and replaces the widest row text when it has more
            // characters.
            if (field.SummaryType == SummaryTypes.Count || field.SummaryType == SummaryTypes.CountDistinct || field.SummaryType == SummaryTypes.Sum)
            {
                //determine the size of the footer for the column.
                //need to get the count and see if that's larger then the text in the rows.
                string count = "";
                decimal dec;
                switch (field.SummaryType)
                {
                    case SummaryTypes.Count:
                    case SummaryTypes.CountDistinct:
                        // Both count kinds use the total row count, grouped with the current
                        // culture's separator; 1234567 gives 1,234,567 with a comma separator.
                        var c = table.Rows.Count;
                        count = c.ToString("###,###,###");
                        break;
                    case SummaryTypes.Sum:
                        dec = 0;
                        if (table.Rows.Count > 0)
                        {
                            // changed to reflect nulls to match the data functions
                            var o = table.Compute("sum([" + field.ResultSetFieldName + "])", "[" + field.ResultSetFieldName + "] IS NOT NULL");
                            if (o != DBNull.Value)
                            {
                                dec = System.Convert.ToDecimal(o);
                            }
                            else
                            {
                                dec = 0;
                            }
                        }
                        if (string.IsNullOrEmpty(format) || field.DynamicFormat)
                        {
                            count = dec.ToString();
                        }
                        else
                        {
                            //not using evaluator because it could have a date format or some such which would not exactly be 
                            //used to find length.
                            if (format.Contains('{'))
                            {
                                // A composite format such as {0:N2} is cut to N2 for
                                // decimal.ToString. A format that decimal rejects falls back to
                                // the plain number.
                                format = format.Substring(3, format.Length - 4);
                            }
                            try
                            {
                                count = dec.ToString(format);
                            }
                            catch (Exception)
                            {
                                count = dec.ToString();
                            }
                        }
                        break;
                }
                // Compares character counts, not measured widths.
                if (count.Length > textSize.Length)
                {
                    var textMeasurer = new TextMeasurer(font, DevExpress.Drawing.DXGraphicsUnit.Inch);
                    var textMeasurer1 = new TextMeasurer(font, DevExpress.Drawing.DXGraphicsUnit.Inch);
                    textSize = new TextSize
                    {
                        Text = count,
                        Length = count.Length,
                        Size = textMeasurer.MeasureString(count),
                        PixelSize = textMeasurer1.MeasureString(count),
                        Font = font
                    };
                }
            }
            // Converts inches to hundredths and adds padding and both borders. For example, text
            // 0.8 in wide with padding 2 and 2 and border 1 gives 80 + 4 + 2 = 86.
            var padding = reportObject.GetEffectivePadding();
            var borderWidth = reportObject.GetEffectiveBorderWidth() * 2;
            var size = new SizeF
            {
                Width = textSize.Size.Width * 100 + padding.Left + padding.Right + borderWidth,
                Height = textSize.Size.Height * 100 + padding.Top + padding.Bottom + borderWidth
            };

            repField.textSize = textSize;
            repField.size = size;
            return size;
            // Documents are displayed in inches @ 100th of an inch and fonts use Double,
            // even though the available UI for changing the font size allows half values.
        }
        /// <summary>
        /// Builds one StyleName binding that picks a per-condition style. Each format clones the
        /// control's current style as Name_StyleN with its overrides, and the expression becomes
        /// Iif(cond0, 'Name_Style0', cond1, 'Name_Style1', ..., 'current'). The method returns
        /// without adding a binding when the current style is not in the style sheet.
        /// </summary>
        public virtual void SetConditionalFormatting(ObservableCollection<ConditionalFormat> formats, string fieldName, XRControl reportObject, ReportLayout reportLayout)
        {
            // Set the default Conditional Formatting
            if (!formats.Any()) { return; }

            // We only set the formatting for the things that they do set, so the conditionFormat starting off needs to be
            // based on what the current styleName is for this field object.
            var x = 0;
            var currentStyle = reportObject.StyleName;
            var stylesConditionalFormatting = "Iif(";

            foreach (var cFormats in formats)
            {
                // Style names are numbered from 0 in the order of the formats.
                var styleName = reportObject.Name + "_Style" + x;
                var styleOriginal = reportLayout.StyleSheet[currentStyle];
                if (styleOriginal == null) { return; }
                var style = new XRControlStyle(reportLayout.StyleSheet[currentStyle]);
                if (style == null) { return; }
                style.Name = styleName;
                reportObject.StylePriority.UseTextAlignment = false;

                var condition = cFormats.Condition;
                // Replace the fields that are specified by the user as the DevEx controls need it in the form [Field]
                var replacementString = "[" + fieldName + "]";
                // Every occurrence of the field name, in any case, becomes [field], and AND or OR
                // surrounded by spaces become && and ||. For example, amount > 100 and amount <
                // 500 on field Amount becomes [Amount] > 100 && [Amount] < 500.
                condition = condition.Replace(fieldName, replacementString, StringComparison.InvariantCultureIgnoreCase);

                condition = condition.Replace(" AND ", " && ", StringComparison.InvariantCultureIgnoreCase);
                condition = condition.Replace(" OR ", " || ", StringComparison.InvariantCultureIgnoreCase);

                // IIF ( "Pay Grade"='C1-1' AND Value(Return)>25000, 'Highlight', "Pay Grade"='M5-4' AND Value(Return)>25000, 'Highlight', 'Default')  
                // The above needs to end up looking like ths below!
                // IIF (    ("Pay Grade"="C1-1" AND Value(Return)>25000) ,  'Style_0'  ,  ("Pay Grade"="M5-4" AND Value(Return)>25000)  ,  'Style_1'  , 'Default')
                stylesConditionalFormatting += condition + ", '" + styleName + "',";

                // Only the ForeColor, BackColor and Font properties are applied; other property
                // names are skipped. Colour values must be Color, or the cast throws.
                foreach (var prop in cFormats.Properties)
                {
                    switch (prop.PropertyName)
                    {
                        case "ForeColor":
                            style.ForeColor = (Color)prop.Value;
                            break;
                        case "BackColor":
                            style.BackColor = (Color)prop.Value;
                            break;
                        case "Font":
                            //test to be sure the current font being used does not cause an exception during the report preview.
                            DevExpress.Drawing.DXFont testFont;
                            // On Windows 7 or later, a System.Drawing.Font value is converted to a
                            // DXFont with the same name, size and style. Otherwise the value is
                            // cast to DXFont, and Arial 10 is used when that cast fails.
                            if (OperatingSystem.IsWindows() && OperatingSystem.IsWindowsVersionAtLeast(6, 1))  //Windows 7 is 6.1, Windows 10 is 10.0
                            {
                                if (prop.Value is Font valueFont)
                                {
                                    testFont = new DevExpress.Drawing.DXFont(valueFont.Name, valueFont.Size, (DevExpress.Drawing.DXFontStyle)Enum.Parse(typeof(DevExpress.Drawing.DXFontStyle), valueFont.Style.ToString()));
                                }
                                else
                                {
                                    try
                                    {
                                        testFont = (DevExpress.Drawing.DXFont)prop.Value;
                                    }
                                    catch (Exception)
                                    {
                                        testFont = new DevExpress.Drawing.DXFont("Arial", 10);
                                    }
                                }
                            }
                            else
                            {
                                try
                                {
                                    testFont = (DevExpress.Drawing.DXFont)prop.Value;
                                }
                                catch (Exception)
                                {
                                    testFont = new DevExpress.Drawing.DXFont("Arial", 10);
                                }
                            }
                            style.Font = testFont;
                            break;
                    }
                }
                reportLayout.StyleSheet.Add(style);
                x++;
            }
            // The final Iif argument is the original style, which applies when no condition holds.
            stylesConditionalFormatting = stylesConditionalFormatting + "'" + currentStyle + "')";

            reportObject.ExpressionBindings.Add(new ExpressionBinding("BeforePrint", "StyleName", stylesConditionalFormatting));
        }

        public static string GetField(IReportField repField)
        {
            return repField.ResultSetFieldName;
        }

        public static bool DoesFormattingRuleChangeFont(FormattingRule rule)
        {
            // Compares by reference with the font of a newly created rule, so any rule holding a
            // different font object counts as a change.
            return !ReferenceEquals(new FormattingRule().Formatting.Font, rule.Formatting.Font);
        }

        public static bool DoesFormattingRuleChangeBorderWidth(FormattingRule rule)
        {
            // Compares the border width by value with a new rule's default.
            return !(new FormattingRule().Formatting.BorderWidth == rule.Formatting.BorderWidth);
        }

        public static bool DoesStyleChangeFont(XRControlStyle style)
        {
            // Compares by reference with the font of a newly created style, as in
            // DoesFormattingRuleChangeFont.
            return !ReferenceEquals(new XRControlStyle().Font, style.Font);
        }

        /// <summary>
        ///     This can be overridden in the inherited class to implement any class-specific settings
        /// </summary>
        /// <param name="repField">report field to get information from</param>
        /// <param name="reportObject">report object to update with the settings</param>
        /// <param name="reportLayout">the report layout, which is useful for cloning settings from the layout</param>
        protected virtual void SetObjectProperties(IReportField repField, XRControl reportObject, ReportLayout reportLayout)
        {
        }

        /// <summary>
        ///     This can be overridden in the inherited class to implement any class-specific settings for the entire report
        /// </summary>
        /// <param name="reportLayout">the report layout, which is useful for cloning settings from the layout</param>
        protected virtual void SetReportProperties(ReportLayout reportLayout)
        {
        }

        /// <summary>
        ///     Loads the template layout into the report layout.
        /// </summary>
        /// <param name="reportLayout">The report layout that receives the template layout</param>
        /// <param name="template">The template whose layout is transferred</param>
        private static void LoadTemplate(ReportLayout reportLayout, ITemplate template)
        {
            // Copies the template by saving it to XML in memory and loading that into the target.
            // The target gets its own bands, controls, styles and parameters, and later edits do
            // not reach the template. The stream is rewound before loading.
            var stream = new MemoryStream();
            // Load the Template Layout (the user set things in the options) into the Report Layout
            (template.TemplateLayout as ReportLayout).SaveLayoutToXml(stream);
            stream.Seek(0, SeekOrigin.Begin);
            reportLayout.LoadLayoutFromXml(stream, false);
            stream.Dispose();
        }

        private void ProcessTemplate(ReportLayout reportLayout)
        {
            foreach (var band in reportLayout.Bands.Cast<Band>())
            {
                // First registers TEMPLATE and PANEL controls in every band. Group bands do not
                // register panels, because their panels are cloned per group later.
                ProcessControls(band.Controls, !(band is GroupHeaderBand || band is GroupFooterBand));
                // Then, walking each band's direct children backwards, tagged group-band controls
                // that are not templates get a comma and the band name appended to their Tag and
                // are kept for AddTemplateObjectsToBand. For example, tag logo in band
                // GroupHeader1 becomes logo,GroupHeader1.
                for (int q = band.Controls.Count - 1; q >= 0; q--)
                {
                    var control = band.Controls[q];
                    if (control.Tag != null)
                    {
                        var tag = GetTemplateNameFromTag(control.Tag.ToString());
                        //this makes sure that the Group Template Controls are only used for the banding they are in.
                        //Do not transfer them to another banding.
                        if (band is GroupHeaderBand || band is GroupFooterBand)
                        {
                            if (!tag.Contains("TEMPLATE"))
                            {
                                var t = control.Tag?.ToString() + "," + band.Name;
                                control.Tag = t; // NOTE: Assigments to Tag Directly instead of the Contructor as the object gets lost with Construction!
                                _templateObjects.Add(control);
                            }
                        }
                    }
                }
            }
            // Remove the group bands from our layout template. This only really makes sense for QuickReports, but it can also hurt no Cross tab
            // as any bands stored in the GroupHeader will have not been defined yet, so removing invalid bands is not a bad thing!
            for (int y = reportLayout.Bands.Count - 1; y >= 0; y--)
            {
                // Group bands are removed last, after their controls have been recorded. Walking
                // backwards keeps the indices valid during removal.
                var band = reportLayout.Bands[y];
                if (band is GroupHeaderBand || band is GroupFooterBand)
                {
                    reportLayout.Bands.Remove(band);
                }
            }
        }

        private void ProcessControls(XRControlCollection controls, bool addPanels)
        {
            XRControl control;
            // Walks backwards through the collection. Only tagged controls are registered or
            // descended into, so children of an untagged panel or table are never seen.
            for (int y = controls.Count - 1; y >= 0; y--)
            {
                control = controls[y];
                if (control.Tag != null)
                {
                    var tagName = GetTemplateNameFromTag(control.Tag.ToString());
                    if (tagName.Contains("TEMPLATE") || tagName.Contains("PANEL"))
                    {
                        try
                        {
                            // Add throws on a repeated name and the catch ignores it, so the first
                            // control registered under a name is kept. A control goes into _panels
                            // only when it is an XRPanel and panels are allowed for this band.
                            _templateControls.Add(tagName, control);
                            if (tagName.Contains("PANEL") && control is XRPanel && addPanels)
                            {
                                _panels.Add(tagName, control);
                            }
                        }
                        catch
                        {
                            //ignore not used right now
                        }
                    }

                    if (control is XRPanel || control is XRTable || control is XRTableRow)
                    {
                        ProcessControls(control.Controls, addPanels);
                    }
                }
            }
        }

        private static string GetTemplateNameFromTag(string tag)
        {
            // Upper-cases the tag. For a comma-separated tag, returns the first piece containing
            // PANEL or TEMPLATE, and otherwise the whole upper-cased tag. For example,
            // Logo,HeaderPanel gives HEADERPANEL, and logo,GroupHeader1 gives LOGO,GROUPHEADER1.
            string returnString = tag.ToUpper();

            if (returnString.Contains(","))
            {
                foreach (string tagToSearch in returnString.Split(","))
                {
                    string tmpString = tagToSearch.ToUpper();
                    if (tmpString.Contains("PANEL") || tmpString.Contains("TEMPLATE"))
                    {
                        returnString = tmpString;
                        break;
                    }
                }
            }

            return returnString;
        }

        private static void SetFont(IReportField repField, XRControl reportObject)
        {
            var font = repField.Font;
            if (font != null)
            {
                // Setting UseFont to false makes the field's own font win over any assigned style.
                reportObject.Font = font;
                reportObject.StylePriority.UseFont = false;
            }
        }

        private static void SetColors(IReportField repField, XRControl reportObject)
        {
            // Each colour is applied only when the field sets it, and its StylePriority flag is
            // turned off so the style cannot replace it.
            if (repField.BackgroundColor.HasValue)
            {
                reportObject.BackColor = repField.BackgroundColor.Value;
                reportObject.StylePriority.UseBackColor = false;
            }
            if (repField.ForegroundColor.HasValue)
            {
                reportObject.ForeColor = repField.ForegroundColor.Value;
                reportObject.StylePriority.UseForeColor = false;
            }
        }

        public XRControl FindColumnHeadingContainer(ReportLayout reportLayout)
        {
            // Prefers a template panel registered as COLUMNHEADINGPANEL, and otherwise the page
            // header band, which is null when the layout has none.
            var template = GetPanel("COLUMNHEADINGPANEL");
            if (template == null)
            {
                // not using a panel container
                template = reportLayout.Bands.GetBandByType(typeof(PageHeaderBand));
            }
            return template;
        }

        public static XRControl CloneControl(XRControl control)
        {
            // Creates the same control type and copies effective values, so the clone keeps the
            // look it inherited from its parents and styles even when it is placed elsewhere.
            var clone = (XRControl)Activator.CreateInstance(control.GetType());

            // Copy relevant Properties which are inherited into this point
            clone.AnchorVertical = control.AnchorVertical;
            clone.BackColor = control.GetEffectiveBackColor();
            clone.Bookmark = control.Bookmark;
            clone.BookmarkParent = control.BookmarkParent;
            clone.BorderColor = control.GetEffectiveBorderColor();
            clone.BorderDashStyle = control.GetEffectiveBorderDashStyle();
            clone.Borders = control.GetEffectiveBorders();
            // The border width is truncated to a whole number, so 1.5 becomes 1.
            clone.BorderWidth = (float)(int)control.GetEffectiveBorderWidth();
            clone.BoundsF = control.BoundsF;
            clone.CanGrow = control.CanGrow;
            clone.CanShrink = control.CanShrink;
            // Only the first data binding is carried over, while every expression binding and
            // formatting rule is added to the clone.
            if (control.DataBindings.Count > 0)
            {
                clone.DataBindings.Add(control.DataBindings[0].PropertyName, control.DataBindings[0].DataSource, control.DataBindings[0].DataMember,
                    control.DataBindings[0].FormatString);
            }
            foreach (ExpressionBinding bind in control.ExpressionBindings)
            {
                clone.ExpressionBindings.Add(bind);
            }
            clone.EvenStyleName = control.EvenStyleName;
            clone.Font = control.GetEffectiveFont();
            clone.ForeColor = control.GetEffectiveForeColor();
            clone.FormattingRules.AddRange(control.FormattingRules);
            clone.KeepTogether = control.KeepTogether;
            clone.NavigateUrl = control.NavigateUrl;
            clone.Target = control.Target;
            clone.OddStyleName = control.OddStyleName;
            clone.Padding = control.GetEffectivePadding();
            clone.SnapLineMargin = control.SnapLineMargin;
            clone.SnapLinePadding = control.SnapLinePadding;
            clone.StyleName = control.StyleName;
            clone.StylePriority.UseBackColor = control.StylePriority.UseBackColor;
            clone.StylePriority.UseBorderColor = control.StylePriority.UseBorderColor;
            clone.StylePriority.UseBorderDashStyle = control.StylePriority.UseBorderDashStyle;
            clone.StylePriority.UseBorders = control.StylePriority.UseBorders;
            clone.StylePriority.UseBorderWidth = control.StylePriority.UseBorderWidth;
            clone.StylePriority.UseFont = control.StylePriority.UseFont;
            clone.StylePriority.UseForeColor = control.StylePriority.UseForeColor;
            clone.StylePriority.UsePadding = control.StylePriority.UsePadding;
            clone.StylePriority.UseTextAlignment = control.StylePriority.UseTextAlignment;
            clone.Tag = control.Tag;
            clone.Text = control.Text;
            clone.TextAlignment = control.GetEffectiveTextAlignment();
            clone.Visible = control.Visible;
            clone.WordWrap = control.WordWrap;
            clone.XlsxFormatString = control.XlsxFormatString;
            // Type-specific settings are copied only for shapes, labels and page info controls.
            if (control is XRShape shape)
            {
                ((XRShape)clone).Angle = shape.Angle;
                ((XRShape)clone).FillColor = shape.FillColor;
                ((XRShape)clone).LineWidth = shape.LineWidth;
                ((XRShape)clone).Shape = shape.Shape;
                ((XRShape)clone).Stretch = shape.Stretch;
            }
            else if (control is XRLabel Label)
            {
                ((XRLabel)clone).Angle = Label.Angle;
                ((XRLabel)clone).AutoWidth = Label.AutoWidth;
                ((XRLabel)clone).Lines = Label.Lines;
                ((XRLabel)clone).Multiline = Label.Multiline;
                ((XRLabel)clone).NullValueText = Label.NullValueText;
                ((XRLabel)clone).ProcessDuplicatesMode = Label.ProcessDuplicatesMode;
                ((XRLabel)clone).ProcessDuplicatesTarget = Label.ProcessDuplicatesTarget;
                ((XRLabel)clone).ProcessNullValues = Label.ProcessNullValues;
                ((XRLabel)clone).Summary = Label.Summary;
            }
            else if (control is XRPageInfo pageInfo)
            {
                ((XRPageInfo)clone).PageInfo = pageInfo.PageInfo;
                ((XRPageInfo)clone).Format = pageInfo.Format;
            }

            return clone;
        }

        public virtual void SetAlignment(ReportField repField, XRControl reportObject)
        {
            // Fields that are not QuickReportFields must be LabelFields, or the cast throws. Each
            // alignment maps to the top row, and an unlisted value leaves the alignment unchanged.
            TextAlignment align;
            var qrField = repField as QuickReportField;
            if (qrField != null)
            {
                align = qrField.HorizontalAlignment;
            }
            else
            {
                align = ((LabelField)repField).HorizontalAlignment;
            }
            switch (align)
            {
                case TextAlignment.Center:
                    reportObject.TextAlignment = DevExpress.XtraPrinting.TextAlignment.TopCenter;
                    break;
                case TextAlignment.Right:
                    reportObject.TextAlignment = DevExpress.XtraPrinting.TextAlignment.TopRight;
                    break;
                case TextAlignment.Left:
                    reportObject.TextAlignment = DevExpress.XtraPrinting.TextAlignment.TopLeft;
                    break;
                case TextAlignment.Justified:
                    reportObject.TextAlignment = DevExpress.XtraPrinting.TextAlignment.TopJustify;
                    break;
            }
        }

        public virtual void SetWrapping(ReportField repField, XRControl reportObject)
        {
            // Fields that are not QuickReportFields must be LabelFields, or the cast throws.
            bool wordWrap;
            var qrField = repField as QuickReportField;
            if (qrField != null)
            {
                wordWrap = qrField.WordWrap;
            }
            else
            {
                wordWrap = ((LabelField)repField).WordWrap;
            }
            //Need to set the word wrap as dates can get too long.
            if (repField.Field.EffectiveDataType == typeof(DateTime))
            {
                reportObject.WordWrap = false;
                reportObject.CanGrow = true;
                var label = reportObject as XRLabel;
                if (label != null)
                {
                    label.Multiline = false;
                }
            }
            else if (wordWrap ||
                (repField.Field.DataType == typeof(string) && reportObject.HeightF > 100))
            {
                reportObject.WordWrap = true;
                reportObject.CanGrow = true;
                var label = reportObject as XRLabel;
                if (label != null)
                {
                    label.Multiline = true;
                }
            }
            else
            {
                reportObject.WordWrap = false;
                reportObject.CanGrow = false;
                var label = reportObject as XRLabel;
                if (label != null)
                {
                    label.Multiline = false;
                }
            }
            // Rich text controls may shrink whichever branch above applied.
            if (reportObject is XRRichText)
            {
                reportObject.CanShrink = true;
            }
        }

        internal static void SetDataBinding(IReportField repField, XRControl reportObject, string fieldName)
        {
            // The bound property depends on control type and content: CheckState for check boxes,
            // Html or Rtf for rich text, Image or ImageUrl for pictures, and Text for everything
            // else.
            if (reportObject is XRCheckBox)
            {
                var eb = new ExpressionBinding("BeforePrint", "CheckState", "[" + fieldName + "]");
                reportObject.ExpressionBindings.Add(eb);
            }
            else if (reportObject is XRRichText && repField.Field.ContentType == ContentTypes.HTML)
            {
                var eb = new ExpressionBinding("BeforePrint", "Html", "[" + fieldName + "]");
                reportObject.ExpressionBindings.Add(eb);
            }
            else if (reportObject is XRRichText && repField.Field.ContentType == ContentTypes.RTF)
            {
                var eb = new ExpressionBinding("BeforePrint", "Rtf", "[" + fieldName + "]");
                reportObject.ExpressionBindings.Add(eb);
            }
            else
            {
                var pb = reportObject as XRPictureBox;
                if (pb != null)
                {
                    if (repField.Field.ContentType == ContentTypes.Image)
                    {
                        var eb = new ExpressionBinding("BeforePrint", "Image", "[" + fieldName + "]");
                        reportObject.ExpressionBindings.Add(eb);
                    }
                    else
                    {
                        var eb = new ExpressionBinding("BeforePrint", "ImageUrl", "[" + fieldName + "]");
                        reportObject.ExpressionBindings.Add(eb);
                    }

                    // Pictures resize to fit their image.
                    pb.Sizing = ImageSizeMode.AutoSize;
                }
                else
                {
                    string format;
                    var fieldBinding = "[" + fieldName + "]";
                    // Dynamic formats lose their outer characters and have single quotes doubled
                    // so they fit in a string literal; {F} on Amount gives
                    // DynamicFormatString('F',[Amount]). A plain format such as {0:N2} gives
                    // FormatString('{0:N2}', [Amount]).
                    if (repField.DynamicFormat)
                    {
                        format = repField.EffectiveFormat.Substring(1, repField.EffectiveFormat.Length - 2);
                        format = format.Replace("'", "''");
                        fieldBinding = "DynamicFormatString('" + format + "'," + fieldBinding + ")";
                    }
                    else
                    {
                        format = repField.EffectiveFormat;
                        if (!string.IsNullOrWhiteSpace(format))
                        {
                            fieldBinding = "FormatString('" + format + "', " + fieldBinding + ")";
                        }
                    }
                    // A display expression overrides any format, and the binding goes to the
                    // name_Display column instead.
                    if (!string.IsNullOrEmpty(repField.DisplayExpression))
                    {
                        fieldBinding = "[" + fieldName + "_Display]";
                    }
                    var eb = new ExpressionBinding("BeforePrint", "Text", fieldBinding);
                    reportObject.ExpressionBindings.Add(eb);
                }
            }
        }

        internal static void SetExpressionBinding(string fieldname, string? format, XRControl reportObject, string bindProperty = "Text")
        {
            // For example, field Total with format {0:C} binds to FormatString('{0:C}', [Total]).
            // A blank or null format binds the field directly.
            var fieldBinding = "[" + fieldname + "]";

            if (!string.IsNullOrWhiteSpace(format))
            {
                fieldBinding = "FormatString('" + format + "', " + fieldBinding + ")";
            }

            var eb = new ExpressionBinding("BeforePrint", bindProperty, fieldBinding);
            reportObject.ExpressionBindings.Add(eb);
        }

        public static string GetUniqueName(string name, XtraReport report)
        {
            // Appends 1, 2, and so on until no control has the name. For example, with Label and
            // Label1 taken it returns Label2. Only when the bare name is free of controls is it
            // also checked against calculated field names, using the same numbering.
            var nm = name;
            var idx = 1;

            //make sure the control does not already exist and then make sure the calculated field does not already exist.
            while (report.FindControl(nm, true) != null)
            {
                nm = name + idx;
                idx++;
            }
            if (nm == name)
            {
                idx = 1;
                while (HaveCalculatedField(nm, report))
                {
                    nm = name + idx;
                    idx++;
                }
            }
            return nm;
        }

        private static bool HaveCalculatedField(string name, XtraReport report)
        {
            // Exact, case-sensitive name match over every calculated field.
            bool found = false;
            foreach (CalculatedField cf in report.CalculatedFields)
            {
                if (cf.Name == name)
                {
                    found = true;
                    break;
                }
            }
            return found;
        }

        public static string CreateDateFormatCalcField(IReportField repField, ReportLayout reportLayout)
        {
            // Uses the layout's own data source.
            return CreateDateFormatCalcField(repField, reportLayout, reportLayout.DataSource);
        }
        public static string CreateDateFormatCalcField(IReportField repField, ReportLayout reportLayout, object dataSource)
        {
            //create the calcfield to return the exact date format
            var calcField = new CalculatedField(dataSource, "");
            reportLayout.CalculatedFields.Add(calcField);
            calcField.Name = GetUniqueName("_calc_" + repField.ResultSetFieldName, (XtraReport)reportLayout.Report);
            // Int32 is the default type. Date formats and non-hour custom formats switch it to
            // DateTime.
            calcField.FieldType = FieldType.Int32;
            // QuickReportField and ChartField supply the date format. Any other field, or
            // DateFormats.None, leaves the expression unset.
            DateFormats dateFormat = DateFormats.None;
            string dateText = "[" + repField.ResultSetFieldName + "]";
            if (repField is QuickReportField qrField)
            {
                dateFormat = qrField.DateFormat;
            }
            else
            {
                var field = repField as ChartField;
                if (field != null)
                {
                    dateFormat = field.DateFormat;
                }
            }
            switch (dateFormat)
            {
                case DateFormats.Date:
                    calcField.Expression = "GetDate(" + dateText + ")";
                    calcField.FieldType = FieldType.DateTime;
                    break;
                case DateFormats.Day:
                    calcField.Expression = "GetDay(" + dateText + ")";
                    break;
                case DateFormats.DayOfWeek:
                case DateFormats.AbbreviatedDayOfWeek:
                    calcField.Expression = "GetDayOfWeek(" + dateText + ")";
                    break;
                case DateFormats.Month:
                case DateFormats.AbbreviatedMonth:
                    calcField.Expression = "GetMonth(" + dateText + ")";
                    break;
                // Month-year values are the year text followed by a two-digit month, so month 7
                // adds 07 and the values sort by year and then month.
                case DateFormats.MonthYear:
                case DateFormats.AbbreviatedMonthYear:
                    //MonthYear and AbbreviatedMonthYear are the same with our current definition. DX does not provide AbbreviatedMonthYear
                    calcField.Expression = "ToStr(GetYear(" + dateText + "))" + " + " + "PadLeft(ToStr(GetMonth(" + dateText + ")), 2, '0')";
                    break;
                case DateFormats.Year:
                    calcField.Expression = "GetYear(" + dateText + ")";
                    break;
                case DateFormats.Hour:
                    calcField.Expression = "GetHour(" + dateText + ")";
                    break;
                case DateFormats.Custom:
                    // Custom formats need at least five characters. Those starting with {0:HH, in
                    // any case, group by hour; all others use the full date and time.
                    if (repField.EffectiveFormat.Substring(0, 5).ToUpper() == "{0:HH")
                    {
                        calcField.Expression = "GetHour(" + dateText + ")";
                    }
                    else
                    {
                        calcField.Expression = dateText;
                        calcField.FieldType = FieldType.DateTime;
                    }
                    break;
            }
            return calcField.Name;
        }
    }
}

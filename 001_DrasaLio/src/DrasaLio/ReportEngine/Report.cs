using DevExpress.Drawing;
using DevExpress.Drawing.Printing;
using DevExpress.XtraPrinting;
using DevExpress.XtraReports.UI;
using DrasaLio.ConfigurationManager;
using DrasaLio.DataDictionary;
using DrasaLio.ExpressionEvaluator;
using DrasaLio.DataEngine;
using DrasaLio.Filtering;
using DrasaLio.Library;
using DrasaLio.Plugins;
using Microsoft.Extensions.Logging;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Data;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Xml;
using CalculatedField = DrasaLio.DataDictionary.CalculatedField;
using Parameter = DrasaLio.DataDictionary.Parameter;

namespace DrasaLio.ReportEngine
{
    /// <summary>
    /// A report that retrieves data through the data engine, has a layout built by its creator and can be exported, e-mailed and uploaded.
    /// </summary>
    public class Report : ReportBase, IReport
    {
        private AddDistinctType _addDistinct;
        private string _afterData;
        private string _afterRun;
        private bool _allowEmptyResultSet;
        private bool _autofitToPage;
        private IDataGroup _dataGroup;
        private bool _enableHyperlinks = true;
        private Table _exclusionTable;
        private FilterConditions _filterConditions;
        private FilterConditions _excludeConditions;
        private GroupFilterCollection _groupFilterConditions;
        private bool _generateLayoutOnEachRun = true;
        private object _layout;
        private bool _localizable;
        private string _joinStatement;
        private OrientationType _orientation = OrientationType.Automatic;
        private DXPaperKind _paperKind = DXPaperKind.Letter;
        private HRPaperSize _paperSize;
        private bool _passthrough;
        private bool _showDatabaseInHeader;
        private ITemplate _template;
        private Guid _templateID;
        private Guid _dataGroupID;
        private string _filterSet;
        private readonly Dictionary<string, IFilterConditions> _filterSets = new Dictionary<string, IFilterConditions>();

        public Report()
        {
            Margins = new Margin();
            Margins.PropertyChanged += (s, e) => OnPropertyChanged("Margins");
            Parameters = new ParameterCollection();
            Parameters.CollectionChanged += CollectionChanged;
            CustomJoins = new ObservableCollection<ICustomJoin>();
            CustomJoins.CollectionChanged += CollectionChanged;
            SQLStatements = new ObservableCollection<ITableSQLStatement>();
            SQLStatements.CollectionChanged += CollectionChanged;
            DataSources = new ObservableCollection<string>();
            DataSources.CollectionChanged += CollectionChanged;
            ExportOptions = new ReportExportOptions();
        }

        #region virtual members for the report kinds

        /// <summary>
        /// The creator that builds the layout of the report.
        /// </summary>
        public virtual IReportCreator Creator { get; set; }

        protected virtual void CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (sender == _filterConditions)
            {
                OnPropertyChanged("FilterConditions");
            }
            else if (sender == _excludeConditions)
            {
                OnPropertyChanged("ExcludeConditions");
            }
            else if (sender == _groupFilterConditions)
            {
                OnPropertyChanged("GroupFilterConditions");
            }
            else if (sender == Parameters)
            {
                OnPropertyChanged("Parameters");
            }
            else if (sender == CustomJoins)
            {
                OnPropertyChanged("CustomJoins");
            }
            else if (sender == SQLStatements)
            {
                OnPropertyChanged("SQLStatements");
            }
            else if (sender == DataSources)
            {
                OnPropertyChanged("DataSources");
            }
        }

        /// <summary>
        /// Writes the fields of the report.
        /// </summary>
        protected virtual void SaveFields(XmlElement root)
        {
            XmlElement fields = root.OwnerDocument.CreateElement("fields");
            root.AppendChild(fields);
            foreach (ReportField field in GetFields().OfType<ReportField>())
            {
                field.Serialize(fields);
            }
        }

        /// <summary>
        /// Reads the fields of the report.
        /// </summary>
        protected virtual void LoadFields(XmlNode root)
        {
            foreach (XmlNode node in root.SelectNodes("fields/field"))
            {
                string fieldID = node.SelectSingleNode("fieldid")?.InnerText;
                if (!string.IsNullOrEmpty(fieldID) && AddField(_dataDictionary.Fields[Guid.Parse(fieldID)]) is ReportField field)
                {
                    field.Deserialize(node);
                }
            }
        }

        /// <summary>
        /// Writes the properties of the report kind (the report kinds override it; a plain report has none).
        /// </summary>
        protected virtual void SaveOtherProperties(XmlElement root)
        {
        }

        /// <summary>
        /// Reads the properties of the report kind (the report kinds override it; a plain report has none).
        /// </summary>
        protected virtual void LoadOtherProperties(XmlNode root)
        {
        }

        /// <summary>
        /// Checks whether a layout can be created; the report kinds add their own checks.
        /// </summary>
        protected virtual ReportResult CanCreateLayout()
        {
            if (GetFieldCount() == 0)
            {
                return ReportResult.NoFields;
            }
            if (ResultSet == null)
            {
                return ReportResult.ResultSetNotSet;
            }
            if (ResultSet.Rows.Count == 0 && !AllowEmptyResultSet)
            {
                return ReportResult.NoRecords;
            }
            return ReportResult.Success;
        }

        /// <summary>
        /// Lets a report kind write an export of its own (e.g. a pivot table); returns true if it did.
        /// </summary>
        protected virtual bool ReportSpecificExport(ExportOptions options, Stream stream)
        {
            return false;
        }

        public virtual IReportField AddField(Field field)
        {
            throw new InvalidOperationException($"A report of type {GetType().Name} holds no fields of its own.");
        }

        public virtual List<IReportField> GetFields()
        {
            return new List<IReportField>();
        }

        protected virtual int GetFieldCount()
        {
            return GetFields().Count;
        }

        public virtual bool HasHyperlinks => GetFields().OfType<QuickReportField>().Any(f => f.URLField != null || f.EmailField != null || f.LinkActionField != null);

        #endregion

        #region properties

        public AddDistinctType AddDistinct { get => _addDistinct; set => Set(ref _addDistinct, value, "AddDistinct"); }

        public string AfterData { get => _afterData; set => Set(ref _afterData, value, "AfterData"); }

        public string AfterRun { get => _afterRun; set => Set(ref _afterRun, value, "AfterRun"); }

        public bool AllowEmptyResultSet { get => _allowEmptyResultSet; set => Set(ref _allowEmptyResultSet, value, "AllowEmptyResultSet"); }

        public List<IReport> AppendedReports { get; } = new List<IReport>();

        public bool AutofitToPage { get => _autofitToPage; set => Set(ref _autofitToPage, value, "AutofitToPage"); }

        public ObservableCollection<ICustomJoin> CustomJoins { get; }

        public IDataEngine DataEngine { get; set; }

        public IDataGroup DataGroup
        {
            get
            {
                if (_dataGroup == null && _dataGroupID != Guid.Empty && _dataDictionary != null)
                {
                    _dataGroup = _dataDictionary.DataGroups[_dataGroupID];
                }
                return _dataGroup;
            }
            set
            {
                _dataGroup = value;
                _dataGroupID = value?.ID ?? Guid.Empty;
                OnPropertyChanged("DataGroup");
            }
        }

        public string DataSource => DataSources.Count == 0 ? ContextHelper.GetContextValue("CurrentDatasource") : string.Join(", ", DataSources);

        public ObservableCollection<string> DataSources { get; }

        public DXFont DefaultFont => (Template?.TemplateLayout as XtraReport)?.Font ?? new DXFont("Arial", 9.75f);

        public Table DefaultTable => GetFields().Select(f => f.SelectedTable ?? f.Field?.Table).FirstOrDefault(t => t != null);

        public bool EnableHyperlinks { get => _enableHyperlinks; set => Set(ref _enableHyperlinks, value, "EnableHyperlinks"); }

        public IFilterConditions ExcludeConditions => _excludeConditions;

        public Table ExclusionTable { get => _exclusionTable; set => Set(ref _exclusionTable, value, "ExclusionTable"); }

        public IReportExportOptions ExportOptions { get; set; }

        /// <summary>
        /// The filter conditions of the selected filter set (the report's own when no set is selected).
        /// </summary>
        public IFilterConditions FilterConditions => string.IsNullOrEmpty(_filterSet) || _filterSet == "Default" ? _filterConditions : GetFilterSet(_filterSet);

        /// <summary>
        /// The name of the selected filter set ("Default" or empty for the report's own filter).
        /// </summary>
        public string FilterSet { get => _filterSet; set => Set(ref _filterSet, value, "FilterSet"); }

        /// <summary>
        /// The named filter sets the report can be run with.
        /// </summary>
        public Dictionary<string, IFilterConditions> FilterSets => _filterSets;

        public List<CalculatedField> Formulas => GetFormulas();

        public bool GenerateLayoutOnEachRun { get => _generateLayoutOnEachRun; set => Set(ref _generateLayoutOnEachRun, value, "GenerateLayoutOnEachRun"); }

        public IGroupFilterCollection GroupFilterConditions => _groupFilterConditions;

        public bool HasLayout => _layout != null;

        /// <summary>
        /// The join statement the user wrote for a report with more than one SQL statement (empty: the data engine makes it).
        /// </summary>
        public string JoinStatement { get => _joinStatement; set => Set(ref _joinStatement, value, "JoinStatement"); }

        public object Layout { get => _layout; set { _layout = value; OnPropertyChanged("Layout"); } }

        public bool Localizable { get => _localizable; set => Set(ref _localizable, value, "Localizable"); }

        public IMargin Margins { get; }

        public bool NotAllFieldsVisibleToCurrentUser => GetFields().Count < GetFieldCount();

        public OrientationType Orientation { get => _orientation; set => Set(ref _orientation, value, "Orientation"); }

        public DXPaperKind PaperKind { get => _paperKind; set => Set(ref _paperKind, value, "PaperKind"); }

        public HRPaperSize PaperSize { get => _paperSize; set => Set(ref _paperSize, value, "PaperSize"); }

        public IParameterCollection Parameters { get; }

        public bool Passthrough { get => _passthrough; set => Set(ref _passthrough, value, "Passthrough"); }

        public RenderPlatforms RenderOnPlatform { get; set; } = RenderPlatforms.Web;

        public ReportLayout ReportLayout { get; set; }

        object IReport.ReportLayout { get => ReportLayout; set => ReportLayout = (ReportLayout)value; }

        public ReportLayout ReportLayoutDataOnly { get; set; }

        object IReport.ReportLayoutDataOnly { get => ReportLayoutDataOnly; set => ReportLayoutDataOnly = (ReportLayout)value; }

        public DataTable ResultSet { get; set; }

        public bool ShowDatabaseInHeader { get => _showDatabaseInHeader; set => Set(ref _showDatabaseInHeader, value, "ShowDatabaseInHeader"); }

        public ObservableCollection<ITableSQLStatement> SQLStatements { get; }

        public ITemplate Template
        {
            get
            {
                if (_template == null && _templates != null)
                {
                    _template = (_templateID != Guid.Empty ? _templates[_templateID] : null) ?? _templates.FirstOrDefault();
                }
                return _template;
            }
            set
            {
                _template = value;
                _templateID = value?.ID ?? Guid.Empty;
                OnPropertyChanged("Template");
            }
        }

        public TopOptions TopOptions { get; } = new TopOptions();

        #endregion

        #region references

        public override void SetReferences(Security.ISecurity security, Localization.ILocalizer localizer, IPluginRepository plugins, ITemplateCollection templates, IReportCollection reports, ITagCollection tags,
            IContextFactory context, ILogger logger, IDataDictionary dataDictionary, IProjectSettings projsettings, IApplicationSettings appsettings, Licensing.ILicenseManager licenseManager, IReportEngine reportEngine, IUserSettingsCollection users)
        {
            base.SetReferences(security, localizer, plugins, templates, reports, tags, context, logger, dataDictionary, projsettings, appsettings, licenseManager, reportEngine, users);
            _filterConditions = new FilterConditions(dataDictionary.Fields, localizer, context, dataDictionary.Tables) { nodeName = "filters" };
            _filterConditions.CollectionChanged += CollectionChanged;
            _excludeConditions = new FilterConditions(dataDictionary.Fields, localizer, context, dataDictionary.Tables) { nodeName = "excludes" };
            _excludeConditions.CollectionChanged += CollectionChanged;
            _groupFilterConditions = new GroupFilterCollection(dataDictionary.Fields, localizer, context, dataDictionary.Tables);
            _groupFilterConditions.CollectionChanged += CollectionChanged;
        }

        #endregion

        #region fields and formulas

        public IReportField GetField(string name)
        {
            return GetFields().FirstOrDefault(f => f.Field != null && (string.Equals(f.Field.Name, name, StringComparison.OrdinalIgnoreCase) || string.Equals(f.ResultSetFieldName, name, StringComparison.OrdinalIgnoreCase)))
                ?? (Guid.TryParse(name, out Guid id) ? GetField(id) : null);
        }

        public IReportField GetField(Guid id)
        {
            return GetFields().FirstOrDefault(f => f.ID == id);
        }

        public string GetConditionValue(int conditionIndex, int valueIndex)
        {
            IFilterCondition condition = FilterConditions[conditionIndex];
            return condition.Values.Cast<object>().ElementAtOrDefault(valueIndex)?.ToString() ?? "";
        }

        public List<CalculatedField> GetFormulas()
        {
            return GetFields().Select(f => f.Field).OfType<CalculatedField>().Distinct().ToList();
        }

        public void SetDataGroup(Guid dataGroupID)
        {
            _dataGroupID = dataGroupID;
            _dataGroup = null;
            OnPropertyChanged("DataGroup");
        }

        /// <summary>
        /// Adds the parameters that the virtual tables of the fields ask for.
        /// </summary>
        protected void AddParametersForVirtualTables(List<IReportField> fields)
        {
            if (_plugins?.VirtualTables == null)
            {
                return;
            }
            foreach (Table table in fields.Select(f => f.Field?.Table).Where(t => t != null && t.Virtual).Distinct())
            {
                var plugin = _plugins.VirtualTables.FactoryInstances.FirstOrDefault(x => x.Metadata.Name == table.Plugin)
                    ?? _plugins.VirtualTables.FactoryInstances.FirstOrDefault(x => string.Equals(x.Metadata.TableName, table.Name, StringComparison.OrdinalIgnoreCase));
                if (plugin == null)
                {
                    continue;
                }
                foreach (Parameter parameter in plugin.CreateExport().Value.GetParameters(table) ?? new List<Parameter>())
                {
                    if (!Parameters.Any(p => p.Name == parameter.Name))
                    {
                        Parameters.Add(parameter);
                    }
                }
            }
        }

        /// <summary>
        /// Adds a parameter for each GetParameter("name") that a formula of the fields calls.
        /// </summary>
        protected void AddParametersForGetParameterFunction(List<IReportField> fields)
        {
            foreach (CalculatedField formula in fields.Select(f => f.Field).OfType<CalculatedField>())
            {
                if (string.IsNullOrEmpty(formula.Expression))
                {
                    continue;
                }
                foreach (Match match in Regex.Matches(formula.Expression, "GetParameter\\(\\s*\"([^\"]+)\"", RegexOptions.IgnoreCase))
                {
                    string name = match.Groups[1].Value;
                    if (!Parameters.Any(p => p.Name == name))
                    {
                        Parameters.Add(new Parameter { Name = name, Type = typeof(string) });
                    }
                }
            }
        }

        /// <summary>
        /// Returns the filter set with the given name, creating it if the report has none by that name.
        /// </summary>
        public IFilterConditions GetFilterSet(string name)
        {
            if (!_filterSets.TryGetValue(name, out IFilterConditions set))
            {
                set = new FilterConditions(_dataDictionary.Fields, _localizer, _contextFactory, _dataDictionary.Tables) { nodeName = "filters" };
                _filterSets.Add(name, set);
            }
            return set;
        }

        #endregion

        #region layout

        public ReportResult CreateLayout(CancellationToken ct)
        {
            return CreateLayout(false, ct);
        }

        public ReportResult CreateLayout(bool subreport, CancellationToken ct)
        {
            ReportResult result = CanCreateLayout();
            if (result != ReportResult.Success)
            {
                return result;
            }
            if (ReportLayout != null && !GenerateLayoutOnEachRun)
            {
                return ReportResult.Success;
            }

            Creator.Subreport = subreport;
            if (Layout is ReportLayout advanced)
            {
                // the advanced layout (from the designer) is bound to the report's data instead of making one
                Creator.SetDataBinding(this, ResultSet, advanced);
                ReportLayout = advanced;
                return ReportResult.Success;
            }
            ReportLayout = (ReportLayout)Creator.CreateLayout(this, ct);
            if (ct.IsCancellationRequested)
            {
                return ReportResult.ReportHalted;
            }
            return ReportLayout == null ? ReportResult.ErrorDuringRun : ReportResult.Success;
        }

        public ReportResult CreateDataOnlyLayout(CancellationToken ct)
        {
            ReportResult result = CanCreateLayout();
            if (result != ReportResult.Success)
            {
                return result;
            }
            ReportLayoutDataOnly = (ReportLayout)Creator.CreateDataOnlyLayout(this, ct);
            if (ct.IsCancellationRequested)
            {
                return ReportResult.ReportHalted;
            }
            return ReportLayoutDataOnly == null ? ReportResult.ErrorDuringRun : ReportResult.Success;
        }

        #endregion

        #region export, e-mail and upload

        public async Task<ReportResult> Export(CancellationToken ct = default)
        {
            using (FileStream stream = File.Create(ExportOptions.ActualFileName))
            {
                return await Export(stream, ct);
            }
        }

        public Task<ReportResult> Export(Stream stream, CancellationToken ct = default)
        {
            return Task.Run(() =>
            {
                bool dataOnly = ExportOptions.Type == FileTypes.CSV || ExportOptions.Type == FileTypes.Text || ExportOptions.Type == FileTypes.XLS || ExportOptions.Type == FileTypes.XLSX;
                ReportResult result = dataOnly ? CreateDataOnlyLayout(ct) : CreateLayout(ct);
                if (result != ReportResult.Success)
                {
                    return result;
                }

                ReportLayout layout = dataOnly ? ReportLayoutDataOnly : ReportLayout;
                foreach (Report appended in AppendedReports.OfType<Report>())
                {
                    if (appended.CreateLayout(true, ct) == ReportResult.Success)
                    {
                        Band footer = layout.Bands[BandKind.ReportFooter];
                        if (footer == null)
                        {
                            footer = new ReportFooterBand();
                            layout.Bands.Add(footer);
                        }
                        string name = "Appended_" + StringFunctions.CleanName(appended.Name);
                        XRSubreport existing = footer.Controls.OfType<XRSubreport>().FirstOrDefault(c => c.Name == name);
                        if (existing != null)
                        {
                            existing.ReportSource = appended.ReportLayout;
                            continue;
                        }
                        var sub = new XRSubreport { Name = name, ReportSource = appended.ReportLayout, TopF = footer.HeightF };
                        footer.Controls.Add(sub);
                        footer.HeightF += sub.HeightF;
                    }
                }
                ct.ThrowIfCancellationRequested();

                SetExportOptions(layout.ExportOptions);
                if (ReportSpecificExport(layout.ExportOptions, stream))
                {
                    return ReportResult.Success;
                }

                switch (ExportOptions.Type)
                {
                    case FileTypes.PDF:
                        layout.ExportToPdf(stream);
                        break;
                    case FileTypes.XLS:
                    case FileTypes.XLSFullFormat:
                        layout.ExportToXls(stream);
                        break;
                    case FileTypes.XLSX:
                    case FileTypes.XLSXFullFormat:
                        layout.ExportToXlsx(stream);
                        break;
                    case FileTypes.CSV:
                        layout.ExportToCsv(stream);
                        break;
                    case FileTypes.Text:
                        layout.ExportToText(stream);
                        break;
                    case FileTypes.HTML:
                        layout.ExportToHtml(stream);
                        break;
                    case FileTypes.MHT:
                        layout.ExportToMht(stream);
                        break;
                    case FileTypes.RTF:
                        layout.ExportToRtf(stream);
                        break;
                    case FileTypes.DOCX:
                    case FileTypes.DOCXFullFormat:
                        layout.ExportToDocx(stream);
                        break;
                    case FileTypes.BMP:
                        layout.ExportToImage(stream, DXImageFormat.Bmp);
                        break;
                    case FileTypes.GIF:
                        layout.ExportToImage(stream, DXImageFormat.Gif);
                        break;
                    case FileTypes.JPG:
                        layout.ExportToImage(stream, DXImageFormat.Jpeg);
                        break;
                    case FileTypes.PNG:
                        layout.ExportToImage(stream, DXImageFormat.Png);
                        break;
                    case FileTypes.TIFF:
                        layout.ExportToImage(stream, DXImageFormat.Tiff);
                        break;
                    case FileTypes.ImageCollection:
                        layout.ExportToImage(stream, ExportOptions.ImageFormat);
                        break;
                    case FileTypes.XML:
                        ResultSet.WriteXml(stream, XmlWriteMode.WriteSchema);
                        break;
                    default:
                        return ReportResult.ErrorDuringRun;
                }
                return ReportResult.Success;
            }, ct);
        }

        private void SetExportOptions(ExportOptions options)
        {
            options.Pdf.DocumentOptions.Author = ExportOptions.Author;
            options.Pdf.DocumentOptions.Title = string.IsNullOrEmpty(ExportOptions.Title) ? DisplayTitle : ExportOptions.Title;
            options.Pdf.DocumentOptions.Subject = ExportOptions.Subject;
            options.Pdf.DocumentOptions.Keywords = ExportOptions.Keywords;
            options.Pdf.DocumentOptions.Application = ExportOptions.Producer;
            if (!string.IsNullOrEmpty(ExportOptions.SeparatorCharacter))
            {
                options.Csv.Separator = ExportOptions.SeparatorCharacter;
            }
        }

        public ReportResult Email(CancellationToken ct = default)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                ReportResult result = Export(stream, ct).Result;
                if (result != ReportResult.Success)
                {
                    return result;
                }

                IEmailSettings email = _users[string.IsNullOrEmpty(UserName) ? _security.CurrentUser.Name : UserName].Email;
                Mail.Mail mail = new Mail.Mail(email.Address, email.Name, email.ServerAddress, email.Port, email.UseSSL, email.UserName, email.Password, email.TransportType);
                if (!string.IsNullOrEmpty(email.ReplyAddress))
                {
                    mail.ReplyAddress = email.ReplyAddress;
                }
                mail.To.AddRange(ExportOptions.Recipients);
                mail.CC.AddRange(ExportOptions.CCRecipients);
                mail.BCC.AddRange(ExportOptions.BCCRecipients);
                if (ExportOptions.GetEmailAddressFrom.HasValue && ResultSet != null)
                {
                    IReportField field = GetField(ExportOptions.GetEmailAddressFrom.Value);
                    if (field != null && ResultSet.Columns.Contains(field.ResultSetFieldName))
                    {
                        mail.To.AddRange(ResultSet.Rows.Cast<DataRow>().Select(r => r[field.ResultSetFieldName]?.ToString()).Where(a => !string.IsNullOrWhiteSpace(a)).Distinct());
                    }
                }
                mail.Subject = string.IsNullOrEmpty(ExportOptions.Subject) ? DisplayTitle : ExportOptions.Subject;
                mail.Body = ExportOptions.EmailBody;
                stream.Seek(0, SeekOrigin.Begin);
                mail.Attachments.Add(new System.Net.Mail.Attachment(stream, Path.GetFileName(ExportOptions.ActualFileName)));
                mail.Send();
                return ReportResult.Success;
            }
        }

        public ReportResult UploadExport(CancellationToken ct = default)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                ReportResult result = Export(stream, ct).Result;
                if (result != ReportResult.Success)
                {
                    return result;
                }

                FTPFunctions ftp = new FTPFunctions(ExportOptions.FTPServer, ExportOptions.FTPUserName, ExportOptions.FTPPassword);
                string target = Path.GetFileName(ExportOptions.ActualFileName);
                if (!string.IsNullOrEmpty(ExportOptions.FTPFolder))
                {
                    target = ExportOptions.FTPFolder.TrimEnd('/') + "/" + target;
                }
                stream.Seek(0, SeekOrigin.Begin);
                if (!ftp.Upload(stream, target))
                {
                    _logger?.ErrorFormat("Uploading report {0} failed: {1}", Name, ftp.Error);
                    return ReportResult.ErrorUploading;
                }
                return ReportResult.Success;
            }
        }

        #endregion

        #region saving and loading

        protected override void SaveReportTypeSpecificProperties(XmlElement root)
        {
            XmlDocument doc = root.OwnerDocument;
            void Add(string name, string value)
            {
                XmlElement node = doc.CreateElement(name);
                node.InnerText = value ?? "";
                root.AppendChild(node);
            }

            Add("template", Template?.ID.ToString());
            Add("datagroup", _dataGroupID == Guid.Empty ? "" : _dataGroupID.ToString());
            Add("adddistinct", AddDistinct.ToString());
            Add("afterdata", AfterData);
            Add("afterrun", AfterRun);
            Add("allowemptyresultset", AllowEmptyResultSet.ToString().ToLower());
            Add("autofittopage", AutofitToPage.ToString().ToLower());
            Add("enablehyperlinks", EnableHyperlinks.ToString().ToLower());
            Add("generatelayoutoneachrun", GenerateLayoutOnEachRun.ToString().ToLower());
            Add("localizable", Localizable.ToString().ToLower());
            Add("orientation", Orientation.ToString());
            Add("paperkind", PaperKind.ToString());
            Add("passthrough", Passthrough.ToString().ToLower());
            Add("showdatabaseinheader", ShowDatabaseInHeader.ToString().ToLower());
            Add("exclusiontable", ExclusionTable?.ID.ToString());
            Add("toptype", TopOptions.Type.ToString());
            Add("topvalue", TopOptions.Value.ToString());
            Add("filterset", FilterSet);
            Add("margins", string.Join(";", Margins.Left.ToString(CultureInfo.InvariantCulture), Margins.Right.ToString(CultureInfo.InvariantCulture), Margins.Top.ToString(CultureInfo.InvariantCulture), Margins.Bottom.ToString(CultureInfo.InvariantCulture)));
            XmlElement sources = doc.CreateElement("datasources");
            root.AppendChild(sources);
            foreach (string source in DataSources)
            {
                XmlElement node = doc.CreateElement("datasource");
                node.InnerText = source;
                sources.AppendChild(node);
            }

            SaveFields(root);
            _filterConditions.SaveCollection(root);
            _excludeConditions.SaveCollection(root);
            _groupFilterConditions.SaveCollection(root);

            XmlElement parameters = doc.CreateElement("parameters");
            root.AppendChild(parameters);
            foreach (Parameter parameter in Parameters)
            {
                XmlElement node = doc.CreateElement("parameter");
                node.SetAttribute("id", parameter.ID.ToString());
                node.SetAttribute("name", parameter.Name);
                node.SetAttribute("type", parameter.Type?.ToString());
                node.SetAttribute("value", parameter.Value?.ToString());
                parameters.AppendChild(node);
            }

            Add("joinstatement", JoinStatement);
            XmlElement joins = doc.CreateElement("customjoins");
            root.AppendChild(joins);
            foreach (ICustomJoin join in CustomJoins)
            {
                XmlElement node = doc.CreateElement("customjoin");
                node.SetAttribute("joinid", join.Join.ID.ToString());
                node.SetAttribute("jointype", join.JoinType.ToString());
                node.SetAttribute("howtofilterunfavoredtable", join.HowToFilterUnfavoredTable.ToString());
                node.SetAttribute("nestjoin", join.NestJoin.ToString().ToLower());
                joins.AppendChild(node);
            }
            XmlElement statements = doc.CreateElement("sqlstatements");
            root.AppendChild(statements);
            foreach (ITableSQLStatement statement in SQLStatements)
            {
                XmlElement node = doc.CreateElement("sqlstatement");
                node.SetAttribute("tableid", statement.Table?.ID.ToString());
                node.InnerText = statement.SQLStatement ?? "";
                statements.AppendChild(node);
            }

            XmlElement sets = doc.CreateElement("filtersets");
            root.AppendChild(sets);
            foreach (KeyValuePair<string, IFilterConditions> set in _filterSets)
            {
                XmlElement setNode = doc.CreateElement("filterset");
                setNode.SetAttribute("name", set.Key);
                sets.AppendChild(setNode);
                ((FilterConditions)set.Value).SaveCollection(setNode);
            }

            XmlElement options = doc.CreateElement("exportoptions");
            root.AppendChild(options);
            ExportOptions.Serialize(options);

            SaveOtherProperties(root);
        }

        protected override void LoadReportTypeSpecificProperties(XmlNode root)
        {
            string Get(string name) => root.SelectSingleNode(name)?.InnerText;
            bool GetBool(string name, bool defaultValue) => bool.TryParse(Get(name), out bool b) ? b : defaultValue;

            _templateID = Guid.TryParse(Get("template"), out Guid templateID) ? templateID : Guid.Empty;
            _template = null;
            _dataGroupID = Guid.TryParse(Get("datagroup"), out Guid dataGroupID) ? dataGroupID : Guid.Empty;
            _dataGroup = null;
            if (Enum.TryParse(Get("adddistinct"), out AddDistinctType addDistinct))
            {
                AddDistinct = addDistinct;
            }
            AfterData = Get("afterdata");
            AfterRun = Get("afterrun");
            AllowEmptyResultSet = GetBool("allowemptyresultset", false);
            AutofitToPage = GetBool("autofittopage", false);
            EnableHyperlinks = GetBool("enablehyperlinks", true);
            GenerateLayoutOnEachRun = GetBool("generatelayoutoneachrun", true);
            Localizable = GetBool("localizable", false);
            if (Enum.TryParse(Get("orientation"), out OrientationType orientation))
            {
                Orientation = orientation;
            }
            if (Enum.TryParse(Get("paperkind"), out DXPaperKind paperKind))
            {
                PaperKind = paperKind;
            }
            Passthrough = GetBool("passthrough", false);
            ShowDatabaseInHeader = GetBool("showdatabaseinheader", false);
            ExclusionTable = Guid.TryParse(Get("exclusiontable"), out Guid tableID) ? _dataDictionary.Tables[tableID] : null;
            if (Enum.TryParse(Get("toptype"), out TopTypes topType))
            {
                TopOptions.Type = topType;
            }
            TopOptions.Value = int.TryParse(Get("topvalue"), out int topValue) ? topValue : 0;
            string filterSet = Get("filterset");
            FilterSet = string.IsNullOrEmpty(filterSet) ? null : filterSet;
            string[] margins = (Get("margins") ?? "").Split(';');
            if (margins.Length == 4)
            {
                Margins.Left = float.Parse(margins[0], CultureInfo.InvariantCulture);
                Margins.Right = float.Parse(margins[1], CultureInfo.InvariantCulture);
                Margins.Top = float.Parse(margins[2], CultureInfo.InvariantCulture);
                Margins.Bottom = float.Parse(margins[3], CultureInfo.InvariantCulture);
            }
            DataSources.Clear();
            foreach (XmlNode node in root.SelectNodes("datasources/datasource"))
            {
                DataSources.Add(node.InnerText);
            }

            LoadFields(root);
            _filterConditions.LoadCollection(root);
            _excludeConditions.LoadCollection(root);
            _groupFilterConditions.LoadCollection(root, this);

            Parameters.Clear();
            foreach (XmlElement node in root.SelectNodes("parameters/parameter"))
            {
                Parameters.Add(new Parameter
                {
                    ID = Guid.Parse(node.GetAttribute("id")),
                    Name = node.GetAttribute("name"),
                    Type = System.Type.GetType(node.GetAttribute("type")),
                    _deserializedValue = node.GetAttribute("value")
                });
            }

            JoinStatement = string.IsNullOrEmpty(Get("joinstatement")) ? null : Get("joinstatement");
            CustomJoins.Clear();
            foreach (XmlElement node in root.SelectNodes("customjoins/customjoin"))
            {
                Join join = _dataDictionary.Joins[Guid.Parse(node.GetAttribute("joinid"))];
                if (join != null)
                {
                    CustomJoins.Add(new CustomJoin(join)
                    {
                        JoinType = Enum.Parse<JoinTypes>(node.GetAttribute("jointype")),
                        HowToFilterUnfavoredTable = Enum.Parse<FilterUnfavoredTableLocation>(node.GetAttribute("howtofilterunfavoredtable")),
                        NestJoin = node.GetAttribute("nestjoin") == "true"
                    });
                }
            }
            SQLStatements.Clear();
            foreach (XmlElement node in root.SelectNodes("sqlstatements/sqlstatement"))
            {
                SQLStatements.Add(new TableSQLStatement(_dataDictionary.Tables) { _tableID = node.GetAttribute("tableid"), SQLStatement = node.InnerText });
            }
            if (Passthrough && SQLStatements.Count > 0)
            {
                // the statement's table and the fields made for its columns and parameters are in no data dictionary: make them again as ReportEngine made them
                var table = new Table("SQLPassthrough") { Database = _dataDictionary.Databases.OrderBy(x => x.Order).First() };
                SQLStatements[0].Table = table;
                foreach (IReportField field in GetFields().Where(x => x.Field.Table == null))
                {
                    field.Field.Table = table;
                }
                var conditions = _filterConditions.Where(x => x.Field == null).ToList();
                for (int i = 0; i < conditions.Count && i < Parameters.Count; i++)
                {
                    conditions[i].Field = new Field(table.Name + ".PASSTHROUGHPARAMETER_" + Parameters[i].Name) { DataType = Parameters[i].Type, Table = table };
                }
            }

            _filterSets.Clear();
            foreach (XmlElement setNode in root.SelectNodes("filtersets/filterset"))
            {
                ((FilterConditions)GetFilterSet(setNode.GetAttribute("name"))).LoadCollection(setNode);
            }

            XmlNode options = root.SelectSingleNode("exportoptions");
            ExportOptions = new ReportExportOptions();
            if (options != null)
            {
                ExportOptions.Deserialize(options);
            }

            LoadOtherProperties(root);
        }

        protected override void CloneReportTypeSpecificProperties(ReportBase clone)
        {
            Report report = (Report)clone;
            report.DataEngine = DataEngine;
            report.ResultSet = ResultSet;
            report.RenderOnPlatform = RenderOnPlatform;
            report.Layout = Layout;
        }

        #endregion

        private void Set<T>(ref T field, T value, string propertyName)
        {
            if (!EqualityComparer<T>.Default.Equals(field, value))
            {
                field = value;
                OnPropertyChanged(propertyName);
            }
        }
    }
}

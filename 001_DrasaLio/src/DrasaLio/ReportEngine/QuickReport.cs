using DrasaLio.ConfigurationManager;
using DrasaLio.DataDictionary;
using DrasaLio.ExpressionEvaluator;
using DrasaLio.Library;
using DrasaLio.Plugins;
using DrasaLio.Security;
using Microsoft.Extensions.Logging;
using System.Collections.Specialized;
using System.Xml;

namespace DrasaLio.ReportEngine
{
    /// <summary>
    /// A list report: fields in columns, grouped, sorted and summarized.
    /// </summary>
    public class QuickReport : ReportWithLinkedReport
    {
        private IReportCreator _creator;
        private GroupSort _groupSorting;
        private bool _moveSubtotalsToNewRow;
        private bool _respectPageWidth = true;
        private TotalLocations _showGroupTotals = TotalLocations.AfterValues;
        private bool _summary;

        public QuickReport()
        {
            Fields = new QuickReportFieldCollection();
            Fields.CollectionChanged += CollectionChanged;
        }

        public override IReportCreator Creator
        {
            get
            {
                if (_creator == null)
                {
                    _creator = new QuickReportCreator(_localizer, _appsettings, _users, _security, _reportEngine);
                }
                return _creator;
            }
        }

        [DontAutomaticallyTest]
        public QuickReportFieldCollection Fields { get; private set; }

        /// <summary>
        /// How the groups are ordered by a summary of a field (null to order them by their values).
        /// </summary>
        public GroupSort GroupSorting
        {
            get => _groupSorting;
            set
            {
                if (_groupSorting != value)
                {
                    _groupSorting = value;
                    OnPropertyChanged("GroupSorting");
                }
            }
        }

        public bool MoveSubtotalsToNewRow
        {
            get => _moveSubtotalsToNewRow;
            set
            {
                if (_moveSubtotalsToNewRow != value)
                {
                    _moveSubtotalsToNewRow = value;
                    OnPropertyChanged("MoveSubtotalsToNewRow");
                }
            }
        }

        public bool RespectPageWidth
        {
            get => _respectPageWidth;
            set
            {
                if (_respectPageWidth != value)
                {
                    _respectPageWidth = value;
                    OnPropertyChanged("RespectPageWidth");
                }
            }
        }

        public TotalLocations ShowGroupTotals
        {
            get => _showGroupTotals;
            set
            {
                if (_showGroupTotals != value)
                {
                    _showGroupTotals = value;
                    OnPropertyChanged("ShowGroupTotals");
                }
            }
        }

        /// <summary>
        /// True to show only the group headers and totals (no detail rows).
        /// </summary>
        public bool Summary
        {
            get => _summary;
            set
            {
                if (_summary != value)
                {
                    _summary = value;
                    OnPropertyChanged("Summary");
                }
            }
        }

        public override void SetReferences(ISecurity security, Localization.ILocalizer localizer, IPluginRepository plugins, ITemplateCollection templates, IReportCollection reports, ITagCollection tags,
            IContextFactory context, ILogger logger, IDataDictionary dataDictionary, IProjectSettings projsettings, IApplicationSettings appsettings, Licensing.ILicenseManager licenseManager, IReportEngine reportEngine, IUserSettingsCollection users)
        {
            base.SetReferences(security, localizer, plugins, templates, reports, tags, context, logger, dataDictionary, projsettings, appsettings, licenseManager, reportEngine, users);
            Fields.SetReferences(EvaluatorFactory, _dataDictionary, _localizer);
        }

        protected override void CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (sender is QuickReportFieldCollection)
            {
                OnPropertyChanged("Fields");
                if (e.Action == NotifyCollectionChangedAction.Add && !Loading)
                {
                    List<IReportField> fields = e.NewItems.Cast<IReportField>().ToList();
                    AddParametersForVirtualTables(fields);
                    AddParametersForGetParameterFunction(fields);
                }
                if (e.Action == NotifyCollectionChangedAction.Remove && GroupSorting != null && e.OldItems.Contains(GroupSorting.Field))
                {
                    GroupSorting = null;
                }
                return;
            }
            base.CollectionChanged(sender, e);
        }

        protected override void SaveFields(XmlElement root)
        {
            Fields.SaveCollection(root);
        }

        protected override void LoadFields(XmlNode root)
        {
            Fields.LoadCollection(root);
        }

        protected override void SaveOtherProperties(XmlElement root)
        {
            XmlDocument doc = root.OwnerDocument;
            XmlElement node = doc.CreateElement("summary");
            node.InnerText = Summary.ToString().ToLower();
            root.AppendChild(node);
            node = doc.CreateElement("showgrouptotals");
            node.InnerText = ShowGroupTotals.ToString();
            root.AppendChild(node);
            node = doc.CreateElement("respectpagewidth");
            node.InnerText = RespectPageWidth.ToString().ToLower();
            root.AppendChild(node);
            node = doc.CreateElement("movesubtotalstonewrow");
            node.InnerText = MoveSubtotalsToNewRow.ToString().ToLower();
            root.AppendChild(node);
            if (GroupSorting?.Field != null)
            {
                node = doc.CreateElement("groupsorting");
                node.SetAttribute("field", GroupSorting.Field.ID.ToString());
                node.SetAttribute("direction", GroupSorting.Direction.ToString());
                node.SetAttribute("summarytype", GroupSorting.SummaryType.ToString());
                root.AppendChild(node);
            }
            base.SaveOtherProperties(root);
        }

        protected override void LoadOtherProperties(XmlNode root)
        {
            bool GetBool(string name, bool defaultValue) => bool.TryParse(root.SelectSingleNode(name)?.InnerText, out bool b) ? b : defaultValue;

            Summary = GetBool("summary", false);
            ShowGroupTotals = Enum.TryParse(root.SelectSingleNode("showgrouptotals")?.InnerText, out TotalLocations totals) ? totals : TotalLocations.AfterValues;
            RespectPageWidth = GetBool("respectpagewidth", true);
            MoveSubtotalsToNewRow = GetBool("movesubtotalstonewrow", false);
            GroupSorting = null;
            if (root.SelectSingleNode("groupsorting") is XmlElement sorting)
            {
                IReportField field = Fields.FirstOrDefault(f => f.ID == Guid.Parse(sorting.GetAttribute("field")));
                if (field != null)
                {
                    GroupSorting = new GroupSort(field,
                        (SortDirection)Enum.Parse(typeof(SortDirection), sorting.GetAttribute("direction")),
                        (SummaryTypes)Enum.Parse(typeof(SummaryTypes), sorting.GetAttribute("summarytype")));
                }
            }
            base.LoadOtherProperties(root);
        }

        protected override ReportResult CanCreateLayout()
        {
            return Fields.Count == 0 ? ReportResult.NoFields : base.CanCreateLayout();
        }

        public override IReportField AddField(Field field)
        {
            return Fields.New(field);
        }

        public override List<IReportField> GetFields()
        {
            if (!Loading && _projsettings is { AllowAccessToReportsWhenNoAccessToFields: true }
                         && (_dataDictionary.Fields.UsingRoles || _dataDictionary.Tables.UsingRoles))
            {
                // Loading is checked here to prevent a circular reference when loading the report
                return Fields.Where(f => f.Field != null && f.Field.Reportable && _dataDictionary.Fields[f.Field.ID] != null
                    && f.Field.Table != null && _dataDictionary.Tables[f.Field.Table.ID] != null).Cast<IReportField>().ToList();
            }
            return Fields.Where(f => f.Field != null && f.Field.Reportable).Cast<IReportField>().ToList();
        }

        protected override int GetFieldCount()
        {
            return Fields.Count;
        }
    }
}

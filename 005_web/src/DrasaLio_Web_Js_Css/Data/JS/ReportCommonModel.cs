/*
 * Turns a report engine Report into a flat model for the web report editor, and writes the
 * editor's edits back into a Report. The filling constructor copies conditions, filter sets, tags,
 * permissions, joins, SQL statements and parameters, and turns referenced objects into ID strings.
 * It also works out paper size, margins and template font, and collects warning keys.
 * SetModelProperties takes the edited model together with templates, data dictionary, permissions,
 * tags, security and user settings, and rebuilds each collection on the report, reusing existing
 * conditions whose IDs match. Lengths reach the editor in inches or centimeters, following the
 * user's setting, and are turned back into inches on save. A report margin of -1 means the
 * template's margin is used.
 */
using DevExpress.XtraReports.Parameters;
using DrasaLio.ConfigurationManager;
using DrasaLio.ReportEngine;
using DrasaLio.Security;
using DrasaLio.Plugins;
using System.Runtime;

namespace DrasaLio.Web
{
    /// <summary>
    /// Provides a simplified model for seralizing and deserializing the data from the report editor.
    /// </summary>
    public class ReportCommonModel : WrapperBase<DrasaLio.ReportEngine.Report>
    {
        /// <summary>
        /// Builds the editor model from a report. config only selects centimeters or inches for
        /// paper and margin values. plugins is used only by HandleReportWarnings. Template
        /// parameters are merged in last, after the report's own parameters have been copied, so a
        /// template value replaces a report value that has the same name.
        /// </summary>
        public ReportCommonModel(DrasaLio.ReportEngine.Report underlyingmodel, IUserSettings config, IPluginRepository plugins) : base(underlyingmodel)
        {
            FilterConditions = new List<FilterConditionModel>();
            ExcludeConditions = new List<FilterConditionModel>();

            // Only conditions that pass IsShownInEditor are copied; the rest stay on the report
            // and are restored by PutBackConditionsNotShownInEditor on save.
            foreach (var filterCondition in underlyingmodel.FilterConditions.Where(IsShownInEditor))
            {
                FilterConditions.Add(new FilterConditionModel(filterCondition));
            }
            foreach (var excludeCondition in underlyingmodel.ExcludeConditions.Where(IsShownInEditor))
            {
                ExcludeConditions.Add(new FilterConditionModel(excludeCondition));
            }

            // Each filter set is copied without the IsShownInEditor check, keyed by its name.
            foreach (var filterSet in underlyingmodel.FilterSets)
            {
                FilterSetModel newFilterSet = new FilterSetModel();
                newFilterSet.Name = filterSet.Key;
                newFilterSet.FilterConditions.AddRange(filterSet.Value.Select(x => new FilterConditionModel(x)).ToList());

                FilterSets.Add(newFilterSet);
            }

            // An empty string stands for no exclusion table; SetModelProperties maps an empty
            // string back to null.
            if (underlyingmodel.ExclusionTable == null)
            {

                ExclusionTable = string.Empty;
            }
            else
            {
                ExclusionTable = underlyingmodel.ExclusionTable.ID.ToString();
            }

            // Group filter conditions without a field are left out of the model.
            GroupFilterConditions = new List<GroupFilterConditionModel>();
            foreach (var groupFilterCondition in underlyingmodel.GroupFilterConditions.Where(x => x.Field != null))
            {
                GroupFilterConditions.Add(new GroupFilterConditionModel(groupFilterCondition));
            }

            Tags = new List<string>();
            foreach (var tag in underlyingmodel.Tags)
            {
                Tags.Add(tag.ID.ToString());
            }

            DataSources = new List<string>();
            if (underlyingmodel.DataSources != null)
            {
                DataSources = underlyingmodel.DataSources.ToList();
            }

            // ShowAllDatagroups is true when the report has no data group or is passthrough. On
            // save, a data group is applied only when this flag is false and DataGroup is not the
            // empty Guid.
            ShowAllDatagroups = false;
            if (underlyingmodel.DataGroup == null)
            {
                ShowAllDatagroups = true;
            }
            if (underlyingmodel.Passthrough) ShowAllDatagroups = true;

            // With no data group the empty Guid string is sent, which SetModelProperties reads
            // back as no data group.
            if (underlyingmodel.DataGroup != null)
            {
                DataGroup = underlyingmodel.DataGroup.ID.ToString();
            }
            else
            {
                DataGroup = Guid.Empty.ToString();
            }

            Permissions = new List<PermissionModel>();
            foreach (var permission in underlyingmodel.Permissions)
            {
                Permissions.Add(new PermissionModel(permission));
            }

            CustomJoins = new List<CustomJoinModel>();
            foreach (var join in underlyingmodel.CustomJoins)
            {
                CustomJoins.Add(new CustomJoinModel(join));
            }

            SQLStatements = new List<CustomSQLStatementModel>();
            foreach (var sqlStatement in underlyingmodel.SQLStatements)
            {
                SQLStatements.Add(new CustomSQLStatementModel(sqlStatement));
            }

            // If there is a join statement, add to the SQL Statements list
            if (!string.IsNullOrEmpty(underlyingmodel.JoinStatement))
            {
                // The report-level join statement is sent as an extra SQL statement whose table ID
                // is Guid.Empty. SetModelProperties recognises that ID and writes the text back to
                // JoinStatement instead of adding a table statement.
                var joinStatement = new TableSQLStatement()
                {
                    Table = new DataDictionary.Table("Join") { Caption = "Join", ID = Guid.Empty},
                    SQLStatement = underlyingmodel.JoinStatement
                };
                SQLStatements.Add(new CustomSQLStatementModel(joinStatement));
            }

            // Template holds a Guid string. Guid.Empty means no template, and SetModelProperties
            // then sets the report's template to null.
            if (underlyingmodel.Template != null)
            {
                Template = underlyingmodel.Template.ID.ToString();
            }
            else if (underlyingmodel is ChartReport)
            {
                // A chart report with no template is given this fixed template ID.
                Template = "c0f33f16-401a-4c44-b1c1-a4f8d5944734";
            }
            else
            {
                Template = Guid.Empty.ToString();
            }

            // True only when a template layout exists and the report's paper kind equals the
            // layout's paper kind. While it stays true, SetModelProperties leaves the report's
            // paper kind unchanged and ignores PaperKind.
            UseTemplatePaperKind = underlyingmodel.Template != null && underlyingmodel.Template.TemplateLayout != null && underlyingmodel.PaperKind == (underlyingmodel.Template.TemplateLayout as DrasaLio.ReportEngine.ReportLayout).PaperKind ? true : false;
            if (UseTemplatePaperKind)
            {
                PaperKind = (underlyingmodel.Template.TemplateLayout as DrasaLio.ReportEngine.ReportLayout).PaperKind.ToString();
            }
            else
            {
                PaperKind = underlyingmodel.PaperKind.ToString();
            }

            // Paper height and width are filled only for a custom paper kind or when a template
            // layout exists; otherwise they keep their default of 0. Stored hundredths become
            // inches, for example 850 becomes 8.5, and then centimeters if the user works in
            // centimeters.
            if (underlyingmodel.PaperKind == DevExpress.Drawing.Printing.DXPaperKind.Custom)
            {
                this.PaperHeight = underlyingmodel.PaperSize.Height.HundredthsToInches();
                this.PaperWidth = underlyingmodel.PaperSize.Width.HundredthsToInches();

                if (config.LengthUnits == LengthUnit.Centimeters)
                {
                    this.PaperHeight = this.PaperHeight.InchesToCentimeters();
                    this.PaperWidth = this.PaperWidth.InchesToCentimeters();
                }
            }
            else if (underlyingmodel.Template != null && underlyingmodel.Template.TemplateLayout != null)
            {
                // For a non-custom paper kind the page size is taken from the template layout, not
                // from the report.
                this.PaperHeight = (underlyingmodel.Template.TemplateLayout as DrasaLio.ReportEngine.ReportLayout).PageHeight.HundredthsToInches();
                this.PaperWidth = (underlyingmodel.Template.TemplateLayout as DrasaLio.ReportEngine.ReportLayout).PageWidth.HundredthsToInches();

                if (config.LengthUnits == LengthUnit.Centimeters)
                {
                    this.PaperHeight = this.PaperHeight.InchesToCentimeters();
                    this.PaperWidth = this.PaperWidth.InchesToCentimeters();
                }
            }

            // -1 on the report marks a margin inherited from the template. Only when a template
            // layout exists is the flag set and the template's value, held in hundredths, shown in
            // inches. Otherwise the report's own margin value is used without the hundredths
            // conversion.
            if (underlyingmodel.Margins.Left == -1 && underlyingmodel.Template != null && underlyingmodel.Template.TemplateLayout != null)
            {
                UseTemplateLeftMargin = true;
                LeftMargin = (underlyingmodel.Template.TemplateLayout as DrasaLio.ReportEngine.ReportLayout).Margins.Left.HundredthsToInches();
            }
            else
            {
                UseTemplateLeftMargin = false;
                LeftMargin = underlyingmodel.Margins.Left;
            }
            if (underlyingmodel.Margins.Right == -1 && underlyingmodel.Template != null && underlyingmodel.Template.TemplateLayout != null)
            {
                UseTemplateRightMargin = true;
                RightMargin = (underlyingmodel.Template.TemplateLayout as DrasaLio.ReportEngine.ReportLayout).Margins.Right.HundredthsToInches();
            }
            else
            {
                UseTemplateRightMargin = false;
                RightMargin = underlyingmodel.Margins.Right;
            }
            if (underlyingmodel.Margins.Top == -1 && underlyingmodel.Template != null && underlyingmodel.Template.TemplateLayout != null)
            {
                UseTemplateTopMargin = true;
                TopMargin = (underlyingmodel.Template.TemplateLayout as DrasaLio.ReportEngine.ReportLayout).Margins.Top.HundredthsToInches();
            }
            else
            {
                UseTemplateTopMargin = false;
                TopMargin = underlyingmodel.Margins.Top;
            }
            if (underlyingmodel.Margins.Bottom == -1 && underlyingmodel.Template != null && underlyingmodel.Template.TemplateLayout != null)
            {
                UseTemplateBottomMargin = true;
                BottomMargin = (underlyingmodel.Template.TemplateLayout as DrasaLio.ReportEngine.ReportLayout).Margins.Bottom.HundredthsToInches();
            }
            else
            {
                UseTemplateBottomMargin = false;
                BottomMargin = underlyingmodel.Margins.Bottom;
            }

            // The conversion to centimeters runs after all four margins are chosen, so it applies
            // to template and report values alike.
            if (config.LengthUnits == LengthUnit.Centimeters)
            {
                this.LeftMargin = this.LeftMargin.InchesToCentimeters();
                this.RightMargin = this.RightMargin.InchesToCentimeters();
                this.TopMargin = this.TopMargin.InchesToCentimeters();
                this.BottomMargin = this.BottomMargin.InchesToCentimeters();
            }

            Orientation = underlyingmodel.Orientation;

            // The template layout's font is exposed so the editor can show the default font;
            // without a layout, Tahoma 8 is used.
            if (underlyingmodel.Template != null && underlyingmodel.Template.TemplateLayout != null)
            {
                TemplateFontFamily = (underlyingmodel.Template.TemplateLayout as DrasaLio.ReportEngine.ReportLayout).Font.Name;
                TemplateFontSize = (underlyingmodel.Template.TemplateLayout as DrasaLio.ReportEngine.ReportLayout).Font.Size;
            }
            else
            {
                TemplateFontFamily = "Tahoma";
                TemplateFontSize = 8;
            }

            // Warnings must exist before HandleReportWarnings runs, because that method appends to
            // it.
            Warnings = new List<string>();
            HandleReportWarnings(underlyingmodel, plugins);

            // SelectedTableID stays null when the report has no default table.
            if (underlyingmodel.DefaultTable != null)
            {
                SelectedTableID = underlyingmodel.DefaultTable.ID.ToString();
            }

            Parameters = new List<ParameterModel>();
            foreach (var parameter in underlyingmodel.Parameters)
            {
                Parameters.Add(new ParameterModel(parameter));
            }

            Tenant = Guid.Empty;
            if (underlyingmodel.Tenant != null)
            {
                Tenant = underlyingmodel.Tenant.ID;
            }

            Localizable = underlyingmodel.Localizable;

            HasLayout = underlyingmodel.HasLayout;

            UseTableLayout = underlyingmodel.UseTableLayout;

            Passthrough = underlyingmodel.Passthrough;

            ShowDatabaseInHeader = underlyingmodel.ShowDatabaseInHeader;

            // A report without a filter set name is shown with the "Default" set selected.
            if (string.IsNullOrEmpty(underlyingmodel.FilterSet))
            {
                SelectedFilterSet = "Default";
            }
            else
            {
                SelectedFilterSet = underlyingmodel.FilterSet;
            }
            // Runs after Parameters is filled so that template parameters can overwrite or extend
            // it.
            HandleTemplateParameters(underlyingmodel);

        }

        /// <summary>
        /// Copies template parameter values into the editor parameters, matching them by name. A
        /// match gets the template value as a string; a name with no match is added as a new
        /// parameter. Nothing happens when the template or its layout is missing.
        /// </summary>
        private void HandleTemplateParameters(ReportEngine.Report report)
        {
            if (report.Template == null || report.Template.TemplateLayout == null) return;

            foreach (var param in report.Template.TemplateParameters)
            {
                var editorParam = Parameters.FirstOrDefault(x => x.Name == param.Name);
                if(editorParam != null)
                {
                    editorParam.Value = param.Value.ToString();
                }
                else { Parameters.Add(new ParameterModel(param)); }
                
            }
        }

        /// <summary>
        /// Creates an empty model whose lists can be filled directly. FilterSets and
        /// SelectedFilterSet come from their property initializers.
        /// </summary>
        public ReportCommonModel()
        {
            Warnings = new List<string>();
            FilterConditions = new List<FilterConditionModel>();
            ExcludeConditions = new List<FilterConditionModel>();
            Tags = new List<string>();
            DataSources = new List<string>();
            Permissions = new List<PermissionModel>();
            CustomJoins = new List<CustomJoinModel>();
            Parameters = new List<ParameterModel>();
        }
        /// <summary>
        /// The editor is sent only the conditions it shows; those are the ones it sends back.
        /// </summary>
        private static bool IsShownInEditor(DrasaLio.Filtering.IFilterCondition condition)
        {
            // A condition counts as shown only when it has a field, that field is filterable, the
            // condition is visible, and Ignore is false.
            return condition.Field != null && condition.Field.Filterable && condition.Visible && condition.Ignore == false;
        }

        /// <summary>
        /// Puts the conditions that the editor was not shown back at their places among those it sent back.
        /// </summary>
        private static void PutBackConditionsNotShownInEditor(List<DrasaLio.Filtering.IFilterCondition> original, DrasaLio.Filtering.IFilterConditions conditions)
        {
            // Each hidden condition goes back at its old index, clamped to the current count. For
            // example, with original [A hidden, B, C hidden, D] and [B, D] sent back, A goes in at
            // 0, giving [A, B, D], then C at 2, giving [A, B, C, D]. If only [D] came back, A goes
            // in at 0 and C at Min(2, 2) = 2, giving [A, D, C]. The cast requires the collection
            // to be a FilterConditions.
            foreach (var hiddenCondition in original.Where(x => !IsShownInEditor(x)))
            {
                ((DrasaLio.Filtering.FilterConditions)conditions).Insert(Math.Min(original.IndexOf(hiddenCondition), conditions.Count), hiddenCondition);
            }
        }

        /// <summary>
        /// Writes the edited values back into the report. Lists are cleared and rebuilt in the
        /// editor's order, and existing objects are reused where IDs match so that their other
        /// settings survive. This call converts this model's own paper and margin values from
        /// centimeters to inches in place, so afterwards they hold inches.
        /// </summary>
        public void SetModelProperties(DrasaLio.ReportEngine.Report underlyingmodel, List<DrasaLio.ReportEngine.ITemplate> templates,
            DrasaLio.DataDictionary.IDataDictionary dataDictionary, List<Permission> permissions, List<Tag> tags, ISecurity security, IUserSettings config)
        {

            // The base class copies its own properties first; the steps below then overwrite the
            // report's collections and settings.
            base.SetModelProperties(underlyingmodel);

            //Handle FilterConditions
            {
                // A snapshot is taken before clearing, so existing conditions can be found by ID
                // and hidden ones put back afterwards.
                var original = underlyingmodel.FilterConditions.ToList();
                underlyingmodel.FilterConditions.Clear();
                foreach (var filtercondition in FilterConditions)
                {
                    // A condition is reused only if both its ID and its field ID match. If the
                    // field changed, a new condition is created instead. SingleOrDefault throws
                    // when two originals match.
                    var existing = original.Where(x => x.ID == filtercondition.ID && x.Field.ID == filtercondition.Field).SingleOrDefault();
                    if (existing == null)
                    {
                        // New adds the condition to the report's collection, so only the reused
                        // branch needs an explicit Add.
                        existing = underlyingmodel.FilterConditions.New(filtercondition.Field);
                    }
                    else
                    {
                        existing.Field = dataDictionary.Fields[filtercondition.Field];
                        underlyingmodel.FilterConditions.Add(existing);
                    }
                    filtercondition.SetModelProperties(existing, dataDictionary);
                }
                // Must run after the loop, so that hidden conditions are inserted among the
                // conditions the editor sent back.
                PutBackConditionsNotShownInEditor(original, underlyingmodel.FilterConditions);

                // Filter sets are rebuilt from scratch; every condition in a set is created new,
                // and no IDs are matched.
                underlyingmodel.FilterSets.Clear();
                foreach (var filterSet in FilterSets)
                {
                    var existingFilterset = underlyingmodel.GetFilterSet(filterSet.Name);
                    foreach (var filterCondition in filterSet.FilterConditions)
                    {
                        var existing = existingFilterset.New(filterCondition.Field);
                        filterCondition.SetModelProperties(existing, dataDictionary);
                    }
                }
            }
            //Handle ExcludeConditions
            {
                // Same reuse-or-create steps as for filter conditions. Here the reused condition
                // keeps its existing field object.
                var original = underlyingmodel.ExcludeConditions.ToList();
                underlyingmodel.ExcludeConditions.Clear();
                foreach (var excludecondition in ExcludeConditions)
                {
                    var existing = original.Where(x => x.ID == excludecondition.ID && x.Field.ID == excludecondition.Field).SingleOrDefault();
                    if (existing == null)
                    {
                        existing = underlyingmodel.ExcludeConditions.New(excludecondition.Field);
                    }
                    else
                    {
                        underlyingmodel.ExcludeConditions.Add(existing);
                    }
                    excludecondition.SetModelProperties(existing, dataDictionary);
                }
                PutBackConditionsNotShownInEditor(original, underlyingmodel.ExcludeConditions);
            }

            // The ID string must parse as a Guid; Guid.Parse throws otherwise.
            if (string.IsNullOrEmpty(ExclusionTable))
            {
                underlyingmodel.ExclusionTable = null;
            }
            else
            {
                underlyingmodel.ExclusionTable = dataDictionary.Tables[Guid.Parse(ExclusionTable)];
            }

            //Handle GroupFilterConditions
            {
                // Group filter conditions are matched by ID alone and are new-created with the
                // report as owner. No hidden ones are put back.
                var original = underlyingmodel.GroupFilterConditions.ToList();

                underlyingmodel.GroupFilterConditions.Clear();
                foreach (var groupFilterCondition in this.GroupFilterConditions)
                {
                    var existing = original.Where(x => x.ID == groupFilterCondition.ID).SingleOrDefault();
                    if (existing == null)
                    {
                        existing = underlyingmodel.GroupFilterConditions.New(groupFilterCondition.AggregateField, underlyingmodel);
                    }
                    else
                    {
                        underlyingmodel.GroupFilterConditions.Add(existing);
                    }
                    groupFilterCondition.SetModelProperties(existing, dataDictionary, underlyingmodel);
                }
            }


            // DataSources replaces the report's list entirely.
            underlyingmodel.DataSources.Clear();
            foreach (var dataSource in DataSources)
            {
                underlyingmodel.DataSources.Add(dataSource);
            }

            // First removes permissions whose role is not among the incoming ones, then adds every
            // incoming permission.
            foreach (var permission in underlyingmodel.Permissions)
            {
                var incoming = permissions.Any(p => p.Role.ID == permission.Role.ID);
                if (!incoming)
                {
                    underlyingmodel.RemovePermission(permission);
                }
            }
            foreach (var permission in permissions)
            {
                underlyingmodel.AddPermission(permission);
            }

            underlyingmodel.Tags.Clear();
            foreach (var tag in tags)
            {
                underlyingmodel.Tags.Add(tag);
            }

            // A null DataGroup counts as the empty Guid; any other value must parse as a Guid.
            Guid datagroupID = Guid.Empty;


            if (this.DataGroup != null)
            {
                datagroupID = Guid.Parse(this.DataGroup);
            }

            // A concrete data group is set only when one was chosen and ShowAllDatagroups is off;
            // otherwise the report's group is cleared.
            if (datagroupID != Guid.Empty && !ShowAllDatagroups)
            {
                underlyingmodel.SetDataGroup(datagroupID);
            }
            else
            {
                underlyingmodel.DataGroup = null;
            }


            // Each custom join is rebuilt from the data dictionary entry that has the same ID,
            // then takes the editor's settings.
            underlyingmodel.CustomJoins.Clear();
            foreach (var join in CustomJoins)
            {
                var newJoin = new CustomJoin(dataDictionary.Joins[join.ID]);
                join.SetModelProperties(newJoin);
                underlyingmodel.CustomJoins.Add(newJoin);
            }

            // Entries with ID Guid.Empty carry the report-level join statement added by the
            // constructor; all others become table statements, and their table is looked up by ID
            // with First.
            underlyingmodel.SQLStatements.Clear();
            foreach (var sqlStatement in SQLStatements)
            {
                if (sqlStatement.ID == Guid.Empty)
                {
                    // This handles the join statement, which is kept at the report level
                    underlyingmodel.JoinStatement = sqlStatement.SQLStatement;
                }
                else
                {
                    var custom = new TableSQLStatement(dataDictionary.Tables);
                    sqlStatement.SetModelProperties(custom);
                    var table = sqlStatement.ID == Guid.Empty ? null : dataDictionary.Tables.First(x => x.ID == sqlStatement.ID);
                    custom.Table = table;
                    underlyingmodel.SQLStatements.Add(custom);
                }
            }

            //Handle Parameters
            {
                // In passthrough mode, a parameter whose name exists on the first SQL statement
                // sets that statement's parameter value. Every other parameter becomes a new
                // report parameter.
                underlyingmodel.Parameters.Clear();
                foreach (var parameter in this.Parameters)
                {
                    if (Passthrough && underlyingmodel.SQLStatements[0].Parameters[parameter.Name] != null)
                    {
                        underlyingmodel.SQLStatements[0].Parameters[parameter.Name].Value = parameter.Value;
                    }
                    else
                    {
                        var newParam = underlyingmodel.Parameters.New(parameter.Name);
                        parameter.SetModelProperties(newParam);
                    }


                }
            }

            // Template must hold a parseable Guid. An ID not found in templates gives a null
            // template through SingleOrDefault.
            Guid templateID = Guid.Parse(this.Template);
            if (templateID != Guid.Empty)
            {
                underlyingmodel.Template = templates.Where(x => x.ID == templateID).SingleOrDefault();
            }
            else
            {
                underlyingmodel.Template = null;
            }

            // PaperKind must be the name of a DXPaperKind value; Enum.Parse throws otherwise.
            if (UseTemplatePaperKind == false)
            {
                underlyingmodel.PaperKind = (DevExpress.Drawing.Printing.DXPaperKind)Enum.Parse(typeof(DevExpress.Drawing.Printing.DXPaperKind), this.PaperKind);
            }

            // The custom size is stored in hundredths of an inch. For example, a width of 8.5
            // inches becomes Convert.ToInt32(850) = 850. A value sent in centimeters is converted
            // to inches first.
            if (underlyingmodel.PaperKind == DevExpress.Drawing.Printing.DXPaperKind.Custom)
            {
                if (config.LengthUnits == LengthUnit.Centimeters)
                {
                    this.PaperHeight = this.PaperHeight.CentimetersToInches();
                    this.PaperWidth = this.PaperWidth.CentimetersToInches();
                }

                underlyingmodel.PaperSize = new HRPaperSize(underlyingmodel.PaperKind.ToString(), Convert.ToInt32(this.PaperWidth * 100), Convert.ToInt32(this.PaperHeight * 100));
            }

            // Convert to inches from other lengthUnits, if necessary
            if (config.LengthUnits == LengthUnit.Centimeters)
            {
                // Converted before the flags are read, so a margin taken from this model is always
                // written in inches.
                this.LeftMargin = this.LeftMargin.CentimetersToInches();
                this.RightMargin = this.RightMargin.CentimetersToInches();
                this.TopMargin = this.TopMargin.CentimetersToInches();
                this.BottomMargin = this.BottomMargin.CentimetersToInches();
            }

            // A flag set to true writes -1 back, so the report keeps following the template's
            // margin instead of storing the displayed value.
            if (UseTemplateLeftMargin)
            {
                underlyingmodel.Margins.Left = -1;
            }
            else
            {
                underlyingmodel.Margins.Left =  this.LeftMargin;
            }
            if (UseTemplateRightMargin)
            {
                underlyingmodel.Margins.Right = -1;
            }
            else
            {
                underlyingmodel.Margins.Right = this.RightMargin;
            }
            if (UseTemplateTopMargin)
            {
                underlyingmodel.Margins.Top = -1;
            }
            else
            {
                underlyingmodel.Margins.Top = this.TopMargin;
            }
            if (UseTemplateBottomMargin)
            {
                underlyingmodel.Margins.Bottom = -1;
            }
            else
            {
                underlyingmodel.Margins.Bottom = this.BottomMargin;
            }

            underlyingmodel.Orientation = this.Orientation;

            // Tenant is looked up by ID among the security tenants; the empty Guid or an unknown
            // ID leaves the report with no tenant.
            underlyingmodel.Tenant = security.Tenants.Where(x => x.ID == Tenant).SingleOrDefault();

            underlyingmodel.Localizable = this.Localizable;

            // The export file name is filled from Name, made a valid file name, only when it is
            // blank; an existing name is kept.
            if (string.IsNullOrWhiteSpace(underlyingmodel.ExportOptions.FileName)) { underlyingmodel.ExportOptions.FileName = Library.StringFunctions.ValidFileName(Name); }
            underlyingmodel.UseTableLayout = this.UseTableLayout;

            underlyingmodel.Passthrough = this.Passthrough;

            underlyingmodel.ShowDatabaseInHeader = this.ShowDatabaseInHeader;
        }

        /// <summary>
        /// Adds warning keys to Warnings for the editor to show. The constructor calls it once,
        /// after creating the list.
        /// </summary>
        public void HandleReportWarnings(DrasaLio.ReportEngine.Report underlyingmodel, IPluginRepository plugins)
        {
            const string virtualtableerror = "VIRTUAL_TABLE_PLUGIN_MISSING_WARNING";
            // A field counts as missing when it is null or not reportable; conditions also count
            // when their field is not filterable.
            var hasUnReportableFields = underlyingmodel.GetFields().Where(x => x.Field == null || !x.Field.Reportable).Any();
            var hasUnfilterableFilterConditions = underlyingmodel.FilterConditions.Where(x => x.Field == null || !x.Field.Reportable || !x.Field.Filterable).Any();
            var hasUnfilterableGroupFilterConditions = underlyingmodel.GroupFilterConditions.Where(x => x.Field == null || !x.Field.Reportable || !x.Field.Filterable).Any();
            var hasUnfilterableExclusionConditions = underlyingmodel.ExcludeConditions.Where(x => x.Field == null || !x.Field.Reportable || !x.Field.Filterable).Any();
            if (hasUnReportableFields || hasUnfilterableFilterConditions || hasUnfilterableGroupFilterConditions || hasUnfilterableExclusionConditions || underlyingmodel.NotAllFieldsVisibleToCurrentUser)
            {
                Warnings.Add("NOT_ALL_FIELDS_AVAILABLE");
            }
            if (underlyingmodel.HasLayout)
            {
                Warnings.Add("REPORT_HAS_ADVANCED_LAYOUT_WARNING");
            }

            // Collects the virtual tables that the report's fields use; the same table can appear
            // more than once.
            var usedTables = underlyingmodel.GetFields().Where(f => f.Field != null && f.Field.Table != null && f.Field.Table.Virtual).Select(f => f.Field.Table);

            foreach (var table in usedTables)
            {
                Lazy<IVirtualTablePlugin, IVirtualTablePluginMetaData> plugin = null;

                // The plugin is looked up by its configured name first, then by table name
                // ignoring case. The warning is raised only when both lookups fail.
                if (!string.IsNullOrWhiteSpace(table.Plugin))
                {
                    plugin = plugins.VirtualTables.Instances.Where(x => x.Metadata.Name == table.Plugin).FirstOrDefault();
                }

                if (plugin == null)
                {
                    plugin = plugins.VirtualTables.Instances.Where(x => x.Metadata.TableName.ToUpper() == table.Name.ToUpper()).FirstOrDefault();
                    if (plugin == null)
                    {
                        // The virtual table warning is added at most once, however many tables
                        // lack a plugin.
                        if (!Warnings.Any(x => x == virtualtableerror))
                        {
                            Warnings.Add(virtualtableerror);
                        }
                    }
                }
            }

        }
        /// <summary>
        /// All four margins are in inches, or in centimeters when the user's LengthUnits is
        /// Centimeters.
        /// </summary>
        public float BottomMargin { get; set; }

        public float LeftMargin { get; set; }

        public OrientationType Orientation { get; set; }

        public float PaperHeight { get; set; }

        /// <summary>
        /// Name of a DXPaperKind value, parsed back on save unless UseTemplatePaperKind is true.
        /// </summary>
        public string PaperKind { get; set; }

        public float PaperWidth { get; set; }

        public float RightMargin { get; set; }

        /// <summary>
        /// Guid string of the template; Guid.Empty means none.
        /// </summary>
        public string Template { get; set; }

        /// <summary>
        /// Font of the template layout, or Tahoma at size 8 when there is none.
        /// </summary>
        public string TemplateFontFamily { get; set; }

        public float TemplateFontSize { get; set; }

        public float TopMargin { get; set; }

        public bool UseTemplateLeftMargin { get; set; }

        public bool UseTemplateRightMargin { get; set; }

        public bool UseTemplateTopMargin { get; set; }

        public bool UseTemplateBottomMargin { get; set; }

        public bool UseTemplatePaperKind { get; set; }

        public List<PermissionModel> Permissions { get; set; }

        public List<CustomJoinModel> CustomJoins { get; set; }

        public List<CustomSQLStatementModel> SQLStatements { get; set; }

        public bool ShowAllDatagroups { get; set; }

        /// <summary>
        /// Guid string of the data group; Guid.Empty means none.
        /// </summary>
        public string DataGroup { get; set; }

        public string Name { get; set; }

        public string Title { get; set; }

        public string Comments { get; set; }

        public List<string> Tags { get; set; }

        public List<string> DataSources { get; set; }

        public bool HasLayout { get; set; }

        public bool AllowEmptyResultSet { get; set; }

        public List<FilterConditionModel> ExcludeConditions { get; set; }

        /// <summary>
        /// Guid string of the exclusion table, or empty for none.
        /// </summary>
        public string ExclusionTable { get; set; }

        public List<FilterConditionModel> FilterConditions { get; set; }

        /// <summary>
        /// Initialized here because neither constructor creates this list.
        /// </summary>
        public List<FilterSetModel> FilterSets { get; set; } = new List<FilterSetModel>();

        /// <summary>
        /// Name of the selected filter set; "Default" when the report names none.
        /// </summary>
        public string SelectedFilterSet { get; set; } = "Default";

        public List<GroupFilterConditionModel> GroupFilterConditions { get; set; }

        public Guid ID { get; set; }

        public string SelectedTableID { get; set; }

        /// <summary>
        /// Warning keys such as NOT_ALL_FIELDS_AVAILABLE, not display text.
        /// </summary>
        public List<string> Warnings { get; set; }

        public List<ParameterModel> Parameters { get; set; }
        /// <summary>
        /// ID of the report's tenant; Guid.Empty when there is none.
        /// </summary>
        public Guid Tenant { get; set; }
        public bool Localizable { get; set; }
        public string Owner { get; set; }

        public bool UseTableLayout { get; set; }
        public bool Passthrough { get; set; }
        public bool ShowDatabaseInHeader { get; set; }
    }
}

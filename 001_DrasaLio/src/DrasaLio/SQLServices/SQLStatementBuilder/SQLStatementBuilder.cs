/*
 * Builds SQL for a report query from fields, filters, ordering, grouping and a top setting
 * collected through the Add methods. It decides whether the query can run as one native statement
 * or must be split into one statement per table plus a join statement that selects everything from
 * those results. Filters that neither statement can apply are rendered in DataTable filter syntax.
 * Several flags (CalcFieldsInJoin, HasVirtualTable, SendSummaryQueries) are set as side effects of
 * building the field and table lists, so SplittingQuery and the generated SQL depend on state
 * reached by earlier calls. Fields must be added before order, group and where calls that refer to
 * them.
 */
using DrasaLio.DataDictionary;
using DrasaLio.Filtering;
using DrasaLio.Library;
using DrasaLio.ReportEngine;
using DrasaLio.SQLServices;
using DrasaLio.Security;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;

namespace DrasaLio.SQLServices
{
    /// <summary>
    /// Keeps the query parts as mutable state and turns them into SQLStatement trees on request;
    /// each call to an output method rebuilds its statement from that state.
    /// </summary>
    public class SQLStatementBuilder
    {
        /// <summary>
        /// Source of the joins between tables; each FromClauseBuilder created here gets it.
        /// </summary>
        private readonly IDataDictionary _datadictionary;
        /// <summary>
        /// Passed through to every FromClauseBuilder unchanged.
        /// </summary>
        private readonly ConfigurationManager.HowToFilterUnfavoredTable _filterbehavior;
        /// <summary>
        /// Keyed by field, so a field can be ordered only once; the enumeration order of this
        /// dictionary drives both the ORDER BY clause and the DataTable sort string.
        /// </summary>
        private Dictionary<Field, OrderType> OrderList { get; set; }
        /// <summary>
        /// Has an entry for each field added through AddField, including NONE for embedded fields;
        /// grouping fields added by AddGroupingCalculatedField get no entry and are treated as NONE
        /// in the select.
        /// </summary>
        private Dictionary<Field, AggregateFunctionType> AggregateList { get; set; }
        private List<Field> GroupList { get; set; }
        /// <summary>
        /// Holds the filters kept by AddWhereCondition, without ignored conditions and empty one-of
        /// lists; it starts as an empty collection, not null.
        /// </summary>
        private ReadOnlyCollection<IFilterCondition> OriginalWhereCondition { get; set; }
        /// <summary>
        /// True once an ordered field is an Expression; then the native statement gets neither
        /// ORDER BY nor TOP.
        /// </summary>
        private bool NonNativeOrdering { get; set; }
        /// <summary>
        /// True once a grouped field is an Expression; then the native statement gets no GROUP BY.
        /// </summary>
        private bool NonNativeGrouping { get; set; }
        /// <summary>
        /// Zero or less means no TOP clause is emitted.
        /// </summary>
        private int TopInt { get; set; }
        private bool IsPercent { get; set; }

        /// <summary>
        /// Table of the first field added; in non-split mode the single native statement is stored
        /// under this key.
        /// </summary>
        private Table DefaultTable { get; set; }
        private List<ICustomJoin> CustomJoins { get; set; }
        /// <summary>
        /// When set through SetJoinSQLStatement, ToJoinSQLStatement returns it as it is.
        /// </summary>
        private SQLStatement _joinstatement { get; set; }

        /// <summary>
        /// Rebuilt on every read, so changes to the returned dictionary do not reach the builder.
        /// Aliases are assigned in a fixed order (selected fields, grouping fields and their parts,
        /// join key fields, then db-parseable filter fields when splitting), and because AddAlias
        /// checks clashes against aliases already present, an earlier field keeps its plain name
        /// and a later one with the same name gets the table-qualified form.
        /// </summary>
        public Dictionary<Field, String> AliasList 
        { 
            get
            {
                Dictionary<Field, String> aliases = new Dictionary<Field, String>();
                foreach (Field f in FieldList)
                {
                    AddAlias(f, aliases);
                }
                foreach (GroupingCalculatedField gcf in GroupingCalculatedFields)
                {
                    AddAlias(gcf, aliases);
                    foreach (Field f in gcf.GroupingFields)
                    {
                        AddAlias(f, aliases);
                    }
                }

                // Join key fields of the tables in the FROM clause get aliases too, so the join
                // statement can refer to them.
                FromClauseBuilder fcb = new FromClauseBuilder(true, _datadictionary, _filterbehavior);
                fcb.AddTables(GetNativeTableList());
                foreach(Field @field in fcb.ToInvolvedFieldList())
                {
                    AddAlias(@field, aliases);
                }

                //if splitting the query, add the fields in the where conditions that are db parseable
                if (SplittingQuery() && OriginalWhereCondition != null)
                {
                    // Cast requires every stored condition to be a FilterCondition; any other
                    // IFilterCondition makes the enumeration throw.
                    foreach(FilterCondition filter in OriginalWhereCondition.Cast<FilterCondition>())
                    {
                        if (filter.Field.ExpressionType() == ExpressionTypes.Regular || filter.Field.ExpressionType() == ExpressionTypes.DatabaseExpression)
                        {
                            AddAlias(filter.Field, aliases);
                        }
                    }
                }
                return aliases;
            }
        }
        /// <summary>
        /// Set by GetNativeFieldList when a field used in a join is computed; makes the query
        /// split.
        /// </summary>
        public bool CalcFieldsInJoin { get; set; }
        /// <summary>
        /// Always adds DISTINCT to the whole-query select; WhenFilterOnNonQueryTable adds it only
        /// when FilterOnMissingTable is true.
        /// </summary>
        public AddDistinctType DistinctType { get; set; }
        public List<Field> FieldList { get; set; }
        public List<GroupingCalculatedField> GroupingCalculatedFields { get; set; }
        /// <summary>
        /// Set when a filter is on an Expression field or compares against one; makes the query
        /// split.
        /// </summary>
        public bool FilterOnCalculatedField { get; set; }
        /// <summary>
        /// Set when a filter's table has no selected field.
        /// </summary>
        public bool FilterOnMissingTable { get; set; }
        /// <summary>
        /// GetNativeTableList only ORs virtual-table findings into this, so once true it stays
        /// true.
        /// </summary>
        public bool HasVirtualTable { get; set; }
        /// <summary>
        /// Forces the query to split when true.
        /// </summary>
        public bool QueryPerformsJoins { get; set; }

        /// <summary>
        /// Aggregates and GROUP BY go into the native SQL only when this is true; adding an
        /// Expression field, or finding a computed join field, turns it off.
        /// </summary>
        public bool SendSummaryQueries { get; set; }
        /// <summary>
        /// When true, filters are chosen by parameter name, aliases are cut from the pass-through
        /// field names, and AddField and AddWhereCondition skip the join check.
        /// </summary>
        public bool Passthrough { get; set; }
        //Dictionary of database sql statements that are created from ToNativeSQLStatement()
        private Dictionary<Table, SQLStatement> _sqlstatements { get; set; }

        /// <summary>
        /// Starts with empty lists, no custom joins, no default table and every flag false;
        /// Passthrough, DistinctType and HasVirtualTable keep their type defaults.
        /// </summary>
        public SQLStatementBuilder(IDataDictionary datadictionary, ConfigurationManager.HowToFilterUnfavoredTable filterbehavior)
        {
            _datadictionary = datadictionary;
            _filterbehavior = filterbehavior;

            FieldList = new List<Field>();
            GroupingCalculatedFields = new List<GroupingCalculatedField>();
            OrderList = new Dictionary<Field, OrderType>();
            AggregateList = new Dictionary<Field, AggregateFunctionType>();
            GroupList = new List<Field>();
            CustomJoins = null;
            OriginalWhereCondition = new ReadOnlyCollection<IFilterCondition>(new List<IFilterCondition>());
            IsPercent = false;
            TopInt = 0;
            NonNativeGrouping = false;
            NonNativeOrdering = false;
            SendSummaryQueries = false;
            CalcFieldsInJoin = false;
            FilterOnCalculatedField = false;
            FilterOnMissingTable = false;
            DefaultTable = null;
            QueryPerformsJoins = false;
        }

        /// <summary>
        /// Adds the field with its aggregate, then checks that all tables in use can still be
        /// joined; if not, the field is taken out again and false is returned. A field already in
        /// the list is not re-added but the join check still runs.
        /// </summary>
        public bool AddField(Field field, AggregateFunctionType aggregate)
        {
            if (field == null)
                throw new ArgumentNullException("field", "Field cannot be null");

            if (!FieldList.Contains(field))
            {
                FieldList.Add(field);
                AggregateList.Add(field, aggregate);
                // Embedded Expression fields are added recursively with no aggregate; the
                // FieldList.Contains guard stops the recursion when a field is reached a second
                // time.
                foreach (Field embeddedfield in field.FieldList.Where(x => x.ExpressionType() == ExpressionTypes.Expression))
                {
                    AddField(embeddedfield, AggregateFunctionType.NONE);
                }

                // Expression fields are evaluated after retrieval, so database-side aggregation is
                // switched off.
                if (field.ExpressionType() == ExpressionTypes.Expression)
                    SendSummaryQueries = false;

                if(DefaultTable == null)
                {
                    DefaultTable = field.Table;
                }
            }

            // This builder is used only for the boolean from AddTables, which reports whether the
            // current table set can be joined.
            FromClauseBuilder fcb = new FromClauseBuilder(true, _datadictionary, _filterbehavior);

            // a pass-through statement brings its own FROM clause: its table is in no join of the data dictionary
            if(!Passthrough && !fcb.AddTables(GetNativeTableList()))
            {
                FieldList.Remove(field);
                AggregateList.Remove(field);
                AliasList.Remove(field);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Adds the grouping field's parts to FieldList without an aggregate entry or duplicate
        /// check, then runs the same join check as AddField; on failure one occurrence of each part
        /// is removed. Unlike AddField there is no pass-through exemption.
        /// </summary>
        public bool AddGroupingCalculatedField(GroupingCalculatedField field)
        {
            if (field == null)
                throw new ArgumentNullException("field", "Field cannot be null");

            if (!GroupingCalculatedFields.Contains(field))
            {
                foreach(var f in field.GroupingFields)
                {
                    FieldList.Add(f);
                    if (DefaultTable == null)
                    {
                        DefaultTable = f.Table;
                    }
                }
                GroupingCalculatedFields.Add(field);
            }

            FromClauseBuilder fcb = new FromClauseBuilder(true, _datadictionary, _filterbehavior);

            if(!fcb.AddTables(GetNativeTableList()))
            {
                foreach (var f in field.GroupingFields)
                {
                    FieldList.Remove(f);
                }
                GroupingCalculatedFields.Remove(field);
                AliasList.Remove(field);
                return false;
            }



            return true;
        }

        /// <summary>
        /// Ignored when the field is not in FieldList or is already ordered, so fields must be
        /// added before they are ordered.
        /// </summary>
        public void AddOrderByField(Field field, OrderType order)
        {
            if (FieldList.Contains(field) && !OrderList.ContainsKey(field))
            {
                if (field.ExpressionType() == ExpressionTypes.Expression)
                    NonNativeOrdering = true;

                OrderList.Add(field, order);
            }
        }

        /// <summary>
        /// Stores the list reference; it is used by the builders that produce FROM clauses and join
        /// lists, not by the join checks in the Add methods.
        /// </summary>
        public void AddCustomJoins(List<ICustomJoin> customjoins)
        {
            CustomJoins = customjoins;
        }

        /// <summary>
        /// Ignored unless the field is already in FieldList; there is no duplicate check here,
        /// unlike AddOrderByField.
        /// </summary>
        public void AddGroupByField(Field field)
        {
            if (FieldList.Contains(field))
            {
                if (field.ExpressionType() == ExpressionTypes.Expression)
                    NonNativeGrouping = true;

                GroupList.Add(field);
            }
        }

        /// <summary>
        /// First pass sets the filter flags and may add filter fields to the select; then the kept
        /// conditions are stored and the join check is run over selected and filter tables
        /// together. Returns false when those tables cannot be joined, except in pass-through mode.
        /// </summary>
        public bool AddWhereCondition(IFilterConditions filterconditions)
        {
            foreach (IFilterCondition filtercondition in filterconditions)
            {
                if (!filtercondition.Ignore)
                {
                    // A value that is itself an Expression field also means the condition has to
                    // be evaluated after retrieval.
                    bool hascalcedvalue = filtercondition.Values.Any(v => IsFilterValueCalculatedField(v, filtercondition.Type));
                    if (filtercondition.Field.ExpressionType() == ExpressionTypes.Expression || hascalcedvalue)
                    {
                        FilterOnCalculatedField = true;
                        AddField(filtercondition.Field, AggregateFunctionType.NONE);
                    }
                    if (!FieldList.Select(x => x.Table).Contains(filtercondition.Field.Table))
                    {
                        FilterOnMissingTable = true;
                        // SplittingQuery is evaluated with the flags as they stand at this point,
                        // including FilterOnCalculatedField set earlier in this loop.
                        if (SplittingQuery())
                        {
                            AddField(filtercondition.Field, AggregateFunctionType.NONE);
                        }
                    }
                }
            }
            // Drops ignored conditions and one-of conditions with no values; later reads of the
            // filters all go through this collection.
            OriginalWhereCondition = new ReadOnlyCollection<IFilterCondition>(filterconditions.Clone().Where(x => !x.Ignore && !IsEmptyOneOf(x)).ToList());

            FromClauseBuilder fcb = new FromClauseBuilder(true, _datadictionary, _filterbehavior);

            var nativetables = GetNativeTableList().ToList();
            // Tables used only by filters are included in the join check even if no selected field
            // comes from them.
            var filterTables = OriginalWhereCondition.Select(x => x.Field.Table).Distinct().ToList();

            if (!Passthrough && !fcb.AddTables(nativetables.Concat(filterTables).ToList()))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// True only for a one-of operator with zero values.
        /// </summary>
        private bool IsEmptyOneOf(IFilterCondition x)
        {
            if(x.Operator is OperatorOneOf && x.Values.Count == 0)
                return true;
            return false;
        }

        /// <summary>
        /// TopInt of zero or less leaves the query without TOP.
        /// </summary>
        public void AddTopClause(bool ispercent, int topint)
        {
            IsPercent = ispercent;
            TopInt = topint;
        }

        /// <summary>
        /// Lets a caller supply the native statements; each gets ResolveDataDictionaryObjects
        /// switched on. In non-split mode the whole dictionary is returned as given; when
        /// splitting, an entry replaces the generated statement for its table.
        /// </summary>
        public void SetNativeSQLStatements(Dictionary<Table, SQLStatement> sqlstatements)
        {
            _sqlstatements = sqlstatements;
            foreach (var kvp in sqlstatements)
            {
                kvp.Value.OutputOptions.ResolveDataDictionaryObjects = true;
            }
        }

        /// <summary>
        /// Returns null when no field can be read natively. Without splitting, one statement covers
        /// the whole query, keyed by DefaultTable; when splitting, one statement per distinct table
        /// of the native field list, which then includes join key fields and db-parseable filter
        /// fields.
        /// </summary>
        public Dictionary<Table, SQLStatement> ToNativeSQLStatement()
        {
            if (GetNativeFieldList().Count == 0)
                return null;

            Dictionary<Table, SQLStatement> sqlstatements = new Dictionary<Table, SQLStatement>();

            //We are not splitting the query, like select a.a, a.b, a.c, then just build one sql statement
            if (!SplittingQuery())
            {
                //First, see if the user provided the sql statement they would like to use
                if (_sqlstatements != null)
                {
                    return _sqlstatements;
                }

                SQLStatement s = CreateNativeSQLStatement(null);
                s.NeedDatabasePrefix = CheckNeedDatabasePrefix();

                if (s != null)
                {
                    sqlstatements.Add(DefaultTable, s);
                }
            }
            //Splitting the query
            else
            {
                //Create a sql statement for each table
                foreach (Table t in GetNativeFieldList().Select(x => x.Table).Distinct())
                {
                    SQLStatement s = CreateNativeSQLStatement(t);

                    //First, see if the user provided the sql statement they would like to use, and use it for this table
                    if (_sqlstatements != null && _sqlstatements.ContainsKey(t))
                        s = _sqlstatements[t];

                    if (s != null)
                    {
                        // The database prefix flag is recomputed and overwrites the value of
                        // supplied statements too.
                        s.NeedDatabasePrefix = CheckNeedDatabasePrefix();
                        sqlstatements.Add(t, s);
                    }
                }
            }
            
            return sqlstatements;
        }

        /// <summary>
        /// Builds the statement that joins the per-table results: select star, FROM with joins,
        /// WHERE with the join filters. A statement supplied through SetJoinSQLStatement is
        /// returned without these output options or the visitor being applied.
        /// </summary>
        public SQLStatement ToJoinSQLStatement()
        {
            if(_joinstatement != null)
            {
                return _joinstatement;
            }

            if (GetNativeFieldList().Count == 0)
                return null;


            SQLStatement joinsql = CreateJoinSQLStatement();
            joinsql.OutputOptions.UseDatabasePrefix = false;
            joinsql.OutputOptions.UseSchemaPrefix = false;
            // Field references become aliases, matching the column names the native SELECT lists
            // give to aliased fields.
            joinsql.OutputOptions.ReplaceFieldReferenceWithAlias = true;
            joinsql.OutputOptions.AliasList = AliasList;

            // The visitor runs after the options are set, so it sees the same alias list.
            ForceLeftJoinsSQLStatementVisitor v = new ForceLeftJoinsSQLStatementVisitor(joinsql.OutputOptions);
            v.Visit(joinsql);

            return joinsql;
        }

        public void SetJoinSQLStatement(SQLStatement joinstatement)
        {
            _joinstatement = joinstatement;
        }

        /// <summary>
        /// Only tables of selected fields are used, not filter tables; ToFromClause is called so
        /// that JoinsInvolved gets filled.
        /// </summary>
        public List<Join> GetJoins()
        {
            FromClauseBuilder fcb = new FromClauseBuilder(true, _datadictionary, _filterbehavior) { CustomJoins = CustomJoins };

            var tablesinvolved = FieldList.Select(x => x.Table).Distinct();
            fcb.AddTables(tablesinvolved.ToList());

            fcb.ToFromClause();

            return fcb.JoinsInvolved;
        }


        /// <summary>
        /// Unlike GetJoins, the table set here includes filter tables and tables referenced by
        /// expression fields.
        /// </summary>
        public List<Field> GetFieldsInvolvedInJoin()
        {
            FromClauseBuilder fcb = new FromClauseBuilder(true, _datadictionary, _filterbehavior) { CustomJoins = CustomJoins };

            fcb.AddTables(GetNativeTableList());
            return fcb.ToInvolvedFieldList();
        }


        /// <summary>
        /// Renders every kept filter as one DataTable filter expression, or an empty string when
        /// there are none. Clearing the first connection keeps the predicate from starting with AND
        /// or OR; this changes the shared condition object. Values are collected in condition order
        /// and value order, matching the order in which the generator consumes them from the queue;
        /// contains-values are wrapped in percent signs.
        /// </summary>
        public string ConvertAllFiltersToDataTableSyntax()
        {
            List<IFilterCondition> allfilters = OriginalWhereCondition.ToList();
            if (allfilters == null || allfilters.Count == 0)
                return string.Empty;
            allfilters[0].Connection = null;

            IPredicate pred = allfilters.ToPredicate();
            List<object> values = new List<object>();
            foreach (FilterCondition filter in allfilters.Cast<FilterCondition>())
            {
                foreach (var value in filter.Values)
                {
                    if (filter.Operator is OperatorContains)
                        values.Add("%" + value.EvaluatedValue + "%");
                    else
                        values.Add(value.EvaluatedValue);
                }
            }
            return ConvertPredicateToDataTableSyntax(pred, values);
        }

        /// <summary>
        /// Renders only the filters that neither the whole-query native filter list nor the join
        /// filter list takes, such as conditions on calculated fields; empty string when none
        /// remain.
        /// </summary>
        public string ConvertRemainingFiltersToDataTableSyntax()
        {
            var nativeconditions = CreateNativeFilterList(null);
            var joinconditions = CreateJoinFilterList();

            List<IFilterCondition> filters = OriginalWhereCondition.Where(x => !nativeconditions.Contains(x) && !joinconditions.Contains(x)).ToList();
            if (filters == null || filters.Count == 0)
                return string.Empty;
            filters[0].Connection = null;

            IPredicate pred = filters.ToPredicate();
            List<object> values = new List<object>();
            foreach (FilterCondition filter in filters.Cast<FilterCondition>())
            {
                if (filter.Operator is OperatorContains)
                {
                    foreach (var value in filter.Values)
                        values.Add("%" + value.EvaluatedValue + "%");
                }
                else
                {
                    foreach (var value in filter.Values)
                        values.Add(value.EvaluatedValue);
                }
                
            }
            return ConvertPredicateToDataTableSyntax(pred, values);
        }

        /// <summary>
        /// Options produce bracket-delimited aliases without database, schema or table prefixes and
        /// dates in the Access format that DataTable filters accept. The alias visitor runs first
        /// so the generator sees aliases; each variable reference is replaced by the next queued
        /// value, so the value list must be in the same order as the references.
        /// </summary>
        public string ConvertPredicateToDataTableSyntax(IPredicate pred, List<object> values)
        {
            SQLOutputOptions options = new SQLOutputOptions()
            {
                AliasList = AliasList,
                ReplaceFieldReferenceWithAlias = true,
                DateTimeOutputFormat = DateTimeFormat.MSACCESS,
                DefaultDelimiters = "[]",
                ForceDelimiters = true,
                UseDatabasePrefix = false,
                UseSchemaPrefix = false,
                UseTablePrefix = false,
                ReplaceVariableReferenceWithValue = true,
                VariableReferenceValues = new Queue<object>()
            };

            foreach (var value in values)
            {
                options.VariableReferenceValues.Enqueue(value);
            }

            HandleAliasesSQLStatementVisitor aliasVisitor = new HandleAliasesSQLStatementVisitor(options);
            pred.Accept(aliasVisitor);

            GenerateSQLStatementVisitor sqlVisitor = new GenerateSQLStatementVisitor(options);
            pred.Accept(sqlVisitor);
            
            return sqlVisitor.SQLText.ToString();
        }

        /// <summary>
        /// Builds a DataTable Sort string from aliases and the OrderType names, e.g. two entries
        /// give "Name ASC,Total DESC" when the aliases are Name and Total and the enum names are
        /// ASC and DESC; the trailing comma is removed. Every ordered field is in FieldList, so it
        /// has an alias.
        /// </summary>
        public string GetDataTableSortString()
        {
            if (OrderList.Count == 0)
                return string.Empty;

            StringBuilder sb = new StringBuilder();
            foreach(var kvp in OrderList)
            {
                sb.Append(AliasList[kvp.Key] + " " + kvp.Value.ToString() + ",");
            }
            sb.Remove(sb.Length - 1, 1);

            return sb.ToString();
        }

        /// <summary>
        /// Any one of five conditions splits the query; because building the field and table lists
        /// can set CalcFieldsInJoin and HasVirtualTable, the answer can change after those lists
        /// are built.
        /// </summary>
        public bool SplittingQuery()
        {
            return CalcFieldsInJoin || FilterOnCalculatedField || QueryHasMultipleDatabases() || HasVirtualTable || QueryPerformsJoins;
        }

        /// <summary>
        /// Counts databases from selected fields and filters; a database sharing another's
        /// connection counts only when the database it shares with is absent. Example: A with its
        /// own connection plus B sharing A gives 1, so false; A plus C with its own connection
        /// gives 2, so true.
        /// </summary>
        public bool QueryHasMultipleDatabases()
        {
            var databases = FieldList.Select(x => x.Table.Database).Distinct();
            var filterdatabases = OriginalWhereCondition?.Select(x => x.Field.Table.Database).Distinct();

            if (filterdatabases != null)
                databases = databases.Concat(filterdatabases);
            int databasecount = 0;
            foreach (var v in databases.Distinct())
            {
                if (v.ConnectionType != ConnectionTypes.ShareConnection)
                {
                    databasecount++;
                }
                else if (!databases.Contains(v.DatabaseSharingConnection))
                {
                    databasecount++;
                }
            }

            if (databasecount > 1)
                return true;

            return false;
        }

        /// <summary>
        /// Gives the field an alias once, then recurses into its sub-fields, skipping a self
        /// reference. A name that clashes, case-insensitively, with an existing alias, contains a
        /// space or contains the database's begin delimiter becomes ConvertToLegalAlias(name) + "_"
        /// + ConvertToLegalAlias(table name). In pass-through mode the alias is the first non-empty
        /// part around PASSTHROUGHFIELD_, e.g. "PASSTHROUGHFIELD_Total" gives "Total".
        /// </summary>
        private void AddAlias(Field field, Dictionary<Field, String> aliases)
        {
            if (!aliases.ContainsKey(field))
            {
                // Clashes are checked against alias values, not field names, so the first of two
                // same-named fields keeps the plain name.
                bool isacopy = aliases.Select(x => x.Value.ToUpper()).Contains(field.FieldName.ToUpper());
                bool hasspace = field.FieldName.Contains(' ');
                bool hasinvalidcharacter = field.FieldName.Contains(field.Table.Database.BeginDelimiter);
                if (isacopy || hasspace || hasinvalidcharacter)
                {
 
                    aliases.Add(field, field.FieldName.ConvertToLegalAlias() + "_" + field.Table.Name.ConvertToLegalAlias());
                }
                else if(Passthrough)
                {
                    var fieldNameParts = field.FieldName.Split(new string[] { "PASSTHROUGHFIELD_" }, StringSplitOptions.RemoveEmptyEntries);
                    aliases.Add(field, fieldNameParts[0]);
                }
                else
                {
                    aliases.Add(field, field.FieldName);
                }
            }
            // Runs even when the field already had an alias, so sub-fields of a field reached
            // twice are still covered.
            foreach(Field containedfield in field.FieldList.Where(x => x != field))
            {
                AddAlias(containedfield, aliases);
            }
        }

        /// <summary>
        /// Collects the fields that can be read from the database: regular and database-expression
        /// fields, the leaf fields inside every field, join key fields, and, when splitting,
        /// db-parseable filter fields. A computed join key adds its leaves, switches off summary
        /// queries and sets CalcFieldsInJoin, which then makes SplittingQuery true for the filter
        /// step below.
        /// </summary>
        private List<Field> GetNativeFieldList()
        {
            List<Field> fields = new List<Field>();
            foreach (Field f in FieldList)
            {
                if (f.ExpressionType() == ExpressionTypes.Regular || f.ExpressionType() == ExpressionTypes.DatabaseExpression)
                {
                    fields.AddIfNew(f);
                }
                AddInvolvedFieldsToList(fields, f);
            }


            FromClauseBuilder fcb = new FromClauseBuilder(true, _datadictionary, _filterbehavior);
            fcb.AddTables(GetNativeTableList());

            foreach (Field f in fcb.ToInvolvedFieldList())
            {
                if (f.ExpressionType() == ExpressionTypes.Regular || f.ExpressionType() == ExpressionTypes.DatabaseExpression)
                {
                    fields.AddIfNew(f);
                }
                else
                {
                    AddInvolvedFieldsToList(fields, f);
                    SendSummaryQueries = false;
                    //We have to perform the join here because we need to evaluate the fields (and rely on the given result)
                    CalcFieldsInJoin = true;
                }
            }

            //If splitting the query, add the fields in the where conditions that are dbe parseable, if not on the list already
            if (SplittingQuery() && OriginalWhereCondition != null)
            {
                foreach (FilterCondition filter in OriginalWhereCondition.Cast<FilterCondition>())
                {
                    if (filter.Field.ExpressionType() == ExpressionTypes.Regular || filter.Field.ExpressionType() == ExpressionTypes.DatabaseExpression)
                    {
                        fields.AddIfNew(filter.Field);
                    }
                    AddInvolvedFieldsToList(fields, filter.Field);
                }
            }

            return fields;
        }

        /// <summary>
        /// True when selected and filter fields span more than one database; with one database only
        /// when it shares another's connection. No databases gives false.
        /// </summary>
        private bool CheckNeedDatabasePrefix()
        {
            var databases = FieldList.Select(x => x.Table.Database).Distinct().ToList();
            var filterdatabases = OriginalWhereCondition?.Select(x => x.Field.Table.Database).Distinct();
            if (filterdatabases != null)
                databases = databases.Concat(filterdatabases).ToList();
            if(databases.Distinct().Count() <= 1)
            {
                return databases.Any(x => x.ConnectionType == ConnectionTypes.ShareConnection);
            }

            return true;
        }

        /// <summary>
        /// Flattens a field into its leaf fields: a sub-field with its own sub-fields is not added,
        /// only its leaves; GroupingCalculatedField sub-fields are skipped with all they contain.
        /// </summary>
        private void AddInvolvedFieldsToList(List<Field> fields, Field field)
        {
            foreach (Field f in field.FieldList.Where(x => x != field))
            {
                if (!(f is GroupingCalculatedField))
                {
                    if (f.FieldList.Count > 0)
                    {
                        AddInvolvedFieldsToList(fields, f);
                    }
                    else if (!fields.Contains(f))
                    {
                        fields.Add(f);
                    }
                }
            }
        }

        /// <summary>
        /// Tables of selected and filter fields; an Expression field contributes the tables of its
        /// direct sub-fields, and a database expression contributes its own table plus those of its
        /// sub-fields. Any virtual table found sets HasVirtualTable.
        /// </summary>
        private List<Table> GetNativeTableList()
        {
            List<Table> tables = new List<Table>();

            var filterfields = OriginalWhereCondition?.Select(x => x.Field);
            var givenfields = FieldList.Select(x => x);
            if (filterfields != null)
                givenfields = FieldList.Concat(filterfields).Distinct();

            foreach (Field f in givenfields)
            {
                if (f.ExpressionType() == ExpressionTypes.Regular || f.ExpressionType() == ExpressionTypes.DatabaseExpression)
                {
                    tables.AddIfNew(f.Table);
                    HasVirtualTable = f.Table.Virtual || HasVirtualTable;
                    if(f.ExpressionType() == ExpressionTypes.DatabaseExpression)
                    {
                        foreach(Field field in f.FieldList)
                        {
                            tables.AddIfNew(field.Table);
                            HasVirtualTable = field.Table.Virtual || HasVirtualTable;
                        }
                    }
                }
                // need to put at least one in list as reference for expression
                else
                {
                    foreach (Field ef in f.FieldList)
                    {
                        tables.AddIfNew(ef.Table);
                        HasVirtualTable = ef.Table.Virtual || HasVirtualTable;
                    }
                }
                    
            }
            return tables;
        }

        /// <summary>
        /// A null table builds the whole-query statement; a table builds the statement for that
        /// table alone. The filter list is built once and shared between FROM and WHERE.
        /// </summary>
        private SQLStatement CreateNativeSQLStatement(Table table)
        {
            SQLStatement sql = new SQLStatement(_datadictionary);
            CreateNativeSelect(sql, table);

            List<IFilterCondition> filterlist = CreateNativeFilterList(table);

            CreateNativeFrom(sql, table, filterlist);
            CreateNativeWhere(sql, table, filterlist);
            CreateNativeOrderBy(sql, table);
            CreateNativeGroupBy(sql, table);
            
            return sql;
        }

        private SQLStatement CreateJoinSQLStatement()
        {
            SQLStatement sql = new SQLStatement(_datadictionary);
            CreateJoinSelect(sql);
            CreateJoinFrom(sql);
            CreateJoinWhere(sql);
            return sql;
        }

        /// <summary>
        /// Per field, in this order: an aggregate when one is set and summary queries are on; a
        /// database expression with non-blank text, which also switches on data dictionary
        /// resolution; a bare column when the alias equals the field name; otherwise an aliased
        /// expression.
        /// </summary>
        private void CreateNativeSelect(SQLStatement sql, Table table)
        {
            QueryExpression queryexp = new QueryExpression() { Select = new SelectClause() };

            List<Field> fieldList = null;

            if (table == null)
                fieldList = GetNativeFieldList();
            else
                fieldList = GetNativeFieldList().Where(x => x.Table == table).ToList();

            foreach (Field f in fieldList)
            {
                AggregateFunctionType agg = AggregateFunctionType.NONE;

                if (AggregateList.TryGetValue(f, out agg) && agg != AggregateFunctionType.NONE && SendSummaryQueries == true)
                    queryexp.Select.SelectList.Add(f.ToAggregateExpression(agg, AliasList[f]));
                else if (f.ExpressionType() == ExpressionTypes.DatabaseExpression && !String.IsNullOrWhiteSpace(f.ToCalculatedField().Expression))
                {
                    sql.OutputOptions.ResolveDataDictionaryObjects = true;
                    queryexp.Select.SelectList.Add(f.ToAliasedExpression(AliasList[f]));
                }
                else if(f.FieldName == AliasList[f])
                    queryexp.Select.SelectList.Add(f.ToDbObject());
                else
                    queryexp.Select.SelectList.Add(f.ToAliasedExpression(AliasList[f]));
            }

            // TOP goes only into the whole-query statement and only when ordering is native too;
            // e.g. TopInt 10 with IsPercent false gives a TOP clause with "10".
            if (TopInt > 0 && !NonNativeOrdering && table == null)
            {
                queryexp.Select.Top = new TopClause()
                {
                    IsPercent = IsPercent,
                    TopInteger = TopInt.ToString(),
                };
            }

            // DISTINCT is likewise limited to the whole-query statement.
            if ((DistinctType == AddDistinctType.Always ||
                (DistinctType == AddDistinctType.WhenFilterOnNonQueryTable && FilterOnMissingTable)) && table == null)
            {
                queryexp.Select.SelectModifier = SelectModifierType.DISTINCT;
            }
            sql.QueryExpressions.Add(queryexp);
        }

        /// <summary>
        /// The join statement selects every column of the joined per-table results.
        /// </summary>
        private static void CreateJoinSelect(SQLStatement sql)
        {
            QueryExpression queryexp = new QueryExpression() { Select = new SelectClause() };

            queryexp.Select.SelectList.Add(new ConstantExpression("*"));

            sql.QueryExpressions.Add(queryexp);
        }

        /// <summary>
        /// The builder also gets the statement and the filters; a per-table statement receives only
        /// that table and its own filters.
        /// </summary>
        private void CreateNativeFrom(SQLStatement sql, Table table, List<IFilterCondition> filters)
        {
            FromClauseBuilder fcb = new FromClauseBuilder(true, _datadictionary, _filterbehavior, sql) { CustomJoins = CustomJoins };
            if (table == null)
            {
                fcb.WhereCondition = filters;
                fcb.AddTables(GetNativeTableList());
            }
            else
            {
                fcb.WhereCondition = filters.Where(x => x.Field.Table == table).ToList();
                List<Table> t = new List<Table>();
                t.Add(table);
                fcb.AddTables(t);
            }
            FromClause f = fcb.ToFromClause();
            (sql.QueryExpressions[0] as QueryExpression).From = f;
        }
        /// <summary>
        /// Unlike every other builder here, this one is created with false as its first argument;
        /// its tables come from the native field list.
        /// </summary>
        private void CreateJoinFrom(SQLStatement sql)
        {
            FromClauseBuilder fcb = new FromClauseBuilder(false, _datadictionary, _filterbehavior, sql) { CustomJoins = CustomJoins };
            var tablesinvolved = GetNativeFieldList().Select(x => x.Table).Distinct();
            fcb.AddTables(tablesinvolved.ToList());

            FromClause f = fcb.ToFromClause();
            (sql.QueryExpressions[0] as QueryExpression).From = f;
        }


        /// <summary>
        /// Only the whole-query statement gets ORDER BY, and only when no ordered field is an
        /// Expression.
        /// </summary>
        private void CreateNativeOrderBy(SQLStatement sql, Table table)
        {
            if (OrderList.Count == 0 || NonNativeOrdering || table != null)
                return;

            sql.OrderBy = new OrderByClause();
            foreach (Field f in OrderList.Keys)
            {
                // Orders by the field expression, not by its alias.
                OrderExpression oe = new OrderExpression() { Expression = f.ToExpression(), Order = OrderList[f] };
                sql.OrderBy.OrderExpressions.Add(oe);
            }
        }

        /// <summary>
        /// Needs summary queries on as well, because grouping only fits when aggregates are
        /// emitted.
        /// </summary>
        private void CreateNativeGroupBy(SQLStatement sql, Table table)
        {
            if (GroupList.Count == 0 || NonNativeGrouping || !SendSummaryQueries || table != null)
                return;

            GroupByClause gc = new GroupByClause();
            foreach (Field f in GroupList)
            {
                gc.GroupExpressions.Add(f.ToDbObject());
            }

            (sql.QueryExpressions[0] as QueryExpression).GroupBy = gc;
        }

        /// <summary>
        /// Chooses the filters the native statement can apply. Pass-through mode keeps only
        /// pass-through parameters. If any condition is OR-connected to the one before it across
        /// different tables while splitting, or with an Expression on either side, nothing is
        /// filtered natively. Example: A.x = 1 OR B.y = 2 while splitting returns an empty list,
        /// leaving both to later steps.
        /// </summary>
        private List<IFilterCondition> CreateNativeFilterList(Table table)
        {
            List<IFilterCondition> allfilters = new List<IFilterCondition>();

            ReadOnlyCollection<IFilterCondition> tempfilters = OriginalWhereCondition;

            if(tempfilters == null || tempfilters.Count == 0)
                return allfilters;

            Field lastfield = null;

            //Passthrough queries have all filters as parameteres in them, and we dont need to worry about what table they belong in. (WEG-8283)
            if (Passthrough)
            {
                allfilters.AddRange(tempfilters.Where(x => x.Field.Name.Contains("PASSTHROUGHPARAMETER_")));
                return allfilters;
            }

            //Get rid of OR'd conditions with differing tables if we are splitting the query
            foreach (FilterCondition filter in tempfilters.Cast<FilterCondition>())
            {
                // Each condition is compared only with the one just before it.
                if (lastfield != null && filter.Connection != null)
                {
                    bool differentTablesOrd = (filter.Connection is OrConnection) && filter.Field.Table != lastfield.Table && SplittingQuery();
                    bool containsExpressionOrd = (filter.Connection is OrConnection) &&
                        (filter.Field.ExpressionType() == ExpressionTypes.Expression ||
                        lastfield.ExpressionType() == ExpressionTypes.Expression ||
                        filter.Values.Any(v => IsFilterValueCalculatedField(v, filter.Type)));


                    if (differentTablesOrd || containsExpressionOrd)
                    {
                        return allfilters;
                    }
                }
                lastfield = filter.Field;
            }
            if (table == null)
            {
                allfilters.AddRange(tempfilters.Where(x => x.Field.ExpressionType() != ExpressionTypes.Expression && !x.Values.Any(v => IsFilterValueCalculatedField(v, x.Type))));
            }

            else
            {
                allfilters.AddRange(tempfilters.Where(x => x.Field.Table == table && x.Field.ExpressionType() != ExpressionTypes.Expression && !x.Values.Any(v => IsFilterValueCalculatedFieldInTable(v, x.Type, table))));
            }

            // Clearing the first connection keeps the predicate from starting with AND or OR; this
            // changes the shared condition object.
            if (allfilters.Count > 0)
                allfilters[0].Connection = null;
            return allfilters;
        }

        /// <summary>
        /// True only for a field-type value whose field is an Expression; the cast assumes
        /// field-type values hold a Field.
        /// </summary>
        private static bool IsFilterValueCalculatedField(IConditionValue value, ConditionValueTypes type)
        {
            return type == ConditionValueTypes.Field && ((Field)value.Value).ExpressionType() == ExpressionTypes.Expression;
        }

        /// <summary>
        /// As IsFilterValueCalculatedField, but only for an Expression field of the given table.
        /// </summary>
        private static bool IsFilterValueCalculatedFieldInTable(IConditionValue value, ConditionValueTypes type, Table table)
        {
            return type == ConditionValueTypes.Field && ((Field)value.Value).Table == table && ((Field)value.Value).ExpressionType() == ExpressionTypes.Expression;
        }

        /// <summary>
        /// Filters left for the join statement: empty unless splitting, otherwise the
        /// non-Expression conditions not taken natively. An OR involving an Expression between
        /// neighbours leaves the whole list empty.
        /// </summary>
        private List<IFilterCondition> CreateJoinFilterList()
        {
            List<IFilterCondition> allfilters = new List<IFilterCondition>();

            if (!SplittingQuery())
                return allfilters;

            var nativefilterlist = CreateNativeFilterList(null);

            var tempfilters = OriginalWhereCondition.Where(x => !nativefilterlist.Contains(x));
            Field lastfield = null;

            //Get rid of OR'd conditions with differing tables if we are splitting the query
            foreach (FilterCondition filter in tempfilters.Cast<FilterCondition>())
            {
                if (lastfield != null && filter.Connection != null)
                {
                    bool containsExpressionOrOClause = (filter.Connection is OrConnection) &&
                        (filter.Field.ExpressionType() == ExpressionTypes.Expression ||
                        lastfield.ExpressionType() == ExpressionTypes.Expression ||
                        filter.Values.Any(v => IsFilterValueCalculatedField(v, filter.Type)));


                    if (containsExpressionOrOClause)
                    {
                        return allfilters;
                    }
                }
                lastfield = filter.Field;
            }

            allfilters.AddRange(tempfilters.Where(x => x.Field.ExpressionType() != ExpressionTypes.Expression && !x.Values.Any(v => IsFilterValueCalculatedField(v, x.Type))));
            // The first kept condition loses its connection and takes the opening parentheses of
            // the first remaining condition, even when that one was not kept.
            if (allfilters.Count > 0 && allfilters[0].Connection != null)
            {
                allfilters[0].Connection = null;
                allfilters[0].OpenParentheses = tempfilters.First().OpenParentheses;
            }

            return allfilters;
        }

        /// <summary>
        /// WHERE is the filter predicate plus the subtable filter of each table derived from an
        /// original table. For the whole query the subtable filters are added only when exactly one
        /// native table is involved. Each is parsed and ANDed; e.g. predicate P and one filter F
        /// give P AND (F).
        /// </summary>
        private void CreateNativeWhere(SQLStatement sql, Table table, List<IFilterCondition> filterlist)
        {
            WhereClause wc = new WhereClause() { Predicate = filterlist.ToPredicate() };

            IEnumerable<Table> tables = null;
            if (table == null)
            {
                tables = GetNativeTableList().Where(x => x.OriginalTable != null && !String.IsNullOrWhiteSpace(x.SubtableFilter));
            }
            else
            {
                tables = GetNativeTableList().Where(x => x.OriginalTable != null && x == table && !String.IsNullOrWhiteSpace(x.SubtableFilter));
            }
            if (tables.Any())
            {
                if(table != null || GetNativeTableList().Count == 1)
                {
                    CompoundPredicate extrafilters = new CompoundPredicate();
                    LogicalOperatorType op = null;
                    foreach (var t in tables)
                    {
                        IPredicate extrafilter = SQLStatement.ParsePredicate(t.SubtableFilter);
                        extrafilter.LogicalOperator = op;
                        extrafilters.Predicates.Add(extrafilter);
                        op = LogicalOperatorType.AND;
                    }
                    if (wc.Predicate == null)
                    {
                        wc.Predicate = extrafilters;
                    }
                    else
                    {
                        CompoundPredicate cp = new CompoundPredicate();
                        cp.Predicates.Add(wc.Predicate);
                        extrafilters.LogicalOperator = LogicalOperatorType.AND;
                        cp.Predicates.Add(extrafilters);
                        wc.Predicate = cp;
                    }
                }
            }

            if (wc.Predicate != null)
            {
                (sql.QueryExpressions[0] as QueryExpression).Where = wc;
            }
        }
        /// <summary>
        /// No WHERE clause when there are no join filters.
        /// </summary>
        private void CreateJoinWhere(SQLStatement sql)
        {
            WhereClause wc = new WhereClause();

            List<IFilterCondition> joinconditions = CreateJoinFilterList();
            wc.Predicate = joinconditions.ToPredicate();
            if (wc.Predicate != null)
            {
                (sql.QueryExpressions[0] as QueryExpression).Where = wc;
            }
        }

        /// <summary>
        /// Builds SELECT returnfield FROM targettable INNER JOIN (SELECT aggfunction(aggfield) AS
        /// aggfieldname FROM targettable WHERE lookups) aggtable ON lookups AND aggfield =
        /// aggtable.aggfieldname. Lookup values match lookin fields by index, so there must be at
        /// least as many values as fields. Example: MAX of a date with one lookup returns
        /// returnfield from the rows holding the latest date among the matching rows.
        /// </summary>
        public static SQLStatement CreateAggregateLookupSQLStatement(IDataDictionary dictionary, string returnfield, string targettable, string aggfunctionname, string aggfieldname, List<string> lookinfields, List<string> lookupvalues)
        {
            SQLStatement sql = new SQLStatement(dictionary);

            Field f = dictionary.Fields[targettable + "." + returnfield];
            Table t = dictionary.Tables[targettable];

            Field aggfield = dictionary.Fields[targettable + "." + aggfieldname];

            Identifier aggtablealias = new Identifier("aggtable", false);

            CompoundPredicate innerpredicates = new CompoundPredicate();
            //Add the where conditions in the inner statement, grouping by left over searched fields
            for ( int i = 0; i < lookinfields.Count; i++)
            {
                Field lookinfield = dictionary.Fields[targettable + "." + lookinfields[i]];
                string lookupvalue = lookupvalues[i];

                ConstantExpression cv = new ConstantExpression(lookupvalue);

                // A value containing a percent sign becomes LIKE; any other value becomes
                // equality.
                if (lookupvalue.Contains('%'))
                {
                    LikePredicate lp = new LikePredicate(lookinfield.ToDbObject(), false, cv, null);
                    if (innerpredicates.Predicates.Count > 0)
                    {
                        lp.LogicalOperator = LogicalOperatorType.AND;
                    }
                    innerpredicates.Predicates.Add(lp);
                }
                else
                {
                    ComparisonPredicate cp = new ComparisonPredicate(lookinfield.ToDbObject(), null, ComparisonOperatorType.EQUAL, cv, null);
                    if (innerpredicates.Predicates.Count > 0)
                    {
                        cp.LogicalOperator = LogicalOperatorType.AND;
                    }
                    innerpredicates.Predicates.Add(cp);
                }
            }

            //The inner query statement
            QueryExpression sqlaggexp = new QueryExpression() { Select = new SelectClause() };
            AliasedExpression aggexp = new AliasedExpression(new GenericFunction() { FunctionName = aggfunctionname, Arguments =
            {aggfield.ToDbObject()}}, new Identifier(aggfieldname, false));
            sqlaggexp.Select.SelectList.Add(aggexp);
            sqlaggexp.From = new FromClause();
            sqlaggexp.From.TableSources.Add(t.ToTableSource());
            sqlaggexp.Where = new WhereClause(innerpredicates);

            //Inner query "from" table source
            var aggtable = new AliasedExpression(new SQLStatement(dictionary) { QueryExpressions = { sqlaggexp } }, aggtablealias);

            //Outer query
            QueryExpression outerquery = new QueryExpression() { Select = new SelectClause() };
            outerquery.Select.SelectList.Add(f.ToDbObject());
            outerquery.From = new FromClause();
            outerquery.From.TableSources.Add(t.ToTableSource());
            TableSource aggtablejoin = new TableSource() { Join = JoinType.INNER, TableExpression = aggtable };
            CompoundPredicate outerpreds = new CompoundPredicate();
            //add the same filters from the inner statement to the outer statement
            outerpreds.Predicates.Add(innerpredicates);
            // References the aggregated column through the derived table alias aggtable.
            DbObject aggfquery = new DbObject(null, null, new Identifier("aggtable", false), new Identifier(aggfieldname, false));
            ComparisonPredicate aggfieldjoin = new ComparisonPredicate(aggfield.ToDbObject(), null, ComparisonOperatorType.EQUAL, aggfquery, null) { LogicalOperator = LogicalOperatorType.AND };
            outerpreds.Predicates.Add(aggfieldjoin);
            aggtablejoin.JoinCondition = outerpreds;
            outerquery.From.TableSources.Add(aggtablejoin);

            sql.QueryExpressions.Add(outerquery);
            return sql;
        }
    }
}

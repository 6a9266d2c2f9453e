using System.Collections.Generic;
using Antlr.Runtime;

using DrasaLio.DataDictionary;

#nullable enable
namespace DrasaLio.SQLServices
{
    public class SQLOutputOptions
    {
        private const string _defaultdelimiters = "\"\"";
        public DateTimeFormat DateTimeOutputFormat { get; set; }
        public bool ForceDelimiters { get; set; }
        public string DefaultDelimiters { get; set; }
        public bool JoinsInWhereClause { get; set; }
        public bool UseLimitKeyword { get; set; }
        public bool UseOracleOuterJoins { get; set; }
        public bool UseSchemaPrefix { get; set; }
        public bool UseDatabasePrefix { get; set; }
        public bool UseTablePrefix { get; set; }
        public bool UseWithNolock { get; set; }
        public bool ReplaceFieldReferenceWithAlias { get; set; }
        public bool ReplaceVariableReferenceWithValue { get; set; }
        public Queue<object?>? VariableReferenceValues { get; set; }
        public Dictionary<Field, string>? AliasList { get; set; }
        public Dictionary<string, string>? DbAliasList { get; set; }
        public List<Parameter>? ExpressionParameters { get; set; }
        public List<object?>? ManualParameters { get; set; }
        public bool ReplaceParameterFunctionWithParameterName { get; set; }
        public bool ReplaceGetConditionValueWithParameterName { get; set; }
        public bool SupportTenants { get; set; }
        public string? TenantField { get; set; }
        public List<object?>? TenantValues { get; set; }
        public bool EmbedLikeWildcard { get; set; }
        public bool ResolveDataDictionaryObjects { get; set; }
        public bool UseStrConcatOperator { get; set; }
        public bool UseNamedParameters { get; set; }

        public SQLOutputOptions()
        {
            DateTimeOutputFormat = DateTimeFormat.ISO8601;
            ForceDelimiters = false;
            DefaultDelimiters = _defaultdelimiters;
            JoinsInWhereClause = false;
            UseOracleOuterJoins = false;
            UseSchemaPrefix = true;
            UseDatabasePrefix = true;
            UseTablePrefix = true;
            ReplaceFieldReferenceWithAlias = false;
            ReplaceVariableReferenceWithValue = false;
            AliasList = null;
            VariableReferenceValues = null;
            UseLimitKeyword = false;
            ExpressionParameters = new List<Parameter>();
            ReplaceParameterFunctionWithParameterName = false;
            ManualParameters = new List<object?>();
            // Ignore Tenants by default.
            SupportTenants = false;
            TenantField = string.Empty;
            TenantValues = null;
            // Don't embed Like Wildcards by default.
            EmbedLikeWildcard = false;
            ResolveDataDictionaryObjects = false;
            UseStrConcatOperator = false;
            UseNamedParameters = false;
        }
    }

    public class SQLStatement : IQueryExpression, IExpression
    {
        public List<IQueryExpression> QueryExpressions { get; set; }
        public OrderByClause? OrderBy { get; set; }
        public UnionType? UnionOperator { get; set; }
        public OperatorType? UnaryOperator { get; set; }
        public OperatorType? Operator { get; set; }
        public bool Bracketed { get; set; }
        public SQLOutputOptions OutputOptions { get; private set; }

        public List<object?> ParameterValues
        {
            get
            {
                List<object?> paramvalues = new List<object?>();
                if (!string.IsNullOrEmpty(_passthroughstatement))
                {
                    paramvalues.AddRange(this.OutputOptions.ManualParameters!);
                }
                else
                {
                    GetParameterListSQLStatementVisitor paramvalvis = new GetParameterListSQLStatementVisitor(this.OutputOptions, paramvalues);
                    this.Accept(paramvalvis);
                }
                return paramvalues;
            }
        }

        public bool NeedDatabasePrefix { get; set; }

        public IDataDictionary DataDictionary
        {
            get { return this._datadictionary; }
        }

        private IDataDictionary _datadictionary;
        private string _passthroughstatement = string.Empty;

        public SQLStatement(IDataDictionary datadictionary)
        {
            this._datadictionary = datadictionary;
            this.QueryExpressions = new List<IQueryExpression>();
            this.UnionOperator = null;
            this.OutputOptions = new SQLOutputOptions();
            this.NeedDatabasePrefix = false;
        }

        public void Accept(SQLStatementVisitor visitor)
        {
            visitor.Visit(this);
        }

        public override string ToString()
        {
            if (!string.IsNullOrEmpty(_passthroughstatement))
            {
                // Passthrough statement case: the statement is returned as written.
                return _passthroughstatement;
            }
            else
            {
                this.OutputOptions.VariableReferenceValues = new Queue<object?>(this.ParameterValues);

                if (this.OutputOptions.ResolveDataDictionaryObjects)
                {
                    ResolveDbObjectsSQLStatementVisitor dbobjectsvisitor = new ResolveDbObjectsSQLStatementVisitor(this.OutputOptions, this._datadictionary);
                    this.Accept(dbobjectsvisitor);
                }

                HandleAliasesSQLStatementVisitor aliasvisitor = new HandleAliasesSQLStatementVisitor(this.OutputOptions);
                this.Accept(aliasvisitor);

                if (OutputOptions.JoinsInWhereClause)
                {
                    MoveJoinsToWhereSQLStatementVisitor joinsvisitor = new MoveJoinsToWhereSQLStatementVisitor(this.OutputOptions);
                    this.Accept(joinsvisitor);
                }

                if (OutputOptions.SupportTenants && !string.IsNullOrWhiteSpace(OutputOptions.TenantField))
                {
                    ApplyTenantFiltersSQLStatementVisitor tenantsvisitor = new ApplyTenantFiltersSQLStatementVisitor(this.OutputOptions, this._datadictionary);
                    this.Accept(tenantsvisitor);
                }

                HandleDbSpecificsSQLStatementVisitor dbspecificsvisitor = new HandleDbSpecificsSQLStatementVisitor(this.OutputOptions);
                this.Accept(dbspecificsvisitor);

                GenerateSQLStatementVisitor SQLVisitor = new GenerateSQLStatementVisitor(this.OutputOptions);
                this.Accept(SQLVisitor);
                return SQLVisitor.SQLText.ToString();
            }
        }

        public static SQLStatement ParseSQL(string sql, IDataDictionary datadictionary)
        {
            SQSQLGrammarLexer SQLLexer = new SQSQLGrammarLexer(new ANTLRStringStream(sql));
            CommonTokenStream tokenStream = new CommonTokenStream(SQLLexer);

            SQSQLGrammarParser SQLParser = new SQSQLGrammarParser(tokenStream);
            SQLStatement statement = SQLParser.statement(datadictionary);
            statement._datadictionary = datadictionary;

            return statement;
        }

        public static IPredicate ParsePredicate(string predicatestring)
        {
            SQSQLGrammarLexer SQLLexer = new SQSQLGrammarLexer(new ANTLRStringStream(predicatestring));
            CommonTokenStream tokenStream = new CommonTokenStream(SQLLexer);

            SQSQLGrammarParser SQLParser = new SQSQLGrammarParser(tokenStream);
            IPredicate searchcondition = SQLParser.searchCondition();

            return searchcondition;
        }

        public static IExpression ParseExpression(string expressionstring)
        {
            SQExpressionGrammarLexer SQLLexer = new SQExpressionGrammarLexer(new ANTLRStringStream(expressionstring));
            CommonTokenStream tokenStream = new CommonTokenStream(SQLLexer);

            SQExpressionGrammarParser SQLParser = new SQExpressionGrammarParser(tokenStream);
            IExpression expressionobject = SQLParser.sqexpression();

            CreateDbObjectsSQLStatementVisitor dataobjectvis = new CreateDbObjectsSQLStatementVisitor();
            expressionobject.Accept(dataobjectvis);

            return expressionobject;
        }

        public static IExpression ParseDbExpression(string expressionstring)
        {
            SQSQLGrammarLexer SQLLexer = new SQSQLGrammarLexer(new ANTLRStringStream(expressionstring));
            CommonTokenStream tokenStream = new CommonTokenStream(SQLLexer);

            SQSQLGrammarParser SQLParser = new SQSQLGrammarParser(tokenStream);
            IExpression expressionobject = SQLParser.expression();
            return expressionobject;
        }

        /// <summary>
        /// Creates a passthrough statement. This means that rather than the user
        /// parsing the statement into the SQLStatement object, they simply pass the
        /// entire statement on down to the database server to be executed.
        /// </summary>
        /// <param name="sql">The database statement (or statements) to be executed. These
        /// methods are stored a property in the SQLStatement object and should be
        /// written just like they would be written in the database client itself.
        /// For instance, parameters should have the same form as if writing in T-Sql
        /// directly (i.e. they should use the @ symbol leading).</param>
        /// <param name="datadictionary">The datadictionary to be used by the statement.</param>
        /// <returns>A SQLStatement wrapping a raw request using the specified datadictionary.</returns>
        public static SQLStatement CreatePassthroughStatement(string sql, IDataDictionary datadictionary)
        {
            return new SQLStatement(datadictionary) { _passthroughstatement = sql };
        }
    }
}

/*
 * Adds tenant filter predicates to the WHERE clause of each query expression while the statement
 * tree is visited. Each query pushes a fresh compound predicate onto a stack. Each table source
 * visited inside the query looks up its data dictionary table and, if that table has a tenant
 * field, adds an equality or IN predicate on that field to the compound at the top of the stack.
 * When the where clause is visited, these predicates are ANDed onto any condition it already has.
 * The stack keeps the filters of nested queries apart.
 */
using System.Runtime.CompilerServices;

namespace DrasaLio.SQLServices;

public class ApplyTenantFiltersSQLStatementVisitor : SQLStatementVisitor
{
    readonly DrasaLio.DataDictionary.IDataDictionary _datadictionary;
    /// <summary>
    /// The top entry collects the tenant predicates for the query currently being visited; each
    /// query pushes its own entry and pops it when done.
    /// </summary>
    private Stack<CompoundPredicate> PredicateStack { get; set; }
    public ApplyTenantFiltersSQLStatementVisitor(SQLOutputOptions options, DrasaLio.DataDictionary.IDataDictionary datadictionary) 
    { 
        OutputOptions = options;
        PredicateStack = new Stack<CompoundPredicate> { };
        _datadictionary = datadictionary;
    }
    public override void Visit(QueryExpression queryexpression) 
    { 
        // A placeholder where clause ensures the where visit runs even for queries without one, so
        // collected predicates have somewhere to go.
        PredicateStack.Push(new () { });

        if (queryexpression.Where == null)
            queryexpression.Where = new ();
        base.Visit(queryexpression); 

        // If no tenant predicate was added and there was no original condition, the placeholder is
        // removed again so no empty WHERE is emitted.
        if (queryexpression.Where != null && queryexpression.Where.Predicate == null)
            queryexpression.Where = null;

        PredicateStack.Pop();

    }
    public override void Visit(TableSource source)
    {
        DrasaLio.DataDictionary.Table? tbl = null;
        DrasaLio.DataDictionary.Field? fld = null;

        if(source.TableExpression is DbObject)
        {
            tbl = GetTableFromDbObject(source.TableExpression as DbObject, null);
        }
        if (source.TableExpression is AliasedExpression)
        {
            AliasedExpression expr = source.TableExpression as AliasedExpression;
            tbl = GetTableFromDbObject(expr.Expression as DbObject, expr.Alias);
        }

        if (tbl == null) throw new ArgumentOutOfRangeException(nameof(source));

        // SingleOrDefault throws if more than one field of the table contains the tenant field
        // name.
        fld = _datadictionary.Fields.Where(x => x.Table == tbl && x.Name.Contains(OutputOptions.TenantField)).SingleOrDefault();

        if (fld != null)
        {
            IPredicate? newpredicate = null;
            if (OutputOptions.TenantValues.Count == 1)
            {
                ComparisonPredicate comppred   = new() {  
                    LHS = DataDictionaryExtensions.ToDbObject(fld),
                    ComparisonOperator = ComparisonOperatorType.EQUAL
                };

                object tenantValue = OutputOptions.TenantValues[0];
                // A string without a leading quote is quoted with inner quotes doubled, so O'Brien
                // becomes 'O''Brien'; a string already starting with a quote is used as is.
                if (tenantValue is string)
                {
                    string sValue = tenantValue as string;
                    if (sValue.Length == 0 || (sValue.Substring(0, 1) != "'"))
                        tenantValue = "'" + sValue.Replace("'", "''") + "'";
                }

                comppred.RHS = new ConstantExpression(tenantValue);

                newpredicate = comppred ;

                // A second table in the same query joins its filter to the earlier one with AND.
                if (this.PredicateStack.Peek().Predicates.Count > 0) { newpredicate.LogicalOperator = LogicalOperatorType.AND; }

            }
            else if(OutputOptions.TenantValues.Count > 1)
            {
                InPredicate inpredicate = new()
                {
                    Expression = fld.ToDbObject()
                };

                foreach (object tenant in OutputOptions.TenantValues)
                {
                    object tenantValue = tenant;
                    if (tenant is string) 
                    {
                        string sValue = tenant as string;
                        if (sValue.Length == 0 || (sValue.Substring(0, 1) != "'"))
                            tenantValue = "'" + sValue.Replace("'", "''") + "'";
                    }
                    inpredicate.Expressions.Add(new ConstantExpression(tenantValue));
                }

                newpredicate = inpredicate;
                if (this.PredicateStack.Peek().Predicates.Count > 0) { inpredicate.LogicalOperator = LogicalOperatorType.AND; }
            }

            this.PredicateStack.Peek().Predicates.Add(newpredicate);
        }

        base.Visit(source);
    }

    public override void Visit(WhereClause whereclause)
    {
        // Without tenant predicates the clause is left alone and is only visited if it has a
        // condition.
        if (PredicateStack.Peek().Predicates.Count == 0) { if (whereclause.Predicate != null) base.Visit(whereclause); return; }

        IPredicate newpred;

        // if there was a pre-existing Where Clause... then we need to SandwhichTheWhere
        if(whereclause.Predicate != null)
        {
            // The original condition comes first and the tenant filter is appended with AND,
            // giving original AND tenant.
            CompoundPredicate compred = new()
            {
                Predicates = { whereclause.Predicate }
            };            
            GetCurrentPredicate().LogicalOperator = LogicalOperatorType.AND;
            compred.Predicates.Add(GetCurrentPredicate());
            newpred = compred;
        } else
        {
            newpred = GetCurrentPredicate();
        }

        whereclause.Predicate = newpred;
        base.Visit(whereclause);
        
    }

    private DrasaLio.DataDictionary.Table GetTableFromDbObject(DbObject? dbobject, Identifier ?alias )
    {
        // The alias name is tried only when the table name finds no entry.
        DrasaLio.DataDictionary.Table tbl =  _datadictionary.Tables[dbobject.Table.DelimitedName];
        if (tbl == null && alias != null)
            tbl = _datadictionary.Tables[alias.DelimitedName];
        return tbl;
    }
    private IPredicate GetCurrentPredicate()
    {
        // Several predicates are returned as the whole compound, and a single one is returned on
        // its own.
        if (PredicateStack.Peek().Predicates.Count > 1) return  PredicateStack.Peek();
        return PredicateStack.Peek().Predicates[0];
    }
}

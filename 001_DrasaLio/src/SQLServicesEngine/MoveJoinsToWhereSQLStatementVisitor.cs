namespace DrasaLio.SQLServices;

public class MoveJoinsToWhereSQLStatementVisitor : SQLStatementVisitor
{
  private const string _oracleouterjoin = "(+)";

  private Stack<CompoundPredicate> PredicateStack { get; set; }

  public MoveJoinsToWhereSQLStatementVisitor(SQLOutputOptions options)
  {
    OutputOptions = options;
    PredicateStack = new Stack<CompoundPredicate>();
  }

  public override void Visit(QueryExpression queryexpression)
  {
    PredicateStack.Push(new CompoundPredicate());

    queryexpression.Where ??= new();

    base.Visit(queryexpression);

    if (queryexpression.Where != null && queryexpression.Where.Predicate == null)
      queryexpression.Where = null;

    PredicateStack.Pop();
  }

  public override void Visit(FromClause fromclause)
  {
    foreach (TableSource tablesource in fromclause.TableSources)
    {
      if (tablesource.JoinCondition != null)
      {
        IPredicate pred = tablesource.JoinCondition;
        if (OutputOptions.UseOracleOuterJoins && (tablesource.Join == JoinType.LEFTOUTER || tablesource.Join == JoinType.RIGHTOUTER))
          AddOuterJoins(pred, tablesource.Join);
        if (PredicateStack.Peek().Predicates.Count > 0)
          pred.LogicalOperator = LogicalOperatorType.AND;

        PredicateStack.Peek().Predicates.Add(pred);
        tablesource.JoinCondition = null;
        tablesource.HasComma = true;
        tablesource.Join = null;
      }
    }

    base.Visit(fromclause);
  }

  public override void Visit(WhereClause whereclause)
  {
    if (PredicateStack.Peek().Predicates.Count == 0)
      return;

    IPredicate newwhere;

    if (whereclause.Predicate != null)
    {
      CompoundPredicate newpred = new CompoundPredicate() { Predicates = { whereclause.Predicate } };
      GetCurrentPredicate().LogicalOperator = LogicalOperatorType.AND;
      newpred.Predicates.Add(GetCurrentPredicate());
      newwhere = newpred;
    }
    else
      newwhere = GetCurrentPredicate();

    whereclause.Predicate = newwhere;

    base.Visit(whereclause);
  }

  private void AddOuterJoins(IPredicate joincondition, JoinType join)
  {
    if (joincondition is CompoundPredicate)
      foreach (IPredicate pred in (joincondition as CompoundPredicate).Predicates)
        AddOuterJoins(pred, join);

    if (joincondition is ComparisonPredicate)
    {
      if ((joincondition as ComparisonPredicate).RHS is ConstantExpression && join == JoinType.LEFTOUTER)
        (joincondition as ComparisonPredicate).LHSOuterJoin = _oracleouterjoin;
      else
        if (join == JoinType.LEFTOUTER)
        (joincondition as ComparisonPredicate).RHSOuterJoin = _oracleouterjoin;
      else
          if (join == JoinType.RIGHTOUTER)
            (joincondition as ComparisonPredicate).LHSOuterJoin = _oracleouterjoin;
    }
  }

  private IPredicate GetCurrentPredicate()
  {
    return PredicateStack.Peek().Predicates.Count > 1 ? PredicateStack.Peek() : PredicateStack.Peek().Predicates[0];
  }
}

namespace DrasaLio.SQLServices;

public class SQLStatementVisitor
{
  public SQLOutputOptions OutputOptions { get; set; }

  public SQLStatementVisitor()
  {

  }

  public virtual void Visit(AliasedExpression aliasedexpression)
  {
    aliasedexpression.Expression.Accept(this);
    aliasedexpression.Alias.Accept(this);
  }

  public virtual void Visit(BetweenPredicate betweenpredicate)
  {
    betweenpredicate.Expression.Accept(this);
    betweenpredicate.BeginRange.Accept(this);
    betweenpredicate.EndRange.Accept(this);
  }

  public virtual void Visit(CaseFunction casefunction)
  {
    casefunction.MainExpression?.Accept(this);

    foreach (SubCase sc in casefunction.SubCases)
      sc.Accept(this);

    casefunction.ElseExpression?.Accept(this);
  }

  public virtual void Visit(CastFunction castfunction)
  {
    castfunction.ExpressionToCast.Accept(this);
  }

  public virtual void Visit(ComparisonPredicate comparisonpredicate)
  {
    comparisonpredicate.LHS.Accept(this);

    if (string.IsNullOrEmpty(comparisonpredicate.Quantifier))
      comparisonpredicate.RHS.Accept(this);
    else
      comparisonpredicate.RHS.Accept(this);
  }

  public virtual void Visit(CompoundPredicate compoundpredicate)
  {
    foreach (IPredicate pred in compoundpredicate.Predicates)
    {
      pred.Accept(this);
    }
  }

  public virtual void Visit(ConstantExpression constantexpression)
  {

  }

  public virtual void Visit(CountFunction countfunction)
  {
    countfunction.CountExpression.Accept(this);
  }

  public virtual void Visit(DbObject dbobject)
  {
    dbobject.Database?.Accept(this);
    dbobject.Schema?.Accept(this);
    dbobject.Table?.Accept(this);

    if (!dbobject.IsTable) dbobject.Field.Accept(this);
  }

  public virtual void Visit(ExistsPredicate existspredicate)
  {
    existspredicate.SQL.Accept(this);
  }

  public virtual void Visit(CompoundExpression expression)
  {
    foreach (IExpression expr in expression.SubExpressions)
      expr.Accept(this);
  }

  public virtual void Visit(ExtractFunction extractfunction)
  {
    extractfunction.DateTimeSource.Accept(this);
  }

  public virtual void Visit(FromClause fromclause)
  {
    foreach (TableSource ts in fromclause.TableSources)
      ts.Accept(this);
  }

  public virtual void Visit(GenericFunction genericfunction)
  {
    foreach (ISQLElement item in genericfunction.Arguments)
      item.Accept(this);
  }

  public virtual void Visit(GroupByClause groupbyclause)
  {
    foreach (IExpression expr in groupbyclause.GroupExpressions)
      expr.Accept(this);
  }

  public virtual void Visit(HavingClause havingclause)
  {
    havingclause.Predicate.Accept(this);
  }

  public virtual void Visit(Identifier identifier)
  {

  }

  public virtual void Visit(InPredicate inpredicate)
  {
    inpredicate.Expression.Accept(this);

    if (inpredicate.SQL != null)
      inpredicate.SQL.Accept(this);
    else
      foreach (IExpression expr in inpredicate.Expressions)
        expr.Accept(this);
  }

  public virtual void Visit(IsNullPredicate isnullpredicate)
  {
    isnullpredicate.Expression.Accept(this);
  }


  public virtual void Visit(LikePredicate likepredicate)
  {
    likepredicate.LHS.Accept(this);
    likepredicate.RHS.Accept(this);
    likepredicate.Escape?.Accept(this);
  }

  public virtual void Visit(StringLiteralPredicate stringLiteralPred)
  {

  }

  public virtual void Visit(OrderByClause orderbyclause)
  {
    foreach (OrderExpression oe in orderbyclause.OrderExpressions)
      oe.Accept(this);
  }

  public virtual void Visit(OrderExpression orderexpression)
  {
    orderexpression.Expression.Accept(this);
  }

  public virtual void Visit(QueryExpression queryexpression)
  {
    queryexpression.Select.Accept(this);
    queryexpression.From.Accept(this);
    queryexpression.Where?.Accept(this);
    queryexpression.GroupBy?.Accept(this);
    queryexpression.Having?.Accept(this);
  }

  public virtual void Visit(SelectClause selectclause)
  {
    selectclause.Top?.Accept(this);

    foreach (IExpression col in selectclause.SelectList)
      col.Accept(this);
  }

  public virtual void Visit(SQLStatement sqlstatement)
  {
    foreach (IQueryExpression query in sqlstatement.QueryExpressions)
      query.Accept(this);

    sqlstatement.OrderBy?.Accept(this);
  }

  public virtual void Visit(StoredProcedureExpression storedproc)
  {
    storedproc.StoredProcedureName.Accept(this);
    foreach (IExpression expr in storedproc.ArgumentList)
      expr.Accept(this);
  }

  public virtual void Visit(SubCase subcase)
  {
    if (subcase.Predicate != null)
      subcase.Predicate.Accept(this);
    else
      subcase.Expression1.Accept(this);

    subcase.Expression2.Accept(this);
  }

  public virtual void Visit(SubstringFunction substringfunction)
  {
    substringfunction.FromString.Accept(this);
    substringfunction.FromPosition.Accept(this);
    substringfunction.ForLength?.Accept(this);
  }

  public virtual void Visit(TableSource tablesource)
  {
    if (tablesource.NestedTableSources != null && tablesource.NestedTableSources.Count > 0)
      foreach (TableSource ts in tablesource.NestedTableSources)
        ts.Accept(this);
    else
      tablesource.TableExpression.Accept(this);

    tablesource.JoinCondition?.Accept(this);
  }

  public virtual void Visit(TopClause topclause)
  {

  }

  public virtual void Visit(VariableReferenceExpression variablereferenceexpression)
  {

  }

  public virtual void Visit(WhereClause whereclause)
  {
    whereclause.Predicate.Accept(this);
  }
}

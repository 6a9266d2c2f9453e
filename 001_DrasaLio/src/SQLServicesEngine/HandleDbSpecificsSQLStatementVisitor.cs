/*
 * Adjusts LIKE predicates for databases that join strings with a concatenation operator: when
 * UseStrConcatOperator is set, each constant or variable after the first part of a compound right
 * side is marked STRCONCAT, and the first part's operator is left as it is.
 */
namespace DrasaLio.SQLServices;

public class HandleDbSpecificsSQLStatementVisitor : SQLStatementVisitor
{
  public HandleDbSpecificsSQLStatementVisitor(SQLOutputOptions options)
  {
    OutputOptions = options;
  }

  public override void Visit(LikePredicate like)
  {
    if (OutputOptions.UseStrConcatOperator)
    {
      CompoundExpression? ce = like.RHS as CompoundExpression;
      if (ce != null && ce.SubExpressions.Count > 1)
      {
        // the value and the wildcard are joined either way round: ? + '%' or '%' + ?
        for (int i = 1; i < ce.SubExpressions.Count; i++)
        {
          IExpression c = ce.SubExpressions[i];
          if (c is ConstantExpression || c is VariableReferenceExpression)
            c.Operator = OperatorType.STRCONCAT;
        }
      }
    }

    base.Visit(like);
  }
}

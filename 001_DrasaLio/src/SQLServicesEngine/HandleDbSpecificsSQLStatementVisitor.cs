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
        ConstantExpression? c = ce.SubExpressions[1] as ConstantExpression;
        if (c != null)
          c.Operator = OperatorType.STRCONCAT;
      }
    }

    base.Visit(like);
  }
}

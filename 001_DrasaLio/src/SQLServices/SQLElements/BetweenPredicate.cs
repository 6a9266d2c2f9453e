namespace DrasaLio.SQLServices;

public class BetweenPredicate : IPredicate, ISQLElement
{
	public LogicalOperatorType LogicalOperator { get; set; }
	public LogicalOperatorType UnaryLogicalOperator { get; set; }
	public IExpression Expression { get; set; }
	public bool HasNot { get; set; }
	public IExpression BeginRange { get; set; }
	public IExpression EndRange { get; set; }

	public BetweenPredicate()
	{
	}

	internal BetweenPredicate(IExpression exp, bool hasnot, IExpression beg, IExpression end)
	{
		Expression = exp;
		HasNot = hasnot;
		BeginRange = beg;
		EndRange = end;
	}

	public void Accept(SQLStatementVisitor visitor)
	{
		visitor.Visit(this);
	}
}

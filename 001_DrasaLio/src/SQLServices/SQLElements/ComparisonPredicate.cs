namespace DrasaLio.SQLServices;

public class ComparisonPredicate : IPredicate, ISQLElement
{
	public LogicalOperatorType LogicalOperator { get; set; }
	public LogicalOperatorType UnaryLogicalOperator { get; set; }
	public IExpression LHS { get; set; }
	public string LHSOuterJoin { get; set; }
	public ComparisonOperatorType ComparisonOperator { get; set; }
	public string Quantifier { get; set; }
	public IExpression RHS { get; set; }
	public string RHSOuterJoin { get; set; }


	public ComparisonPredicate()
	{
	}

	internal ComparisonPredicate(IExpression lhs, ComparisonOperatorType op, string quant, IExpression rhs)
	{
		LHS = lhs;
		ComparisonOperator = op;
		Quantifier = quant;
		RHS = rhs;
	}

	internal ComparisonPredicate(IExpression lhs, string lhsouter, ComparisonOperatorType op, IExpression rhs, string rhsouter)
	{
		LHS = lhs;
		LHSOuterJoin = lhsouter;
		ComparisonOperator = op;
		Quantifier = null;
		RHS = rhs;
		RHSOuterJoin = rhsouter;
	}

	public void Accept(SQLStatementVisitor visitor)
	{
		visitor.Visit(this);
	}

}

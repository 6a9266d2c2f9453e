namespace DrasaLio.SQLServices;

public class AliasedExpression : IExpression, ISQLElement
{
	public bool Bracketed { get; set; }
	public OperatorType UnaryOperator { get; set; }
	public IExpression Expression { get; set; }
	public Identifier Alias { get; set; }
    public OperatorType Operator { get; set;}

	public AliasedExpression()
	{
	}

	internal AliasedExpression(IExpression expression, Identifier alias)
	{
		Alias = alias;
		Expression = expression;
	}

	public void Accept(SQLStatementVisitor visitor)
	{
		visitor.Visit(this);
	}
}

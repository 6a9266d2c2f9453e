namespace DrasaLio.SQLServices;

public class CastFunction : IExpression, ISQLElement
{
	public bool Bracketed { get; set; }
	public OperatorType UnaryOperator { get; set; }
    public OperatorType Operator { get; set; }
    public IExpression ExpressionToCast  { get; set; }
	public string ResultType { get; set; }
	public string Length { get; set; }
	public string Decimals { get; set; }
    public bool UseFleeForm { get; set; }

    public CastFunction()
	{
	}

	internal CastFunction(IExpression exptocast, string resulttype, string len, string dec)
	{
		ExpressionToCast = exptocast;
		ResultType = resulttype;
		Length = len;
		Decimals = dec;
	}

    internal CastFunction(IExpression exptocast, string resulttype)
    {
        UseFleeForm = true;
        ExpressionToCast = exptocast;
        ResultType = resulttype;
    }

    public void Accept(SQLStatementVisitor visitor)
	{
		visitor.Visit(this);
	}
}

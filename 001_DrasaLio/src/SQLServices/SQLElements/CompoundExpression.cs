using System.Collections.Generic;

namespace DrasaLio.SQLServices;

public class CompoundExpression : IExpression, ISQLElement
{
	public bool Bracketed { get; set; }
	public OperatorType UnaryOperator { get; set; }
    public OperatorType Operator { get; set; }
    public List<IExpression> SubExpressions { get; set; }

	public CompoundExpression()
	{
        Operator = null;
		SubExpressions = new List<IExpression>();
	}

	public void Accept(SQLStatementVisitor visitor)
	{
		visitor.Visit(this);
	}
}

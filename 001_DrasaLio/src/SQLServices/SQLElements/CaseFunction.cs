using System.Collections.Generic;

namespace DrasaLio.SQLServices;

public class CaseFunction : IExpression, ISQLElement
{
	public bool Bracketed { get; set; }
	public OperatorType UnaryOperator { get; set; }
    public OperatorType Operator { get; set; }
    public IExpression MainExpression { get; set; }
    public List<SubCase> SubCases { get; set; }
    public IExpression ElseExpression { get; set;}
    public string EndCase { get; set;}

	public CaseFunction()
	{
		SubCases = new List<SubCase>();
	}

	public void Accept(SQLStatementVisitor visitor)
	{
		visitor.Visit(this);
	}
}

using System.Collections.Generic;

namespace DrasaLio.SQLServices;

public class CompoundPredicate : IPredicate, ISQLElement
{
	public LogicalOperatorType LogicalOperator { get; set; }
	public LogicalOperatorType UnaryLogicalOperator { get; set; }
	public List<IPredicate> Predicates { get; set; }

	public CompoundPredicate()
	{
		Predicates = new List<IPredicate>();
	}

	public void Accept(SQLStatementVisitor visitor)
	{
		visitor.Visit(this);
	}
}

namespace DrasaLio.SQLServices
{
	public class IsNullPredicate : IPredicate
	{
		public LogicalOperatorType LogicalOperator { get; set; }

		public LogicalOperatorType UnaryLogicalOperator { get; set; }

		public IExpression Expression { get; set; }

		public bool HasNot { get; set; }

		public IsNullPredicate() {}

		internal IsNullPredicate(IExpression exp, bool hasnot)
		{
			Expression = exp;
			HasNot = hasnot;
		}

		public void Accept(SQLStatementVisitor visitor)
		{
			visitor.Visit(this);
		}
	}
}

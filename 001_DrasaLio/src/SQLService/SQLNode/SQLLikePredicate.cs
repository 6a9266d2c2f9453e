namespace DrasaLio.SQLServices
{
	public class LikePredicate : IPredicate
	{
		public LogicalOperatorType LogicalOperator { get; set; }

		public LogicalOperatorType UnaryLogicalOperator { get; set; }

		public IExpression LHS { get; set; }

		public bool HasNot { get; set; }

		public IExpression RHS { get; set; }

		public IExpression Escape { get; set; }

		public LikePredicate() {}

		internal LikePredicate(IExpression lhs, bool hasnot, IExpression rhs, IExpression escape)
		{
			LHS = lhs;
			HasNot = hasnot;
			RHS = rhs;
			Escape = escape;
		}

		public void Accept(SQLStatementVisitor visitor)
		{
			visitor.Visit(this);
		}
	}
}

using System.Collections.Generic;

namespace DrasaLio.SQLServices
{
	public class InPredicate : IPredicate
	{
		public LogicalOperatorType LogicalOperator { get; set; }

		public LogicalOperatorType UnaryLogicalOperator { get; set; }

		public IExpression Expression { get; set; }

		public bool HasNot { get; set; }

		public SQLStatement SQL { get; set; }

		public List<IExpression> Expressions { get; set; }

		public InPredicate()
		{
			Expressions = new List<IExpression>();
		}

		internal InPredicate(IExpression exp, bool hasnot, SQLStatement sql)
		{
			Expression = exp;
			HasNot = hasnot;
			SQL = sql;
			Expressions = new List<IExpression>();
		}

		internal InPredicate(IExpression exp, bool hasnot)
		{
			Expression = exp;
			HasNot = hasnot;
			SQL = null;
			Expressions = new List<IExpression>();
		}

		public void Accept(SQLStatementVisitor visitor)
		{
			visitor.Visit(this);
		}
	}
}

using System.Collections.Generic;

namespace DrasaLio.SQLServices
{
	public class OrderByClause : ISQLElement
	{
		public List<OrderExpression> OrderExpressions { get; set; }
		
		public OrderByClause() 
		{
			OrderExpressions = new List<OrderExpression>();
		}

		public void Accept(SQLStatementVisitor visitor)
		{
			visitor.Visit(this);
		}
	}
}

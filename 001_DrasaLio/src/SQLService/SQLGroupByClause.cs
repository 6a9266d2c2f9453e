using System.Collections.Generic;

namespace DrasaLio.SQLServices
{
	public class GroupByClause : ISQLElement
	{
		public bool HasAll { get; set; }

		public List<IExpression> GroupExpressions { get; set; }

		public GroupByClause()
		{
			GroupExpressions = new List<IExpression>();
		}

		public void Accept(SQLStatementVisitor visitor)
		{
			visitor.Visit(this);
		}
	}
}

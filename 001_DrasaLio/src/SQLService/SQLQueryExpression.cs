namespace DrasaLio.SQLServices
{
	public class QueryExpression : IQueryExpression
	{
		public UnionType UnionOperator { get; set; }
		public SelectClause Select { get; set; }
		public FromClause From { get; set; }
		public WhereClause Where { get; set; }
		public GroupByClause GroupBy { get; set; }
		public HavingClause Having { get; set; }

		public QueryExpression()
		{
			UnionOperator = UnionType.None;
			Select = null;
			From = null;
			Where = null;
			GroupBy = null;
			Having = null;
		}

		public void Accept(SQLStatementVisitor visitor)
		{
			visitor.Visit(this);
		}
	}
}

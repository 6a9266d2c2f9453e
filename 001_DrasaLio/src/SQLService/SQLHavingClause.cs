namespace DrasaLio.SQLServices
{
	public class HavingClause : ISQLElement
	{
		public IPredicate Predicate { get; set; }

		public HavingClause() { }

		internal HavingClause(IPredicate pred)
		{
			Predicate = pred;
		}

		public void Accept(SQLStatementVisitor visitor)
		{
			visitor.Visit(this);
		}
	}
}

namespace DrasaLio.SQLServices;

public class WhereClause : ISQLElement
{
  public IPredicate Predicate { get; set; }

  public WhereClause()
  {

  }

  internal WhereClause(IPredicate pred)
  {
    Predicate = pred;
  }

  public void Accept(SQLStatementVisitor visitor)
  {
    visitor.Visit(this);
  }
}

namespace DrasaLio.SQLServices
{
  public interface IQueryExpression : ISQLElement
  {
    UnionType UnionOperator { get; set; }
  }
}

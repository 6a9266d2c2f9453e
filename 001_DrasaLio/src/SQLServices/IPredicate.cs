namespace DrasaLio.SQLServices
{
  public interface IPredicate : ISQLElement
  {
    LogicalOperatorType LogicalOperator { get; set; }
    LogicalOperatorType UnaryLogicalOperator { get; set; }
  }
}

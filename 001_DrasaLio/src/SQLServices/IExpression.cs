namespace DrasaLio.SQLServices
{
  public interface IExpression : ISQLElement
  {
    OperatorType UnaryOperator { get; set; }
    OperatorType Operator { get; set; }
    bool Bracketed { get; set; }
  }
}

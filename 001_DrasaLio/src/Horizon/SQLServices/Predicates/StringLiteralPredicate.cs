namespace DrasaLio.SQLServices;
public class StringLiteralPredicate : IPredicate
{
    public LogicalOperatorType LogicalOperator { get; set; }

    public LogicalOperatorType UnaryLogicalOperator { get; set; }

    public string PredicateText { get; set; }
    public StringLiteralPredicate(string predicatestring) { PredicateText = predicatestring; }
    public void Accept(SQLStatementVisitor visitor) { visitor.Visit(this); }
}

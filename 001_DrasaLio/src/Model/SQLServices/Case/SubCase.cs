namespace DrasaLio.SQLServices;

public class SubCase : ISQLElement
{
    public IPredicate Predicate { get; set; }
    public IExpression Expression1 { get; set; }
    public IExpression Expression2 { get; set; }
    public SubCase() { }
    internal SubCase(IPredicate pred, IExpression expr) { Predicate = pred; Expression1 = null; Expression2 = expr; }
    internal SubCase(IExpression expr1, IExpression expr2) { Predicate = null; Expression1 = expr1; Expression2 = expr2; }
    public void Accept(SQLStatementVisitor visitor) { visitor.Visit(this); }
}

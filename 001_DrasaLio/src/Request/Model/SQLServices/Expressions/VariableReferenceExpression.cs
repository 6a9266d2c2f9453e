namespace DrasaLio.SQLServices;

public class VariableReferenceExpression : IExpression
{
    public bool Bracketed {get;set;}
    public OperatorType UnaryOperator{get;set;}
    public OperatorType Operator {get;set;}
    public string VariableIdentifier {get;set;}
    public object VariableValue {get;set;}
    public VariableReferenceExpression() { }
    internal VariableReferenceExpression(string var) 
    {VariableIdentifier=var;}
    internal VariableReferenceExpression(string var, object value) 
    { VariableIdentifier=var; VariableValue = value; }
    public void Accept(SQLStatementVisitor visitor) { visitor.Visit(this); }
}

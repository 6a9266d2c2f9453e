namespace DrasaLio.SQLServices;

public class SubstringFunction : IExpression
{
    public bool Bracketed {get;set;}
    public OperatorType UnaryOperator{get;set;}
    public OperatorType Operator {get;set;}
    public IExpression FromString{get;set;}        
    public IExpression FromPosition {get;set;}
    public IExpression ForLength {get;set;}
    public SubstringFunction() { }
    internal SubstringFunction(IExpression fromstring, IExpression frompos, IExpression forlen ) 
    { FromString=fromstring; FromPosition=frompos; ForLength = forlen; }
    public void Accept(SQLStatementVisitor visitor) { visitor.Visit(this); }
}

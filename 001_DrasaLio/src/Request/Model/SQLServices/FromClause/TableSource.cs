namespace DrasaLio.SQLServices;

public class TableSource : ISQLElement
{
    public Identifier Alias {get;set;}
    internal EffectiveJoin SourceJoin {get;set;}
    public JoinType Join {get;set;}
    public IPredicate JoinCondition {get;set;}
    public IExpression TableExpression {get;set;}
    public List<TableSource> NestedTableSources {get;set;}
    public bool HasComma {get;set;}    
    public TableSource() { NestedTableSources = new List<TableSource>(); }
    internal TableSource(IExpression tabexp, JoinType join) 
    { TableExpression=tabexp; Join=join; HasComma = false; NestedTableSources = new List<TableSource>(); }
    public void Accept(SQLStatementVisitor visitor) { visitor.Visit(this); }
}

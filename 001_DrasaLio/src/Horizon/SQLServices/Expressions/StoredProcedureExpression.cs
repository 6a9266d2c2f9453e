namespace DrasaLio.SQLServices;
public class StoredProcedureExpression : IQueryExpression
{
    public UnionType UnionOperator { get; set; }
    public DbObject StoredProcedureName { get; set; }
    public List<IExpression> ArgumentList { get; set; }
    public StoredProcedureExpression()
    {
        UnionOperator = null;
        ArgumentList = new List<IExpression>();
    }
    public void Accept(SQLStatementVisitor visitor) { visitor.Visit(this); }
}

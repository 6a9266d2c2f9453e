namespace DrasaLio.SQLServices;

public class TopClause : ISQLElement
{
    public string TopInteger {get;set;}
    public bool IsPercent {get;set;}
    public TopClause() { }
    internal TopClause(string topint, bool ispercent) 
    { TopInteger=topint; IsPercent=ispercent; }
    public void Accept(SQLStatementVisitor visitor) { visitor.Visit(this); }
}

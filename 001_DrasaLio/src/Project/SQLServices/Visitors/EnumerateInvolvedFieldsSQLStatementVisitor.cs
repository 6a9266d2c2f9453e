using DrasaLio.Library;

namespace DrasaLio.SQLServices;

public class EnumerateInvolvedFieldsSQLStatementVisitor: SQLStatementVisitor
{
    readonly DrasaLio.DataDictionary.IDataDictionary _datadictionary;
    public List<DrasaLio.DataDictionary.Field> InvolvedFields {get;set;}
    public List<DrasaLio.DataDictionary.Table> InvolvedTables {get;set;}

	private string CurrentAlias { get; set; }
	public EnumerateInvolvedFieldsSQLStatementVisitor(DrasaLio.DataDictionary.IDataDictionary datadictionary)
    {
	    _datadictionary = datadictionary;
	    InvolvedFields = new List<DrasaLio.DataDictionary.Field>();
	    InvolvedTables = new List<DrasaLio.DataDictionary.Table>();
    }
    public override void Visit(DbObject dbobject)
    {
	    if (dbobject.IsTable) HandleTable(dbobject);
	    else HandleField(dbobject);
    }
	public override void Visit(AliasedExpression aliasedexpression)
	{
		if (aliasedexpression.Expression is DbObject)
			CurrentAlias = aliasedexpression.Alias.DelimitedName;
		base.Visit(aliasedexpression);
		CurrentAlias = null;
	}
	public void HandleTable(DbObject dbobject)
    {
	    DrasaLio.DataDictionary.Table? table = _datadictionary.Tables[dbobject.ToString()];
	    if (table == null) table = _datadictionary.Tables[dbobject.Table.DelimitedName];
	    if (table == null && CurrentAlias != null) table = _datadictionary.Tables[CurrentAlias];
	    if (table == null) return;
	    InvolvedTables.AddIfNew(table);
    }
    public void HandleField(DbObject dbobject)
    {
	    DrasaLio.DataDictionary.Field? field = null;
		if (dbobject.Table != null)
		{
			field = _datadictionary.Fields[dbobject.ToString()];
		}
		if (field == null) return;
	    InvolvedFields.AddIfNew(field);
    }
}

using DrasaLio.DataDictionary;

namespace DrasaLio.SQLServices;

public class ResolveDbObjectsSQLStatementVisitor : SQLStatementVisitor
{
  private readonly IDataDictionary _datadictionary;
  private Stack<Context> ContextStack { get; set; }

  private bool InOrderBy { get; set; }

  public ResolveDbObjectsSQLStatementVisitor(SQLOutputOptions options, IDataDictionary datadictionary)
  {
    _datadictionary = datadictionary;
    OutputOptions = options;

    InOrderBy = false;
    ContextStack = new Stack<Context>();
    ContextStack.Push(new Context());
  }

  public override void Visit(QueryExpression queryexpression)
  {
    ContextStack.Push(new Context() { DiscoveringTables = true });

    base.Visit(queryexpression.From);

    ContextStack.Peek().DiscoveringTables = false;

    base.Visit(queryexpression);

    ContextStack.Pop();
  }

  public override void Visit(OrderByClause orderbyclause)
  {
    InOrderBy = true;
    base.Visit(orderbyclause);
    InOrderBy = false;
  }

  public override void Visit(DbObject dbobject)
  {
    if (InOrderBy)
      return;

    if (ContextStack.Peek().DiscoveringTables && dbobject.IsTable)
    {
      if (ContextStack.Peek().CurrentAlias != null)
        ContextStack.Peek().TableList.Add(ContextStack.Peek().CurrentAlias.DelimitedName);
      else
        ContextStack.Peek().TableList.Add(dbobject.Table.DelimitedName);
      
      return;
    }

    if (dbobject.IsTable)
      HandleTable(dbobject);
    else
      HandleField(dbobject);
  }

  public override void Visit(AliasedExpression aliasedexpression)
  {
    if (aliasedexpression.Expression is DbObject)
      ContextStack.Peek().CurrentAlias = aliasedexpression.Alias;

    base.Visit(aliasedexpression);

    ContextStack.Peek().CurrentAlias = null;
  }

  private void HandleTable(DbObject dbobject)
  {
    Table? table = null;
    DbObject? newtable = null;

    if (table == null)
    {
      if (dbobject.Database != null || dbobject.Schema != null)
      {
        string containerName = dbobject.Database != null ? dbobject.Database.DelimitedName : (dbobject.Schema != null ? dbobject.Schema.DelimitedName : string.Empty);
        table = _datadictionary.Tables[containerName + "." + dbobject.Table.DelimitedName];
        newtable = (table != null) ? table.ToDbObject() : null;
      }
    }

    if (table == null)
    {
      table = _datadictionary.Tables[dbobject.Table.DelimitedName];
      newtable = (table != null) ? table.ToDbObject() : null;
    }

    if (table == null && ContextStack.Peek().CurrentAlias != null)
    {
      table = _datadictionary.Tables[ContextStack.Peek().CurrentAlias.DelimitedName];
      newtable = (table != null) ? table.ToOriginalDbObject() : null;
    }

    if (table == null)
      return;

    FillProperties(dbobject, newtable);
  }

  private void HandleField(DbObject dbobject)
  {
    Field? field = null;
    DbObject newfield;
    if (dbobject.Table == null)
    {
      foreach (string entry in ContextStack.Peek().TableList)
      {
        field = GetFieldFromTableName(entry, dbobject.Field.DelimitedName, String.Empty);

        if (field != null)
          break;
      }
    }
    else
    {
      string containerName = dbobject.Database != null ? dbobject.Database.DelimitedName : (dbobject.Schema != null ? dbobject.Schema.DelimitedName : string.Empty);
      field = GetFieldFromTableName(dbobject.Table.DelimitedName, dbobject.Field.DelimitedName, containerName);
    }

    if (field == null)
      return;

    newfield = field.ToDbObject();
    FillProperties(dbobject, newfield);
  }

  private Field? GetFieldFromTableName(string tablename, string fieldname, string databasename)
  {
    if (!string.IsNullOrEmpty(databasename))
      return _datadictionary.Fields[databasename + "." + tablename + "." + fieldname];
    else
      return _datadictionary.Fields[tablename + "." + fieldname];
  }

  private static void FillProperties(DbObject oldobj, DbObject newobj)
  {
    oldobj.Schema = newobj.Schema;
    oldobj.Table = newobj.Table;
    if (!oldobj.IsTable)
      oldobj.Field = newobj.Field;
    oldobj.Database = newobj.Database;
  }
}

using DrasaLio.DataDictionary;

namespace DrasaLio.SQLServices;

public class HandleAliasesSQLStatementVisitor : SQLStatementVisitor
{
  private Stack<Context> ContextStack { get; set; }

  private bool InOrderBy { get; set; }

  public HandleAliasesSQLStatementVisitor(SQLOutputOptions options)
  {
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
    ReplaceProperties(dbobject);
  }

  private void HandleField(DbObject dbobject)
  {
    ReplaceProperties(dbobject);

    if (OutputOptions.AliasList != null && OutputOptions.AliasList.Count > 0 && dbobject.Table != null)
    {
      Field? field = GetFieldFromAliasList(dbobject.Table.DelimitedName, dbobject.Field.DelimitedName);

      if (field == null && ContextStack.Peek().CurrentAlias != null)
      {
        field = GetFieldFromAliasList(ContextStack.Peek().CurrentAlias.DelimitedName, dbobject.Field.DelimitedName);
      }

      if (field == null)
        return;

      ReplaceFieldWithAlias(field, dbobject);
    }
  }

  private Field? GetFieldFromAliasList(string tablename, string fieldname)
  {
    return OutputOptions.AliasList.Keys.Where(x => x.FieldName.ToLower() == fieldname.ToLower()
                                     && x.Table.Name.ToLower() == tablename.ToLower()).SingleOrDefault();
  }

  private void ReplaceFieldWithAlias(Field field, DbObject dbobject)
  {
    if (OutputOptions.AliasList == null || !OutputOptions.AliasList.ContainsKey(field))
      return;

    if (field.FieldName != OutputOptions.AliasList[field] && OutputOptions.ReplaceFieldReferenceWithAlias)
    {
      dbobject.Field.Delimited = false;
      dbobject.Field.Name = OutputOptions.AliasList[field];
    }
  }

  private void ReplaceProperties(DbObject dbobj)
  {
    if (OutputOptions.DbAliasList != null && dbobj.Database != null && OutputOptions.DbAliasList.ContainsKey(dbobj.Database.Name))
    {
      dbobj.Database.Name = OutputOptions.DbAliasList[dbobj.Database.Name];
    }
  }
}

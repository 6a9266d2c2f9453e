namespace DrasaLio.SQLServices
{
  public interface ISQLElement
  {
    void Accept(SQLStatementVisitor visitor);
  }

  public enum DateTimeFormat { ISO8601, MSACCESS, ODBC }
}

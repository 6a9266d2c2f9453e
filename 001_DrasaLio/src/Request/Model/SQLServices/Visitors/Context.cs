namespace DrasaLio.SQLServices;

internal class Context
{
    public List<string> TableList { get; set; }
    public bool DiscoveringTables { get; set; }
    public Identifier CurrentAlias { get; set; }
    public Context()
    {
        DiscoveringTables = false;
        TableList = new List<string>();
        CurrentAlias = null;
    }
}

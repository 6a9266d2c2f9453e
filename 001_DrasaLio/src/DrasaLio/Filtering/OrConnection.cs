namespace DrasaLio.Filtering;

public class OrConnection: FilterConnection
{
    public OrConnection()
    {
        _name = "or";
    }
    
}

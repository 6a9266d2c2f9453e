/*
 * Names a filter connection "and" by setting the inherited _name field.
 */
namespace DrasaLio.Filtering;

public class AndConnection: FilterConnection
{
    public AndConnection()
    {
        _name = "and";
    }
    
}

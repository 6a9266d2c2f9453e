using DrasaLio.Localization;

namespace DrasaLio.Filtering;

public class OperatorContains : Operator
{
    public OperatorContains() : base()
    {
        _name = "contains";
        _notName = "does not contain";
        WorksWith.Clear();
        WorksWith.Add(typeof(string));
    }
}

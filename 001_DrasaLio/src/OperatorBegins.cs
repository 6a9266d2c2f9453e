using DrasaLio.Localization;

namespace DrasaLio.Filtering;

public class OperatorBegins : Operator
{
    public OperatorBegins()
        : base()
    {
        _name = "begins with";
        _notName = "does not begin with";
        WorksWith.Clear();
        WorksWith.Add(typeof(string));
    }
}

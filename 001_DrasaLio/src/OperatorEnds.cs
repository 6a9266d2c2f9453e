using DrasaLio.Localization;

namespace DrasaLio.Filtering;

public class OperatorEnds : Operator
{
    public OperatorEnds() : base()
    {
        _name = "ends with";
        _notName = "does not end with";
        WorksWith.Clear();
        WorksWith.Add(typeof(string));
    }
}

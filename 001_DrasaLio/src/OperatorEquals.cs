using DrasaLio.Localization;

namespace DrasaLio.Filtering;

public class OperatorEquals : Operator
{
    public OperatorEquals()
        : base()
    {
        _name = "equals";
        _notName = "does not equal";
    }
}

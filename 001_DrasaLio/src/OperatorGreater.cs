using DrasaLio.Localization;

namespace DrasaLio.Filtering;

public class OperatorGreater : Operator
{
    public OperatorGreater()
        : base()
    {
        _name = "greater than";
        _hasNotVersion = false;
    }
}

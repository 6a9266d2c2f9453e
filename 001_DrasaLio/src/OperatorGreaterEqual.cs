using DrasaLio.Localization;

namespace DrasaLio.Filtering;

public class OperatorGreaterEqual : Operator
{
    public OperatorGreaterEqual()
        : base()
    {
        _name = "greater than or equal";
        _hasNotVersion = false;
    }
}

using System;

namespace DrasaLio.SQLServices
{
    public sealed class OrderType
    {
        private readonly String _name;
        private readonly int _value;

        private OrderType(int value, String name)
        {
            this._name = name;
            this._value = value;
        }

        public override String ToString()
        {
            return _name;
        }

        private const String _asc = "ASC";
        private const String _desc = "DESC";

        public static readonly OrderType ASC = new OrderType (1, "ASC");
        public static readonly OrderType DESC = new OrderType (2, "DESC");

        public static OrderType FromString(String ordertoken)
        {
            switch (ordertoken.ToUpper())
            {
                case _asc:
                    return OrderType.ASC;

                case _desc:
                    return OrderType.DESC;

                default:
                    return null;
            }
        }

    }
}

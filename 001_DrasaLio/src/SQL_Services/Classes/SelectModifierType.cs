using System;

namespace DrasaLio.SQLServices
{
    public sealed class SelectModifierType
    {
        private readonly String _name;
        private readonly int _value;

        private SelectModifierType(int value, String name)
        {
            this._name = name;
            this._value = value;
        }

        public override String ToString()
        {
            return _name;
        }

        private const String _all = "ALL";
        private const String _distinct = "DISTINCT";
        private const String _unique = "UNIQUE";

        public static readonly SelectModifierType ALL = new SelectModifierType(1, "ALL");
        public static readonly SelectModifierType DISTINCT = new SelectModifierType(2, "DISTINCT");
        public static readonly SelectModifierType UNIQUE = new SelectModifierType(2, "UNIQUE");


        public static SelectModifierType FromString(String selectModifiertoken)
        {
            switch (selectModifiertoken.ToUpper())
            {
                case _all:
                    return SelectModifierType.ALL;

                case _distinct:
                    return SelectModifierType.DISTINCT;

				case _unique:
                    return SelectModifierType.UNIQUE;

                default:
                    return null;
            }
        }
    }
}

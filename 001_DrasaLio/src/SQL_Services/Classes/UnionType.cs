using System;

namespace DrasaLio.SQLServices
{
    public sealed class UnionType
    {
        private readonly String _name;
        private readonly int _value;

        private UnionType(int value, String name)
        {
            this._name = name;
            this._value = value;
        }

        public override String ToString()
        {
            return _name;
        }

        private const String _union = "UNION";
        private const String _unionall = "UNION ALL";

        public static readonly UnionType UNION = new UnionType(1,"UNION");
        public static readonly UnionType UNIONALL = new UnionType(2, "UNION ALL");
        public static readonly UnionType None = null;

        public static UnionType FromString(String uniontoken)
        {
            switch (uniontoken.ToUpper())
            {
                case _union:
                    return UnionType.UNION;

                case _unionall:
                    return UnionType.UNIONALL;

                default:
                    return null;
            }
        }
    }
}

using System;
using DrasaLio.DataDictionary;

namespace DrasaLio.SQLServices
{
    public sealed class JoinType
    {
        private readonly String _name;
        private readonly int _value;

        private JoinType(int value, String name)
        {
            this._name = name;
            this._value = value;
        }

        public override String ToString()
        {
            return _name;
        }

        private const String _inner =           "INNER JOIN";

        private const String _leftouter =       "LEFT OUTER JOIN";
        private const String _rightouter =      "RIGHT OUTER JOIN";
        private const String _fullouter =       "FULL OUTER JOIN";

        private const String _cross =           "CROSS JOIN";

        private const String _left =            "LEFT JOIN";
        private const String _right =           "RIGHT JOIN";
        private const String _full =            "FULL JOIN";

        private const String _join =            "JOIN";

        public static readonly JoinType INNER =         new JoinType(1, "INNER JOIN");

        public static readonly JoinType LEFTOUTER =     new JoinType(2, "LEFT OUTER JOIN");
        public static readonly JoinType RIGHTOUTER =    new JoinType(3, "RIGHT OUTER JOIN");
        public static readonly JoinType FULLOUTER =     new JoinType(4, "FULL OUTER JOIN");

        public static readonly JoinType CROSS =         new JoinType(5, "CROSS JOIN");

        public static readonly JoinType LEFT =          new JoinType(6, "LEFT JOIN");
        public static readonly JoinType RIGHT =         new JoinType(7, "RIGHT JOIN");
        public static readonly JoinType FULL =          new JoinType(8, "FULL JOIN");

        public static readonly JoinType JOIN =          new JoinType(8, "JOIN");

        public static JoinType FromString(String jointoken)
        {
            switch (jointoken.ToUpper())
            {
                case _inner:
                     return JoinType.INNER;

                case _leftouter:
                     return JoinType.LEFTOUTER;

                case _rightouter:
                     return JoinType.RIGHTOUTER;

                case _fullouter:
                    return JoinType.FULLOUTER;

                case _cross:
                     return JoinType.CROSS;

                case _left:
                     return JoinType.LEFT;

                case _right:
                     return JoinType.RIGHT;

                case _full:
                     return JoinType.FULL;

                case _join:
                     return JoinType.JOIN;

                default:
                    return null;
            }

        }


        //--------------------
        public static JoinType FromDDJoin(JoinTypes join)
        {
            switch (join)
            {
                case JoinTypes.FullJoin:
                    return JoinType.FULL;

                case JoinTypes.InnerJoin:
                    return JoinType.INNER;

                case JoinTypes.FavorChild:
                    return JoinType.LEFTOUTER;

                case JoinTypes.FavorParent:
                    return JoinType.RIGHTOUTER;


                default:
                    return null;
            }
        }

        //--------------------
        public static JoinType SwapOuterJoin(JoinType join)
        {
            if (join == LEFTOUTER) return RIGHTOUTER;
            else if (join == RIGHTOUTER) return LEFTOUTER;

            return null;
        }
    }
}

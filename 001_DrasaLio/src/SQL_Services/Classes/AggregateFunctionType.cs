using System;

namespace DrasaLio.SQLServices
{
    public sealed class  AggregateFunctionType
    {
        private readonly String _name;
        private readonly int _value;

        private AggregateFunctionType(int value, String name)
        {
            this._name = name;
            this._value = value;
        }

        public override String ToString()
        {
            return _name;
        }

        private const String _average = "AVG";
        private const String _count = "COUNT";
        private const String _countdistinct = "COUNT DISTINCT";
        private const String _min = "MIN";
        private const String _max = "MAX";
        private const String _none = "NONE";
        private const String _sum = "SUM";

        public static readonly AggregateFunctionType AVERAGE = new AggregateFunctionType(1, "AVG");
        public static readonly AggregateFunctionType COUNT = new AggregateFunctionType(2, "COUNT");
        public static readonly AggregateFunctionType COUNTDISTINCT = new AggregateFunctionType(3, "COUNT DISTINCT");
        public static readonly AggregateFunctionType MIN = new AggregateFunctionType(4, "MIN");
        public static readonly AggregateFunctionType MAX = new AggregateFunctionType(5, "MAX");
        public static readonly AggregateFunctionType NONE = new AggregateFunctionType(6, "NONE");
        public static readonly AggregateFunctionType SUM = new AggregateFunctionType(7, "SUM");

        public static AggregateFunctionType FromString(String aggregateFunctiontoken)
        {
            switch (aggregateFunctiontoken.ToUpper())
            {
                case _average:
                    return AggregateFunctionType.AVERAGE;

                case _count:
                    return AggregateFunctionType.COUNT;

                case _countdistinct:
                    return AggregateFunctionType.COUNTDISTINCT;

                case _min:
                    return AggregateFunctionType.MIN;

                case _max:
                    return AggregateFunctionType.MAX;

                case _sum:
                    return AggregateFunctionType.SUM;

                default:
                    return null;
            }
        }
    }
}

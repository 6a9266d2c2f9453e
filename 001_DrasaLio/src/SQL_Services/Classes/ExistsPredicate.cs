namespace DrasaLio.SQLServices
{
    public class ExistsPredicate : IPredicate
    {
        //*
        //*  Properties
        //*

        public LogicalOperatorType LogicalOperator { get; set; }
        public LogicalOperatorType UnaryLogicalOperator { get; set; }

        //*
        //*  Data
        //*

        public SQLStatement SQL { get; set; }

        public ExistsPredicate()  //parameter-less constructor for serialization
        {
        }

        //*
        //*  Public interface
        //* 

        internal ExistsPredicate(SQLStatement sql)
        {
            SQL = sql;
        }

        public void Accept(SQLStatementVisitor visitor)
        {
            visitor.Visit(this);
        }
    }

}

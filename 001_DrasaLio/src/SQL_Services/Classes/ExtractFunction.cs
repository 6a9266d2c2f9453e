using System;


namespace DrasaLio.SQLServices
{
    public class ExtractFunction : IExpression
    {
        //*
        //*  Properties
        //*

        public Boolean Bracketed { get; set; }
        public OperatorType UnaryOperator { get; set; }
        public OperatorType Operator { get; set; }

        //*
        //*  Data
        //*

        public DateTimePartType PartToExtract { get; set; }
        public IExpression DateTimeSource { get; set; }
        public ExtractFunction()  //parameter-less constructor for serialization
        {
        }

        //*
        //*  Public interface
        //*

        internal ExtractFunction(DateTimePartType part, IExpression source)
        {
            PartToExtract = part;
            DateTimeSource = source;
        }

        public void Accept(SQLStatementVisitor visitor)
        {
            visitor.Visit(this);
        }
    }

}

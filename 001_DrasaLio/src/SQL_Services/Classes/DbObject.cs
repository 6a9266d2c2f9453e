using System;

namespace DrasaLio.SQLServices
{
    public class DbObject : IExpression
    {
        //*
        //*  Data
        //*

        public bool Bracketed { get; set; }
        public OperatorType UnaryOperator { get; set; }
        public bool IsTable { get; set; }
        public Identifier Field { get; set; }
        public Identifier Table { get; set; }
        public Identifier Schema { get; set; }
        public Identifier Database { get; set; }
        public OperatorType Operator { get; set; }

        public DbObject()                               
        {
            Database = null;
            Schema = null;
            Table = null;
            Field = null;
        }

        public DbObject(Identifier database, Identifier schema, Identifier table, Identifier field)
        {
            Database = database;
            Schema = schema;
            Table = table;
            Field = field;
            IsTable = false;
        }

        public DbObject(Identifier database, Identifier schema, Identifier table)
        {
            Database = database;
            Schema = schema;
            Table = table;
            Field = null;
            IsTable = true;
        }

        public DbObject(DbObject tableobject, Identifier field)
        {
            Database = tableobject.Database;
            Schema = tableobject.Schema;
            Table = tableobject.Table;
            Field = field;
            IsTable = false;
        }

        public void AddIdentifier(Identifier identifier, Boolean isTable)
        {
            if (isTable)
            {
                //This is assuming an empty table object is passed for a DbObject
                //that would be the only way the database would be also null
                if (Database != null) throw new System.ArgumentException("Invalid DbObject");

                Database = Schema;
                Schema = Table;
                Table = identifier;

            }
            else
            {
                if (Database != null) throw new System.ArgumentException("Invalid DbObject");

                Database = Schema;
                Schema = Table;
                Table = Field;
                Field = identifier;
            }
        }

        public void PushIdentifier(Identifier identifier, Boolean isTable)
        {

            if (isTable)
            {
                if (Table == null)
                    Table = identifier;
                else if (Schema == null)
                    Schema = identifier;
                else if (Database == null)
                    Database = identifier;
                else
                    throw new System.ArgumentException("Invalid DbObject");
            }
            else  //field
            {
                if (Field == null)
                {
                    Field = identifier;
                }
                else if (Table == null)
                {
                    //Table isn't supplied - that is fine they require the 
                    //'tools' to use the context
                    Table = identifier;

                }
                else if (Schema == null)
                    Schema = identifier;
                else if (Database == null)
                    Database = identifier;
                else
                    throw new System.ArgumentException("Invalid DbObject");


            }               
        }

        

        public override String ToString()
        {
            String databaseString = this.Database != null ? this.Database.DelimitedName + "." : String.Empty;
            String schemaString = this.Schema != null ? this.Schema.DelimitedName + "." : String.Empty;
            String tableString = this.Table != null ? this.Table.DelimitedName : String.Empty;
            if (!this.IsTable && Table != null) tableString += ".";
            string fieldString = this.Field != null ? this.Field.DelimitedName : String.Empty;

            return databaseString + schemaString + tableString + fieldString;

        }

        public void Accept(SQLStatementVisitor visitor)
        {
            visitor.Visit(this);
        }
    }
}

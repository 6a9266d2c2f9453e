/*
 * Maps between .NET types, DbType values and SqlDbType values through one static table of triples,
 * built once in the static constructor. Each public conversion calls one of three private Find
 * overloads. Each overload scans the table in insertion order and returns the first entry whose
 * key field matches, and the answer is read from another field of that entry. Several entries
 * share a key, so the order of the Add calls decides every result, and a key with no entry raises
 * an ApplicationException.
 */
using System.Data;

namespace DrasaLio.Library
{
    public static class DbTypeToType
    {
        /// <summary>
        /// Ordered list of mapping entries, filled only by the static constructor and read by the
        /// Find methods, so its order is the lookup priority.
        /// </summary>
        private static readonly List<DbTypeMapEntry> _DbTypeList;


        /// <summary>
        /// Rows with repeated keys come after the preferred row: typeof(string) finds
        /// String/VarChar, DbType.Decimal finds SqlDbType.Decimal, SqlDbType.Money finds
        /// DbType.Decimal rather than Currency, and byte[] finds VarBinary. Later duplicates are
        /// reached only through their other key, as SqlDbType.NText gives typeof(string).
        /// </summary>
        static DbTypeToType()
        {
            _DbTypeList = new List<DbTypeMapEntry>();
            var map = new DbTypeMapEntry(typeof(bool), DbType.Boolean, SqlDbType.Bit);
            _DbTypeList.Add(map);

            map = new DbTypeMapEntry(typeof(byte), DbType.Byte, SqlDbType.TinyInt);
            _DbTypeList.Add(map);

            map = new DbTypeMapEntry(typeof(byte[]), DbType.Binary, SqlDbType.VarBinary);
            _DbTypeList.Add(map);

            map = new DbTypeMapEntry(typeof(byte[]), DbType.Binary, SqlDbType.Binary);
            _DbTypeList.Add(map);

            map = new DbTypeMapEntry(typeof(byte[]), DbType.Binary, SqlDbType.Timestamp);
            _DbTypeList.Add(map);

            map = new DbTypeMapEntry(typeof(DateTime), DbType.DateTime, SqlDbType.DateTime);
            _DbTypeList.Add(map);

            map = new DbTypeMapEntry(typeof(DateTime), DbType.Date, SqlDbType.Date);
            _DbTypeList.Add(map);

            map = new DbTypeMapEntry(typeof(DateTime), DbType.DateTime2, SqlDbType.DateTime2);
            _DbTypeList.Add(map);

            map = new DbTypeMapEntry(typeof(Decimal), DbType.Decimal, SqlDbType.Decimal);
            _DbTypeList.Add(map);

            map = new DbTypeMapEntry(typeof(Decimal), DbType.Decimal, SqlDbType.Money);
            _DbTypeList.Add(map);

            map = new DbTypeMapEntry(typeof(Decimal), DbType.Currency, SqlDbType.Money);
            _DbTypeList.Add(map);

            map = new DbTypeMapEntry(typeof (Decimal), DbType.Decimal, SqlDbType.SmallMoney);
            _DbTypeList.Add(map);

            map = new DbTypeMapEntry(typeof(Double), DbType.Double, SqlDbType.Float);
            _DbTypeList.Add(map);

            map = new DbTypeMapEntry(typeof(Guid), DbType.Guid, SqlDbType.UniqueIdentifier);
            _DbTypeList.Add(map);

            map = new DbTypeMapEntry(typeof(Int16), DbType.Int16, SqlDbType.SmallInt);
            _DbTypeList.Add(map);

            map = new DbTypeMapEntry(typeof(Int32), DbType.Int32, SqlDbType.Int);
            _DbTypeList.Add(map);

            map = new DbTypeMapEntry(typeof(Int64), DbType.Int64, SqlDbType.BigInt);
            _DbTypeList.Add(map);

            map = new DbTypeMapEntry(typeof(object), DbType.Object, SqlDbType.Variant);
            _DbTypeList.Add(map);

            map = new DbTypeMapEntry(typeof(String), DbType.String, SqlDbType.VarChar);
            _DbTypeList.Add(map);

            map = new DbTypeMapEntry(typeof(String), DbType.AnsiString, SqlDbType.VarChar);
            _DbTypeList.Add(map);

            map = new DbTypeMapEntry(typeof(String), DbType.String, SqlDbType.NVarChar);
            _DbTypeList.Add(map);

            map = new DbTypeMapEntry(typeof(String), DbType.StringFixedLength , SqlDbType.Char);
            _DbTypeList.Add(map);

            map = new DbTypeMapEntry(typeof(String), DbType.AnsiStringFixedLength, SqlDbType.Char);
            _DbTypeList.Add(map);

            map = new DbTypeMapEntry(typeof(String), DbType.StringFixedLength, SqlDbType.NChar);
            _DbTypeList.Add(map);

            map = new DbTypeMapEntry(typeof(String), DbType.String, SqlDbType.Text);
            _DbTypeList.Add(map);

            map = new DbTypeMapEntry(typeof(String), DbType.String, SqlDbType.NText);
            _DbTypeList.Add(map);

            map = new DbTypeMapEntry(typeof(String), DbType.Xml, SqlDbType.Xml);
            _DbTypeList.Add(map);

            map = new DbTypeMapEntry(typeof(Single), DbType.Single, SqlDbType.Real);
            _DbTypeList.Add(map);

            map = new DbTypeMapEntry(typeof(DateTimeOffset), DbType.DateTimeOffset, SqlDbType.DateTimeOffset);
            _DbTypeList.Add(map);

            map = new DbTypeMapEntry(typeof(TimeSpan), DbType.Time, SqlDbType.Time);
            _DbTypeList.Add(map);
        }


        /// <summary>
        /// Value type holding one row of the table; its default instance has a null Type, which the
        /// Find methods use as the not-found signal.
        /// </summary>
        private struct DbTypeMapEntry
        {
            public Type Type;
            public DbType DbType;
            public SqlDbType SqlDbType;

            public DbTypeMapEntry(Type type, DbType dbType, SqlDbType sqlDbType)
            {
                Type = type;
                DbType = dbType;
                SqlDbType = sqlDbType;
            }
        }


        /// <summary>
        /// Extension form, so DbType.Int32.ToNetType() gives typeof(int) and DbType.Date gives
        /// typeof(DateTime).
        /// </summary>
        public static Type ToNetType(this DbType dbType) => Find(dbType).Type;

        public static Type ToNetType(this SqlDbType sqlDbType) => Find(sqlDbType).Type;

        /// <summary>
        /// Find unwraps Nullable types, so typeof(int?).ToDbType() gives DbType.Int32, the same as
        /// typeof(int).
        /// </summary>
        public static DbType ToDbType(this Type type) => Find(type).DbType;

        public static DbType ToDbType(this SqlDbType sqlDbType) => Find(sqlDbType).DbType;

        /// <summary>
        /// These two have no this modifier, so they are called as DbTypeToType.ToSqlDbType(...)
        /// rather than as extensions.
        /// </summary>
        public static SqlDbType ToSqlDbType(Type type) => Find(type).SqlDbType;

        public static SqlDbType ToSqlDbType(DbType dbType) => Find(dbType).SqlDbType;


        /// <summary>
        /// Compares each entry with the underlying type of a Nullable&lt;T&gt;, or with the type
        /// itself otherwise. FirstOrDefault on the struct list yields a default entry when nothing
        /// matches, and its null Type triggers the exception.
        /// </summary>
        private static DbTypeMapEntry Find(Type type)
        {
            var result = _DbTypeList.Where(t => t.Type == (Nullable.GetUnderlyingType(type) ?? type)).FirstOrDefault();
            if (result.Type == null)
            {
                throw (new ApplicationException("Referenced an unsupported Type"));
            }
            return result;
        }

        private static DbTypeMapEntry Find(DbType dbType)
        {
            // Same first-match scan keyed on DbType; values absent from the table, such as
            // DbType.UInt32, throw.
            var result = _DbTypeList.Where(t => t.DbType == dbType).FirstOrDefault();
            if (result.Type == null)
            {
                throw (new ApplicationException("Referenced an unsupported DbType"));
            }
            return result;
        }

        private static DbTypeMapEntry Find(SqlDbType sqlDbType)
        {
            // Keyed on SqlDbType: SqlDbType.Money resolves to the first Money row, and unlisted
            // values such as SqlDbType.SmallDateTime throw.
            var result = _DbTypeList.Where(t => t.SqlDbType == sqlDbType).FirstOrDefault();
            if (result.Type == null)
            {
                throw (new ApplicationException("Referenced an unsupported SqlDbType"));
            }
            return result;
        }
    }
}

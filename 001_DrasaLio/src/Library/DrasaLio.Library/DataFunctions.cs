using System;
using System.Data;
using System.Linq;

namespace DrasaLio.Library
{
    public static class DataFunctions
    {
        public static IDbDataParameter AddParameterWithValue(this IDbCommand command, String parameterName, object parameterValue)
        {
            IDbDataParameter cmd = command.CreateParameter();
            cmd.ParameterName = parameterName;
            if (parameterValue == null)
            {
                cmd.Value = DBNull.Value;
            }
            else
            {
                cmd.Value = parameterValue;
            }
            command.Parameters.Add(cmd);
            return cmd;
        }


        /// <summary>
        /// Convert the column type to a new type
        /// http://stackoverflow.com/questions/8021023/how-to-convert-datacolumn-type-in-datatable-better-way
        /// </summary>
        /// <param name="columnName"></param>
        /// <param name="newType"></param>
        public static void ConvertColumnType(this DataTable dt, string columnName, Type newType)
        {
            using (var dc = new DataColumn(columnName + "_new", newType))
            {
                // Add the new column which has the new type, and move it to the ordinal of the old column
                int ordinal = dt.Columns[columnName].Ordinal;
                dt.Columns.Add(dc);
                dc.SetOrdinal(ordinal);

                // Get and convert the values of the old column, and insert them into the new
                foreach (DataRow dr in dt.Rows)
                {
                    if (dr[columnName] == DBNull.Value)
                    {
                        dr[dc.ColumnName] = DBNull.Value;

                    }
                    else
                    {
                        dr[dc.ColumnName] = Convert.ChangeType(dr[columnName], newType);

                    }
                }
                // Remove the old column
                dt.Columns.Remove(columnName);

                // Give the new column the old column's name
                dc.ColumnName = columnName;
            }
        }


        /// <summary>
        /// Removes duplicate rows from a datatable
        /// https://stackoverflow.com/questions/9384427/how-to-delete-duplicate-rows-from-rows-collection
        /// </summary>
        /// <param name="dt"></param>
        /// <returns></returns>
        public static DataTable RemoveDuplicates(this DataTable dt)
        {
            if ((dt == null) || (dt.Rows.Count == 0))
            {
                return (dt);
            }
            var uniqueRows = dt.AsEnumerable().Distinct(DataRowComparer.Default);
            DataTable dt2 = uniqueRows.CopyToDataTable();
            return dt2;
        }
    }

}

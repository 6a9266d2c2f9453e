using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Text;
using DrasaLio.ConfigurationManager;
using DrasaLio.SQLServices;

namespace DrasaLio.DataEngine;

public class CursorManager : IDisposable
{
    #region Fields & Properties

    private const string _connectionstring = "Data Source=:memory:;Version=3;New=True";
    private const string _resultcursorname = "results";

    private const string _insertcommand = "INSERT INTO";
    private const string _createcommand = "CREATE TABLE";
    private const char _space = ' ';
    private const char _sqlleftdelim = '[';
    private const char _sqlrightdelim = ']';
    private const string _values = "VALUES";
    private const char _lparen = '(';
    private const char _rparen = ')';
    private const char _comma = ',';
    private const string _dataplaceholder = "@DATA";
    private const char _semicolon = ';';

    private readonly IProjectSettings _projectSettings;

    private SQLiteConnection CursorCollection { get; set; }
    private bool disposed;

    #endregion Fields & Properties

    public CursorManager(IProjectSettings projectSettings, IApplicationSettings applicationSettings)
    {
        SQLiteConnectionStringBuilder conn = new(_connectionstring)
        {
            JournalMode = SQLiteJournalModeEnum.Off,
            SyncMode = SynchronizationModes.Off
        };

        if (applicationSettings.SplitQueryMemoryLimit > 0)
        {
            conn.PageSize = 1024; //1kb page size
            conn.MaxPageCount = applicationSettings.SplitQueryMemoryLimit * 1024;
        }

        CursorCollection = new SQLiteConnection(conn.ToString());
        CursorCollection.Open();
        _projectSettings = projectSettings;
    }

    public DataTable ExecuteSQLStatement(SQLStatement sql)
    {
        sql.OutputOptions.UseDatabasePrefix = false;
        sql.OutputOptions.UseSchemaPrefix = false;
        sql.OutputOptions.DefaultDelimiters = "[]";
        sql.OutputOptions.ForceDelimiters = true;

        using (SQLiteCommand command = CursorCollection.CreateCommand())
        {
            command.CommandText = sql.ToString();

            for (int x = 0; x < sql.ParameterValues.Count; x++)
            {
                command.Parameters.AddWithValue(x.ToString(), sql.ParameterValues[x]);
            }

            using SQLiteDataAdapter adapter = new(command);
            DataSet dataset = new()
            {
                EnforceConstraints = false
            };
            dataset.Tables.Add(_resultcursorname);
            adapter.Fill(dataset.Tables[_resultcursorname]);
            return dataset.Tables[_resultcursorname];
        }
    }

    public DataTable ExecuteSQLStatement(string query)
    {
        using (SQLiteCommand command = CursorCollection.CreateCommand())
        {
            command.CommandText = query;

            using SQLiteDataAdapter adapter = new(command);
            DataSet dataset = new()
            {
                EnforceConstraints = false
            };
            dataset.Tables.Add(_resultcursorname);
            adapter.Fill(dataset.Tables[_resultcursorname]);
            return dataset.Tables[_resultcursorname];
        }
    }

    public void CreateCursor(DataTable cursor, string tablename)
    {
        cursor.TableName = tablename;

        using (SQLiteCommand createcommand = CursorCollection.CreateCommand())
        {
            createcommand.CommandText = GetCreateSQLFromDataTable(cursor);

            _ = createcommand.ExecuteNonQuery();
        }

        using SQLiteTransaction transaction = CursorCollection.BeginTransaction();
        using SQLiteCommand command = CursorCollection.CreateCommand();

        command.CommandText = GetInsertSQLFromDataTable(cursor);

        command.Transaction = transaction;

        foreach (DataColumn col in cursor.Columns)
        {
            SQLiteParameter param = command.CreateParameter();
            param.ParameterName = _dataplaceholder + col.Ordinal;

            _ = command.Parameters.Add(param);
        }

        command.Prepare();

        foreach (DataRow row in cursor.Rows)
        {
            foreach (DataColumn col in cursor.Columns)
            {
                if (col.DataType == typeof(bool) && row[col] != null && row[col] != DBNull.Value)
                {
                    command.Parameters[_dataplaceholder + col.Ordinal].Value = (bool)row[col] ? 1 : 0;
                }
                else
                {
                    command.Parameters[_dataplaceholder + col.Ordinal].Value = row[col];
                }
            }

            _ = command.ExecuteNonQuery();
        }

        transaction.Commit();
    }

    private static string GetInsertSQLFromDataTable(DataTable table)
    {
        StringBuilder commandStringComponents = new();
        StringBuilder parameterStringComponents = new();

        _ = commandStringComponents.Append(_insertcommand);
        _ = commandStringComponents.Append(_space);
        _ = commandStringComponents.Append(_sqlleftdelim);
        _ = commandStringComponents.Append(StripTableDelimiters(table.TableName));
        _ = commandStringComponents.Append(_sqlrightdelim);
        _ = commandStringComponents.Append(_space);
        _ = commandStringComponents.Append(_lparen);

        _ = parameterStringComponents.Append(_values);
        _ = parameterStringComponents.Append(_space);
        _ = parameterStringComponents.Append(_lparen);

        foreach (DataColumn col in table.Columns)
        {
            _ = commandStringComponents.Append(_sqlleftdelim);
            _ = commandStringComponents.Append(col.ColumnName);
            _ = commandStringComponents.Append(_sqlrightdelim);
            _ = commandStringComponents.Append(_comma);
            _ = parameterStringComponents.Append(_dataplaceholder);
            _ = parameterStringComponents.Append(col.Ordinal);
            _ = parameterStringComponents.Append(_comma);
        }

        _ = commandStringComponents.Remove(commandStringComponents.Length - 1, 1);
        _ = commandStringComponents.Append(_rparen);
        _ = commandStringComponents.Append(_space);

        _ = parameterStringComponents.Remove(parameterStringComponents.Length - 1, 1);
        _ = parameterStringComponents.Append(_rparen);
        _ = parameterStringComponents.Append(_semicolon);

        string insertionsql = commandStringComponents.ToString() + parameterStringComponents.ToString();
        return insertionsql;
    }

    private string GetCreateSQLFromDataTable(DataTable table)
    {
        StringBuilder strings = new();

        _ = strings.Append(_createcommand);
        _ = strings.Append(_space);
        _ = strings.Append(_sqlleftdelim);
        _ = strings.Append(StripTableDelimiters(table.TableName));
        _ = strings.Append(_sqlrightdelim);
        _ = strings.Append(_space);
        _ = strings.Append(_lparen);

        foreach (DataColumn col in table.Columns)
        {
            _ = strings.Append(_sqlleftdelim);
            _ = strings.Append(col.ColumnName);
            _ = strings.Append(_sqlrightdelim);
            _ = strings.Append(_space);
            _ = strings.Append(SQLGetType(col));
            _ = strings.Append(_comma);
        }

        _ = strings.Remove(strings.Length - 1, 1);
        _ = strings.Append(_rparen);
        _ = strings.Append(_semicolon);

        return strings.ToString();
    }

    private string SQLGetType(DataColumn column)
    {
        return column.DataType.ToString() switch
        {
            "System.String" => _projectSettings.UseRtrimCollationForInMemoryJoins ? "TEXT COLLATE RTRIM" : "TEXT",
            "System.Decimal" => "NUMERIC",
            "System.Double" or "System.Single" => "REAL",
            "System.UInt16" or "System.UInt32" or "System.UInt64" or "System.Byte" or "System.Int16" or "System.Int32" or "System.Int64" => "INT",
            "System.DateTime" => "DATETIME",
            "System.Boolean" => "INT",
            _ => throw new Exception(column.DataType.ToString() + " not implemented."),
        };
    }

    private static string StripTableDelimiters(string tablename)
    {
        if (char.IsLetterOrDigit(tablename[0]))
        {
            return tablename;
        }
        else
        {
            return tablename[1..^1];
        }
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing)
    {
        if (!disposed)
        {
            CursorCollection.Dispose();
        }
        disposed = true;
    }
}

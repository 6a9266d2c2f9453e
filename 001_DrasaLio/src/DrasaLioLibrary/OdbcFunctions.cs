using System.Data;
using System.Runtime.InteropServices;
using System.Text;
using Microsoft.Win32;

namespace DrasaLio.Library
{
    /// <summary>
    /// ODBC data sources and drivers as the driver manager knows them (the registry on Windows,
    /// unixODBC's odbc.ini and odbcinst.ini elsewhere), and foreign keys through SQLForeignKeys,
    /// which OdbcConnection.GetSchema does not offer.
    /// </summary>
    public static class OdbcFunctions
    {
        #region Data sources and drivers

        private const string REGISTRY_DATA_SOURCES = @"SOFTWARE\ODBC\ODBC.INI\ODBC Data Sources";
        private const string REGISTRY_DRIVERS = @"SOFTWARE\ODBC\ODBCINST.INI\ODBC Drivers";

        // sections of odbc.ini / odbcinst.ini that hold options or lists, not a data source or driver
        private static readonly string[] _reservedSections = { "ODBC", "ODBC Data Sources", "ODBC Drivers" };

        /// <summary>
        /// The user and system data sources; a user data source hides a system one of the same name
        /// </summary>
        public static List<OdbcDSN> GetOdbcDataSources()
        {
            var result = new List<OdbcDSN>();
            if (OperatingSystem.IsWindows())
            {
                foreach (var root in new[] { Registry.CurrentUser, Registry.LocalMachine })
                {
                    using var key = root.OpenSubKey(REGISTRY_DATA_SOURCES);
                    if (key == null)
                    {
                        continue;
                    }
                    foreach (var name in key.GetValueNames())
                    {
                        AddDataSource(result, name, key.GetValue(name) as string);
                    }
                }
            }
            else
            {
                foreach (var file in new[] { UserOdbcIni(), Path.Combine(SystemIniFolder(), "odbc.ini") })
                {
                    foreach (var section in ReadIniFile(file))
                    {
                        section.Value.TryGetValue("Driver", out var driver);
                        AddDataSource(result, section.Key, driver);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// The names of the installed ODBC drivers
        /// </summary>
        public static List<string> GetOdbcDrivers()
        {
            var result = new List<string>();
            if (OperatingSystem.IsWindows())
            {
                using var key = Registry.LocalMachine.OpenSubKey(REGISTRY_DRIVERS);
                if (key != null)
                {
                    result.AddRange(key.GetValueNames());
                }
            }
            else
            {
                var file = Path.Combine(SystemIniFolder(), Environment.GetEnvironmentVariable("ODBCINSTINI") ?? "odbcinst.ini");
                result.AddRange(ReadIniFile(file).Select(x => x.Key));
            }
            return result;
        }

        private static void AddDataSource(List<OdbcDSN> list, string name, string driver)
        {
            if (string.IsNullOrWhiteSpace(name) || list.Any(x => string.Equals(x.Name, name, StringComparison.OrdinalIgnoreCase)))
            {
                return;
            }
            list.Add(new OdbcDSN(name) { Driver = driver ?? string.Empty });
        }

        private static string SystemIniFolder()
        {
            var folder = Environment.GetEnvironmentVariable("ODBCSYSINI");
            return string.IsNullOrEmpty(folder) ? "/etc" : folder;
        }

        private static string UserOdbcIni()
        {
            var file = Environment.GetEnvironmentVariable("ODBCINI");
            return string.IsNullOrEmpty(file)
                ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".odbc.ini")
                : file;
        }

        /// <summary>
        /// Reads the sections of an ini file (in file order) with their keys; a missing file has none
        /// </summary>
        private static List<KeyValuePair<string, Dictionary<string, string>>> ReadIniFile(string path)
        {
            var sections = new List<KeyValuePair<string, Dictionary<string, string>>>();
            if (!File.Exists(path))
            {
                return sections;
            }
            Dictionary<string, string> current = null;
            foreach (var rawLine in File.ReadAllLines(path))
            {
                var line = rawLine.Trim();
                if (line.Length == 0 || line.StartsWith(";") || line.StartsWith("#"))
                {
                    continue;
                }
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    var name = line.Substring(1, line.Length - 2).Trim();
                    if (_reservedSections.Contains(name, StringComparer.OrdinalIgnoreCase))
                    {
                        current = null;
                        continue;
                    }
                    current = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    sections.Add(new KeyValuePair<string, Dictionary<string, string>>(name, current));
                    continue;
                }
                var separator = line.IndexOf('=');
                if (current != null && separator > 0)
                {
                    current[line.Substring(0, separator).Trim()] = line.Substring(separator + 1).Trim();
                }
            }
            return sections;
        }

        #endregion

        #region Foreign keys

        /// <summary>
        /// The foreign keys of a table (the table is the child), one row per column, with the columns
        /// PARENT_DATABASE, PARENT_SCHEMA, PARENT_TABLE, PARENT_COLUMN, CHILD_DATABASE, CHILD_SCHEMA,
        /// CHILD_TABLE, CHILD_COLUMN and ORDINAL (the column's place in the key, from 1)
        /// </summary>
        public static DataTable GetForeignKeys(string connectionString, string schema, string tableName)
        {
            var table = new DataTable("ForeignKeys");
            string[] names = { "PARENT_DATABASE", "PARENT_SCHEMA", "PARENT_TABLE", "PARENT_COLUMN",
                "CHILD_DATABASE", "CHILD_SCHEMA", "CHILD_TABLE", "CHILD_COLUMN" };
            foreach (var name in names)
            {
                table.Columns.Add(name, typeof(string));
            }
            table.Columns.Add("ORDINAL", typeof(short));

            var odbc = OdbcApi.Instance;
            IntPtr env = IntPtr.Zero, dbc = IntPtr.Zero, stmt = IntPtr.Zero;
            bool connected = false;
            try
            {
                Check(odbc.AllocHandle(SQL_HANDLE_ENV, IntPtr.Zero, out env), SQL_HANDLE_ENV, env);
                Check(odbc.SetEnvAttr(env, SQL_ATTR_ODBC_VERSION, (IntPtr)SQL_OV_ODBC3, 0), SQL_HANDLE_ENV, env);
                Check(odbc.AllocHandle(SQL_HANDLE_DBC, env, out dbc), SQL_HANDLE_ENV, env);
                Check(odbc.DriverConnect(dbc, IntPtr.Zero, connectionString, SQL_NTS, null, 0, out _, SQL_DRIVER_NOPROMPT), SQL_HANDLE_DBC, dbc);
                connected = true;
                Check(odbc.AllocHandle(SQL_HANDLE_STMT, dbc, out stmt), SQL_HANDLE_DBC, dbc);
                Check(odbc.ForeignKeys(stmt, null, 0, null, 0, null, 0,
                    null, 0, schema, (short)(schema == null ? 0 : SQL_NTS), tableName, SQL_NTS), SQL_HANDLE_STMT, stmt);

                short rc;
                while ((rc = odbc.Fetch(stmt)) != SQL_NO_DATA)
                {
                    Check(rc, SQL_HANDLE_STMT, stmt);
                    var row = table.NewRow();
                    for (ushort i = 0; i < names.Length; i++)
                    {
                        row[i] = (object)GetString(odbc, stmt, (ushort)(i + 1)) ?? DBNull.Value;
                    }
                    var ordinal = new byte[2];
                    Check(odbc.GetData(stmt, 9, SQL_C_SSHORT, ordinal, ordinal.Length, out var indicator), SQL_HANDLE_STMT, stmt);
                    row["ORDINAL"] = indicator == SQL_NULL_DATA ? DBNull.Value : BitConverter.ToInt16(ordinal, 0);
                    table.Rows.Add(row);
                }
            }
            finally
            {
                if (stmt != IntPtr.Zero) odbc.FreeHandle(SQL_HANDLE_STMT, stmt);
                if (connected) odbc.Disconnect(dbc);
                if (dbc != IntPtr.Zero) odbc.FreeHandle(SQL_HANDLE_DBC, dbc);
                if (env != IntPtr.Zero) odbc.FreeHandle(SQL_HANDLE_ENV, env);
            }
            return table;
        }

        /// <summary>
        /// Reads a character column of the current row (null for NULL), in parts where it is longer than the buffer
        /// </summary>
        private static string GetString(OdbcApi odbc, IntPtr stmt, ushort column)
        {
            var buffer = new byte[1024];
            var value = new StringBuilder();
            while (true)
            {
                var rc = odbc.GetData(stmt, column, SQL_C_WCHAR, buffer, buffer.Length, out var indicator);
                if (rc == SQL_NO_DATA)
                {
                    break;
                }
                Check(rc, SQL_HANDLE_STMT, stmt);
                if (indicator == SQL_NULL_DATA)
                {
                    return null;
                }
                // the buffer holds its length less the closing null character, or the whole value if that is shorter
                var bytes = indicator == SQL_NO_TOTAL || indicator > buffer.Length - 2 ? buffer.Length - 2 : (int)indicator;
                value.Append(Encoding.Unicode.GetString(buffer, 0, bytes));
                if (rc == SQL_SUCCESS)
                {
                    break;
                }
            }
            return value.ToString();
        }

        private static void Check(short rc, short handleType, IntPtr handle)
        {
            if (rc == SQL_SUCCESS || rc == SQL_SUCCESS_WITH_INFO)
            {
                return;
            }
            var message = new StringBuilder();
            var state = new StringBuilder(6);
            var text = new StringBuilder(1024);
            for (short record = 1; handle != IntPtr.Zero
                && OdbcApi.Instance.GetDiagRec(handleType, handle, record, state, out var nativeError, text, (short)text.Capacity, out _) == SQL_SUCCESS; record++)
            {
                message.AppendLine(string.Format("[{0}] {1} ({2})", state, text, nativeError));
            }
            throw new InvalidOperationException(message.Length > 0 ? message.ToString().Trim() : "ODBC call failed with return code " + rc);
        }

        private const short SQL_HANDLE_ENV = 1;
        private const short SQL_HANDLE_DBC = 2;
        private const short SQL_HANDLE_STMT = 3;
        private const int SQL_ATTR_ODBC_VERSION = 200;
        private const int SQL_OV_ODBC3 = 3;
        private const short SQL_NTS = -3;
        private const ushort SQL_DRIVER_NOPROMPT = 0;
        private const short SQL_SUCCESS = 0;
        private const short SQL_SUCCESS_WITH_INFO = 1;
        private const short SQL_NO_DATA = 100;
        private const short SQL_C_WCHAR = -8;
        private const short SQL_C_SSHORT = -15;
        private const long SQL_NULL_DATA = -1;
        private const long SQL_NO_TOTAL = -4;

        /// <summary>
        /// The ODBC driver manager's calls used here: odbc32.dll on Windows, unixODBC's libodbc elsewhere
        /// </summary>
        private sealed class OdbcApi
        {
            [UnmanagedFunctionPointer(CallingConvention.Winapi)]
            public delegate short SQLAllocHandle(short handleType, IntPtr inputHandle, out IntPtr outputHandle);

            [UnmanagedFunctionPointer(CallingConvention.Winapi)]
            public delegate short SQLSetEnvAttr(IntPtr environmentHandle, int attribute, IntPtr value, int stringLength);

            [UnmanagedFunctionPointer(CallingConvention.Winapi, CharSet = CharSet.Unicode)]
            public delegate short SQLDriverConnectW(IntPtr connectionHandle, IntPtr windowHandle, string inConnectionString, short stringLength1,
                StringBuilder outConnectionString, short bufferLength, out short stringLength2, ushort driverCompletion);

            [UnmanagedFunctionPointer(CallingConvention.Winapi, CharSet = CharSet.Unicode)]
            public delegate short SQLForeignKeysW(IntPtr statementHandle,
                string pkCatalogName, short nameLength1, string pkSchemaName, short nameLength2, string pkTableName, short nameLength3,
                string fkCatalogName, short nameLength4, string fkSchemaName, short nameLength5, string fkTableName, short nameLength6);

            [UnmanagedFunctionPointer(CallingConvention.Winapi)]
            public delegate short SQLFetch(IntPtr statementHandle);

            [UnmanagedFunctionPointer(CallingConvention.Winapi)]
            public delegate short SQLGetData(IntPtr statementHandle, ushort columnNumber, short targetType, byte[] targetValue, nint bufferLength, out nint strLenOrInd);

            [UnmanagedFunctionPointer(CallingConvention.Winapi, CharSet = CharSet.Unicode)]
            public delegate short SQLGetDiagRecW(short handleType, IntPtr handle, short recNumber, StringBuilder sqlState, out int nativeError,
                StringBuilder messageText, short bufferLength, out short textLength);

            [UnmanagedFunctionPointer(CallingConvention.Winapi)]
            public delegate short SQLDisconnect(IntPtr connectionHandle);

            [UnmanagedFunctionPointer(CallingConvention.Winapi)]
            public delegate short SQLFreeHandle(short handleType, IntPtr handle);

            private static readonly Lazy<OdbcApi> _instance = new Lazy<OdbcApi>(() => new OdbcApi());

            public static OdbcApi Instance => _instance.Value;

            public readonly SQLAllocHandle AllocHandle;
            public readonly SQLSetEnvAttr SetEnvAttr;
            public readonly SQLDriverConnectW DriverConnect;
            public readonly SQLForeignKeysW ForeignKeys;
            public readonly SQLFetch Fetch;
            public readonly SQLGetData GetData;
            public readonly SQLGetDiagRecW GetDiagRec;
            public readonly SQLDisconnect Disconnect;
            public readonly SQLFreeHandle FreeHandle;

            private OdbcApi()
            {
                var library = LoadDriverManager();
                AllocHandle = Get<SQLAllocHandle>(library, nameof(SQLAllocHandle));
                SetEnvAttr = Get<SQLSetEnvAttr>(library, nameof(SQLSetEnvAttr));
                DriverConnect = Get<SQLDriverConnectW>(library, nameof(SQLDriverConnectW));
                ForeignKeys = Get<SQLForeignKeysW>(library, nameof(SQLForeignKeysW));
                Fetch = Get<SQLFetch>(library, nameof(SQLFetch));
                GetData = Get<SQLGetData>(library, nameof(SQLGetData));
                GetDiagRec = Get<SQLGetDiagRecW>(library, nameof(SQLGetDiagRecW));
                Disconnect = Get<SQLDisconnect>(library, nameof(SQLDisconnect));
                FreeHandle = Get<SQLFreeHandle>(library, nameof(SQLFreeHandle));
            }

            private static IntPtr LoadDriverManager()
            {
                string[] names = OperatingSystem.IsWindows() ? new[] { "odbc32.dll" }
                    : OperatingSystem.IsMacOS() ? new[] { "libodbc.2.dylib", "libiodbc.2.dylib" }
                    : new[] { "libodbc.so.2", "libodbc.so.1", "libodbc.so" };
                foreach (var name in names)
                {
                    if (NativeLibrary.TryLoad(name, out var handle))
                    {
                        return handle;
                    }
                }
                throw new DllNotFoundException("The ODBC driver manager (" + string.Join(", ", names) + ") could not be loaded");
            }

            private static T Get<T>(IntPtr library, string name) where T : Delegate
            {
                return Marshal.GetDelegateForFunctionPointer<T>(NativeLibrary.GetExport(library, name));
            }
        }

        #endregion
    }
}

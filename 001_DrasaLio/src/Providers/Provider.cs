/*
 * Reads and writes named connection strings in a mapped exe configuration file, builds
 * provider-specific ADO.NET connections from them, and rewrites "@name" SQL parameter markers into
 * the marker style a provider reports. Every configuration call reopens the file from
 * ConfigurationFile, so edits by SaveConnection or RemoveConnection are seen by later lookups.
 * Strings stored with an "enc" prefix are encrypted with the connection name as key by
 * SaveConnection and decrypted the same way by GetConnection. GetSQLStatement(string) opens a
 * connection through DefaultConnectionName once per name to learn the marker format, caches it,
 * then rewrites the statement.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.Common;
using System.IO;
using DrasaLio.ConfigurationManager;
using DrasaLio.Library;
using Westwind.Utilities;

namespace DrasaLio.Storage
{
    public class Provider : IProvider
    {
        /// <summary>
        /// Cache of parameter marker formats keyed by connection name, filled lazily by
        /// GetParameterFormat so each name costs one schema query; DefaultConnectionName must be
        /// non-null, since Dictionary rejects null keys.
        /// </summary>
        private readonly Dictionary<string, string> _parameterFormats = new Dictionary<string, string>();

		public string DefaultConnectionName { get; set; }
        public string ConfigurationFile { get; set; }

        public Provider(string configFile)
        {
            ConfigurationFile = configFile;
        }

        public Provider(IProjectSettings config)
        {
            ConfigurationFile = config.ProjectFile;
        }

        public Provider(string configFile, string connectionName)
        {
            ConfigurationFile = configFile;
            DefaultConnectionName = connectionName;
        }

        /// <summary>
        /// Returns null when the file has no entry with this name; callers treat null as "unknown
        /// connection".
        /// </summary>
        private ConnectionStringSettings GetConnectionSettings(string connectionName)
        {
            ExeConfigurationFileMap filemap = new ExeConfigurationFileMap();
            filemap.ExeConfigFilename = ConfigurationFile;
            var config = System.Configuration.ConfigurationManager.OpenMappedExeConfiguration(filemap, ConfigurationUserLevel.None);
            var settings = config.ConnectionStrings.ConnectionStrings[connectionName];
            return settings;
        }

        private string GetParameterFormat()
        {
            string connectionName = DefaultConnectionName;

            if (_parameterFormats.ContainsKey(connectionName))
                return _parameterFormats[connectionName];

            // Opens a live connection only on a cache miss; later calls for the same name never
            // touch the database.
            IDbConnection conn = GetConnection(connectionName);
            conn.Open();

            // The DataSourceInformation schema has a single row; its ParameterMarkerFormat is a
            // String.Format pattern such as "?" or "{0}".
            string format = ((DbConnection)conn).GetSchema("DataSourceInformation").Rows[0]["ParameterMarkerFormat"].ToString();
            conn.Close();
            conn.Dispose();

            // A bare "{0}" would emit the parameter name with no marker, so it becomes "@{0}",
            // which GetSQLStatement then treats as needing no rewrite.
            if (format == "{0}") format = "@" + format;

            _parameterFormats.Add(connectionName, format);
            return format;
        }

        public string GetProvider(string connectionName)
        {
            var settings = GetConnectionSettings(connectionName);

            return settings == null ? null : settings.ProviderName;
        }

        /// <summary>
        /// Returns null for an unknown name; otherwise the connection has its connection string set
        /// but is not opened.
        /// </summary>
        public IDbConnection GetConnection(string connectionName)
        {
            IDbConnection conn = null;

            var settings = GetConnectionSettings(connectionName);

            if (settings != null)
            {
	            string strconn = settings.ConnectionString;
	            string decryptedString = strconn;
	            // The "enc" prefix is the marker SaveConnection writes; the rest is decrypted with
	            // the connection name as key, so renaming an entry breaks decryption.
	            if (strconn.Substring(0, 3) == "enc")
	            {
		            decryptedString = StringFunctions.DecryptString(strconn.Substring(3), connectionName);
	            }

	            if(settings.ProviderName == "System.Data.SQLite")
	            {
		            // Everything after the first '=' is taken as the file name and resolved
		            // against the configuration file's directory, e.g. "Data Source=app.db" yields
		            // "app.db" made absolute, then rebuilt as "Data Source=<path>".
		            int pos = decryptedString.IndexOf("=");
		            string sqlitename = decryptedString.Substring(pos + 1);
		            string sqlitepath = StringFunctions.MakeAbsolutePath(Path.GetDirectoryName(ConfigurationFile), sqlitename);
		            // A UNC result gets a second leading pair of backslashes, so
		            // "\\server\share\app.db" becomes "\\\\server\share\app.db".
		            if (sqlitepath.StartsWith(@"\\"))
		            {
			            sqlitepath = @"\\" + sqlitepath;
		            }
		            conn = new System.Data.SQLite.SQLiteConnection();
		            decryptedString = "Data Source=" + sqlitepath;
	            }
	            else if (settings.ProviderName == "System.Data.SqlClient")
	            {
		            conn = new System.Data.SqlClient.SqlConnection();
		            // SqlConnection rejects a Provider keyword, so that prefix is removed
		            // case-insensitively before assignment.
		            decryptedString =
			            decryptedString.Replace("PROVIDER=SYSTEM.DATA.SQLCLIENT;", "", StringComparison.InvariantCultureIgnoreCase);
	            }
	            else if (settings.ProviderName == "System.Data.Odbc")
	            {
		            conn = new System.Data.Odbc.OdbcConnection();
	            }
	            else if (settings.ProviderName == "System.Data.OleDb")
	            {
		            if (OperatingSystem.IsWindows())
		            {
			            conn = new System.Data.OleDb.OleDbConnection();
		            }
	            }
	            else
	            {
		            // Any other provider name is treated as a DbProviderFactory type name, with
		            // the same string used as the assembly to load.
		            conn = GetDbProviderFactory(settings.ProviderName, settings.ProviderName).CreateConnection();
	            }

	            conn.ConnectionString = decryptedString;
            }

            return conn;
        }

		/// <summary>
		/// Uses the DbProviderFactory convention of a static Instance property; if the type is not
		/// yet loaded, the assembly is loaded and the lookup retried once, and an
		/// InvalidOperationException is thrown if it is still missing.
		/// </summary>
		public static System.Data.Common.DbProviderFactory GetDbProviderFactory(string dbProviderFactoryTypename,
            string assemblyName)
        {
            object Provider = Westwind.Utilities.ReflectionUtils.GetStaticProperty(dbProviderFactoryTypename, "Instance");
            if (Provider == null &&
                Westwind.Utilities.ReflectionUtils.LoadAssembly(assemblyName) != null)
			{
				Provider = Westwind.Utilities.ReflectionUtils.GetStaticProperty(dbProviderFactoryTypename, "Instance");
			}

            if (Provider == null)
                throw new InvalidOperationException(dbProviderFactoryTypename + "Could not be loaded");

            return Provider as DbProviderFactory;
        }

        public IDbConnection GetConnection()
        {
            return GetConnection(DefaultConnectionName);
        }

        public string GetSQLStatement(string sqlStatement, string parameterFormat)
        {
            string result = sqlStatement;

            if (parameterFormat != "@{0}")
            {
                while (result.Contains('@'))
                {
                    int parPos = result.IndexOf("@");
                    string parName = result.Substring(parPos);
                    string separ = ",";
                    int separPos = parName.IndexOf(",") + 1;
                    // A comma is used only if it exists and neither a space nor ')' occurs
                    // earlier; the same check then picks a space over ')'.
                    if (separPos < 1 || IsCloserSeparator(parName, separPos, " ", ")"))
                    {
                        separ = " ";
                        separPos = parName.IndexOf(" ") + 1;
                        if (separPos < 1 || IsCloserSeparator(parName, separPos, ")"))
                        {
                            separ = ")";
                            separPos = parName.IndexOf(")") + 1;
                            if (separPos < 1)
                            {
                                // No separator follows, so the marker runs to the end of the
                                // statement and nothing is re-appended.
                                separPos = result.Length - parPos;
                                separ = "";
                            }
                        }
                    }

                    string fullPar = result.Substring(parPos, separPos);
                    // Drops the leading '@' and the trailing separator, which is added back after
                    // formatting so surrounding SQL is unchanged.
                    string parWithoutSeparator = fullPar.Substring(1, fullPar.Length - 1 - separ.Length);
                    string par = String.Format(parameterFormat, parWithoutSeparator) + separ;

                    result = result.Replace(fullPar, par);
                }
            }

            return result;
        }

        /// <summary>
        /// True when any of the given strings first occurs (as a 1-based position) before separPos,
        /// meaning it ends the parameter name sooner.
        /// </summary>
        private static bool IsCloserSeparator(string text, int separPos, params string[] others)
        {
            foreach (string other in others)
            {
                int pos = text.IndexOf(other) + 1;
                if (pos > 0 && pos < separPos) return true;
            }
            return false;
        }

        public string GetSQLStatement(string sqlStatement)
        {
            return GetSQLStatement(sqlStatement, GetParameterFormat());
        }

        /// <summary>
        /// Only entries with IsPresent are listed, which excludes connection strings inherited from
        /// higher-level configuration rather than declared in this file.
        /// </summary>
        public string[] GetConnectionNames()
        {
            ExeConfigurationFileMap filemap = new ExeConfigurationFileMap();
            filemap.ExeConfigFilename = ConfigurationFile;
            var config = System.Configuration.ConfigurationManager.OpenMappedExeConfiguration(filemap, ConfigurationUserLevel.None);

            var settings = config.ConnectionStrings.ConnectionStrings;

            List<string> list = new List<string>();

            for (int i = 0; i < settings.Count; i++)
            {
                if (settings[i].ElementInformation.IsPresent)
                    list.Add(settings[i].Name);
            }

            return list.ToArray();
        }

        public bool DoesTableExist(IDbConnection conn, string tableName)
        {
            bool exists = false;
            using (IDbCommand command = conn.CreateCommand())
            {
                // "where 0=1" returns no rows, so the probe checks only that the table can be
                // queried; any exception counts as "does not exist".
                command.CommandText = "select * from " + tableName + " where 0=1";

                try
                {
                    IDataReader reader = command.ExecuteReader();

                    using (reader)
                    {
                        exists = true;
                    }
                }
                catch (Exception)
                {
                }
            }

            return exists;
        }

        /// <summary>
        /// A new entry gets providerName; an existing entry keeps its stored provider and only its
        /// connection string is replaced.
        /// </summary>
        public void SaveConnection(string connectionName, string connString, string providerName, bool encrypt)
        {
            ExeConfigurationFileMap filemap = new ExeConfigurationFileMap();
            filemap.ExeConfigFilename = ConfigurationFile;
            var config = System.Configuration.ConfigurationManager.OpenMappedExeConfiguration(filemap, ConfigurationUserLevel.None);

            var settings = config.ConnectionStrings.ConnectionStrings[connectionName];
            if (settings == null)
            {
                var connectionStrings = config.ConnectionStrings;

                settings = new ConnectionStringSettings
                {
                    Name = connectionName,
                    ProviderName = providerName
                };

                connectionStrings.ConnectionStrings.Add(settings);
            }

            string storedString = connString;
            if (encrypt)
            {
                // The "enc" prefix and connection-name key match what GetConnection expects when
                // reading it back.
                storedString = "enc" + StringFunctions.EncryptString(connString, connectionName);
            }

            settings.ConnectionString = storedString;

            config.Save();
        }

        public void RemoveConnection(string connectionName)
        {
            ExeConfigurationFileMap filemap = new ExeConfigurationFileMap();
            filemap.ExeConfigFilename = ConfigurationFile;
            var config = System.Configuration.ConfigurationManager.OpenMappedExeConfiguration(filemap, ConfigurationUserLevel.None);

            var connectionStrings = config.ConnectionStrings;
            var settings = connectionStrings.ConnectionStrings[connectionName];

            // Nothing is saved when the name is absent, so removing an unknown connection leaves
            // the file untouched.
            if (settings != null)
            {
                connectionStrings.ConnectionStrings.Remove(settings);
                config.Save();
            }
        }


        public void CreateDatabase(string connectionName, string database)
        {
	        // Opens the named connection and delegates; the connection is disposed even if
	        // creation throws.
	        using (var conn = GetConnection(connectionName))
	        {
		        conn.Open();
		        CreateDatabase(conn, database);
		        conn.Close();
	        }
        }

        public void CreateDatabase(IDbConnection conn, string database)
        {
            using (IDbCommand command = conn.CreateCommand())
            {
                // Any existing database of that name is dropped first; errors here, such as the
                // database not existing, are ignored.
                try
                {
                    command.CommandText = "drop database " + database;
                    command.ExecuteNonQuery();
                }
                catch
                {
                }

                // Creation failures propagate to the caller.
                try
                {
                    command.CommandText = "create database " + database;
                    command.ExecuteNonQuery();
                }
                catch
                {
                    throw;
                }
            }
        }
    }
}

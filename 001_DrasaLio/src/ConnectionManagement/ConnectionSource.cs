namespace DrasaLio.ConnectionManagement
{
	public enum ConnectionSource
	{
		ODBC,
		OleDb,
		SqlServerCe,
		SqlServer,
		MySql,
		SQLite,
		Plugin
	}
}

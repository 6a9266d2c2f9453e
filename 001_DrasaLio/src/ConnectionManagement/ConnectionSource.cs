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
		Plugin,
		DataSource = ODBC,
		VCL_Components = ODBC,
		VCL_Default_Odbc = OleDb,
		VCL_Default_MSSQL = SqlServer,
		VCL_Default_MySql = MySql
	}
}

using DrasaLio.SQLServices;
using DrasaLio.Security;
using DrasaLio.ConfigurationManager;
namespace DrasaLio.ConnectionManagement
{
    public class OracleSQLOutputHelper : SQLOutputHelper
    {
        public override void SetOutputOptions(SQLStatement sqlstatement, ISecurity security, IProjectSettings projsettings)
        {
            base.SetOutputOptions(sqlstatement, security, projsettings);
            sqlstatement.OutputOptions.JoinsInWhereClause = true;
            sqlstatement.OutputOptions.UseOracleOuterJoins = true;
        }
    }
}

using DrasaLio.SQLServices;
using DrasaLio.Security;
using DrasaLio.ConfigurationManager;

namespace DrasaLio.ConnectionManagement
{
    public class PervasiveSQLOutputHelper : SQLOutputHelper
    {
        public override void SetOutputOptions(SQLStatement sqlstatement, ISecurity security, IProjectSettings projsettings)
        {
            base.SetOutputOptions(sqlstatement, security, projsettings);
            sqlstatement.OutputOptions.UseDatabasePrefix = false;
            sqlstatement.OutputOptions.UseSchemaPrefix = false;
            sqlstatement.OutputOptions.UseLimitKeyword = false;
            sqlstatement.OutputOptions.EmbedLikeWildcard = true;
        }
    }
}

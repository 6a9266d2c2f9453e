using DrasaLio.SQLServices;
using DrasaLio.Security;
using DrasaLio.ConfigurationManager;

namespace DrasaLio.ConnectionManagement
{
    public class MysqlOutputHelper : SQLOutputHelper
    {
        public override void SetOutputOptions(SQLStatement sqlstatement, ISecurity security, IProjectSettings projsettings)
        {
            base.SetOutputOptions(sqlstatement, security, projsettings);
            sqlstatement.OutputOptions.UseLimitKeyword = true;
            // MySQL reads + as a sum, so a LIKE pattern is bound whole rather than joined to its wildcard
            sqlstatement.OutputOptions.EmbedLikeWildcard = true;
        }
    }
}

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
        }
    }
}

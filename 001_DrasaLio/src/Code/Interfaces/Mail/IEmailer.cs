using System.ComponentModel;
using DrasaLio.ReportEngine;

namespace DrasaLio.Mail {
    public enum MailTransportType {
        [Description("ENUM_CAP_MAILTRANSPORTTYPE_SMTP")]
        SMTP,
        [Description("ENUM_CAP_MAILTRANSPORTTYPE_DIRECT")]
        DIRECT,
        [Description("ENUM_CAP_MAILTRANSPORTTYPE_EXCHANGE")]
        EXCHANGE,
    }
}

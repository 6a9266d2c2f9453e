using System;

namespace DrasaLio.Licensing
{
    public class License: ILicense
    {
        #region Constants

        private const int DAYS_GRACE = 5;
        private const int UNLIMITED_SEATS = 1000;

        #endregion

        #region Private Data Members

        private readonly Localization.ILocalizer _localizer;
        private LicenseType _effectiveType;

        #endregion

        #region Public Properties

        public string ActivationCode { get; private set; }

        public string SerialNumber { get; private set; }

        public string RegistrationNumber { get; private set; }

        public LicenseType Type { get; private set; }

        public LicenseType EffectiveType
        {
            get
            {
                if (_effectiveType == LicenseType.Unknown)
                {
                    return Type;
                }
                else
                {
                    return _effectiveType;
                }
            }
            internal set
            {
                _effectiveType = value;
            }
        }

        public int Seats { get; private set; }

        public DateTime Expiry { get; private set; }

        public bool Unlimited { get { return Seats >= UNLIMITED_SEATS; } }

        public bool Active { get; private set; }

        #endregion

        #region Constructor

        public License(string activationCode, string serialNumber, string registrationNumber, LicenseType type, int seats, DateTime expiry, Localization.ILocalizer localizer)
        {
            this._localizer = localizer;

            ActivationCode = activationCode;
            SerialNumber = serialNumber;
            RegistrationNumber = registrationNumber;
            Type = type;
            Seats = seats;
            Expiry = expiry;

            Active = (((Expiry.Date.AddDays(DAYS_GRACE) >= DateTime.Now.Date) ||
                       ((type != LicenseType.TerminatingReportDesigner) && (type != LicenseType.TerminatingReportViewer))));
        }

        #endregion

        #region Class methods

        public override string ToString()
        {
            string strType = "";

            switch (Type)
            {
                case LicenseType.ReportDesigner:
                    strType = "Report Designer";
                    break;
                case LicenseType.TerminatingReportDesigner:
                    strType = "Subscription Report Designer";
                    break;
                case LicenseType.ReportViewer:
                    strType = "Report Viewer";
                    break;
                case LicenseType.TerminatingReportViewer:
                    strType = "Subscription Report Viewer";
                    break;
                case LicenseType.Unknown:
                    strType = "Unknown";
                    break;
                default:
                    break;
            }

            string translatedTypeName = strType;

            if (_localizer != null)
            {
                translatedTypeName = _localizer.LanguageResources[strType];
            }

            return string.Format("{0} {1}", Seats.ToString(), translatedTypeName);
        }

        #endregion
    }
}

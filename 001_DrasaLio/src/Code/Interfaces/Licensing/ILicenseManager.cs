using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Security.Cryptography;
using DrasaLio.Security;

namespace DrasaLio.Licensing {
    public enum LicenseType { 
        [Description("ENUM_CAP_LICENSETYPE_REPORTDESIGNER")]
        ReportDesigner = 2, 
        [Description("ENUM_CAP_LICENSETYPE_TERMINATINGREPORTDESIGNER")]
        TerminatingReportDesigner = 12, 
        [Description("ENUM_CAP_LICENSETYPE_REPORTVIEWER")]
        ReportViewer = 3, 
        [Description("ENUM_CAP_LICENSETYPE_UNLIMITEDREPORTVIEWER")]
        UnlimitedReportViewer = 4, 
        [Description("ENUM_CAP_LICENSETYPE_TERMINATINGREPORTVIEWER")]
        TerminatingReportViewer = 13, 
        [Description("ENUM_CAP_LICENSETYPE_UNKNOWN")]
        Unknown = 0, 
        [Description("ENUM_CAP_LICENSETYPE_DEVELOPER")]
        Developer = 20, 
        [Description("ENUM_CAP_LICENSETYPE_FOUNDER")]
        Founder = 99,
        DeveloperStudio = Developer,
        Professional = ReportDesigner
    }

    public enum UserLicenseType {
        [Description("ENUM_CAP_LICENSETYPE_REPORTDESIGNER")]
        ReportDesigner = 2,
        [Description("ENUM_CAP_LICENSETYPE_REPORTVIEWER")]
        ReportViewer = 3,
        [Description("ENUM_CAP_LICENSETYPE_UNKNOWN")]
        Unknown = 0,
        Viewer = ReportViewer,
        ReadOnly = ReportViewer,
        Embedded = ReportViewer,
        UserWithMassEmail = ReportViewer,
        Excluded = Unknown,
    }

    public enum LicenseActivationResult {
        [Description("ENUM_CAP_LICENSEACTIVATIONRESULT_SUCCESS")]
        Success,
        [Description("ENUM_CAP_LICENSEACTIVATIONRESULT_LICENSEALREADYACTIVATED")]
        LicenseAlreadyActivated,
        [Description("ENUM_CAP_LICENSEACTIVATIONRESULT_INVALIDSERIALNUMBER")]
        InvalidSerialNumber,
        [Description("ENUM_CAP_LICENSEACTIVATIONRESULT_LICENSEACTIVATEDMAXIMUMTIMES")]
        LicenseActivatedMaximumTimes,
        [Description("ENUM_CAP_LICENSEACTIVATIONRESULT_COMMUNICATIONPROBLEM")]
        CommunicationProblem,
        [Description("ENUM_CAP_LICENSEACTIVATIONRESULT_NOSEATSASSIGNED")]
        NoSeatsAssigned,
        [Description("ENUM_CAP_LICENSEACTIVATIONRESULT_ADDLICENSEFAILED")]
        AddLicenseFailed,
        [Description("ENUM_CAP_LICENSEACTIVATIONRESULT_UNKNOWN")]
        Unknown,
        TransmissionError = CommunicationProblem,
        ExpiredKey = AddLicenseFailed
    }

    public enum LicenseValidation
    {
        None = 0,
        Valid,
        RegistrationNumberMismatch,
        RegisteredRegistrationNumberMismatch,
        ExpiredUnactivated,
        NotEligibleForCurrentVersion,
        DemoExpired = ExpiredUnactivated,
        LogOnly = Valid
    }

    public interface ILicenseManager {
        /// <summary>
        /// Registers a DrasaLio license with the license management servers using the provided <paramref name="serialNumber"/>. 
        /// </summary>
        /// <param name="serialNumber">The license serial number.</param>
        /// <returns>A value of <see cref="LicenseActivationResult"/> indicating the result of the activation.</returns>
        LicenseActivationResult ActivateOnline(string serialNumber, string company, string contact, string email, string appName, string version, bool reactivate);

        bool AddLicense(string activationCode, string serialNumber, LicenseType type, int seats, DateTime expiry);

        /// <summary>
        /// Adds a stored DrasaLio license to the user license table.
        /// </summary>
        /// <param name="activationCode">The stored activation code to add.</param>
        /// <param name="serialNumber">The serial number to add.</param>
        /// <returns><c>true</c> if the license was added; <c>false</c> otherwise.</returns>
        bool AddLicense(string activationCode, string serialNumber);

        /// <summary>
        /// Checks for valid licenses
        /// </summary>
        LicenseValidation CheckValidLicenses();

        void Dispose();

        /// <summary>
        /// Erases all local DrasaLio license information 
        /// </summary>
        void EraseLicenseFile();

        /// <summary>
        /// Gets the license from a given serial number.
        /// </summary>
        /// <param name="serialNumber">The license serial number to get.</param>
        /// <returns>The license.</returns>
        ILicense GetLicense(string serialNumber);

        /// <summary>
        /// Gets the expiriy date of any registered licenses (last date only)
        /// </summary>
        DateTime GetLicenseExpiry();

        /// <summary>
        /// Returns the total number of licensed seats for all license types currently registered.
        /// </summary>
        /// <returns>The number of licensed seats for all license types.</returns>
        int GetNumberOfLicenses();

        /// <summary>
        /// Returns the total number of licensed seats for the given license type.
        /// </summary>
        /// <param name="type">The license type.</param>
        /// <returns>The number of licensed seats for the given license type.</returns>
        int GetNumberOfLicenses(LicenseType type);

        DateTime GetOnlineExpiry();

        DateTime GetOnlineExpiry( string serialNumber );

        bool HaveTerminatingLicense { get; }

        /// <summary>
        /// Gets all the distinct applicable license serial numbers for the current environment.
        /// </summary>
        ReadOnlyCollection<ILicense> Licenses { get; }

        /// <summary>
        /// Logs in a user with a valid license.
        /// </summary>
        /// <param name="user">The user attempting to login.</param>
        /// <returns><c>true</c> if the user was logged in; false otherwise will exit the application.</returns>
        bool Login(User user);

        /// <summary>
        /// Logs out a logged in user freeing up an active license.
        /// </summary>
        void Logout(User user);

        /// <summary>
        /// Get a list of current logged in users.
        /// </summary>
        /// <returns>A list of users</returns>
        IList<string> GetLoggedInUsers();
        
        /// <summary>
        /// Gets the number of licenses of the specified type that are logged in.
        /// </summary>
        /// <param name="type">The type of license to check.</param>
        /// <returns>The number of licenses logged in.</returns>
        int LoginCount(LicenseType type);
        /// <summary>
        /// Reactivates the current set of activated licenses.
        /// </summary>
        /// <param name="company">The company name.</param>
        /// <param name="contact">The contact name.</param>
        /// <param name="email">The email address.</param>
        /// <param name="appName">The application name.</param>
        /// <param name="version">The current application version.</param>
        /// <returns>A value of <see cref="LicenseActivationResult"/> indicating the result of the activation attempt.</returns>
        LicenseActivationResult ReactivateLicenses(string company, string contact, string email, string appName, string version);

        string RegistrationNumber { get; }

        /// <summary>
        /// Removes a DrasaLio license.
        /// </summary>
        /// <param name="serialNumber">The serial number to remove.</param>
        /// <returns><c>true</c> if the license was removed; <c>false</c> otherwise</returns>
        bool RemoveLicense(string serialNumber);

        /// <summary>
        /// Indicates that the application is running in unactivated mode.
        /// </summary>
        Boolean Unactivated { get; }

        /// <summary>
        /// Validates an activation code against the serial number.
        /// </summary>
        /// <param name="activationCode">The activation code to validate.</param>
        /// <param name="serialNumber">The serial number the activation code is to be validated against.</param>
        /// <returns><c>true</c> if the activation code is valid; <c>false</c> otherwise.</returns>
        bool ValidateActivationCode(string activationCode, string serialNumber, bool checkMatch);

        DateTime GetUnactivatedExpiry();

        LicenseValidation LicenseProblem { get; }

        bool ExtendUnactivatedPeriod(string extensionCode);

        DateTime UnactivatedExpiry { get;}
    }
}

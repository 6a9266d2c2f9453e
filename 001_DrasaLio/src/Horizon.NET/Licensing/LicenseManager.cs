/*
 * Keeps the product's activated licenses in memory, keyed by serial number, loaded from a
 * fixed-width license file and, for the SDK product code only, from a separate unlimited-license
 * file in the same folder. CheckValidLicenses works out whether the install is in an unactivated
 * trial period, or whether each license matches this machine's registration number and has
 * maintenance that covers the current build, calling an online service through WebClient when the
 * recorded last-check date is old enough or a license has expired. Its result is cached until a
 * change to the licenses or the trial period clears the flag. Login and TryLicense hand out seats
 * by taking named locks of the form serial-seat-user from the lock provider. Adding, removing or
 * refreshing a license rewrites the files and runs the check again.
 */
using DrasaLio.ConfigurationManager;
using DrasaLio.Library;
using DrasaLio.Localization;
using DrasaLio.Security;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace DrasaLio.Licensing
{
    public class LicenseManager : IDisposable, ILicenseManager
    {
        /// <summary>
        /// Licenses keyed by serial number. Dictionary.Add throws ArgumentException on a duplicate
        /// key, so code that replaces a license (GetOnlineExpiry) removes the old entry first.
        /// </summary>
        private readonly Dictionary<string, ILicense> _licenses = new Dictionary<string, ILicense>();
        /// <summary>
        /// Supplies and releases the named seat locks; Dispose and the finalizer both call its
        /// Dispose with true. The string-path constructor leaves it null.
        /// </summary>
        private readonly ILicenseLockProvider _locker;
        private readonly FileInfo _licenseFile;
        private readonly ILocalizer _localizer;
        private readonly IApplicationSettings _appsettings;
        private readonly ILogger _logger;
        private readonly string _productCode;
        /// <summary>
        /// Stands in for backslashes in user names inside lock names; GetLoggedInUsers turns it
        /// back into a backslash.
        /// </summary>
        private const string ESCAPED_BS = "%bs%";
        /// <summary>
        /// Cache flag for CheckValidLicenses. AddLicense, RemoveLicense, EraseLicenseFile and
        /// ExtendUnactivatedPeriod set it to false before they check again, so the next call
        /// re-evaluates instead of returning LicenseProblem.
        /// </summary>
        private bool _licenseChecked = false;
        /// <summary>
        /// Checksum of the volume that holds the license file, computed once in the constructor;
        /// RegistrationNumber puts the product code in front of it.
        /// </summary>
        private readonly string _registrationNumber = "";
        /// <summary>
        /// Set when the server returns no expiry or an empty registration. Nothing here sets it
        /// back to false, so it stays set for the rest of this instance's life and stops later
        /// expiry-driven online queries.
        /// </summary>
        private bool _onlineFailed = false;
        /// <summary>
        /// Encrypted end date of the unactivated period as stored in application settings;
        /// _projectID is used as the key to decrypt it.
        /// </summary>
        private readonly string _configurationValue;
        private readonly int _demoVersionDays;
        private readonly string _projectID;
        /// <summary>
        /// Minimum number of days between registration checks against the server; see CheckServer.
        /// </summary>
        private readonly int _daysToCheck;
        private const string UNLIMITED_FILE = "unlimited.lic";
        private const string REGISTRATION_FILE = "regcheck.txt";

        /// <summary>
        /// Product code followed by the volume checksum, for example "SQC" and 12345 give
        /// "SQC12345". Compared with the registration embedded in activation codes and stored on
        /// each license.
        /// </summary>
        public string RegistrationNumber
        {
            get
            {
                return _productCode + _registrationNumber;
            }
        }
        /// <summary>
        /// Result of the most recent full CheckValidLicenses run; ExtendUnactivatedPeriod also
        /// assigns it.
        /// </summary>
        public LicenseValidation LicenseProblem { get; private set; }
        /// <summary>
        /// Each read builds a new list from the current values, so a caller's collection does not
        /// follow later additions or removals.
        /// </summary>
        public System.Collections.ObjectModel.ReadOnlyCollection<ILicense> Licenses
        {
            get
            {
                return new System.Collections.ObjectModel.ReadOnlyCollection<ILicense>(_licenses.Values.ToList());
            }
        }
        /// <summary>
        /// True if any terminating designer or viewer license is present, whether or not it is
        /// active.
        /// </summary>
        public bool HaveTerminatingLicense
        {
            get
            {
                return _licenses.Any(l => l.Value.Type == LicenseType.TerminatingReportDesigner || l.Value.Type == LicenseType.TerminatingReportViewer);
            }
        }
        /// <summary>
        /// Stays DateTime.MinValue until GetUnactivatedExpiry or ExtendUnactivatedPeriod sets it;
        /// CheckValidLicenses reads MinValue as "not computed yet".
        /// </summary>
        public DateTime UnactivatedExpiry { get; private set; }
        /// <summary>
        /// True when no license is active, which includes an empty license set.
        /// </summary>
        public bool Unactivated
        {
            get
            {
                return !_licenses.Any(l => l.Value.Active);
            }
        }
        /// <summary>
        /// Only this product code may load the unlimited-license file; LoadLicenses throws for any
        /// other.
        /// </summary>
        private const string SDK_PRODUCT_CODE = "SQD";
        /// <summary>
        /// Upper limit for seats in AddLicense; the valid range is 1 to 9999 inclusive.
        /// </summary>
        private const int MAX_SEATS = 9999;

        /// <summary>
        /// Registration the server last returned in CheckRegistrationInDatabase, kept only for the
        /// mismatch log message.
        /// </summary>
        private string _databaseRegistration = "";


        #region Constructors, Destructors and Disposers
        /// <summary>
        /// _licenseFile must be assigned before GetRegistrationNumber, because the registration
        /// comes from the volume root of that path. LoadLicenses runs last because validation needs
        /// the registration number, configuration value, project ID and check interval.
        /// </summary>
        public LicenseManager(IProjectSettings projsettings, IApplicationSettings appsettings, ILocalizer localizer, ILogger<LicenseManager> logger, ILicenseLockProvider locker)
        {
            _appsettings = appsettings;
            _demoVersionDays = projsettings.DemoVersionDays;
            _localizer = localizer;
            _logger = logger;
            _productCode = projsettings.ProductCode;
            string licenseFile = Path.Combine(appsettings.LicensesDirectory, projsettings.LicenseFile);
            _licenseFile = new FileInfo(licenseFile);
            _locker = locker;
            _registrationNumber = GetRegistrationNumber();
            _configurationValue = appsettings.ConfigurationValue;
            _projectID = projsettings.ProjectID.ToString();
            _daysToCheck = projsettings.DaysToCheckLicenseServer;
            LoadLicenses();
        }

        /// <summary>
        /// Reads the main file first and then the unlimited file. If the unlimited file exists for
        /// a non-SDK product, this throws after the main file's licenses are already in the
        /// dictionary. A folder that is not writable is only logged.
        /// </summary>
        private void LoadLicenses()
        {
            string licensefolder = _appsettings.LicensesDirectory;
            if (!FilePathFunctions.IsFolderWritable(licensefolder))
            {
                _logger.ErrorFormat("The license folder ({0}) is not writable.", licensefolder);
            }
            if (_licenseFile.Exists)
            {
                ReadLicenseFile(_licenseFile);
            }
            var licensefile = Path.Combine(_licenseFile.DirectoryName, UNLIMITED_FILE);
            if (File.Exists(licensefile))
            {
                if (_productCode != SDK_PRODUCT_CODE)
                {
                    throw new InvalidOperationException("Unlimited licenses are only for the SDK.");
                }
                FileInfo unlimitedFile = new FileInfo(licensefile);
                ReadLicenseFile(unlimitedFile);
            }
            CheckValidLicenses();
        }
        /// <summary>
        /// Refresh is needed because FileInfo caches Exists; without it, a file created or deleted
        /// since construction would be seen in its old state.
        /// </summary>
        public void ReloadLicenses()
        {
            _licenses.Clear();
            _licenseFile.Refresh();
            LoadLicenses();
        }
        /// <summary>
        /// Lightweight constructor with no settings, localizer or lock provider. It fixes 30 trial
        /// days, a one-day check interval and product code "SQC", reads only the main license file,
        /// and does not run CheckValidLicenses.
        /// </summary>
        public LicenseManager(string licenseFile, string configValue, string projectID, ILogger logger)
        {
            _logger = logger;
            _licenseFile = new FileInfo(licenseFile);
            string licensefolder = Path.GetDirectoryName(licenseFile);
            if (!Library.FilePathFunctions.IsFolderWritable(licensefolder))
            {
                _logger.ErrorFormat("The license folder ({0}) is not writable.", licensefolder);
            }
            _configurationValue = configValue;
            _projectID = projectID;
            _demoVersionDays = 30;
            _daysToCheck = 1;
            _productCode = "SQC";
            _registrationNumber = GetRegistrationNumber();
            if (_licenseFile.Exists)
            {
                ReadLicenseFile(_licenseFile);
            }
        }
        /// <summary>
        /// Decrypts the stored end date. If decryption or parsing fails, or the result is blank, it
        /// starts a new trial ending today plus _demoVersionDays (30 days gives the date a month
        /// out) and stores it encrypted as a short-date string when settings are available. Format
        /// and parse both use the current culture.
        /// </summary>
        public DateTime GetUnactivatedExpiry()
        {
            DateTime end = DateTime.MinValue.Date;
            string endValue = _configurationValue;
            try
            {
                endValue = StringFunctions.DecryptString(endValue, _projectID);
                end = DateTime.Parse(endValue);
            }
            catch (Exception)
            {
                // something wrong with endValue
                endValue = null;
            }
            // Also reached when decryption succeeds but gives a blank string.
            if (string.IsNullOrWhiteSpace(endValue))
            {
                DateTime unactivatedExpiry = DateTime.Now;
                unactivatedExpiry = unactivatedExpiry.AddDays(_demoVersionDays);
                end = unactivatedExpiry.Date;
                endValue = StringFunctions.EncryptString(end.ToString("d"), _projectID);
                if (_appsettings != null)
                {
                    _appsettings.ConfigurationValue = endValue;
                    _appsettings.StoreSettings();
                }
            }
            _logger.InfoFormat("Unactivated expiration: {0}", end.ToString("d"));
            UnactivatedExpiry = end;
            return end;
        }
        /// <summary>
        /// Decodes the code one character at a time: the character code minus 64 minus twice its
        /// one-based position, appended in decimal. For example 'F' (70) at index 0 gives 70 - 64 -
        /// 2 = 4 and appends "4". A negative value appends a minus sign, which usually makes the
        /// parse fail and the code invalid.
        /// </summary>
        public bool ExtendUnactivatedPeriod(string extensionCode)
        {
            bool valid = false;
            string numericCodestr = "";
            // Subtract 64 and an offset derived from the position of each character;
            // the third character is skipped.
            for (int i = 0; i < extensionCode.Length; i++)
            {
                int charCode = Convert.ToInt32(extensionCode[i]);
                charCode = charCode - 64 - ((i + 1) * 2);
                if (i != 2)
                {
                    numericCodestr += charCode.ToString();
                }
            }
            // numericCodestr should be a Julian date relative to 1-jan-2000
            int currentJulianDate = 0;
            int julianDate;
            // The only condition tested is that the decoded day number is at most 90 more than
            // today's day number counted from 1 January 2000.
            if (Int32.TryParse(numericCodestr, out julianDate))
            {
                currentJulianDate = (DateTime.Now.ToJulianDate() - new DateTime(2000, 1, 1).ToJulianDate());
                valid = ((julianDate - currentJulianDate) <= 90); // no more than 90 days of extension available	
            }
            if (valid)
            {
                // New end = now + trial days + (decoded day - today's day). With 30 trial days and
                // a code decoding to 60 days after today, the period ends 90 days from now; a code
                // decoding to today gives 30 days.
                DateTime unactivatedExpiry = DateTime.Now.AddDays(_demoVersionDays - currentJulianDate + julianDate);
                string endValue = StringFunctions.EncryptString(unactivatedExpiry.ToString("d"), _projectID);
                if (_appsettings != null)
                {
                    _appsettings.ConfigurationValue = endValue;
                    _appsettings.StoreSettings();
                }
                _logger.Info("Unactivated expiration extended to: " + unactivatedExpiry.ToString("d"));
                UnactivatedExpiry = unactivatedExpiry;
                // Clearing the cache flag makes the following check use the new expiry instead of
                // the earlier result.
                _licenseChecked = false;
                this.LicenseProblem = CheckValidLicenses();
            }
            else
            {
                _logger.InfoFormat("Extension code {0} is invalid", extensionCode);
            }
            return valid;
        }
        /// <summary>
        /// Reads regcheck.txt beside the license file and returns the date stored there, or
        /// MinValue if the file is missing, empty or undecryptable. It then overwrites the file
        /// with today's date, so every call records a check. If any I/O fails it returns now, which
        /// makes CheckServer false whenever _daysToCheck is 1 or more.
        /// </summary>
        private DateTime GetLastRegistrationCheckDate()
        {
            try
            {
                string fullFilename = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(_licenseFile.FullName), REGISTRATION_FILE);
                string value = string.Empty;
                if (System.IO.File.Exists(fullFilename))
                {
                    value = System.IO.File.ReadAllText(fullFilename);
                }
                DateTime last = System.DateTime.MinValue.Date;
                if (!string.IsNullOrWhiteSpace(value))
                {
                    try
                    {
                        value = StringFunctions.DecryptString(value, _projectID);
                        last = DateTime.Parse(value);
                    }
                    catch
                    {
                        // something wrong with lastValue
                        value = null;
                    }
                }
                if (string.IsNullOrWhiteSpace(value))
                {
                    last = System.DateTime.MinValue.Date;
                }
                DateTime now = System.DateTime.Now;
                value = StringFunctions.EncryptString(now.ToString("d"), _projectID);
                System.IO.File.WriteAllText(fullFilename, value);
                return last;
            }
            catch (Exception)
            {
                return DateTime.Now;
            }
        }

        /// <summary>
        /// Trial installs only have the expiry compared. Otherwise each license is checked in a
        /// first pass for registration and online refresh, and all are checked in a second pass for
        /// maintenance against the build date. A failure ends its loop, but the maintenance loop
        /// still runs afterwards and can replace a mismatch result with
        /// NotEligibleForCurrentVersion.
        /// </summary>
        public LicenseValidation CheckValidLicenses()
        {
            if (_licenseChecked)
            {
                return this.LicenseProblem;
            }
            LicenseValidation result = LicenseValidation.Valid;
            _logger.Info("Checking licenses. Registration number: " + RegistrationNumber);

            if (this.Unactivated)
            {
                DateTime expiry;
                if (this.UnactivatedExpiry != DateTime.MinValue)
                {
                    expiry = this.UnactivatedExpiry;
                }
                else
                {
                    // Computes the expiry and, if needed, persists it the first time; later calls
                    // reuse the cached property.
                    expiry = this.GetUnactivatedExpiry();
                }
                if (expiry < DateTime.Now)
                {
                    _logger.Error("Unactivated period expired");
                    result = LicenseValidation.ExpiredUnactivated;
                }
            }
            else
            {
                // Works on a snapshot because GetOnlineExpiry may remove and re-add entries in
                // _licenses while this loop runs. Re-adding calls AddLicense, which runs this
                // method again nested. That inner run calls CheckServer after today's date has
                // already been written, so it does not repeat the server check when the interval
                // is a day or more.
                ILicense[] licenses = _licenses.Values.ToArray();
                // CheckServer writes today's date as a side effect, so it is evaluated once per
                // check and then turned off locally after an online failure.
                bool checkserver = this.CheckServer();
                DateTime? buildDate = getAssemblyBuildDateTime();
                // lastdate is the build date when the attribute parses and the current time
                // otherwise; licenses whose expiry falls before it are refused by the maintenance
                // loop below.
                DateTime? lastdate = buildDate.HasValue ? getAssemblyBuildDateTime() : DateTime.Now;
                foreach (ILicense l in licenses)
                {
                    _logger.Info("Checking license: " + l.SerialNumber);
                    if (l.Unlimited && (checkserver || lastdate > l.Expiry || l.Expiry < DateTime.Now.Date))
                    {
                        /************************************************************************
                            For an unlimited license, the central database is not queried unless
                            we need to check the server or the maintenance expiry is prior to the
                            build date or the license is past its expiry.  This allows us to 
                            cache the unlimited license info for the day when programmatically
                            used without the database being queried over and over.
                        ************************************************************************/
                        GetOnlineExpiry(l.SerialNumber);
                        // Once the server is unreachable, later licenses skip the registration
                        // comparison with the database.
                        if (this._onlineFailed)
                        {
                            checkserver = false; // skip registration # check
                        }
                        // Unlimited licenses handled online skip the registration comparison with
                        // this machine entirely.
                        continue;
                    }

                    if (l.Unlimited)
                    {
                        _logger.Info("License is unlimited");
                    }
                    else if (!l.Active)
                    {
                        _logger.Info("License is inactive");
                    }
                    else if (l.RegistrationNumber == RegistrationNumber)
                    {
                        // Only active licenses bound to this machine's registration reach the
                        // server check or the expiry refresh.
                        if (checkserver)
                        {
                            _logger.Info("Checking license server");

                            /*************************************************************************
                                If we reach here we want to refresh the license if a newer expiry is
                                available.  We call CheckRegistrationInDatabase here because we want 
                                to check that the registration number has not changed for an activated
                                license (a sign of fraudulent use).  If the registration matches, we
                                call GetOnlineExpiry to get the most current expiry available and
                                update the license accordingly.
                            *************************************************************************/
                            bool regok = this.CheckRegistrationInDatabase(l.SerialNumber);
                            // _onlineFailed is tested before regok because
                            // CheckRegistrationInDatabase reports an empty server reply as a match
                            // while also setting the failure flag.
                            if (this._onlineFailed)
                            {
                                checkserver = false; // skip the license server checking from now on
                            }
                            else if (!regok)
                            {
                                string msg = "Registration mismatch with database: license = " + l.RegistrationNumber + ", database = " + this._databaseRegistration;
                                _logger.Error(msg);
                                result = LicenseValidation.RegisteredRegistrationNumberMismatch;
                                break;
                            }
                            else
                            {
                                GetOnlineExpiry(l.SerialNumber);
                            }
                        }
                        else if (l.Expiry < System.DateTime.Now.Date && !_onlineFailed)
                        {
                            /*****************************************************************************
                                If the current local date is past the license expiry we query the online
                                database for a new expiry date.
                            *****************************************************************************/
                            GetOnlineExpiry(l.SerialNumber);
                        }
                    }
                    else
                    {
                        // An active, limited license bound to another machine's registration fails
                        // the check; this also catches licenses loaded from a file written on
                        // another volume.
                        string msg = "Registration mismatch: license = " + l.RegistrationNumber + ", system = " + RegistrationNumber;
                        _logger.Error(msg);
                        result = LicenseValidation.RegistrationNumberMismatch;
                        break;
                    }
                }
                // Iterates the live dictionary, so licenses replaced during the first loop are
                // checked with their refreshed expiry; inactive licenses are included too.
                foreach (ILicense l in _licenses.Values)
                {
                    /******************************************************************************
                        If we find any specific license with an expiry prior to the build date
                        then we are not eligible for the current version.  This covers the scenario
                        where the user has licenses that are not unlimited and does not rely on
                        the server being available to perform checking.
                    ******************************************************************************/
                    _logger.Info("Checking maintenance expiry against release version: " + l.SerialNumber);
                    if (lastdate > l.Expiry)
                    {
                        _logger.Error("Maintenance expiry for license is older than the release date of the current version");
                        result = LicenseValidation.NotEligibleForCurrentVersion;
                        break;
                    }
                }
            }
            // Caches the outcome; later calls return LicenseProblem until some change clears the
            // flag.
            _licenseChecked = true;
            LicenseProblem = result;
            return result;
        }

        /// <summary>
        /// Returns null when the assembly has no BuildDateTimeAttribute or its text does not parse
        /// as a date.
        /// </summary>
        private static DateTime? getAssemblyBuildDateTime()
        {
            var buildAttribute = System.Attribute.GetCustomAttribute(System.Reflection.Assembly.GetExecutingAssembly(), typeof(BuildDateTimeAttribute)) as BuildDateTimeAttribute;
            DateTime parsedDate;
            if (DateTime.TryParse(buildAttribute?.Date, out parsedDate))
            {
                return parsedDate;
            }
            return null;
        }
        
        /// <summary>
        /// True when the last recorded check plus _daysToCheck is today or earlier. For example, a
        /// last check three days ago with a one-day interval gives true, and a missing file
        /// (MinValue) always gives true.
        /// </summary>
        private bool CheckServer()
        {
            return this.GetLastRegistrationCheckDate().AddDays(this._daysToCheck).Date <= DateTime.Now.Date;
        }
        ~LicenseManager()
        {
            // if managed resources are not disposed by dispose(), we should do it here
            _locker?.Dispose(true);
        }


        /// <summary>
        /// Suppresses finalization so the lock provider is disposed only through this call.
        /// </summary>
        public void Dispose()
        {
            GC.SuppressFinalize(this);
            _locker?.Dispose(true);
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Every validation failure throws ArgumentException with the same message; the parameter
        /// name tells them apart. The code must be well formed and bound to this machine's
        /// registration, and its decoded type, seats and expiry date must equal the arguments. The
        /// time of day in expiry is ignored. The return value is the result of writing the license
        /// files.
        /// </summary>
        public bool AddLicense(string activationCode, string serialNumber, LicenseType type, int seats, DateTime expiry)
        {
            string errorvalue = "Invalid parameter";
            if (string.IsNullOrEmpty(activationCode))
            {
                _logger.Error("Throwing exception: invalid parameter activationCode");
                throw new ArgumentException(errorvalue, "activationCode");
            }
            if (string.IsNullOrEmpty(serialNumber))
            {
                _logger.Error("Throwing exception: invalid parameter serialNumber");
                throw new ArgumentException(errorvalue, "serialNumber");
            }
            if (seats < 1 || seats > MAX_SEATS)
            {
                _logger.ErrorFormat("Throwing exception: invalid parameter seats: {0}", seats);
                throw new ArgumentException(errorvalue, "seats");
            }
            if (!ValidateActivationCode(activationCode, serialNumber, true))
            {
                _logger.ErrorFormat("Throwing exception: activationCode {0} does not match serial number {1}", activationCode, serialNumber);
                throw new ArgumentException(errorvalue, "activationCode");
            }
            // make sure activation code matches other data points
            LicenseType actType = LicenseParser.GetLicenseTypeFromActivation(activationCode, serialNumber);
            if (actType != type)
            {
                _logger.ErrorFormat("Throwing exception: activationCode {0} does not match type {1} (expected {2})", activationCode, actType, type);
                throw new ArgumentException(errorvalue, "activationCode");
            }
            int actSeats = LicenseParser.GetSeatsFromActivation(activationCode, serialNumber);
            if (actSeats != seats)
            {
                _logger.ErrorFormat("Throwing exception: activationCode {0} does not match seats {1} (expected {2})", activationCode, actSeats, seats);
                throw new ArgumentException(errorvalue, "activationCode");
            }
            DateTime actExpiry = LicenseParser.GetExpiryFromActivation(activationCode, serialNumber);
            if (actExpiry.Date != expiry.Date)
            {
                _logger.ErrorFormat("Throwing exception: activationCode {0} does not match expiry {1} (expected {2})", activationCode, actExpiry.ToString("d"), expiry.ToString("d"));
                throw new ArgumentException(errorvalue, "activationCode");
            }
            ILicense license = new License(activationCode, serialNumber, RegistrationNumber, type, seats, expiry, _localizer);
            // A serial number that is already present makes Add throw, so the caller has to remove
            // the existing entry first.
            this._licenses.Add(serialNumber, license);
            _logger.InfoFormat("Added license for serial number {0}: activation code {1}", serialNumber, activationCode);
            _licenseChecked = false;
            // Rechecks before writing; the recheck can itself reach the server and replace
            // licenses, and the files are then written from the resulting dictionary.
            CheckValidLicenses();
            return WriteLicenseFile();
        }
        /// <summary>
        /// Decodes type, seats and expiry from the code itself, so the cross-checks in the full
        /// overload always agree and it effectively tests validity and registration. Returns false
        /// without throwing when the code is null or empty.
        /// </summary>
        public bool AddLicense(string activationCode, string serialNumber)
        {
            if (!string.IsNullOrEmpty(activationCode))
            {
                LicenseType s_type = LicenseParser.GetLicenseTypeFromActivation(activationCode, serialNumber);
                int s_Seats = LicenseParser.GetSeatsFromActivation(activationCode, serialNumber);
                DateTime s_Expiry = LicenseParser.GetExpiryFromActivation(activationCode, serialNumber);
                return AddLicense(activationCode, serialNumber, s_type, s_Seats, s_Expiry);
            }
            return false;
        }
        /// <summary>
        /// Returns null for an unknown serial by catching the lookup exception; a null or empty
        /// serial throws instead.
        /// </summary>
        public ILicense GetLicense(string serialNumber)
        {
            if (string.IsNullOrEmpty(serialNumber))
            {
                throw new ArgumentException("Invalid parameter", "serialNumber");
            }
            try
            {
                return _licenses[serialNumber];
            }
            catch (Exception)
            {
                return null;
            }
        }
        /// <summary>
        /// Unlimited licenses are never removed here. Returns false when the serial is unknown,
        /// unlimited, or the file write fails, and rechecks in every case.
        /// </summary>
        public bool RemoveLicense(string serialNumber)
        {
            bool result = false;
            try
            {
                ILicense license = GetLicense(serialNumber);
                if (license != null && !license.Unlimited)
                {
                    _licenses.Remove(serialNumber);
                    result = WriteLicenseFile();
                }
            }
            catch (Exception) { /*not a license worth removing*/ }
            _licenseChecked = false;
            CheckValidLicenses();
            return result;
        }
        /// <summary>
        /// Deletes only the main license file and ignores delete errors; the unlimited file stays
        /// on disk even though the in-memory set is cleared.
        /// </summary>
        public void EraseLicenseFile()
        {
            if (this._licenseFile.Exists)
            {
                try
                {
                    this._licenseFile.Delete();
                }
                catch { }
            }
            _licenses.Clear();
            _licenseChecked = false;
            CheckValidLicenses();
        }
        /// <summary>
        /// this method counts active licenses of a particular type
        /// </summary>
        /// <param name="type">license type</param>
        /// <returns>total number of seats</returns>
        public int GetNumberOfLicenses(LicenseType type)
        {
            return _licenses.Where(l => l.Value.Type == type && l.Value.Active).Sum(l => l.Value.Seats);
        }
        /// <summary>
        /// this method counts all valid licenses (regardless of type)
        /// </summary>
        /// <returns>total number of seats</returns>
        public int GetNumberOfLicenses()
        {
            return _licenses.Where(l => l.Value.Active).Sum(l => l.Value.Seats);
        }
        /// <summary>
        /// With checkMatch false only the format of the code is checked; ReadLicenseFile uses this
        /// so licenses bound to another machine still load and are then reported by
        /// CheckValidLicenses as a mismatch.
        /// </summary>
        public bool ValidateActivationCode(string activationCode, string serialNumber, bool checkMatch)
        {
            string regcode = LicenseParser.GetRegistrationFromActivation(activationCode, serialNumber);
            bool goodcode = LicenseParser.IsActivationValid(activationCode);
            bool goodmatch = !checkMatch || regcode == this.RegistrationNumber;
            return goodcode && goodmatch;
        }
        #endregion

        #region Productio Methods
        /// <summary>
        /// With no licenses, a valid trial lets any user take the lock "demo-0-&lt;user&gt;". After
        /// the trial expires only administrators get that lock. Any Founder license lets every user
        /// in through "founder-0-&lt;user&gt;" regardless of seats. Otherwise seats are tried in a
        /// fixed order of passes, each reached only if the previous one failed. The second
        /// CheckValidLicenses call returns the cached result of the first.
        /// </summary>
        public bool Login(User user)
        {
            string lockname;
            bool loggedIn = false;
            if (_licenses.Count == 0)
            {
                // admin can get in without a license
                // all other users get in as "demo" users
                if (this.CheckValidLicenses() == LicenseValidation.Valid)
                {
                    lockname = GetLockName(user.Name, "demo", 0);
                    loggedIn = _locker.LockLicense(lockname);
                    if (loggedIn)
                    {
                        _logger.InfoFormat("Demo license assigned for user {0}", user.Name);
                    }
                    else
                    {
                        _logger.InfoFormat("Demo license unavailable for user {0}", user.Name);
                    }
                }
                else
                {
                    if (this.CheckValidLicenses() == LicenseValidation.ExpiredUnactivated)
                    {
                        if (user.Roles.Any(x => x.Name == SpecialNames.AdministratorRoleName))
                        {
                            lockname = GetLockName(user.Name, "demo", 0);
                            loggedIn = _locker.LockLicense(lockname);
                            return loggedIn;
                        }
                    }
                    _logger.Info("Not logging in due to unactivated license issue");
                }
            }
            else
            {
                if (_licenses.Any(x => x.Value.Type == LicenseType.Founder))
                {
                    lockname = GetLockName(user.Name, "founder", 0);
                    loggedIn = _locker.LockLicense(lockname);
                    return loggedIn;
                }
                else
                {
                    int lictype = (int)user.LicenseType;
                    // A viewer user takes a seat only from the first unlimited viewer license
                    // found and returns its result, with no fallback to other licenses.
                    if (user.LicenseType == UserLicenseType.ReportViewer && _licenses.Any(l => l.Value.Type == LicenseType.UnlimitedReportViewer))
                    {
                        // Unlimited ReportViewer licenses can be used for designer or viewer users.
                        ILicense license = _licenses.Values.FirstOrDefault(l => l.Type == LicenseType.UnlimitedReportViewer);
                        loggedIn = TryLicense(license, user);
                        return loggedIn;
                    }
                    else
                    {
                        // first try a matching license type among active licenses
                        foreach (ILicense license in _licenses.Values)
                        {
                            int liclicense = (int)license.Type;
                            // License and user types match when their numeric values are equal or
                            // differ by exactly 10.
                            if (license.Active && (liclicense == lictype || liclicense + 10 == lictype || liclicense - 10 == lictype))
                            {
                                loggedIn = TryLicense(license, user);
                                if (loggedIn)
                                {
                                    ((License)license).EffectiveType = LicenseType.Unknown;
                                    break;
                                }
                            }
                        }
                        // second, if this is a viewer user see if any other active license is free
                        if (!loggedIn && lictype == 3)
                        {
                            _logger.Info("Looking for ReportDesigner license to use as ReportViewer");
                            foreach (ILicense license in _licenses.Values)
                            {
                                if (license.Active)
                                {
                                    loggedIn = TryLicense(license, user);
                                    if (loggedIn)
                                    {
                                        // set this in case a license is used for a viewer user
                                        ((License)license).EffectiveType = LicenseType.ReportViewer;
                                        break;
                                    }
                                }
                            }
                        }
                        // Looks at all licenses, active or not, so even an inactive designer
                        // license blocks the fallback below.
                        bool designerExists = Licenses.Any(l => l.Type == LicenseType.ReportDesigner || l.Type == LicenseType.TerminatingReportDesigner);
                        if (!loggedIn && lictype == 2 && !designerExists)
                        {
                            // third, if this is a designer user see if there is a free viewer license (only if there are no designer licenses)
                            _logger.Info("No ReportDesigner license, trying ReportViewer license");
                            foreach (ILicense license in _licenses.Values)
                            {
                                if (license.Active)
                                {
                                    if (license.Type == LicenseType.ReportViewer || license.Type == LicenseType.TerminatingReportViewer || license.Type == LicenseType.UnlimitedReportViewer)
                                    {
                                        loggedIn = TryLicense(license, user);
                                        if (loggedIn)
                                        {
                                            // Changes the user's own license type to the numeric
                                            // value of the viewer license that was used.
                                            user.LicenseType = (UserLicenseType)license.Type;
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                        // Developer licenses can only come from AddLicense here, because
                        // ReadLicenseFile skips that type when it loads files.
                        if (!loggedIn)
                        {
                            // fourth, see if there is a developer license
                            _logger.Info("No reporting licenses available, trying a Developer license");
                            foreach (ILicense license in _licenses.Values)
                            {
                                if (license.Active)
                                {
                                    if (license.Type == LicenseType.Developer)
                                    {
                                        loggedIn = TryLicense(license, user);
                                        if (loggedIn)
                                        {
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                if (loggedIn)
                {
                    _logger.InfoFormat("License assigned for user {0}", user.Name);
                }
                else
                {
                    _logger.InfoFormat("License unavailable for user {0}", user.Name);
                }
            }
            return loggedIn;
        }
        private static string GetLockName(string userName, string serialNumber, int seat)
        {
            string user = userName.Replace("\\", ESCAPED_BS);
            user = StringFunctions.ValidFileName(user);
            return serialNumber + "-" + seat.ToString() + "-" + user;
        }
        /// <summary>
        /// Passes only the user name to the lock provider rather than a full lock name, and
        /// swallows any exception; IsFirstLogin is cleared first.
        /// </summary>
        public void Logout(User user)
        {
            try
            {
                user.IsFirstLogin = false;
                _logger.InfoFormat("Logging out user {0}", user.Name);
                _locker.UnlockLicense(user.Name);
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Takes the serial from the text before the first '-' in each lock name. Locks whose
        /// serial is not a loaded license, such as demo and founder locks, are not counted, and
        /// types match on equality or a numeric difference of 10.
        /// </summary>
        public int LoginCount(LicenseType type)
        {
            IList<string> locks = _locker.GetLicenseLocks();
            int result = 0;
            foreach (string lockVal in locks)
            {
                int indx = lockVal.IndexOf('-');
                string serialno = lockVal.Substring(0, indx);
                ILicense l = GetLicense(serialno);
                if (l != null)
                {
                    if (l.EffectiveType == type || (int)l.EffectiveType == (int)type + 10 || (int)l.EffectiveType == (int)type - 10)
                    {
                        result++;
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Earliest expiry date among all licenses, active or not; MinValue when there are none.
        /// </summary>
        public DateTime GetLicenseExpiry()
        {
            return _licenses.Count > 0 ? _licenses.Min(l => l.Value.Expiry).Date : DateTime.MinValue;
        }
        /// <summary>
        /// The server returns MinValue on failure, which sets _onlineFailed. Any other date that
        /// differs from the stored one replaces the license: it is removed, a new activation code
        /// is built for this machine's registration, and AddLicense re-adds it, which rechecks and
        /// rewrites the files. The server value is returned either way.
        /// </summary>
        public DateTime GetOnlineExpiry(string serialNumber)
        {
            _logger.InfoFormat("Getting online expiry for {0}", serialNumber);
            ILicense license = GetLicense(serialNumber);
            DateTime actExpiry = WebClient.GetExpiry(serialNumber, _appsettings.Version);
            _logger.InfoFormat("Online expiry is {0}", actExpiry.ToString());
            if (actExpiry != license.Expiry && actExpiry != DateTime.MinValue)
            {
                _logger.Info("Removing license and adding with new date");
                _licenses.Remove(serialNumber);
                string newcode = LicenseParser.CreateActivationCode(RegistrationNumber, serialNumber, license.Type, license.Seats, actExpiry);
                AddLicense(newcode, serialNumber, license.Type, license.Seats, actExpiry);
            }
            else if (actExpiry == DateTime.MinValue)
            {
                _onlineFailed = true;
            }
            return actExpiry;
        }
        /// <summary>
        /// Returns the earliest server expiry across a snapshot of the licenses: MaxValue when
        /// there are none, and MinValue if any call fails. The snapshot is needed because each call
        /// may remove and re-add entries.
        /// </summary>
        public DateTime GetOnlineExpiry()
        {
            DateTime result;
            DateTime soonest = DateTime.MaxValue;
            foreach (ILicense license in _licenses.Values.ToArray())
            {
                result = GetOnlineExpiry(license.SerialNumber);
                if (result < soonest)
                {
                    soonest = result;
                }
            }
            return soonest;
        }

        /// <summary>
        /// The server replies with either an activation code or text starting "Error: ". Known
        /// error texts map to specific results; any other error text leaves Unknown. A successful
        /// code goes through AddLicense, so its exceptions propagate to the caller.
        /// </summary>
        public LicenseActivationResult ActivateOnline(string serialNumber, string company, string contact, string email, string appName, string version, bool reactivate)
        {
            _logger.InfoFormat("Starting online activation for serial number {0}", serialNumber);
            string actcode = WebClient.ActivateOnline(serialNumber, RegistrationNumber, company, contact, email, appName, version, reactivate);
            LicenseActivationResult result = LicenseActivationResult.Unknown;
            _logger.InfoFormat("Online activation result: {0}", actcode);
            if (!string.IsNullOrWhiteSpace(actcode))
            {
                if (actcode.Substring(0, 7) != "Error: ")
                {
                    LicenseType s_type = LicenseParser.GetLicenseTypeFromActivation(actcode, serialNumber);
                    int s_Seats = LicenseParser.GetSeatsFromActivation(actcode, serialNumber);
                    DateTime s_Expiry = LicenseParser.GetExpiryFromActivation(actcode, serialNumber);
                    if (AddLicense(actcode, serialNumber, s_type, s_Seats, s_Expiry))
                    {
                        result = LicenseActivationResult.Success;
                        _logger.Info("Online activation successful");
                    }
                    else
                    {
                        result = LicenseActivationResult.AddLicenseFailed;
                        _logger.InfoFormat("Online activation failed: {0}", actcode);
                    }
                }
                else if (actcode.Contains("is not a valid serial number.")
                    || actcode.Contains("is not valid for this product.")
                    || actcode.Contains("has product type of SDK which does not match activating type of SDK.NET")
                    || actcode.Contains("Specified serial number is 'master' license type and cannot be activated."))
                {
                    result = LicenseActivationResult.InvalidSerialNumber;
                }
                else if (actcode.Contains("has already been activated."))
                {
                    result = LicenseActivationResult.LicenseAlreadyActivated;
                }
                else if (actcode.Contains("has already been activated the maximum number of times."))
                {
                    result = LicenseActivationResult.LicenseActivatedMaximumTimes;
                }
                else if (actcode.Contains("has zero seats assigned."))
                {
                    result = LicenseActivationResult.NoSeatsAssigned;
                }
            }
            return result;
        }
        /// <summary>
        /// Keeps a snapshot, erases the file and the in-memory set, then reactivates each license
        /// with forced reactivation. It stops at the first failure, so licenses after it are not
        /// restored, and returns the last result, or Unknown when there were none.
        /// </summary>
        public LicenseActivationResult ReactivateLicenses(string company, string contact, string email, string appName, string version)
        {
            _logger.Info("Reactivating licenses");
            LicenseActivationResult result = LicenseActivationResult.Unknown;
            ILicense[] lics = _licenses.Values.ToArray();
            EraseLicenseFile();
            foreach (License lic in lics.Cast<License>())
            {
                result = ActivateOnline(lic.SerialNumber, company, contact, email, appName, version, true); // force reactivation
                if (result != LicenseActivationResult.Success)
                {
                    _logger.InfoFormat("Reactivation for {0} failed", lic.SerialNumber);
                    break;
                }
            }
            return result;
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Gives the decimal text of a 16-bit CRC over the volume serial of the drive holding the
        /// license file, so the value is between 0 and 65535.
        /// </summary>
        private string GetRegistrationNumber()
        {
            string root = Path.GetPathRoot(_licenseFile.FullName);
            ushort checksum = CRC16.ComputeChecksum(DriveFunctions.GetVolumeSerial(root));
            return checksum.ToString();
        }
        /// <summary>
        /// Layout: one leading byte, then records of a 35-byte ASCII activation code followed by a
        /// 10-byte space-padded serial, as WriteLicenseFile produces them. Invalid codes and
        /// Developer licenses are dropped. A serial already in the dictionary, for example one that
        /// is in both files, makes Add throw. The logged count is the running total, not the count
        /// for this file.
        /// </summary>
        private void ReadLicenseFile(FileInfo file)
        {
            byte[] bytes = new byte[35];
            using (FileStream fs = file.OpenRead())
            {
                fs.Seek(1, SeekOrigin.Begin); // Skip "Z" to process lines
                int n = fs.Read(bytes, 0, 35);
                while (n > 0)
                {
                    string activation = Encoding.ASCII.GetString(bytes);
                    // The buffer is reused; the serial is taken only from the first 10 bytes, so
                    // leftover bytes from the activation code do not affect it.
                    n = fs.Read(bytes, 0, 10);
                    string serialnum = Encoding.ASCII.GetString(bytes, 0, 10).Trim();
                    ILicense license = GetLicenseFromActivation(activation, serialnum);
                    if (license != null && license.Type != LicenseType.Developer) // don't process outdated licenses again
                    {
                        this._licenses.Add(serialnum, license);
                    }
                    n = fs.Read(bytes, 0, 35);
                }
            }
            _logger.InfoFormat("Read {0} licenses from license file {1}", Licenses.Count.ToString(), file.Name);
        }
        /// <summary>
        /// Both buffers begin with the "Z" byte the reader skips, so a length above 1 means at
        /// least one record. The main file is deleted when there are no limited licenses, while the
        /// unlimited file is left alone when there are no unlimited ones. The return value is the
        /// outcome of the last file operation attempted. The reader expects 35-character codes and
        /// 10-character serials.
        /// </summary>
        private bool WriteLicenseFile()
        {
            System.Text.StringBuilder activations = new System.Text.StringBuilder("Z");
            System.Text.StringBuilder unlimited = new System.Text.StringBuilder("Z");
            foreach (ILicense l in _licenses.Values)
            {
                if (!l.Unlimited)
                {
                    activations.Append(l.ActivationCode);
                    activations.Append(l.SerialNumber.PadRight(10));
                }
                else
                {
                    unlimited.Append(l.ActivationCode);
                    unlimited.Append(l.SerialNumber.PadRight(10));
                }
            }
            bool success;
            if (activations.Length > 1)
            {
                string licenseFilename = _licenseFile.FullName;
                try
                {
                    CreateLicenseFolder();
                    // Deleting before appending leaves a file with only the new records;
                    // File.Delete does not throw when the file is absent.
                    File.Delete(licenseFilename);
                    File.AppendAllText(licenseFilename, activations.ToString());
                    success = true;
                }
                catch (Exception ex)
                {
                    _logger.ErrorFormat("Writing license file {0} failed:\r\n{1}", _licenseFile.Name, ex.ToString());
                    success = false;
                }
            }
            else
            {
                string licenseFilename = _licenseFile.FullName;
                try
                {
                    CreateLicenseFolder();
                    File.Delete(licenseFilename);
                    success = true;
                }
                catch (Exception ex)
                {
                    _logger.ErrorFormat("Writing license file {0} failed:\r\n{1}", _licenseFile.Name, ex.ToString());
                    success = false;
                }
            }
            if (unlimited.Length > 1)
            {
                string licenseFilename = Path.Combine(_licenseFile.DirectoryName, UNLIMITED_FILE);
                try
                {
                    CreateLicenseFolder();
                    File.Delete(licenseFilename);
                    File.AppendAllText(licenseFilename, unlimited.ToString());
                    success = true;
                }
                catch (Exception ex)
                {
                    _logger.ErrorFormat("Writing license file {0} failed:\r\n{1}", UNLIMITED_FILE, ex.ToString());
                    success = false;
                }
            }
            return success;
        }
        /// <summary>
        /// Returns null for a code that fails the format check. Because the current registration is
        /// substituted off Windows, the registration mismatch branch of CheckValidLicenses can only
        /// trigger for licenses loaded on Windows.
        /// </summary>
        private ILicense GetLicenseFromActivation(string activationCode, string serialNumber)
        {
            ILicense license = null;
            if (ValidateActivationCode(activationCode, serialNumber, false))
            {
                string regNum = LicenseParser.GetRegistrationFromActivation(activationCode, serialNumber);
                // on non-Windows platforms the current registration number is used
                if (!System.OperatingSystem.IsWindows())
                {
                    regNum = RegistrationNumber;
                }
                LicenseType type = LicenseParser.GetLicenseTypeFromActivation(activationCode, serialNumber);
                int seats = LicenseParser.GetSeatsFromActivation(activationCode, serialNumber);
                DateTime expiry = LicenseParser.GetExpiryFromActivation(activationCode, serialNumber);
                license = new License(activationCode, serialNumber, regNum, type, seats, expiry, _localizer);
            }
            return license;
        }
        /// <summary>
        /// Creates the license folder if it is missing, so writes succeed on a first activation.
        /// </summary>
        private void CreateLicenseFolder()
        {
            string licensefolder = _licenseFile.DirectoryName;
            if (!System.IO.Directory.Exists(licensefolder))
            {
                System.IO.Directory.CreateDirectory(licensefolder);
            }
        }
        #endregion
        /// <summary>
        /// Takes the lowest seat index with no matching lock, then asks the provider to lock it.
        /// For example, with 3 seats and locks "ABC-0-x" and "ABC-1-y", seat 2 is used. Returns
        /// false when every seat is taken or the lock fails, and fetches the lock list again for
        /// each seat it probes.
        /// </summary>
        public bool TryLicense(ILicense license, User user)
        {
            int seat = -1;
            bool loggedIn = false;
            for (int i = 0; i < license.Seats; i++)
            {
                if (IsThereUnusedSeatForLicense(license.SerialNumber, i))
                {
                    seat = i;
                    break;
                }
            }
            if (seat >= 0)
            {
                string lockname = GetLockName(user.Name, license.SerialNumber, seat);
                loggedIn = _locker.LockLicense(lockname);
            }
            return loggedIn;
        }

        /// <summary>
        /// Returns the text after the second '-' in each lock name with backslashes restored; demo
        /// and founder locks are included.
        /// </summary>
        public IList<string> GetLoggedInUsers()
        {
            var locks = _locker.GetLicenseLocks();
            IList<string> result = new List<string>();
            foreach (var lockname in locks)
            {
                // lock name > "100-0-%bs%%bs%USERNAME"
                // where %bs% = escaped backslash that is part of node and user
                int start = StringFunctions.NthIndexOf(lockname, '-', 2);
                string user = lockname.Substring(start + 1);
                user = user.Replace(ESCAPED_BS, @"\");
                result.Add(user);
            }
            return result;
        }
        /// <summary>
        /// A seat is free when no current lock name matches "&lt;serial&gt;-&lt;seat&gt;-*",
        /// whichever user holds it.
        /// </summary>
        private bool IsThereUnusedSeatForLicense(string serialNumber, int seat)
        {
            string pattern = GetLockPattern(serialNumber, seat);
            bool result = true;
            IList<string> locks = _locker.GetLicenseLocks();
            foreach (string lockName in locks)
            {
                if (TryMatchPattern(pattern, lockName))
                {
                    result = false;
                    break;
                }
            }
            return result;
        }
        /// <summary>
        /// Match a string to a case-insensitive regex pattern that supports wildcards ('*' or '?')
        /// </summary>
        /// <param name="pattern">A pattern supporting '?' and '*' wildcards</param>
        /// <param name="lockName">Any string</param>
        /// <returns>true if lockName matches pattern, false otherwise</returns>
        public static bool TryMatchPattern(string pattern, string lockName)
        {
            Regex regex = new Regex("^" +
                Regex.Escape(pattern).Replace(@"\*", ".*").Replace(@"\?", ".") +
                "$", RegexOptions.IgnoreCase);
            return regex.IsMatch(lockName);
        }
        /// <summary>
        /// For serial "ABC" and seat 1 this yields "ABC-1-*", matching any user holding that seat.
        /// </summary>
        private static string GetLockPattern(string serialNumber, int seat)
        {
            string pattern = serialNumber + "-" + seat.ToString() + "-*";
            return pattern;
        }
        /// <summary>
        /// An empty server reply counts as a match but marks the service unreachable, so a mismatch
        /// is reported only when the server returns a non-empty registration different from this
        /// machine's.
        /// </summary>
        private bool CheckRegistrationInDatabase(string serialNumber)
        {
            this._databaseRegistration = WebClient.GetRegistration(serialNumber, _appsettings.Version);
            bool result = this._databaseRegistration == RegistrationNumber || this._databaseRegistration == string.Empty;
            if (this._databaseRegistration == string.Empty)
            {
                this._onlineFailed = true; // empty string is no internet connection or no server to talk to so quit checking
            }
            return result;
        }
    }
}

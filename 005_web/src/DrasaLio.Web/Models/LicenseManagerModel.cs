using DrasaLio.Licensing;
using DrasaLio.Localization;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DrasaLio.Web;

/// <summary>
/// The state of the licence manager: the registration number, the licences and whether they are valid
/// </summary>
public class LicenseManagerModel
{
    public LicenseManagerModel(ILicenseManager underlyingmodel, ILocalizer localizer)
    {
        RegistrationNumber = underlyingmodel.RegistrationNumber;
        Unactivated = underlyingmodel.Unactivated;
        if (Unactivated)
        {
            UnactivatedExpiry = underlyingmodel.UnactivatedExpiry;
        }
        LicenseProblem = underlyingmodel.LicenseProblem;
        Licenses = underlyingmodel.Licenses.Select(x => new LicenseModel(x, localizer)).ToList();
    }

    public string RegistrationNumber { get; set; }
    public bool Unactivated { get; set; }
    public DateTime UnactivatedExpiry { get; set; }
    public LicenseValidation LicenseProblem { get; set; }
    public List<LicenseModel> Licenses { get; set; }
}

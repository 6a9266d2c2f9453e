using DrasaLio.Licensing;
using DrasaLio.Localization;
using System;
using System.Linq;

namespace DrasaLio.Web;

/// <summary>
/// A licence as shown in and sent from the licence manager
/// </summary>
public class LicenseModel
{
    public LicenseModel()
    {
    }

    public LicenseModel(ILicense underlyingmodel, ILocalizer localizer)
    {
        SerialNumber = underlyingmodel.SerialNumber;
        ActivationCode = underlyingmodel.ActivationCode;
        Active = underlyingmodel.Active;
        Expiry = underlyingmodel.Expiry;
        Seats = underlyingmodel.Seats;
        Unlimited = underlyingmodel.Unlimited;
        Type = localizer.GetLocalizedEnumMembers(typeof(LicenseType)).Where(x => (LicenseType)x.Value == underlyingmodel.Type).FirstOrDefault()?.LocalizedString ?? underlyingmodel.Type.ToString();
    }

    public string SerialNumber { get; set; }
    public string ActivationCode { get; set; }
    public bool Active { get; set; }
    public DateTime Expiry { get; set; }
    public int Seats { get; set; }
    public bool Unlimited { get; set; }
    public string Type { get; set; }
}

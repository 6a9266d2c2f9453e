using System;
using DrasaLio.Security;

namespace DrasaLio.Licensing {
    public interface ILicense {
        string ActivationCode { get; }
        bool Active { get; }
        DateTime Expiry { get; }
        string RegistrationNumber { get; }
        int Seats { get; }
        string SerialNumber { get; }
        LicenseType Type { get; }
        LicenseType EffectiveType { get; }
        bool Unlimited { get; }
    }
}

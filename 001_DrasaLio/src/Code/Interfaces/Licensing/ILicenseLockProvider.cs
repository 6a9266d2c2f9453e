using System;
using System.Collections.Generic;

namespace DrasaLio.Licensing;
public interface ILicenseLockProvider {
    void Dispose(bool isDisposing);
    IList<string> GetLicenseLocks();
    Boolean LockLicense(string lockName);
    void UnlockLicense(string user);
}

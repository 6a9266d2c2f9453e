using System;
using System.Collections.Generic;
using DrasaLio.Security;

namespace DrasaLio.Plugins {
    public interface IApplicationPlugin: IBasePlugin {
        bool AfterSetup();
        bool BeforeLogin(string userName);
        bool AfterLogin(IUser user);

        void OnShutdown();

        object CreateSupportTicket(Exception exception, List<string> attachments, string message);
    }
}

using System.ComponentModel;
using DrasaLio.Localization;

namespace DrasaLio.Filtering {
    public interface IFilterConnection {
        string DisplayName { [Description("The localized version of Name.")] get; }
        string Name { [Description("The name of the connection.")] get; }
        void SetReferences(ILocalizer localizer);
    }
}

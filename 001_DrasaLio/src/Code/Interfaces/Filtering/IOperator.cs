using System;
using System.Collections.Generic;
using System.ComponentModel;
using DrasaLio.Localization;

namespace DrasaLio.Filtering {
    public interface IOperator {
        string DisplayName { [Description("The localized version of Name.")] get; }
        string Name { [Description("The descriptive name of the operator.")] get; }
        bool Not { [Description("True to use the NOT version of the operator.")] get; set; }
        bool HasNotVersion { [Description("True if there's a NOT version of this operator.")] get; }
        int MaximumNumberOfValues { [Description("The maximum number of values allowed for the operator.")] get; }
        IList<Type> WorksWith { [Description("The data types this operator works with.")] get; }

        void SetReferences(ILocalizer localizer);
    }
}

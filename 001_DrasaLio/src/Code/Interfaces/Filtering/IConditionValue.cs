using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace DrasaLio.Filtering {
    public enum ConditionValueTypes {
        [Description("ENUM_CAP_CONDITIONVALUETYPE_LITERAL")]
        Literal,
        Value = Literal,
        Constant = Literal,
        [Description("ENUM_CAP_CONDITIONVALUETYPE_FIELD")]
        Field,
        [Description("ENUM_CAP_CONDITIONVALUETYPE_EXPRESSION")]
        Expression,
        [Description("ENUM_CAP_CONDITIONVALUETYPE_DATABASEEXPRESSION")]
        DatabaseExpression
    }

    public interface IConditionValue {
        object Value { [Description("The value, which may be a literal, expression, or field.")] get; set; }
        
        object EvaluatedValue { [Description("The evaluated value (same as Value for literal or field).")] get; set; }

        Type ValueType { [Description("The data type for the value.")] get; set; }

        bool ConvertValue { [Description("True if a string value should be converted to the proper data type.")] get; set; }

        string ErrorMessage { [Description("The message of any error that occurred when evaluating the value.")] get; }
    }
}

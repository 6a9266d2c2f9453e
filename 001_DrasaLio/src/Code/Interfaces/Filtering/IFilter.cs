using System.ComponentModel;
using DrasaLio.Collections;
using DrasaLio.DataDictionary;

namespace DrasaLio.Filtering {
    public interface IConditionValues : ICollection<IConditionValue> {
        IConditionValue this[int index] { get; set; }

        bool ConvertValue { [Description("True if a string value should be converted to the proper data type.")] get; set; }

        Type ValueType { [Description("The data type for the values.")] get; set; }

        void AddValues(IConditionValues values);
        void Add(object value);
    }

    public interface IFilterCondition : IItem {
        bool AskAtRuntime { [Description("True if the value for this condition should be set at runtime.")] get; set; }

        int CloseParentheses { [Description("The number of closing parentheses to suffix the condition with.")] get; set; }

        IFilterConnection Connection { [Description("Specifies how this condition is connected to the previous one.")] get; set; }

        string CustomAskAtRuntimePrompt { get; set; }

        string Description { [Description("The description for the condition.")] get; set; }

        bool DisplayCondition { [Description("True to display the condition in the filter description.")] get; set; }

        string ErrorMessage { [Description("The message of any error that occurred when evaluating the description.")] get; }

        string EvaluatedDescription { [Description("The evaluated description for the condition.")] get; }

        bool HasCustomDescription { [Description("True if the condition has a custom description.")] get; }

        Field Field { [Description("The field to filter on.")] get; set; }

        bool Ignore { [Description("True to ignore this condition.")] get; set; }

        bool IgnoreTimeComponent { [Description("True to ignore the time component of datetime values.")] get; set; }

        bool Not { [Description("True if the condition uses the NOT of the operator.")] get; set; }

        int OpenParentheses { [Description("The number of opening parentheses to prefix the condition with.")] get; set; }

        IOperator Operator { [Description("The operator for the condition.")] get; set; }

        Table SelectedTable { [Description("The table the field was selected from (may not be the real table but one of AppearsInTable tables).")] get; set; }

        IConditionValues Values { [Description("A list of the evaluated values for the filter condition.")] get; }

        ConditionValueTypes Type { [Description("The type of comparison for the condition.")] get; set; }

        bool Visible { get; set; }
        bool SaveOnRun { get; set; }
        bool IgnoreByDefault { get; set; }

        string GetConditionValue(int index);
    }
}

namespace DrasaLio.Web;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using DrasaLio.Filtering;
using DrasaLio.Localization;

/// <summary>
/// The filter operators offered by the filter editor: each operator once, followed by its NOT form where it has one
/// </summary>
public static class Operators
{
    private static readonly Type[] _operatorTypes = new[]
    {
        typeof(OperatorEquals),
        typeof(OperatorOneOf),
        typeof(OperatorBegins),
        typeof(OperatorContains),
        typeof(OperatorEnds),
        typeof(OperatorGreater),
        typeof(OperatorGreaterEqual),
        typeof(OperatorLess),
        typeof(OperatorLessEqual),
        typeof(OperatorBetween),
        typeof(OperatorBlank),
        typeof(OperatorYes)
    };

    /// <summary>
    /// New instances of all operators, the NOT forms included
    /// </summary>
    public static ObservableCollection<IOperator> GetOperators()
    {
        ObservableCollection<IOperator> operators = new();
        foreach (Type type in _operatorTypes)
        {
            IOperator op = CreateOperator(type, false);
            operators.Add(op);
            if (op.HasNotVersion)
            {
                operators.Add(CreateOperator(type, true));
            }
        }
        return operators;
    }

    /// <summary>
    /// The operators that work with a data type
    /// </summary>
    public static IList<IOperator> GetOperatorsForDataType(Type datatype)
    {
        return GetOperators().Where(x => x.WorksWith.Contains(datatype)).ToList();
    }

    /// <summary>
    /// A new operator found by its class name (OperatorEquals) or by its name (equals, does not equal); null if none is called so
    /// </summary>
    public static IOperator GetOperator(string name)
    {
        if (string.IsNullOrEmpty(name))
        {
            return null;
        }
        IOperator op = GetOperators().FirstOrDefault(x => !x.Not && x.GetType().Name.Equals(name, StringComparison.OrdinalIgnoreCase));
        return op ?? GetOperators().FirstOrDefault(x => x.Name.Equals(name, StringComparison.OrdinalIgnoreCase));
    }

    private static IOperator CreateOperator(Type type, bool not)
    {
        IOperator op = (IOperator)Activator.CreateInstance(type);
        op.SetReferences(Localizer.CurrentLocalizer);
        op.Not = not;
        return op;
    }
}

/*
 * Resolves GETCONDITIONVALUE(field, index) calls to values taken from the filter conditions and
 * collects them in ConditionValues under a key built from the field name and index. The field is
 * looked up in the data dictionary, and the values of all conditions on it are taken in order. The
 * 1-based index picks one of them; when none is there, a default for the field's data type is
 * stored instead.
 */
using DrasaLio.DataDictionary;
using DrasaLio.Filtering;

namespace DrasaLio.SQLServices;

public class HandleGetConditionValueSQLStatementVisitor : SQLStatementVisitor
{
  private const string _getconditionvaluefunction = "GETCONDITIONVALUE";
  private readonly IFilterConditions _filterConditions;
  private readonly IDataDictionary _datadictionary;

  /// <summary>
  /// A repeated call with the same field and index overwrites the earlier entry.
  /// </summary>
  public Dictionary<String, object> ConditionValues { get; set; }

  public HandleGetConditionValueSQLStatementVisitor(SQLOutputOptions options, IFilterConditions filterConditions, IDataDictionary datadictionary)
  {
    OutputOptions = options;
    _filterConditions = filterConditions;
    ConditionValues = new();
    _datadictionary = datadictionary;
  }

  public override void Visit(GenericFunction genericfunction)
  {
    if (genericfunction.FunctionName.ToUpper() == _getconditionvaluefunction)
    {
      var fieldnameConstant = genericfunction.Arguments[0] as ConstantExpression;
      if (fieldnameConstant != null)
      {
        var indexConstant = genericfunction.Arguments[1] as ConstantExpression;
        if (indexConstant != null)
        {
          // The index constant must hold a boxed int, or this cast throws.
          int index = (int)indexConstant.Constant;
          string fieldname = fieldnameConstant.Constant.ToString().Replace("'", "").Replace("\"", "");
          // Quotes are stripped from the name, and dots become underscores in the key:
          // 'Orders.Date' with index 2 gives key 'Orders_Date_2'.
          string key = fieldname.Replace(".", "_") + "_" + indexConstant.Constant.ToString();
          var field = _datadictionary.Fields[fieldname];
          IEnumerable<IConditionValue>? conditionvalues = _filterConditions.Where(x => x.Field == field).SelectMany(y => y.Values);

          // An index of 0 or past the end, or a null entry, falls through to the default branch.
          if (conditionvalues.Any() && conditionvalues.ElementAtOrDefault(index - 1) != null)
          {
            object value = conditionvalues.ElementAt(index - 1).Value;
            ConditionValues[key] = value;
          }
          else
          {
            // DateTime fields fall back to the current time, strings to an empty string, and other
            // types to their parameterless instance, such as 0 for int.
            if (field.EffectiveDataType == typeof(DateTime))
            {
              ConditionValues[key] = DateTime.Now;
            }
            else if (field.EffectiveDataType == typeof(String))
            {
              ConditionValues[key] = string.Empty;
            }
            else
            {
              ConditionValues[key] = Activator.CreateInstance(field.EffectiveDataType);
            }
            
          }
        }
      }
    }

    base.Visit(genericfunction);
  }
}

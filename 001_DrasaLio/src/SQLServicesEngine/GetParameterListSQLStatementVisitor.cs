/*
 * Walks a parsed SQL statement and appends the value behind each parameter slot to the caller's
 * NewParameterValues list, in the order the slots are visited. GETPARAMETER calls add the value of
 * the matching expression parameter. Variable references add their own value, or else the next
 * manual parameter. LIKE filters whose right side joins a value to '%' can be collapsed into one
 * pre-built pattern value.
 */
using DrasaLio.DataDictionary;

namespace DrasaLio.SQLServices;

public class GetParameterListSQLStatementVisitor : SQLStatementVisitor
{
  private const string _getparameterfunction = "GETPARAMETER";

  /// <summary>
  /// Caller-owned list, filled in place in visit order.
  /// </summary>
  private List<object> NewParameterValues { get; set; }

  /// <summary>
  /// Copy of the option's manual parameters, consumed front to back, so the first reference without
  /// a value gets the first manual value.
  /// </summary>
  private Queue<object> ManualParameters { get; set; }

  public GetParameterListSQLStatementVisitor(SQLOutputOptions options, List<object> newparameterslist)
  {
    OutputOptions = options;
    NewParameterValues = newparameterslist;
    ManualParameters = new Queue<object>(options.ManualParameters);

  }

  public override void Visit(GenericFunction genericfunction)
  {
    if (genericfunction.FunctionName.ToUpper() == _getparameterfunction)
    {
      var paramname = genericfunction.Arguments[0] as DbObject;
      // Picks the parameter whose name occurs inside the field name, preferring the longest: for
      // field 'P_CustomerId' with parameters 'Customer' and 'CustomerId', 'CustomerId' wins.
      Parameter? param = OutputOptions.ExpressionParameters.Where(x => paramname.Field.Name.Contains(x.Name)).OrderByDescending(x => x.Name.Length).FirstOrDefault();
      // When the function is to be output as a parameter name, no value is collected here.
      if (param != null && !OutputOptions.ReplaceParameterFunctionWithParameterName)
      {
        NewParameterValues.Add(param.Value);
      }
    }

    base.Visit(genericfunction);
  }

  public override void Visit(VariableReferenceExpression variablereferenceexpression)
  {
    if (variablereferenceexpression.VariableValue != null)
    {
      NewParameterValues.Add(variablereferenceexpression.VariableValue);
    }
    else if (ManualParameters.Count > 0)
    {
      // Only references without their own value consume a manual parameter; once the queue is
      // empty, nothing is added.
      NewParameterValues.Add(ManualParameters.Dequeue());
    }

    base.Visit(variablereferenceexpression);
  }

  public override void Visit(LikePredicate likepredicate)
  {

    // only a filter's pattern (its value joined to '%') is folded into one value
    if (OutputOptions.EmbedLikeWildcard && likepredicate.RHS is CompoundExpression
      && (likepredicate.RHS as CompoundExpression).SubExpressions.TrueForAll(x => x is VariableReferenceExpression v ? v.VariableValue != null : x is ConstantExpression c && "'%'".Equals(c.Constant)))
    {
      string starter = string.Empty, middle = string.Empty, end = string.Empty;
      // Position decides the role: '%' at index 0 is a leading wildcard, a variable at index 0 or
      // 1 is the text, and '%' at index 1 or 2 is the trailing wildcard; '%' + ? + '%' with 'abc'
      // yields '%abc%', and ? + '%' yields 'abc%'.
      for (int i=0;i<(likepredicate.RHS as CompoundExpression).SubExpressions.Count;i++)
      {
        IExpression subexpression = (likepredicate.RHS as CompoundExpression).SubExpressions[i];
        if (subexpression is ConstantExpression && i == 0)
          starter = "%";
        if (subexpression is VariableReferenceExpression && i==0)
          middle = (subexpression as VariableReferenceExpression).VariableValue.ToString();
        if (subexpression is VariableReferenceExpression && i==1)
          middle = (subexpression as VariableReferenceExpression).VariableValue.ToString();
        if (subexpression is ConstantExpression && i == 1)
          end = "%";
        if (subexpression is ConstantExpression && i == 2)
          end = "%";
      }

      // The whole right side becomes one reference whose value is the finished pattern.
      likepredicate.RHS = new VariableReferenceExpression("?", starter + middle + end);
    }

    base.Visit(likepredicate);
  }
}

using System.Globalization;

namespace DrasaLio.ExpressionEvaluator;

/// <summary>
/// Hands out evaluators over the contexts of a context factory.
/// </summary>
public class EvaluatorFactory<T> : IEvaluatorFactory<T>
{
    private readonly List<Type> _types = [];

    public EvaluatorFactory(IContextFactory contextFactory)
    {
        ContextFactory = contextFactory;
    }

    public IContextFactory ContextFactory { get; set; }

    public void AddType(Type type)
    {
        if (!_types.Contains(type))
        {
            _types.Add(type);
        }
    }

    public IEvaluator<T> GetEvaluator()
    {
        return GetEvaluator(null);
    }

    public IEvaluator<T> GetEvaluator(object owner)
    {
        var evaluator = new Evaluator<T>(owner == null ? ContextFactory.GetContext() : ContextFactory.GetContext(owner)) { Owner = owner };
        foreach (var type in _types)
        {
            evaluator.AddType(type);
        }
        return evaluator;
    }

    /// <summary>
    /// Text in braces, like {Report.Name}, is an expression: returns its value as text.
    /// Any other text is returned as it is, and so is an expression that cannot be evaluated.
    /// </summary>
    public string EvaluateExpression(string expression, object owner)
    {
        if (string.IsNullOrEmpty(expression) || !expression.StartsWith('{') || !expression.EndsWith('}'))
        {
            return expression;
        }
        try
        {
            var result = GetEvaluator(owner).Evaluate(expression.Substring(1, expression.Length - 2));
            return Convert.ToString(result, ContextFactory.Culture ?? CultureInfo.CurrentCulture);
        }
        catch (Exception)
        {
            return expression;
        }
    }
}

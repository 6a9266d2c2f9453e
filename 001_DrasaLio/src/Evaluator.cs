using Flee.PublicTypes;

namespace DrasaLio.ExpressionEvaluator;

/// <summary>
/// Compiles and evaluates one expression at a time in a Flee expression context.
/// </summary>
public class Evaluator<T> : IEvaluator<T>
{
    private IGenericExpression<T> _expression;
    private object _owner;

    public Evaluator(ExpressionContext context)
    {
        Context = context;
    }

    public ExpressionContext Context { get; set; }

    /// <summary>
    /// The object whose members the expression can use. Changing it points an already compiled expression at the new owner.
    /// </summary>
    public object Owner
    {
        get { return _owner; }
        set
        {
            _owner = value;
            if (_expression != null && value != null)
            {
                _expression.Owner = value;
            }
        }
    }

    public void AddType(Type type)
    {
        Context.Imports.AddType(type);
    }

    public void CompileExpression(string expression)
    {
        _expression = Context.CompileGeneric<T>(expression);
        if (_owner != null)
        {
            _expression.Owner = _owner;
        }
    }

    public T Evaluate()
    {
        return _expression.Evaluate();
    }

    public T Evaluate(string expression)
    {
        CompileExpression(expression);
        return Evaluate();
    }
}

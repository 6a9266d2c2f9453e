using Flee.PublicTypes;

namespace DrasaLio.ExpressionEvaluator {
    public interface IEvaluatorFactory<T> {
        IEvaluator<T> GetEvaluator();
        IEvaluator<T> GetEvaluator(object owner);
        void AddType(Type type);
        string EvaluateExpression(string expression, object owner);
        IContextFactory ContextFactory { get; set; }
    }

    public interface IEvaluator<T> {
        object Owner { get; set; }

        void AddType(Type type);
        void CompileExpression(string expression);
        ExpressionContext Context { get; set; }
        T Evaluate();
        T Evaluate(string expression);
    }
}

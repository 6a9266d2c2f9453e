using Flee.PublicTypes;
using System.Globalization;

namespace DrasaLio.ExpressionEvaluator {
    public interface IContextFactory {
        CultureInfo Culture { get; set; }
        void AddType(Type type);
        ExpressionContext GetContext();
        ExpressionContext GetContext(object owner);
    }
}

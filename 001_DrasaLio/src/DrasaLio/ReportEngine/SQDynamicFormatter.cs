/*
 * Supplies a DevExpress criteria function, DynamicFormatString, that treats its first operand as a
 * Flee expression and evaluates it with the second operand bound to the variable "value".
 */
using DrasaLio.ExpressionEvaluator;
using Flee.PublicTypes;
using DevExpress.Data.Filtering;


namespace DrasaLio.ReportEngine
{
    public class SQDynamicFormatter : ICustomFunctionOperator
    {
        private readonly ExpressionContext _context;
        public SQDynamicFormatter(IContextFactory contextFactory)
        {
            _context = contextFactory.GetContext();
        }
        #region ICustomFunctionOperator Members

        object ICustomFunctionOperator.Evaluate(params object[] operands)
        {
            // Needs at least two operands; the shared context's variable is overwritten on every
            // call.
            _context.Variables["value"] = operands[1];
            return _context.CompileDynamic(operands[0].ToString()).Evaluate();
        }

        string ICustomFunctionOperator.Name
        {
            get { return "DynamicFormatString"; }
        }

        Type ICustomFunctionOperator.ResultType(params Type[] operands)
        {
            return typeof(string);
        }

        #endregion


    }
}

using System.Data;
using Flee.PublicTypes;

namespace DrasaLio.DataEngine
{
    /// <summary>
    /// Evaluates a calculated field's formula for each row of a result table. The formula names the
    /// table's columns; their values are read from the current row.
    /// </summary>
    public class SQCalculatedField
    {
        private readonly ExpressionContext _context;

        public SQCalculatedField(ExpressionContext context)
        {
            _context = context;
            _context.Variables.ResolveVariableType += ResolveVariableType;
            _context.Variables.ResolveVariableValue += ResolveVariableValue;
        }

        /// <summary>
        /// The name of the column that receives the result.
        /// </summary>
        public string Name { get; set; }

        public string Expression { get; set; }

        public DataTable Table { get; set; }

        /// <summary>
        /// The type of the result (and of its column).
        /// </summary>
        public Type DataType { get; set; }

        public DataRow CurrentRow { get; set; }

        public IDynamicExpression Evaluator { get; private set; }

        /// <summary>
        /// Adds the result column to the table if it lacks it and compiles the formula to the field's data type.
        /// </summary>
        public void CompileExpression()
        {
            if (!Table.Columns.Contains(Name))
            {
                Table.Columns.Add(Name, DataType);
            }
            _context.Options.ResultType = DataType;
            Evaluator = _context.CompileDynamic(Expression);
        }

        private void ResolveVariableType(object sender, ResolveVariableTypeEventArgs e)
        {
            if (Table != null && Table.Columns.Contains(e.VariableName))
            {
                e.VariableType = Table.Columns[e.VariableName].DataType;
            }
        }

        private void ResolveVariableValue(object sender, ResolveVariableValueEventArgs e)
        {
            if (CurrentRow == null || !Table.Columns.Contains(e.VariableName))
            {
                return;
            }
            var value = CurrentRow[e.VariableName];
            if (value == DBNull.Value)
            {
                value = e.VariableType.IsValueType ? Activator.CreateInstance(e.VariableType) : null;
            }
            e.VariableValue = value;
        }
    }
}

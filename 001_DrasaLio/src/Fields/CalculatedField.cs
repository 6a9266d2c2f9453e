using DrasaLio.Library;
using System.ComponentModel.DataAnnotations.Schema;

namespace DrasaLio.DataDictionary
{
    public class CalculatedField : Field, ICalculatedField
    {
        private string _expression = "";
        private ExpressionTypes _expressionType = ExpressionTypes.Expression;

        [DontAutomaticallyTest]
        public override bool AllowValues
        {
            get
            {
                if (!Loading && ExpressionType == ExpressionTypes.Expression && GetFieldListCount() == 0)
                {
                    return false;
                }
                return base.AllowValues;
            }
            set => base.AllowValues = value;
        }

        [NotMapped]
        public bool UseValueConverter
        {
            get
            {
                if (!string.IsNullOrEmpty(ValueConverter))
                {
                    return true;
                }
                return false;
            }
        }

        public string Expression
        {
            get
            {
                return _expression;
            }
            set
            {
                if (_expression != value)
                {
                    _expression = value;
                    OnPropertyChanged();
                }
            }
        }

        public ExpressionTypes ExpressionType
        {
            get
            {
                return _expressionType;
            }
            set
            {
                if (_expressionType != value)
                {
                    _expressionType = value;
                    OnPropertyChanged();
                }
            }
        }
        
        [DontAutomaticallyTest]
        public bool UserDefinedFormula { get; set; }

        public CalculatedField()
        {
        }

        public CalculatedField(string name)
        {
            this.Name = name;
        }
    }
}

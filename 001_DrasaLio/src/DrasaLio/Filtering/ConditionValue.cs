/*
 * Holds one operand of a filter condition and turns it into a typed value on demand. The raw value
 * comes either from the Value setter or from the public _deserializedValue text, and the Value
 * getter converts it lazily according to type and ValueType, looking field references up in
 * fields. EvaluatedValue then either runs the text through an expression evaluator built from
 * contextFactory or passes Value through, caching the result and recording failures in
 * ErrorMessage. type, ValueType, fields and contextFactory should be set before either getter is
 * read, since the conversion depends on them.
 */
using System;
using DrasaLio.DataDictionary;
using DrasaLio.ExpressionEvaluator;

namespace DrasaLio.Filtering;

public class ConditionValue: IConditionValue
{
    /// <summary>
    /// Raw text that the Value getter falls back to, and only while _value is null.
    /// </summary>
    public string _deserializedValue;
    string _errorMessage;
    object _value;

    /// <summary>
    /// True only after EvaluatedValue has been assigned directly, which stops the non-expression
    /// branch from overwriting that assigned result with Value.
    /// </summary>
    bool _evaluatedValueSet = false;
    object _evaluatedValue;

    public IContextFactory contextFactory {get; set;}
    public IFieldCollection fields { get; set; }
    
    public ConditionValueTypes type { get; set; }

    public bool ConvertValue { get; set; }

    public ConditionValue()
    {
    }

    public ConditionValue(object value)
    {
        Value = value;
    }

    public string ErrorMessage
    {
        get { return _errorMessage; }
    }
    
    public object Value
    {
        get
        {
            // Conversion is lazy and its result replaces _value, so later reads reuse it. With
            // ConvertValue set, a string assigned for a non-string ValueType is converted on the
            // next read: "42" with ValueType Int32 becomes the int 42.
            if (_value == null)
            {
                _value = ConvertStringValue(_deserializedValue);
            }
            else if (ConvertValue && _value is string && ValueType != typeof(string))
            {
                _value = ConvertStringValue((string)_value);
            }
            return _value;
        }
        set
        {
            _value = value;
            // Clearing the cached evaluation makes EvaluatedValue recompute from the new value on
            // its next read.
            _evaluatedValue = null;
            _evaluatedValueSet = false;
        }
    }

    private object ConvertStringValue(string value)
    {
        object val;
        bool hasValue = !string.IsNullOrWhiteSpace(value);
        // For field operands the text must parse as a Guid, or Guid.Parse throws; the parsed Guid
        // keys the lookup in fields.
        if (type == ConditionValueTypes.Field)
        {
            val = fields[Guid.Parse(value)];
        }
        else
        {
            // Expression and other non-constant operands keep their raw text, so an expression
            // reaches the evaluator unconverted.
            if (ValueType == typeof(string) || type != ConditionValueTypes.Constant)
            {
                val = value;
            }
            else if (ValueType == typeof(DateTime) && hasValue)
            {
                val = DateTime.Parse(value);
            }
            else if (ValueType == typeof(DateTime) &&  !hasValue)
            {
                val = DateTime.MinValue;
            }
            else if (ValueType == typeof(bool) && hasValue)
            {
                // Non-empty text that is not "true" or "false" counts as true, so "yes" gives
                // true; blank text gives false in the next branch.
                if (!bool.TryParse(value, out bool result))
                {
                    result = true;
                }
                val = result; 
            }
            else if (ValueType == typeof(bool))
            {
                val = false;
            }
            else if (ValueType == typeof(Int16) && hasValue)
            {
                // Each numeric conversion throws on text that is not a number of that type or that
                // overflows it, such as "40000" for Int16.
                val = Convert.ToInt16(value);
            }
            else if (ValueType == typeof(Int32) && hasValue)
            {
                val = Convert.ToInt32(value);
            }
            else if (ValueType == typeof(Int64) && hasValue)
            {
                val = Convert.ToInt64(value);
            }
            else if (ValueType == typeof(decimal) && hasValue)
            {
                val = Convert.ToDecimal(value);
            }
            else if (ValueType == typeof(double) && hasValue)
            {
                val = Convert.ToDouble(value);
            }
            else if (ValueType == typeof(float) && hasValue)
            {
                val = Convert.ToSingle(value);
            }
            else if (ValueType == typeof(byte) && hasValue)
            {
                val = Convert.ToByte(value);
            }
            else
            {
                // Blank numeric text, or a ValueType not listed above, yields the boxed int 0
                // whatever ValueType is.
                val = 0;
            }
        }    
        return val;    
    }
    
    public System.Type ValueType { get; set; }


    public object EvaluatedValue
    {
        get
        {
            // Reset on every read, so the message reflects only the latest evaluation.
            _errorMessage = "";
            if (type == ConditionValueTypes.Expression)
            {
                try
                {
                    // An expression result is cached until Value is set again, and a null result
                    // is recomputed on each read. A ValueType not listed below leaves the result
                    // null.
                    if (_evaluatedValue == null)
                    {
                        if (ValueType == typeof(string))
                        {
                            var factory = new EvaluatorFactory<string>(contextFactory);
                            IEvaluator<string> eval = factory.GetEvaluator();
                            _evaluatedValue = eval.Evaluate(Value.ToString());
                        }
                        else if (ValueType == typeof(DateTime))
                        {
                            var factory = new EvaluatorFactory<DateTime>(contextFactory);
                            IEvaluator<DateTime> eval = factory.GetEvaluator();
                            _evaluatedValue = eval.Evaluate(Value.ToString());
                        }
                        else if (ValueType == typeof(Int16))
                        {
                            var factory = new EvaluatorFactory<Int16>(contextFactory);
                            IEvaluator<Int16> eval = factory.GetEvaluator();
                            _evaluatedValue = eval.Evaluate(Value.ToString());
                        }
                        else if (ValueType == typeof(Int32))
                        {
                            var factory = new EvaluatorFactory<Int32>(contextFactory);
                            IEvaluator<Int32> eval = factory.GetEvaluator();
                            _evaluatedValue = eval.Evaluate(Value.ToString());
                        }
                        else if (ValueType == typeof(Int64))
                        {
                            var factory = new EvaluatorFactory<Int64>(contextFactory);
                            IEvaluator<Int64> eval = factory.GetEvaluator();
                            _evaluatedValue = eval.Evaluate(Value.ToString());
                        }
                        else if (ValueType == typeof(bool))
                        {
                            var factory = new EvaluatorFactory<bool>(contextFactory);
                            IEvaluator<bool> eval = factory.GetEvaluator();
                            _evaluatedValue = eval.Evaluate(Value.ToString());
                        }
                        else if (ValueType == typeof(decimal))
                        {
                            var factory = new EvaluatorFactory<decimal>(contextFactory);
                            IEvaluator<decimal> eval = factory.GetEvaluator();
                            _evaluatedValue = eval.Evaluate(Value.ToString());
                        }
                        else if (ValueType == typeof(double))
                        {
                            var factory = new EvaluatorFactory<double>(contextFactory);
                            IEvaluator<double> eval = factory.GetEvaluator();
                            _evaluatedValue = eval.Evaluate(Value.ToString());
                        }
                        else if (ValueType == typeof(float))
                        {
                            var factory = new EvaluatorFactory<float>(contextFactory);
                            IEvaluator<float> eval = factory.GetEvaluator();
                            _evaluatedValue = eval.Evaluate(Value.ToString());
                        }
                        
                    }
                }
                catch (Exception)
                {
                    // Any exception from conversion or evaluation becomes this marker and a
                    // message instead of propagating. Because the marker is not null, it stays
                    // cached until Value changes.
                    _evaluatedValue = "*ERROR*";
                    _errorMessage = "The expression for the filter condition is invalid.";
                }
            }
            else
            {
                // Non-expression operands copy Value unless a result was assigned directly through
                // the setter.
                if (!_evaluatedValueSet)
                {
                    _evaluatedValue = Value;
                }
            }
            
            return _evaluatedValue;
        }
        set
        {
            _evaluatedValue = value;
            _evaluatedValueSet = true;
        }
    }

    public override string ToString()
    {
        // Reading EvaluatedValue here can trigger evaluation and update ErrorMessage as a side
        // effect.
        object value = EvaluatedValue;
        return value == null ? "null" : value.ToString();
    }
}

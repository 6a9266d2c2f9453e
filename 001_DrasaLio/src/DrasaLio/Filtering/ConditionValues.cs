/*
 * Keeps the operand list of one filter condition and pushes shared settings down to its items.
 * Each setter stores its setting and copies it to the items already present, and InsertItem copies
 * all five settings into each new item, so the items match the collection whatever order the setup
 * runs in. Insertion is capped by maximumNumberOfValues, which defaults to one.
 */
using System;
using System.Collections.ObjectModel;
using DrasaLio.DataDictionary;
using DrasaLio.ExpressionEvaluator;

namespace DrasaLio.Filtering;

public class ConditionValues: Collection<IConditionValue>, IConditionValues
{
    IContextFactory _contextFactory;
    private IFieldCollection _fields;
    /// <summary>
    /// Upper bound checked on each insert; lowering it later does not remove items already present.
    /// </summary>
    private int _maximumNumberOfValues = 1;
    private bool _convertValue = true;
    private Type _valueType;
    
    
    public IContextFactory contextFactory
    {
        get
        {
            return _contextFactory;
        }
        set
        {
            _contextFactory = value;
            // The loop casts each item to ConditionValue, so every item must be that concrete
            // class.
            foreach (ConditionValue item in this)
            {
                item.contextFactory = value;
            }
        }
    }

    public IFieldCollection fields
    {
        get
        {
            return _fields;
        }
        set
        {
            _fields = value;
            foreach (ConditionValue item in this)
            {
                item.fields = value;
            }
        }
    }

    public int maximumNumberOfValues
    {
        get
        {
            return _maximumNumberOfValues;
        }
        set
        {
            _maximumNumberOfValues = value;
        }
    }

    public bool ConvertValue
    {
        get
        {
            return _convertValue;
        }
        set
        {
            _convertValue = value;
            foreach (IConditionValue item in this)
            {
                item.ConvertValue = value;
            }
        }
    }

    public Type ValueType
    {
        get
        {
            return _valueType;
        }
        set
        {
            _valueType = value;
            foreach (IConditionValue item in this)
            {
                item.ValueType = value;
            }
        }
    }
    
    ConditionValueTypes _type;
    public ConditionValueTypes type
    {
        get
        {
            return _type;
        }
        set
        {
            _type = value;
            foreach (ConditionValue item in this)
            {
                item.type = value;
            }
        }
    }

    protected override void InsertItem(int index, IConditionValue item)
    {
        // With the default cap of one, a second insert throws the exception below.
        if (Count < maximumNumberOfValues)
        {
            base.InsertItem(index, item);
            ((ConditionValue) item).contextFactory = contextFactory;
            ((ConditionValue)item).fields = fields;
            ((ConditionValue)item).type = type;
            item.ValueType = ValueType;
            item.ConvertValue = ConvertValue;
        }
        else
        {
            throw new System.InvalidOperationException("There are too many values for this operator.");
        }
    }

    public void AddValues(IConditionValues values)
    {
        foreach (IConditionValue item in values)
        {
            Add(item);
        }
    }

    public void Add(object value)
    {
        // A value that is already an IConditionValue is inserted as it is, and anything else is
        // wrapped in a new ConditionValue. Both paths go through InsertItem and its cap.
        if (value is IConditionValue val)
        {
            base.Add(val);
        }
        else
        {
            Add(new ConditionValue(value));
        }
    }
}

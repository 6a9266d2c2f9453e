using DrasaLio.Collections;
using DrasaLio.ExpressionEvaluator;
using DrasaLio.Library;
using DrasaLio.Localization;
using DrasaLio.Storage;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data;

namespace DrasaLio.DataDictionary
{
    public class Parameter : BaseNamedItem, IParameter, INotifyPropertyChanged
    {
        [Key]
        public int UId { get; set; }
        public EFModels.ProjectInstance Project { get; set; }

        public string? _deserializedValue;
        private List<object>? _availableValues;

        [NotMapped]
        public List<object> AvailableValues { 
            get {
                if (_availableValues == null)
                {
                    _availableValues = new List<object>();
                }
                return _availableValues;
            }
        }
        public string? Caption { get; set; }

        [NotMapped]
        public bool IgnoreTimeComponent { get; set; }

        public string? SerializedType { get; set; }

        [NotMapped]
        public Type Type
        {
            get => Type.GetType(SerializedType);
            set => SerializedType = value.ToString();
        }

        public System.Data.ParameterDirection Direction { get; set; }

        private object? _value;
        [NotMapped]
        public object Value { 
            get {
                if (_value == null)
                {
                    _value = ConvertStringValue(_deserializedValue);
                }
                else if (_value is string && Type != typeof(string))
                {
                    _value = ConvertStringValue((string)_value);
                }
                return _value;
            }
            set
            {
                _value = value;
            }
        }

        public bool MultiValue { get; set; }

        private object ConvertStringValue(string? value)
        {
            object type = value;
            if (value == null || Type == typeof(string))
            {
                type = value;
            }
            else if (Type == typeof(DateTime))
            {
                type = string.IsNullOrEmpty(value) ? DateTime.Now : DateTime.Parse(value);
            }
            else if (Type == typeof(short))
            {
                type = short.Parse(value);
            }
            else if (Type == typeof(int))
            {
                type = int.Parse(value);
            }
            else if (Type == typeof(long))
            {
                type = long.Parse(value);
            }
            else if (Type == typeof(bool))
            {
                type = bool.Parse(value);
            }
            else if (Type == typeof(decimal))
            {
                type = decimal.Parse(value);
            }
            else if (Type == typeof(double))
            {
                type = double.Parse(value);
            }
            else if (Type == typeof(float))
            {
                type = float.Parse(value);
            }

            return type;
        }

    }
    public class StoredProcedure : MetaDataObject, IStoredProcedure
    {
        private List<Parameter> _parameters = new List<Parameter>();

        public List<Parameter> Parameters
        {
            get => _parameters;
            internal set => _parameters = value;
        }

        public StoredProcedure() { }

        public StoredProcedure(string name) : base(name)
        {
        }

        public Parameter AddParameter(string name, Type type, string caption)
        {
            return AddParameter(name, type, caption, ParameterDirection.Input);
        }

        public Parameter AddParameter(string name, Type type, string caption, ParameterDirection direction)
        {
            Parameter parameter = new()
            {
                Name = name,
                Type = type,
                Caption = caption,
                Direction = direction,
                Project = this.Project,
            };
            Parameters.Add(parameter);
            return parameter;
        }

    }
}

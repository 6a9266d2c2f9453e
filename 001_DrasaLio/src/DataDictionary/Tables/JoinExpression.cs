using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Runtime.CompilerServices;

namespace DrasaLio.DataDictionary
{
    /// <summary>
    /// A simple join expression: a parent field equal to a child field.
    /// </summary>
    [Serializable]
    public class JoinExpression : IJoinExpression
    {
        private IFieldCollection _fields;
        private Field _parentField;
        private Field _childField;

        public event PropertyChangedEventHandler PropertyChanged;

        [Key]
        public int UId { get; set; }

        public string ParentFieldID { get; set; }

        public string ChildFieldID { get; set; }

        public Join Join { get; set; }

        [NotMapped]
        public Field ParentField
        {
            get
            {
                if (_parentField == null && _fields != null && Guid.TryParse(ParentFieldID, out Guid id))
                {
                    _parentField = _fields[id];
                }
                return _parentField;
            }
            set
            {
                if (_parentField != value)
                {
                    _parentField = value;
                    ParentFieldID = value?.ID.ToString();
                    OnPropertyChanged();
                }
            }
        }

        [NotMapped]
        public Field ChildField
        {
            get
            {
                if (_childField == null && _fields != null && Guid.TryParse(ChildFieldID, out Guid id))
                {
                    _childField = _fields[id];
                }
                return _childField;
            }
            set
            {
                if (_childField != value)
                {
                    _childField = value;
                    ChildFieldID = value?.ID.ToString();
                    OnPropertyChanged();
                }
            }
        }

        public JoinExpression() { }

        public JoinExpression(Field childField, Field parentField, Join join)
        {
            ChildField = childField;
            ParentField = parentField;
            Join = join;
        }

        public JoinExpression(string childFieldID, string parentFieldID, Join join)
        {
            ChildFieldID = childFieldID;
            ParentFieldID = parentFieldID;
            Join = join;
        }

        public void SetReferences(IFieldCollection fields)
        {
            _fields = fields;
            _parentField = null;
            _childField = null;
        }

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}

using DrasaLio.ExpressionEvaluator;
using DrasaLio.Library;
using DrasaLio.Localization;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;

namespace DrasaLio.DataDictionary
{
    /// <summary>
    /// A join between a parent and a child table of the data dictionary.
    /// </summary>
    [Serializable]
    public class Join : MetaDataObject, IJoin
    {
        private ITableCollection _tables;
        private IFieldCollection _fields;
        private Table _parentTable;
        private Table _childTable;
        private List<string> _parentFieldIDs = new List<string>();
        private List<string> _childFieldIDs = new List<string>();
        private List<JoinExpression> _expressionList = new List<JoinExpression>();

        public Guid ParentTableID { get; set; }

        public Guid ChildTableID { get; set; }

        /// <summary>
        /// The IDs of the parent fields, in the order of the child fields they join to.
        /// </summary>
        public List<string> ParentFields
        {
            get => _parentFieldIDs;
            set => _parentFieldIDs = value ?? new List<string>();
        }

        /// <summary>
        /// The IDs of the child fields, in the order of the parent fields they join to.
        /// </summary>
        public List<string> ChildFields
        {
            get => _childFieldIDs;
            set => _childFieldIDs = value ?? new List<string>();
        }

        [NotMapped]
        [DontAutomaticallyTest]
        public Table ParentTable
        {
            get
            {
                if (_parentTable == null && _tables != null && ParentTableID != Guid.Empty)
                {
                    _parentTable = _tables[ParentTableID];
                }
                return _parentTable;
            }
            set
            {
                if (_parentTable != value)
                {
                    _parentTable = value;
                    ParentTableID = value == null ? Guid.Empty : value.ID;
                    OnPropertyChanged("ParentTable");
                }
            }
        }

        [NotMapped]
        [DontAutomaticallyTest]
        public Table ChildTable
        {
            get
            {
                if (_childTable == null && _tables != null && ChildTableID != Guid.Empty)
                {
                    _childTable = _tables[ChildTableID];
                }
                return _childTable;
            }
            set
            {
                if (_childTable != value)
                {
                    _childTable = value;
                    ChildTableID = value == null ? Guid.Empty : value.ID;
                    OnPropertyChanged("ChildTable");
                }
            }
        }

        private string _complexExpression = "";
        public string ComplexExpression
        {
            get => _complexExpression;
            set
            {
                if (_complexExpression != value)
                {
                    _complexExpression = value ?? "";
                    OnPropertyChanged("ComplexExpression");
                }
            }
        }

        public List<JoinExpression> Expressions
        {
            get => _expressionList;
            set => _expressionList = value ?? new List<JoinExpression>();
        }

        private FilterUnfavoredTableLocation _howToFilterUnfavoredTable;
        public FilterUnfavoredTableLocation HowToFilterUnfavoredTable
        {
            get => _howToFilterUnfavoredTable;
            set
            {
                if (_howToFilterUnfavoredTable != value)
                {
                    _howToFilterUnfavoredTable = value;
                    OnPropertyChanged("HowToFilterUnfavoredTable");
                }
            }
        }

        private JoinTypes _joinType = JoinTypes.InnerJoin;
        public JoinTypes JoinType
        {
            get => _joinType;
            set
            {
                if (_joinType != value)
                {
                    _joinType = value;
                    OnPropertyChanged("JoinType");
                }
            }
        }

        private int _weight = 1;
        public int Weight
        {
            get => _weight;
            set
            {
                if (_weight != value)
                {
                    _weight = value;
                    OnPropertyChanged("Weight");
                }
            }
        }

        public Join() { }

        public Join(string name) : base(name)
        {
        }

        /// <summary>
        /// Returns the SQL expression joining the parent and the child table.
        /// </summary>
        public string GetJoinExpression()
        {
            if (!string.IsNullOrWhiteSpace(ComplexExpression))
            {
                return ComplexExpression;
            }

            List<string> parts = new List<string>();
            if (Expressions.Count > 0)
            {
                foreach (JoinExpression expr in Expressions)
                {
                    parts.Add(GetFieldName(expr.ParentField, expr.ParentFieldID) + " = " + GetFieldName(expr.ChildField, expr.ChildFieldID));
                }
            }
            else
            {
                for (int i = 0; i < ParentFields.Count && i < ChildFields.Count; i++)
                {
                    parts.Add(GetFieldName(null, ParentFields[i]) + " = " + GetFieldName(null, ChildFields[i]));
                }
            }
            return string.Join(" AND ", parts);
        }

        private string GetFieldName(Field field, string fieldID)
        {
            if (field == null && _fields != null && Guid.TryParse(fieldID, out Guid id))
            {
                field = _fields[id];
            }
            return field == null ? fieldID : field.Name;
        }

        /// <summary>
        /// Copies the field IDs of the join expressions into ParentFields and ChildFields.
        /// </summary>
        public void SetFieldIDs()
        {
            if (Expressions.Count > 0)
            {
                ParentFields = Expressions.Select(x => x.ParentFieldID).ToList();
                ChildFields = Expressions.Select(x => x.ChildFieldID).ToList();
            }
        }

        public void SetReferences(ILocalizer localizer, IEvaluatorFactory<string> evaluatorFactory, ITableCollection tables, IFieldCollection fields)
        {
            base.SetReferences(localizer, evaluatorFactory);
            _tables = tables;
            _fields = fields;
            _parentTable = null;
            _childTable = null;

            // joins stored with field lists only get their expressions from them
            if (Expressions.Count == 0)
            {
                for (int i = 0; i < ParentFields.Count && i < ChildFields.Count; i++)
                {
                    Expressions.Add(new JoinExpression(ChildFields[i], ParentFields[i], this));
                }
            }

            foreach (JoinExpression expr in Expressions)
            {
                expr.SetReferences(fields);
            }
        }
    }
}

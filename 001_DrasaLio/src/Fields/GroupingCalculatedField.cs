using DrasaLio.Filtering;
using DrasaLio.Library;
using DrasaLio.ReportEngine;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;

namespace DrasaLio.DataDictionary
{
    /// <summary>
    /// A calculated field summarized over a set of grouping fields, optionally filtered.
    /// </summary>
    public class GroupingCalculatedField : CalculatedField, IGroupingCalculatedField
    {
        /// <summary>
        /// The IDs of the grouping fields not yet resolved into GroupingFields.
        /// </summary>
        public List<string> groupingFieldIDs = new List<string>();

        /// <summary>
        /// The names of the grouping fields, in the order of groupingFieldIDs (used if an ID is not found).
        /// </summary>
        public List<string> groupingFieldNames = new List<string>();

        private readonly Filtering.FilterConditions _filterConditions = new Filtering.FilterConditions();
        private ObservableCollection<Field> _groupingFields;
        private SummaryTypes _summaryType = SummaryTypes.None;

        [NotMapped]
        [DontAutomaticallyTest]
        public IFilterConditions FilterConditions => _filterConditions;

        [NotMapped]
        [DontAutomaticallyTest]
        public ObservableCollection<Field> GroupingFields
        {
            get
            {
                if (_groupingFields == null)
                {
                    _groupingFields = new ObservableCollection<Field>();
                    _groupingFields.CollectionChanged += CollectionChanged;
                }

                if (_fields != null && groupingFieldIDs.Count > 0)
                {
                    List<string> unresolvedIDs = new List<string>();
                    List<string> unresolvedNames = new List<string>();
                    for (int i = 0; i < groupingFieldIDs.Count; i++)
                    {
                        string name = i < groupingFieldNames.Count ? groupingFieldNames[i] : null;
                        Field field = Guid.TryParse(groupingFieldIDs[i], out Guid id) ? _fields[id] : null;
                        if (field == null && name != null)
                        {
                            field = _fields[name];
                        }
                        if (field == null)
                        {
                            unresolvedIDs.Add(groupingFieldIDs[i]);
                            if (name != null)
                            {
                                unresolvedNames.Add(name);
                            }
                        }
                        else if (!_groupingFields.Contains(field))
                        {
                            _groupingFields.Add(field);
                        }
                    }
                    groupingFieldIDs = unresolvedIDs;
                    groupingFieldNames = unresolvedNames;
                }

                return _groupingFields;
            }
        }

        [NotMapped]
        public SummaryTypes SummaryType
        {
            get => _summaryType;
            set
            {
                if (_summaryType != value)
                {
                    _summaryType = value;
                    OnPropertyChanged();
                }
            }
        }

        public GroupingCalculatedField()
        {
        }

        public GroupingCalculatedField(string name) : base(name)
        {
        }

        protected override void CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged("GroupingFields");
        }
    }
}

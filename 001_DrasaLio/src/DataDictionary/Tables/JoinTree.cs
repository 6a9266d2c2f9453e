using DrasaLio.ExpressionEvaluator;
using DrasaLio.Localization;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel.DataAnnotations.Schema;

namespace DrasaLio.DataDictionary
{
    /// <summary>
    /// Describes a specific path to join a set of tables.
    /// </summary>
    [Serializable]
    public class JoinTree : MetaDataObject, IJoinTree
    {
        private ITableCollection _tables;
        private IJoinCollection _joins;
        private ObservableCollection<Table> _tableList;
        private ObservableCollection<Join> _joinList;
        private List<string> _tableIDList = new List<string>();
        private List<string> _joinIDList = new List<string>();

        /// <summary>
        /// The IDs of the tables in the join tree, as stored.
        /// </summary>
        public List<string> _tableIDs
        {
            get => _tableIDList;
            set => _tableIDList = value ?? new List<string>();
        }

        /// <summary>
        /// The IDs of the joins in the join tree, as stored.
        /// </summary>
        public List<string> _joinIDs
        {
            get => _joinIDList;
            set => _joinIDList = value ?? new List<string>();
        }

        [NotMapped]
        public ObservableCollection<Table> Tables
        {
            get
            {
                if (_tableList == null)
                {
                    _tableList = new ObservableCollection<Table>();
                    _tableList.CollectionChanged += CollectionChanged;
                }
                if (_tableList.Count == 0 && _tables != null && _tableIDList.Count > 0)
                {
                    foreach (string id in _tableIDList.ToArray())
                    {
                        Table table = Guid.TryParse(id, out Guid guid) ? _tables[guid] : null;
                        if (table != null)
                        {
                            _tableList.Add(table);
                        }
                    }
                }
                return _tableList;
            }
        }

        [NotMapped]
        public ObservableCollection<Join> Joins
        {
            get
            {
                if (_joinList == null)
                {
                    _joinList = new ObservableCollection<Join>();
                    _joinList.CollectionChanged += CollectionChanged;
                }
                if (_joinList.Count == 0 && _joins != null && _joinIDList.Count > 0)
                {
                    foreach (string id in _joinIDList.ToArray())
                    {
                        Join join = Guid.TryParse(id, out Guid guid) ? _joins[guid] : null;
                        if (join != null)
                        {
                            _joinList.Add(join);
                        }
                    }
                }
                return _joinList;
            }
        }

        public JoinTree() { }

        public JoinTree(string name) : base(name)
        {
        }

        public void SetReferences(ILocalizer localizer, IEvaluatorFactory<string> evaluatorFactory, ITableCollection tables, IJoinCollection joins)
        {
            base.SetReferences(localizer, evaluatorFactory);
            _tables = tables;
            _joins = joins;
        }

        /// <summary>
        /// Keeps the stored IDs in step with the Tables and Joins collections.
        /// </summary>
        protected override void CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            List<string> ids = sender == _tableList ? _tableIDList : _joinIDList;
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                ids.Clear();
            }
            if (e.OldItems != null)
            {
                foreach (MetaDataObject item in e.OldItems)
                {
                    ids.Remove(item.ID.ToString());
                }
            }
            if (e.NewItems != null)
            {
                foreach (MetaDataObject item in e.NewItems)
                {
                    if (!ids.Contains(item.ID.ToString()))
                    {
                        ids.Add(item.ID.ToString());
                    }
                }
            }
            OnPropertyChanged(sender == _tableList ? "Tables" : "Joins");
        }
    }
}

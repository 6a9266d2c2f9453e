using DrasaLio.Collections;
using DrasaLio.ExpressionEvaluator;
using DrasaLio.Library;
using DrasaLio.Localization;
using DrasaLio.Plugins;
using DrasaLio.Storage;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace DrasaLio.DataDictionary
{
    public class ApplicationView : MetaDataObject, IApplicationView
    {
        public string parentID = "";
        public List<string> fieldIDs = new List<string>();
        private IApplicationViewCollection _appViews;
        private IApplicationViewFieldCollection _appViewFields;
        private IFieldCollection _fieldCollection;
        private IPluginRepository _plugins;
        private ILogger _logger;
        private IProvider _provider;
        private ObservableCollection<IDataGroup> _dataGroups;
        private string _displayCaption;
        private string _caption = "";
        private IApplicationViewFieldCollection _fields;
        private bool _mainList;
        private int _order;
        private IApplicationView _parent;

        protected void FieldsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged("Fields");
        }

        protected void DataGroupsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged("DataGroups");
        }

        public void SetReferences(IProvider provider, ILocalizer localizer, IEvaluatorFactory<string> evaluatorFactory, IPluginRepository plugins, IApplicationViewCollection appViews, IFieldCollection fields, IApplicationViewFieldCollection appViewFields, ILogger logger)
        {
            base.SetReferences(localizer, evaluatorFactory);
            _provider = provider;
            _plugins = plugins;
            _appViews = appViews;
            _fieldCollection = fields;
            _appViewFields = appViewFields;
            _logger = logger;
        }

        public string Caption
        {
            get
            {
                return _caption;
            }
            set
            {
                if (_caption != value)
                {
                    _caption = value;
                    OnPropertyChanged("Caption");
                }
            }
        }

        public virtual ObservableCollection<IDataGroup> DataGroups
        {
            get
            {
                if (_dataGroups == null)
                {
                    _dataGroups = new ObservableCollection<IDataGroup>();
                    _dataGroups.CollectionChanged += new NotifyCollectionChangedEventHandler(DataGroupsChanged);
                }

                return _dataGroups;
            }
        }

        [DontAutomaticallyTest]
        public string DisplayCaption
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(Caption))
                {
                    string unlocalizedDisplayCaption = _evaluatorFactory == null ? Caption : _evaluatorFactory.EvaluateExpression(Caption, this);

                    if (_localizer != null)
                        _displayCaption = _localizer.LanguageResources[unlocalizedDisplayCaption];
                    else
                        _displayCaption = unlocalizedDisplayCaption;
                }
                return _displayCaption;
            }
        }

        public virtual IApplicationViewFieldCollection Fields
        {
            get
            {
                if (_fields == null)
                {
                    _fields = new ApplicationViewFieldCollection(_provider, _localizer, _evaluatorFactory, _plugins, _logger, _fieldCollection);
                    _fields.CollectionChanged += new NotifyCollectionChangedEventHandler(FieldsChanged);
                }

                if (_fields.Count == 0 && fieldIDs.Count > 0)
                {
                    foreach (string fieldID in fieldIDs)
                    {
                        _fields.Add(_appViewFields[Guid.Parse(fieldID)]);
                    }
                }

                return _fields;
            }
        }

        public bool MainList
        {
            get
            {
                return _mainList;
            }
            set
            {
                if (_mainList != value)
                {
                    _mainList = value;
                    OnPropertyChanged("MainList");
                }
            }
        }

        public int Order
        {
            get
            {
                return _order;
            }
            set
            {
                if (_order != value)
                {
                    _order = value;
                    OnPropertyChanged("Order");
                }
            }
        }

        [DontAutomaticallyTest]
        public IApplicationView Parent
        {
            get
            {
                if (_parent == null && !string.IsNullOrWhiteSpace(parentID) && _appViews != null)
                {
                    _parent = _appViews[Guid.Parse(parentID)];
                }

                return _parent;
            }
            set
            {
                if (Parent != value)
                {
                    _parent = value;
                    if (_parent == null)
                        parentID = "";
                    else
                        parentID = _parent.ID.ToString();
                    OnPropertyChanged("Parent");
                }
            }
        }

        public override string ToString()
        {
            return Caption;
        }

        public ApplicationView()
            : base()
        {
        }
    }
}

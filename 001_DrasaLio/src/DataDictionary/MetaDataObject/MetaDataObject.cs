using System;
using DrasaLio.Collections;
using DrasaLio.ExpressionEvaluator;
using DrasaLio.Localization;
using System.Collections.Specialized;
using DrasaLio.Library;
using System.ComponentModel.DataAnnotations;

namespace DrasaLio.DataDictionary
{
    [Serializable]
    public abstract class MetaDataObject : BaseNamedItemPersistent, IMetaDataObject
    {
        protected ILocalizer _localizer;
        protected IEvaluatorFactory<string> _evaluatorFactory;

        public EFModels.ProjectInstance Project { get; set; }

        [Key]
        public int UId { get; set; }

        [DontAutomaticallyTest]
        public DateTime Updated { get; set; }

        private string _userDefined = "";
        public string UserDefined
        {
            get => _userDefined;
            set
            {
                if (_userDefined != value)
                {
                    _userDefined = value;
                }
            }
        }

        private string _version = "";
        public string Version
        {
            get => _version;
            set
            {
                if (_version != value) {
                    _version = value;
                    OnPropertyChanged("Version");
                }
            }
        }
        public MetaDataObject() { }

        public MetaDataObject(string name)
        {
            Name = name;
        }

        public virtual void SetReferences(ILocalizer localizer, IEvaluatorFactory<string> evaluatorFactory)
        {
            _localizer = localizer;
            _evaluatorFactory = evaluatorFactory;
        }
        protected virtual void CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
        }
    }
}

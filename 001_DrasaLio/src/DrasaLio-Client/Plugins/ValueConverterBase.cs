using System.Data;
using System.Xml;
using DrasaLio.DataDictionary;
using DrasaLio.DataEngine;
using DrasaLio.ReportEngine;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System;
using System.Collections;

namespace DrasaLio.Plugins
{
    public abstract class ValueConverterBase : IValueConverterPlugin, IBasePlugin
    {
        #region Fields

        protected Field _field;

        protected XmlDocument _doc;

        #endregion

        #region Abstract Methods

        public abstract object Convert(object value, DataRow row);

        public abstract object ConvertBack(object value);

        #endregion

        #region Private Methods

        private void LoadPluginData(string pluginData)
        {
            this._doc = new XmlDocument();

            if (!string.IsNullOrWhiteSpace(pluginData))
            {
                _doc.LoadXml(pluginData);
            }
        }

        #endregion
        
        #region Public Properties

        public virtual Field Field
        {
            get
            {
                return _field;
            }
            set
            {
                if (_field != value)
                {
                    _field = value;
                    LoadPluginData(value.PluginData);
                }
            }
        }

        public IDataEngine DataEngine
        {
            get;
            set;
        }

        public IReport Report
        {
            get;
            set;
        }

        public Dictionary<Field, string> AliasList
        {
            get;
            set;
        }

        [Import()]
        public IDrasaLioAppService Application { get; set; }



        #endregion Public Properties

        #region Public Methods

        public virtual void Reset()
        {

        }

        public string DatasourceName { get; set; }

        #endregion

        #region Listtype Methods

        public virtual bool IsListType()
        {
            return false;
        }

        public virtual IList GetConvertedValuesList()
        {
            return new List<string>();
        }

        #endregion
    }
}

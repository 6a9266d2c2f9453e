using DrasaLio.ConfigurationManager;
using DrasaLio.DataDictionary;
using DrasaLio.Library;
using DrasaLio.ReportEngine;
using DrasaLio.Security;
using System;
using System.Collections.Generic;

namespace DrasaLio.Web
{
    /// <summary>
    /// The base model for a report
    /// </summary>
    public class ReportModelBase
    {
        public ReportModelBase(Report underlyingmodel)
        {
            this.ID = underlyingmodel.ID;

        }

        public ReportModelBase()
        {
            this.ReportCommon = new ReportCommonModel();
        }

        public virtual void SetModelProperties(Report underlyingmodel, List<Permission> permissions, List<Tag> tags, List<ITemplate> templates, IDataDictionary dataDictionary, ISecurity security, IUserSettings config)
        {
        }

        public Guid ID { get; set; }
        public ReportCommonModel ReportCommon { get; set; }

    }
}

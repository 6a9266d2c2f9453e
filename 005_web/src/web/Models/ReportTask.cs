using System;
using System.Collections.Generic;
using System.Linq;
using DrasaLio.ReportEngine;
using DrasaLio.Scheduling;
using DrasaLio.Library;
using DrasaLio.DataDictionary;
using DrasaLio.Security;

namespace DrasaLio.Web
{
    /// <summary>
    /// The header view for a schedule model for dispplay in the UI
    /// </summary>
    public class ReportTaskHeaderModel : WrapperBase<IReportTask>
    {
        public ReportTaskHeaderModel(IReportTask task):base(task)
        {
        }

        public ReportTaskHeaderModel():base()
        {
        }

        public Guid ReportToRun { get; set; }

    }

    /// <summary>
    /// The full model for a schedule model for interactions with the server
    /// </summary>
    public class ReportTaskModel : WrapperBase<IReportTask>
    {
        public ReportTaskModel(IReportTask task, List<IReportBase> reportsInSchedule, ISecurity security) : base(task)
        {
            IReportBase report = (task.ReportToRun != Guid.Empty && reportsInSchedule.Count > 0) ?
                              reportsInSchedule.Where(x => x !=null && task !=null && x.ID == task.ReportToRun).FirstOrDefault() : null;
            if (report != null)
            {
                this.ExportOptions = new ReportExportOptionsModel(task.ExportOptions, report, security);
            }
            else
            {
                this.ExportOptions = new ReportExportOptionsModel();
            }
            
            if(task.OutputType == OutputTypes.Custom)
            {
                this.OutputType = task.CustomPlugin;
            }
            else
            {
                this.OutputType = task.OutputType.ToString();
            }
        }

        public ReportTaskModel()
        {
            this.ExportOptions = new ReportExportOptionsModel();
        }

        public override void SetModelProperties(IReportTask underlyingmodel)
        {
            this.ExportOptions.SetModelProperties(underlyingmodel.ExportOptions);
            base.SetModelProperties(underlyingmodel);
            OutputTypes type;
            if(Enum.TryParse<OutputTypes>(this.OutputType, out type))
            {
                underlyingmodel.OutputType = type;
            }
            else
            {
                underlyingmodel.OutputType = OutputTypes.Custom;
                underlyingmodel.CustomPlugin = this.OutputType;
            }
        }

        public Guid ReportToRun { get; set; }

        public string ReportName { get; set; }

        public ReportExportOptionsModel ExportOptions { get; set; }

        public string OutputType { get; set; }

        public bool UseDefautFilter { get; set; }

        public string FilterSet { get; set; }
    }
}

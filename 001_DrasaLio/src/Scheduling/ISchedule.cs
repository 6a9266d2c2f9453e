using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using DrasaLio.Collections;
using DrasaLio.ReportEngine;
using Quartz;

namespace DrasaLio.Scheduling
{
  public interface ISchedule : INamedItem, INotifyPropertyChanged
  {
    void Deserialize(JobDataMap dataMap);
    string Datasource { get; set; }
    string User { get; set; }
    string ErrorMessage { get; set; }
    List<IReportTask> ReportTasks { get; }
    Task<ReportResult> RunSchedule();
    void Serialize(JobDataMap dataMap);
    IScheduleTrigger Trigger { get; set; }
    string TriggerText { get; }
    DateTime LastRun { get; }
    DateTime NextRun { get; }
    bool SendBatchEmails { get; set; }
  }
}

using System;
using DrasaLio.Collections;

namespace DrasaLio.Scheduling
{
  public interface IScheduler
  {
    global::Quartz.IScheduler Quartz { get; }
    ISchedulerService Service { get; set; }
    IKeyedCollection<ISchedule> Schedules { get; }
    void RunScheduleByID(Guid id);
    int ErrorCode { get; set; }
    void HandleRenamedUser(string oldname, string newname);
  }
}

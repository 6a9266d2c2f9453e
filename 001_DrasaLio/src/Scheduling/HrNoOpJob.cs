using System.Threading.Tasks;
using Quartz;

namespace DrasaLio.Scheduling
{
    /// <summary>
    /// The job handed to Quartz in place of a schedule's job when the scheduler is disabled: the firing passes without running anything.
    /// </summary>
    public class HrNoOpJob : IJob
    {
        public Task Execute(IJobExecutionContext context)
        {
            return Task.CompletedTask;
        }
    }
}

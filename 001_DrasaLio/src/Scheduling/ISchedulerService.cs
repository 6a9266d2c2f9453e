using Microsoft.Extensions.Hosting;

namespace DrasaLio.Scheduling
{
  /// <summary>
  /// The hosted service that starts the Quartz scheduler with the program and shuts it down with it.
  /// </summary>
  public interface ISchedulerService : IHostedService
  {
  }
}

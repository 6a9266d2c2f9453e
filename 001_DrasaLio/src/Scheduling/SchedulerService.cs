using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;

namespace DrasaLio.Scheduling
{
    public class SchedulerService : ISchedulerService, IHostedService
    {
        private readonly IServiceProvider _services;

        public SchedulerService(IServiceProvider services)
        {
            _services = services;
        }

        public async Task StartAsync(CancellationToken cancellationToken)
        {
            var scheduler = _services.GetService<IScheduler>();
            scheduler.Service = this;
            await scheduler.Quartz.Start(cancellationToken);
        }

        public async Task StopAsync(CancellationToken cancellationToken)
        {
            var scheduler = _services.GetService<IScheduler>();
            await scheduler.Quartz.Shutdown(cancellationToken);
        }
    }
}

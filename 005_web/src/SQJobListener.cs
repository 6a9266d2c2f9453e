using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DrasaLio.Security;
using Microsoft.AspNetCore.SignalR;
using Quartz;

namespace DrasaLio.Web
{
    /// <summary>
    /// Tells the owner of a schedule, when logged in, that the schedule started and how it ended.
    /// </summary>
    public class SQJobListener : IJobListener
    {
        private readonly IHubContext<MessageHub> _hubContext;
        private readonly ISecurity _security;

        public SQJobListener(IHubContext<MessageHub> hubContext, ISecurity security)
        {
            _hubContext = hubContext;
            _security = security;
        }

        public string Name => "SQJobListener";

        public Task JobToBeExecuted(IJobExecutionContext context, CancellationToken cancellationToken = default)
        {
            return SendToUser(context, "scheduleStarted", context.MergedJobDataMap.GetString("Name"), cancellationToken);
        }

        public Task JobExecutionVetoed(IJobExecutionContext context, CancellationToken cancellationToken = default)
        {
            return Task.CompletedTask;
        }

        public Task JobWasExecuted(IJobExecutionContext context, JobExecutionException jobException, CancellationToken cancellationToken = default)
        {
            var name = context.MergedJobDataMap.GetString("Name");
            if (jobException != null)
                return SendToUser(context, "scheduleError", $"{name}: {jobException.Message}", cancellationToken);
            return SendToUser(context, "scheduleFinished", $"{name}: {context.Result}", cancellationToken);
        }

        private Task SendToUser(IJobExecutionContext context, string messagetype, string message, CancellationToken cancellationToken)
        {
            var user = context.MergedJobDataMap.GetString("User");
            if (_hubContext == null || string.IsNullOrEmpty(user) || _security == null
                || !_security.GetLoggedInUsers().Any(x => string.Equals(x, user, StringComparison.OrdinalIgnoreCase)))
                return Task.CompletedTask;
            return _hubContext.Clients.Group(user.ToUpper()).SendAsync(messagetype, message, cancellationToken);
        }
    }
}

using System.Collections.Concurrent;
using System.Collections.Specialized;
using System.Reflection;
using DrasaLio.Scheduling;
using DrasaLio.Security;
using DrasaLio.Web;
using Microsoft.AspNetCore.SignalR;
using Quartz;
using Quartz.Impl;
using Xunit;

namespace DrasaLio.Tests.Scheduling
{
	public class SQJobListenerTests
	{
		[Fact]
		public async Task AFiredScheduleIsToldToItsOwnerOnlyWhileLoggedIn()
		{
			var sent = new BlockingCollection<string>();
			var hub = Fake.Create<IHubContext<MessageHub>>(sent);
			var security = Fake.Create<ISecurity>(sent);
			var quartz = await new StdSchedulerFactory(new NameValueCollection { { "quartz.scheduler.instanceName", "ListenerTest" }, { "quartz.jobStore.type", "Quartz.Simpl.RAMJobStore, Quartz" } }).GetScheduler();
			quartz.ListenerManager.AddJobListener(new SQJobListener(hub, security));
			await quartz.Start();
			try
			{
				foreach (var user in new[] { "nobody", "admin" })
				{
					var job = JobBuilder.Create<HrNoOpJob>().WithIdentity(user).UsingJobData("Name", "Sales").UsingJobData("User", user).StoreDurably().Build();
					await quartz.AddJob(job, false);
					await quartz.TriggerJob(job.Key);
				}

				Assert.True(sent.TryTake(out var started, 5000));
				Assert.True(sent.TryTake(out var finished, 5000));
				Assert.Equal("ADMIN scheduleStarted Sales", started);
				Assert.Equal("ADMIN scheduleFinished Sales: ", finished);
				Assert.False(sent.TryTake(out _, 500));
			}
			finally
			{
				await quartz.Shutdown();
			}
		}

		// the hub (clients, group, client proxy) and security, as far as the listener uses them
		public class Fake : DispatchProxy
		{
			private BlockingCollection<string> _sent;
			private string _group;

			public static T Create<T>(BlockingCollection<string> sent)
			{
				var fake = DispatchProxy.Create<T, Fake>();
				(fake as Fake)._sent = sent;
				return fake;
			}

			protected override object Invoke(MethodInfo method, object[] args)
			{
				switch (method.Name)
				{
					case "get_Clients":
						return Create<IHubClients>(_sent);
					case "Group":
						var proxy = Create<IClientProxy>(_sent);
						(proxy as Fake)._group = (string)args[0];
						return proxy;
					case "SendCoreAsync":
						_sent.Add(_group + " " + args[0] + " " + ((object[])args[1])[0]);
						return Task.CompletedTask;
					case "GetLoggedInUsers":
						return new List<string> { "Admin" };
				}
				throw new NotSupportedException(method.Name);
			}
		}
	}
}

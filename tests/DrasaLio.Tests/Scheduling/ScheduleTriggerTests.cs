using DrasaLio.Scheduling;
using Quartz;
using Xunit;

namespace DrasaLio.Tests.Scheduling
{
	public class ScheduleTriggerTests
	{
		[Fact]
		public void TriggersGiveTheirCronExpressionAndDescription()
		{
			var start = new DateTime(2026, 12, 1);
			var weekly = new ScheduleWeeklyTrigger(1, new TimeSpan(8, 30, 0), start, DateTime.MaxValue, ScheduleDaysOfWeek.Monday | ScheduleDaysOfWeek.Friday);
			var daily = new ScheduleDailyTrigger(1, new TimeSpan(17, 0, 0), start, DateTime.MaxValue, true, 15, 60) { WeekdaysOnly = true };

			Assert.Equal("0 30 8 ? * MON,FRI", weekly.ToCronExpression());
			Assert.Equal("At 08:30 AM, only on Monday and Friday", weekly.ToString());
			Assert.Equal("0 0 17 ? * MON-FRI", daily.ToCronExpression());
			Assert.Equal("At 05:00 PM, only on Monday through Friday - then repeat every 15 minutes for 60 minutes", daily.ToString());
		}

		[Fact]
		public void QuartzFiresAWeeklyTriggerOnItsDays()
		{
			var weekly = new ScheduleWeeklyTrigger(1, new TimeSpan(8, 30, 0), new DateTime(2026, 12, 1), DateTime.MaxValue, ScheduleDaysOfWeek.Monday | ScheduleDaysOfWeek.Friday);
			var trigger = (ICronTrigger)weekly.ToQuartzTrigger().WithIdentity("t").Build();

			var next = trigger.GetFireTimeAfter(new DateTimeOffset(new DateTime(2026, 12, 1, 9, 0, 0, DateTimeKind.Local)));

			Assert.Equal(new DateTime(2026, 12, 4, 8, 30, 0), next.Value.LocalDateTime);
			Assert.Equal(new DateTime(2026, 12, 7, 8, 30, 0), trigger.GetFireTimeAfter(next).Value.LocalDateTime);
		}
	}
}

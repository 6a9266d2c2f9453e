using DrasaLio.Localization;
using DrasaLio.Web;
using Microsoft.Extensions.Caching.Distributed;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace DrasaLio.Tests.Web
{
	public class DrilldownTests
	{
		[Fact]
		public void ClickingAGroupOpensItAndClickingItAgainClosesIt()
		{
			var controller = LoggedInRequest.For(new DrilldownController(new Localizer()), FakeSecurity.LoggedIn());

			controller.Post("Region=North");
			controller.Post("Region=South");
			controller.Post("Region=North");

			var services = controller.HttpContext.RequestServices;
			var open = services.GetRequiredService<IDistributedCache>().GetContextPropertyValue<List<string>>(services, controller.User.Identity, ContextPropertyTypes.DrilldownValues);
			Assert.Equal(new[] { "Region=South" }, open);
		}
	}
}

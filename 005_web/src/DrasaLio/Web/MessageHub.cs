/*
 * SignalR hub where administrators broadcast to every client, and each connection joins a group
 * keyed by its upper-cased user name.
 */
using DrasaLio.Security;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.SignalR;

namespace DrasaLio.Web
{
	public class MessageHub : Hub
	{
		[Authorize(Policy = "Administrators")]
		public void Send(string messagetype, string message)
		{
			// messagetype is the client-side method name that gets invoked.
			Clients.All.SendAsync(messagetype, message);
		}

		public override Task OnConnectedAsync()
		{
			var uname = Context.User.Identity.Name.ToUpper();

			Groups.AddToGroupAsync(Context.ConnectionId, uname);

			return base.OnConnectedAsync();
		}
	}
}

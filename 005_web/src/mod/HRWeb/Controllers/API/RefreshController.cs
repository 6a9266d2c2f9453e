#region using directives


using Microsoft.AspNetCore.Mvc;

using DrasaLio.Security;

#endregion

namespace DrasaLio.Web;

[Route("api/[controller]")]
[ResponseCache(NoStore = true, Location = ResponseCacheLocation.None)]
public class RefreshController : SQBaseApiController
{
	#region Private Instance Fields

	private readonly ISecurity _security;

	#endregion

	#region Public Methods

	public RefreshController(ISecurity security) : base()
	{
		_security = security;
	}

	public IActionResult Get()
	{
		RequestHelper.SetRequestContext(SessionCache, Security, User.Identity, () =>
		{
			IdentityHelper.Signout(this);
		});
		if (_security.CurrentUser == null)
		{
			return NotFound();
		}
		if (_security.CurrentUser.IsInRole(_security.AdministratorRole))
		{
			return Ok(_security.CurrentUser.ID);
		}
		return new ForbidResult();
	}

	#endregion
}

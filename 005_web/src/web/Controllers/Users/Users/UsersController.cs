/*
 * Serves the user list, a single user, and user create-or-update over an API. Each action first
 * calls RequestHelper.SetRequestContext with the session cache, security and caller identity,
 * passing a callback that signs the caller out. The list marks which users are currently logged
 * in. Saving enforces administrator or tenant-administrator rights and a password check. After a
 * successful save, the scheduler is told about a name change.
 */
using DrasaLio.Library;
using DrasaLio.Localization;
using DrasaLio.Scheduling;
using DrasaLio.Security;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Principal;

namespace DrasaLio.Web
{
    [Route("api/[controller]")]
    [ApiController]
    [ResponseCache(NoStore = true, Location = ResponseCacheLocation.None)]
    public class UsersController : SQBaseApiController
    {
        private readonly ISecurity _security;
        private readonly ILocalizer _localizer;
        readonly IScheduler _scheduler;
        private readonly ILogger _logger;

        public UsersController(ISecurity security, ILocalizer localizer, IScheduler scheduler, ILogger<UsersController> logger)
        {
            _security = security;
            _localizer = localizer;
            _scheduler = scheduler;
            _logger = logger;
        }

        public IEnumerable<UserModel> Get()
        {
            RequestHelper.SetRequestContext(SessionCache, Security, User.Identity, () =>
            {
                IdentityHelper.Signout(this);
            });
            User currentuser = null;

            try
            {
                var users = _security.Users.GetAvailableUsers().ToList();
                var results = new List<UserModel>();
                if (users != null)
                {
                    // Logged-in names are upper-cased here and user names below, so "alice" and
                    // "ALICE" match.
                    var loggedInUsers = _security.GetLoggedInUsers().Select(x => x.ToUpper()).ToList();
                    foreach (var user in users)
                    {
                        // A user whose model fails to build is logged and left out, and the rest
                        // of the list still returns.
                        try
                        {
                            currentuser = user;
                            var cachedUser = new UserModel(user, _security)
                            {
                                CurrentlyLoggedIn = loggedInUsers.Contains(user.Name.ToUpper())
                            };
                            results.Add(cachedUser);

                        }
                        catch (Exception ex)
                        {
                            _logger.ErrorFormat("An error occurred loading user {0} ", ex, currentuser.Name);
                        }
                    }
                }

                return results;
            }
            catch (Exception ex)
            {
                // Any failure outside the per-user loop is logged, and null is returned instead of
                // an error status.
                _logger.Error(ex.ToString());
            }

            return null;
        }

        // GET api/<controller>/5
        [HttpGet("{id}")]
        public ActionResult<UserModel> Get(Guid id)
        {
            RequestHelper.SetRequestContext(SessionCache, Security, User.Identity, () =>
            {
                IdentityHelper.Signout(this);
            });
            // SingleOrDefault throws if two users share this ID.
            var user = _security.Users.Where(x => x.ID == id).SingleOrDefault();
            if (user == null)
            {
                return NotFound();
            }
            return new UserModel(user, _security);
        }

        // POST api/<controller>
        [HttpPost]
        public IActionResult Post(UserModel usermodel)
        {
            RequestHelper.SetRequestContext(SessionCache, Security, User.Identity, () =>
            {
                IdentityHelper.Signout(this);
            });
            try
            {
                // Administrators pass straight through. Anyone else needs tenant support switched
                // on, the tenant administrator role, and every submitted tenant ID among their own
                // tenants. For example, a tenant admin of A and B who submits A and C is refused
                // because C is not theirs.
                if (!_security.CurrentUser.IsInRole(_security.AdministratorRole))
                {
                    if (!ProjectSettings.SupportTenants || !_security.CurrentUser.IsInRole(_security.TenantAdministratorRole) || !usermodel.Tenants.All(x => _security.CurrentUser.Tenants.Any(y => y.ID == x)))
                    {
                        return Forbid();
                    }
                }
                var user = _security.Users.Where(x => x.ID == usermodel.ID).SingleOrDefault();
                // The password check runs only for a new user or when the submitted password
                // differs from the stored one, so resubmitting an unchanged password skips it.
                bool weak = (user == null || user.Password != usermodel.Password) && !SecurityFunctions.CheckPassword(usermodel.Password);
                if (weak)
                {
                    return BadRequest(_localizer.LanguageResources["leakedPasswordCaption"]);
                }

                // For a new user this stays empty, so the rename comparison below holds for any
                // non-empty submitted name.
                var oldname = string.Empty;
                if (user != null)
                {
                    oldname = user.Name;
                    // A tenant administrator cannot edit an existing user holding the
                    // administrator role, even after passing the tenant check above.
                    if (ProjectSettings.SupportTenants && _security.CurrentUser.IsInRole(_security.TenantAdministratorRole) && user.Roles.Contains(_security.AdministratorRole))
                    {
                        return Forbid();
                    }
                    usermodel.SetModelProperties(user, _security);
                }
                else
                {
                    user = _security.Users.New(usermodel.Name);
                    usermodel.SetModelProperties(user, _security);
                }

                // A failed save returns BadRequest. The scheduler is notified only after a
                // successful save whose name differs from the earlier one.
                if (_security.Users.SaveItem(user))
                {
                    if (oldname != usermodel.Name)
                    {
                        _scheduler.HandleRenamedUser(user.Name, usermodel.Name);
                    }
                }
                else
                {
                    return BadRequest();
                }
                // Answers 201 with a location pointing at Get(id) for the model's ID.
                return CreatedAtAction("Get", new { id = usermodel.ID }, usermodel.ID);
            }
            catch (Exception ex)
            {                
                // Any exception is logged with the submitted user name and answered with a bare
                // BadRequest.
                _logger.ErrorFormat("Error occurred saving user {0}", ex, usermodel.Name);
                return BadRequest();
            }
        }
    }
}

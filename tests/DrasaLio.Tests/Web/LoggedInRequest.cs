using System.Reflection;
using System.Security.Claims;
using DrasaLio.Security;
using DrasaLio.Web;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Caching.Distributed;
using Microsoft.Extensions.DependencyInjection;

namespace DrasaLio.Tests.Web
{
	/// <summary>
	/// The request of a user who has logged in, as the API controllers read it: the user's claims, the session in the
	/// distributed cache and the services the controllers take from the request
	/// </summary>
	public static class LoggedInRequest
	{
		public const string UserName = "ADMIN";

		/// <summary>
		/// Gives the controller the request; the services are the given objects, and a given service provider (the program's) for the rest
		/// </summary>
		public static T For<T>(T controller, params object[] services) where T : ControllerBase
		{
			return As(UserName, controller, services);
		}

		/// <summary>
		/// The same request for another user who has logged in
		/// </summary>
		public static T As<T>(string userName, T controller, params object[] services) where T : ControllerBase
		{
			var collection = new ServiceCollection();
			collection.AddDistributedMemoryCache();
			IServiceProvider program = services.OfType<IServiceProvider>().FirstOrDefault();
			foreach (object service in services.Where(x => x != program))
			{
				foreach (Type type in service.GetType().GetInterfaces())
				{
					collection.AddSingleton(type, service);
				}
			}
			var provider = new RequestServices(collection.BuildServiceProvider(), program);
			// logging in keeps the user's data source in the session
			string datasource = DrasaLio.Library.ContextHelper.GetContextValue(DrasaLio.Library.ContextHelper.CurrentDatasource) ?? "";
			provider.GetRequiredService<IDistributedCache>().SetContextPropertiesForUser(userName, datasource, "session1", "en");
			var identity = new ClaimsIdentity(new[]
			{
				new Claim(ClaimTypes.NameIdentifier, userName),
				new Claim(ClaimTypes.Name, userName),
				new Claim(IdentityHelper.SessionIDKey, "session1")
			}, "Cookies");
			controller.ControllerContext = new ControllerContext { HttpContext = new DefaultHttpContext { RequestServices = provider, User = new ClaimsPrincipal(identity) } };
			return controller;
		}

		private sealed class RequestServices : IServiceProvider
		{
			private readonly IServiceProvider _request;
			private readonly IServiceProvider _program;

			public RequestServices(IServiceProvider request, IServiceProvider program)
			{
				_request = request;
				_program = program;
			}

			public object GetService(Type serviceType)
			{
				return _request.GetService(serviceType) ?? _program?.GetService(serviceType);
			}
		}
	}

	/// <summary>
	/// A stand-in for an interface of the program: answers the members named in the answers, an empty enumeration for
	/// GetEnumerator, and the default value for any other member
	/// </summary>
	public class Fake : DispatchProxy
	{
		private Dictionary<string, Func<object[], object>> _answers;

		public static T Of<T>(Dictionary<string, Func<object[], object>> answers = null)
		{
			T fake = Create<T, Fake>();
			(fake as Fake)._answers = answers ?? new Dictionary<string, Func<object[], object>>();
			return fake;
		}

		protected override object Invoke(MethodInfo method, object[] args)
		{
			if (_answers.TryGetValue(method.Name, out Func<object[], object> answer))
			{
				return answer(args);
			}
			if (method.Name == "GetEnumerator")
			{
				Type item = method.ReturnType.IsGenericType ? method.ReturnType.GetGenericArguments()[0] : typeof(object);
				return typeof(IEnumerable<>).MakeGenericType(item).GetMethod("GetEnumerator").Invoke(Array.CreateInstance(item, 0), null);
			}
			return method.ReturnType.IsValueType && method.ReturnType != typeof(void) ? Activator.CreateInstance(method.ReturnType) : null;
		}
	}

	public static class FakeSecurity
	{
		public static ISecurity LoggedIn()
		{
			return Fake.Of<ISecurity>(new()
			{
				["GetLoggedInUsers"] = _ => new List<string> { LoggedInRequest.UserName },
				["get_CurrentUser"] = _ => new User()
			});
		}
	}
}

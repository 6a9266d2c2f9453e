namespace DrasaLio.Plugins;

/// <summary>
/// An interface for plugins that can be called via a URL without logging in.
/// </summary>
public interface IWebActionPlugin : IBasePlugin
{
	/// <summary>
	/// This method is called when the plugin is run.
	/// </summary>
	/// <param name="actionParams">The parameters from the URL.</param>
	/// <param name="request">The HttpRequest object.</param>
	/// <returns></returns>
	object PerformAction(string[] actionParams, object request);
}

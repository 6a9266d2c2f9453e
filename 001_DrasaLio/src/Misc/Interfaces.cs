using DrasaLio;
using Microsoft.EntityFrameworkCore;

using DrasaLio.Collections;
using DrasaLio.ConfigurationManager;
using DrasaLio.DataDictionary;
using DrasaLio.Security;


namespace DrasaLio
{
	public interface IHelpMapping
	{
		string FileName { get; set; }
		int Step { get; set; }
		string WizardName { get; set; }
	}
}

// Stand-in for DevExtreme.AspNet.Mvc (not served): DataSourceLoadOptions bound from the query
// string (or form) of a DevExtreme data request, for DataSourceLoader.
using System.Threading.Tasks;
using DevExtreme.AspNet.Data;
using DevExtreme.AspNet.Data.Helpers;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.ModelBinding;

namespace DevExtreme.AspNet.Mvc
{
	[ModelBinder(BinderType = typeof(DataSourceLoadOptionsBinder))]
	public class DataSourceLoadOptions : DataSourceLoadOptionsBase
	{
	}

	public class DataSourceLoadOptionsBinder : IModelBinder
	{
		public Task BindModelAsync(ModelBindingContext bindingContext)
		{
			var loadOptions = new DataSourceLoadOptions();
			DataSourceLoadOptionsParser.Parse(loadOptions, key => bindingContext.ValueProvider.GetValue(key).FirstValue);
			bindingContext.Result = ModelBindingResult.Success(loadOptions);
			return Task.CompletedTask;
		}
	}
}

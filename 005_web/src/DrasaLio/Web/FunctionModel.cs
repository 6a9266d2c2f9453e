namespace DrasaLio.Web;

using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

/// <summary>
/// A function for the expression editor
/// </summary>
public class FunctionModel
{
    public FunctionModel()
    {
        Parameters = new List<FunctionParameterModel>();
    }

    /// <summary>
    /// The function of a static method of a function type
    /// </summary>
    public FunctionModel(MethodInfo method)
    {
        Name = method.Name;
        ReturnType = method.ReturnType.Name;
        //the description attribute holds the key of the localized description
        DescriptionAttribute description = method.GetCustomAttribute<DescriptionAttribute>(true);
        DescriptionKey = description != null ? description.Description : "functionDescription" + method.Name;
        Parameters = method.GetParameters().Select(x => new FunctionParameterModel(x)).ToList();
    }

    public string Name { get; set; }
    public string ReturnType { get; set; }
    /// <summary>
    /// The language resource key of the function's description
    /// </summary>
    public string DescriptionKey { get; set; }
    public List<FunctionParameterModel> Parameters { get; set; }
}

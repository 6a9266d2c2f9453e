namespace DrasaLio.Web;

using System.Reflection;

/// <summary>
/// A parameter of a function for the expression editor
/// </summary>
public class FunctionParameterModel
{
    public FunctionParameterModel()
    {
    }

    public FunctionParameterModel(ParameterInfo parameter)
    {
        Name = parameter.Name;
        //positions count from 1
        Position = parameter.Position + 1;
        Type = parameter.ParameterType.Name;
    }

    public string Name { get; set; }
    public int Position { get; set; }
    public string Type { get; set; }
}

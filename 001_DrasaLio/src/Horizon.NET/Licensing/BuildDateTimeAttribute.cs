using System;

namespace DrasaLio.Licensing
{
    /// <summary>
    /// The date the assembly was built, set by the build (see DrasaLio.csproj)
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly)]
    public class BuildDateTimeAttribute : Attribute
    {
        public string Date { get; }

        public BuildDateTimeAttribute(string date)
        {
            Date = date;
        }
    }
}

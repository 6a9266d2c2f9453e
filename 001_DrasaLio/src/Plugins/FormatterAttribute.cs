using System;

namespace DrasaLio.Plugins
{
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
    public class FormatterAttribute : Attribute
    {
        public string Description { get; set; }
        public Type[] Types { get; set; }

        public FormatterAttribute(string description, params System.Type[] types)
        {
            Description = description;
            Types = types;
        }
    }
}

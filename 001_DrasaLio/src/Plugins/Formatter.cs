using System;

namespace DrasaLio.Plugins
{
    public class Formatter : IFormatter
    {
        public string Description { get; set; }
        public string Name { get; set; }
        public Type[] Types { get; set; }

        public Formatter(string name, string description, params System.Type[] types)
        {
            Name = name;
            Description = description;
            Types = types;
        }
    }
}

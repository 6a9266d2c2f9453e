using System;

namespace DrasaLio.Plugins {
    public interface IFormatter {
        string Description { get; set; }
        string Name { get; set; }
        Type[] Types { get; set; }
    }
}

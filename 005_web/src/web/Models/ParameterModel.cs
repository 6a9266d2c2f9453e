using DrasaLio.DataDictionary;
using System;

namespace DrasaLio.Web
{
    /// <summary>
    /// A report, template or SQL pass-through parameter, its value carried as text
    /// </summary>
    public class ParameterModel : WrapperBase<Parameter>
    {
        public ParameterModel()
        {
        }

        public ParameterModel(Parameter underlyingmodel) : base(underlyingmodel)
        {
            this.Value = underlyingmodel.Value?.ToString();
        }

        public override void SetModelProperties(Parameter underlyingmodel)
        {
            base.SetModelProperties(underlyingmodel);
            underlyingmodel.Value = this.Value;
        }

        public Guid ID { get; set; }

        public string Name { get; set; }

        public string Caption { get; set; }

        public string SerializedType { get; set; }

        public string Value { get; set; }

        public bool MultiValue { get; set; }

        public bool IgnoreTimeComponent { get; set; }
    }
}

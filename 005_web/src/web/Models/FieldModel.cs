using DrasaLio.DataDictionary;
using DrasaLio.Security;
using System;
using System.Collections.Generic;

namespace DrasaLio.Web
{
    /// <summary>
    /// A data dictionary field as the fields API hands it out
    /// </summary>
    public class FieldModel : WrapperBase<IField>
    {
        public FieldModel()
        {
        }

        public FieldModel(IField underlyingmodel, ISecurity security) : base(underlyingmodel)
        {
            DataType = underlyingmodel.DataType?.Name;
            OutputDataType = underlyingmodel.OutputDataType?.Name;
            Format = underlyingmodel.Format?.Replace("{0:", "").Replace("}", "");
            TableID = underlyingmodel.Table?.ID ?? Guid.Empty;
            TableDisplayCaption = underlyingmodel.Table?.DisplayCaption;

            Roles = new List<Guid>();
            foreach (var role in underlyingmodel.Roles)
            {
                if (role.ID != security.EveryoneRole.ID)
                {
                    Roles.Add(role.ID);
                }
            }
        }

        public Guid ID { get; set; }

        public string Name { get; set; }

        public string Caption { get; set; }

        public string DisplayCaption { get; set; }

        public string Heading { get; set; }

        public string Comments { get; set; }

        public string DataType { get; set; }

        public string OutputDataType { get; set; }

        public string Format { get; set; }

        public bool Filterable { get; set; }

        public bool Sortable { get; set; }

        public Guid TableID { get; set; }

        public string TableDisplayCaption { get; set; }

        /// <summary>
        /// The IDs of the roles that can access the field, without the Everyone role
        /// </summary>
        public List<Guid> Roles { get; set; }
    }
}

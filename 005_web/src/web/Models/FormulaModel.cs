using DrasaLio.DataDictionary;
using DrasaLio.ReportEngine;
using DrasaLio.Security;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DrasaLio.Web
{
    /// <summary>
    /// A user defined formula (calculated field) for the formula editor
    /// </summary>
    public class FormulaModel : WrapperBase<CalculatedField>
    {
        public FormulaModel()
        {
            this.FieldList = new List<Guid>();
            this.GroupingFields = new List<Guid>();
            this.ContainingReports = new List<string>();
        }

        public FormulaModel(CalculatedField underlyingmodel, IReportEngine reportengine, ISecurity security, FieldFormats fieldFormats) : base(underlyingmodel)
        {
            this.TableID = underlyingmodel.Table?.ID ?? Guid.Empty;
            this.FormulaType = underlyingmodel is GroupingCalculatedField ? FormulaTypes.GroupingFormula : FormulaTypes.Formula;
            this.DataType = underlyingmodel.DataType?.Name;
            this.FieldList = underlyingmodel.FieldList.Where(x => x != null).Select(x => x.ID).ToList();
            this.GroupingFields = new List<Guid>();
            if (underlyingmodel is GroupingCalculatedField grouping)
            {
                this.GroupingFields = grouping.GroupingFields.Where(x => x != null).Select(x => x.ID).ToList();
            }
            this.ContainingReports = new List<string>();
        }

        /// <summary>
        /// Writes the model into the calculated field: its own properties, its table and the fields it uses
        /// </summary>
        public void SetModelProperties(Field underlyingmodel, IDataDictionary dataDictionary, ISecurity security)
        {
            CalculatedField field = (CalculatedField)underlyingmodel;
            base.SetModelProperties(field);
            field.UserDefinedFormula = true;
            if (!string.IsNullOrEmpty(DataType))
            {
                field.DataType = Type.GetType("System." + DataType);
            }
            field.Table = dataDictionary.Tables.Where(x => x.ID == TableID).SingleOrDefault();

            field.FieldList.Clear();
            foreach (Guid id in FieldList)
            {
                Field used = dataDictionary.Fields.Where(x => x.ID == id).SingleOrDefault();
                if (used != null)
                {
                    field.FieldList.Add(used);
                }
            }

            if (field is GroupingCalculatedField grouping)
            {
                grouping.GroupingFields.Clear();
                foreach (Guid id in GroupingFields)
                {
                    Field used = dataDictionary.Fields.Where(x => x.ID == id).SingleOrDefault();
                    if (used != null)
                    {
                        grouping.GroupingFields.Add(used);
                    }
                }
            }
        }

        public Guid ID { get; set; }

        public string Name { get; set; }

        public string Caption { get; set; }

        public string Expression { get; set; }

        public string Format { get; set; }

        /// <summary>
        /// The name of the data type of the result, one of the available data types of the editor
        /// </summary>
        public string DataType { get; set; }

        public Guid TableID { get; set; }

        public FormulaTypes FormulaType { get; set; }

        /// <summary>
        /// The IDs of the fields the expression uses
        /// </summary>
        public List<Guid> FieldList { get; set; }

        /// <summary>
        /// The IDs of the fields a grouping formula groups by
        /// </summary>
        public List<Guid> GroupingFields { get; set; }

        /// <summary>
        /// The names of the reports that use the formula
        /// </summary>
        public List<string> ContainingReports { get; set; }
    }
}

using DrasaLio.ConfigurationManager;
using DrasaLio.DataDictionary;
using DrasaLio.Plugins;
using DrasaLio.ReportEngine;
using DrasaLio.Security;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DrasaLio.Web
{
    /// <summary>
    /// A label report for the label editor: its fields and the label style with the size and pitch of the labels.
    /// Lengths are in the length units of the user, as in the label styles offered to the editor.
    /// </summary>
    [Serializable()]
    public class LabelReportModel : ReportModelBase
    {
        private const float CentimetersPerInch = 2.54f;

        public LabelReportModel(LabelReport underlyingmodel, IReportEngine reportengine, ISecurity security, IUserSettings config, IPluginRepository plugins, FieldFormats fieldFormats) : base(underlyingmodel)
        {
            this.ReportCommon = new ReportCommonModel(underlyingmodel, config, plugins);

            //label sizes are stored in inches
            float factor = GetUnitsPerInch(config);

            this.Fields = new List<LabelReportFieldModel>();
            foreach (var field in underlyingmodel.GetFields().Where(x => x.Field != null))
            {
                var fieldmodel = new LabelReportFieldModel(field as LabelField, reportengine, security, fieldFormats);
                fieldmodel.Width *= factor;
                fieldmodel.BarcodeHeight *= factor;
                fieldmodel.BarcodeWidth *= factor;
                this.Fields.Add(fieldmodel);
            }

            this.LabelStyle = underlyingmodel.LabelStyle?.Name;
            this.LabelWidth = underlyingmodel.LabelWidth * factor;
            this.LabelHeight = underlyingmodel.LabelHeight * factor;
            this.VerticalPitch = underlyingmodel.VerticalPitch * factor;
            this.HorizontalPitch = underlyingmodel.HorizontalPitch * factor;

            this.TopType = underlyingmodel.TopOptions.Type;
            this.TopValue = underlyingmodel.TopOptions.Value;
            this.AddDistinct = underlyingmodel.AddDistinct;

            this.ModelType = this.GetType().Name;
        }

        public LabelReportModel()
        {
            this.Fields = new List<LabelReportFieldModel>();
        }

        public override void SetModelProperties(Report underlyingmodelbase, List<Permission> permissions, List<Tag> tags, List<ITemplate> templates, IDataDictionary dataDictionary, ISecurity security, IUserSettings config)
        {
            var underlyingmodel = (LabelReport)underlyingmodelbase;

            // a new label style sets the paper and margins, which the common properties then set as edited
            if (!string.IsNullOrEmpty(this.LabelStyle) && this.LabelStyle != underlyingmodel.LabelStyle?.Name)
            {
                var style = LabelStyles.GetStyle(this.LabelStyle);
                if (style != null)
                {
                    underlyingmodel.LabelStyle = style;
                }
            }

            this.ReportCommon.SetModelProperties(underlyingmodel, templates, dataDictionary, permissions, tags, security, config);

            float factor = GetUnitsPerInch(config);

            var existingfields = underlyingmodel.Fields.ToList();
            underlyingmodel.Fields.Clear();

            foreach (var field in this.Fields)
            {
                var reportField = existingfields.Where(x => x.ID == field.ID).SingleOrDefault();
                if (reportField == null)
                {
                    reportField = underlyingmodel.Fields.New(dataDictionary.Fields[field.ReportFieldCommon.Field]);
                }
                else
                {
                    underlyingmodel.Fields.Add(reportField);
                }

                field.Width /= factor;
                field.BarcodeHeight /= factor;
                field.BarcodeWidth /= factor;
                field.SetModelProperties(reportField, dataDictionary);
            }

            underlyingmodel.LabelWidth = this.LabelWidth / factor;
            underlyingmodel.LabelHeight = this.LabelHeight / factor;
            underlyingmodel.VerticalPitch = this.VerticalPitch / factor;
            underlyingmodel.HorizontalPitch = this.HorizontalPitch / factor;

            underlyingmodel.TopOptions.Type = this.TopType;
            underlyingmodel.TopOptions.Value = this.TopValue;
            underlyingmodel.AddDistinct = this.AddDistinct;
        }

        private static float GetUnitsPerInch(IUserSettings config)
        {
            return config != null && config.LengthUnits == LengthUnit.Centimeters ? CentimetersPerInch : 1;
        }

        public List<LabelReportFieldModel> Fields { get; set; }
        public string LabelStyle { get; set; }
        public float LabelWidth { get; set; }
        public float LabelHeight { get; set; }
        public float VerticalPitch { get; set; }
        public float HorizontalPitch { get; set; }
        public AddDistinctType AddDistinct { get; set; }
        public TopTypes TopType { get; set; }
        public int TopValue { get; set; }
        public string ModelType { get; set; }
    }
}

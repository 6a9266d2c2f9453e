/*
 * Builds an edit model for a report template from an ITemplate and the user's settings. The base
 * constructor first copies public properties whose name and type match. The constructor then reads
 * paper kind, page size, margins and font from the template layout, which must be a ReportLayout.
 * It converts lengths with HundredthsToInches, and again to centimetres when the user's length
 * unit is Centimeters. For a concrete Template it then merges the template's parameters into
 * TemplateParameters by name.
 */
using DrasaLio.ConfigurationManager;
using DrasaLio.ReportEngine;
using System;
using System.Collections.Generic;
using DrasaLio.Library;
using System.Linq;
using DrasaLio.DataDictionary;

namespace DrasaLio.Web
{
    public class TemplateModel : WrapperBase<ITemplate>
    {
        public List<ParameterModel> TemplateParameters { get; set; } = new ();
        public TemplateModel(ITemplate underlyingmodel, IUserSettings config) : base(underlyingmodel)
        {

            // The null-forgiving operator only silences the compiler: if TemplateLayout is not a
            // ReportLayout, the `as` cast yields null and this line throws NullReferenceException.
            PaperKind = (underlyingmodel.TemplateLayout as ReportLayout)!.PaperKind.ToString();
            LeftMargin = (underlyingmodel.TemplateLayout as ReportLayout)!.Margins.Left.HundredthsToInches();
            RightMargin = (underlyingmodel.TemplateLayout as ReportLayout)!.Margins.Right.HundredthsToInches();
            TopMargin = (underlyingmodel.TemplateLayout as ReportLayout)!.Margins.Top.HundredthsToInches();
            BottomMargin  = (underlyingmodel.TemplateLayout as ReportLayout)!.Margins.Bottom.HundredthsToInches();
            PaperHeight = (underlyingmodel.TemplateLayout as ReportLayout)!.PageHeight.HundredthsToInches();
            PaperWidth = (underlyingmodel.TemplateLayout as ReportLayout)!.PageWidth.HundredthsToInches();
            FontFamily = (underlyingmodel.TemplateLayout as ReportLayout)!.Font.Name;
            // Font size keeps its point value whatever length unit is chosen below.
            FontSize = (underlyingmodel.TemplateLayout as ReportLayout)!.Font.SizeInPoints;

            // Any unit other than Centimeters leaves the six lengths in inches.
            if (config.LengthUnits == LengthUnit.Centimeters)
            {
                LeftMargin = LeftMargin.InchesToCentimeters();
                RightMargin = RightMargin.InchesToCentimeters();
                TopMargin = TopMargin.InchesToCentimeters();
                BottomMargin = BottomMargin.InchesToCentimeters();
                PaperHeight = PaperHeight.InchesToCentimeters();
                PaperWidth = PaperWidth.InchesToCentimeters();
            }

            // Only the concrete Template type has its parameters merged; other ITemplate
            // implementations leave TemplateParameters as initialised or as copied by the base
            // constructor.
            if (underlyingmodel is Template template)
            {
                HandleTemplateParameters(template);
            }
        }

        /// <summary>
        /// Returns without touching TemplateParameters when the layout is null. Otherwise, a
        /// parameter whose name already has an entry only gets that entry's Value replaced with its
        /// ToString text, and an unmatched one is added as a new ParameterModel. For example, two
        /// template parameters both named "Year" yield one entry holding the second value. A
        /// parameter with a null Value throws here.
        /// </summary>
        private void HandleTemplateParameters(Template template)
        {
            if (template.TemplateLayout == null)
            {
                return;
            }
            foreach (var param in template.TemplateParameters)
            {
                var matchedModel = TemplateParameters.FirstOrDefault(x => x.Name == param.Name);

                if (matchedModel != null)
                {
                    matchedModel.Value = param.Value!.ToString();
                } else
                {
                    TemplateParameters.Add(new ParameterModel(param));
                }
            }
        }

        /// <summary>
        /// Leaves every property at its default and TemplateParameters empty.
        /// </summary>
        public TemplateModel()
        {

        }

        public Guid ID { get; set; }
        public string Name { get; set; }
        public string PaperKind { get; set; }
        public float PaperHeight { get; set; }
        public float PaperWidth { get; set; }
        public float LeftMargin { get; set; }
        public float RightMargin { get; set; }
        public float TopMargin { get; set; }
        public float BottomMargin { get; set; }
        public string FontFamily { get; set; }
        public float FontSize { get; set; }
    }


}

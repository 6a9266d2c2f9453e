using DrasaLio.Localization;
using DrasaLio.ReportEngine;

namespace DrasaLio.Web
{
    /// <summary>
    /// The header of a template, as listed for choosing a template
    /// </summary>
    public class TemplateHeaderModel
    {
        public TemplateHeaderModel()
        {
        }

        public TemplateHeaderModel(ITemplate template, ILocalizer localizer)
        {
            ID = template.ID;
            Name = template.Name;
            Comment = template.Comment;
            CreatedDisplay = localizer.LanguageResources["createdOnCaption"] + ": " + template.CreatedAt;
            ModifiedDisplay = localizer.LanguageResources["modifiedOnCaption"] + ": " + template.ModifiedAt + " " + localizer.LanguageResources["byUserCaption"] + " " + template.ModifiedBy;
        }

        public Guid ID { get; set; }
        public string Name { get; set; }
        public string Comment { get; set; }
        public string CreatedDisplay { get; set; }
        public string ModifiedDisplay { get; set; }
    }
}

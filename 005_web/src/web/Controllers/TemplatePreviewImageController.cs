/*
 * Renders a sample PNG for one template. It builds a throwaway quick report with one grouped text
 * field and one summed whole-number field, fills it with three fixed rows, applies the template,
 * and exports it to memory. Any exception along the way becomes a 400 response.
 */
using DrasaLio.ReportEngine;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace DrasaLio.Web
{
    [ApiController]
    [Route("api/[controller]")]
    [ResponseCache(NoStore = true, Location = ResponseCacheLocation.None)]
    public class TemplatePreviewImageController : SQBaseApiController
    {
        private readonly IReportEngine _reportengine;
        private readonly Security.ISecurity _security;
        private readonly DataDictionary.IDataDictionary _dataDictionary;
        public TemplatePreviewImageController(IReportEngine reportengine, Security.ISecurity security, DataDictionary.IDataDictionary dataDictionary)
        {
            _reportengine = reportengine;
            _security = security;
            _dataDictionary = dataDictionary;
        }


        /// <summary>
        /// The rando value is read only when building the error message.
        /// </summary>
        public async Task<IActionResult> Get(Guid id, int rando)
        {
            RequestHelper.SetRequestContext(SessionCache, Security, User.Identity, () => IdentityHelper.Signout(this));

            try
			{
                //create a dummy report
                Template template = _reportengine.Templates[id] as Template;
                QuickReport report = new QuickReport();
                report.SetReferences(_security, Localizer, Plugins, _reportengine.Templates, _reportengine.Reports, _reportengine.Tags, ContextFactory, null, DataDictionary, ProjectSettings, AppSettings, LicenseManager, ReportEngine, UserSettings);
                report.Title = "Template Sample";
                // First throws when the data dictionary has no string field (or, on the next line,
                // no int or long field), and that exception ends in the 400 response below.
                var stringfield = _dataDictionary.Fields.First(x => x.DataType == typeof(string));
                var intfield = _dataDictionary.Fields.First(x => x.DataType == typeof(int) || x.DataType == typeof(long));
                var stringquickreportfield = new QuickReportField(stringfield);
                stringquickreportfield.Heading = "Group";
                // Group 1 makes the string field the grouping level, so rows are gathered under
                // its values.
                stringquickreportfield.Group = 1;

                report.Fields.Add(stringquickreportfield);
                var intquickreportfield = new QuickReportField(intfield)
                {
                    Heading = "Column",
                    SummaryType = SummaryTypes.sum
                };
                report.Fields.Add(intquickreportfield);
                report.Template = template;
                DataTable dt = new DataTable();
                // Column names come from ResultSetFieldName so the export can match each column to
                // its report field, and column types follow the dictionary fields.
                dt.Columns.Add(stringquickreportfield.ResultSetFieldName, stringfield.DataType);
                dt.Columns.Add(intquickreportfield.ResultSetFieldName, intfield.DataType);
                // All three rows share one group, so the sample shows a single group whose Column
                // sum is 1 + 2 + 3 = 6.
                dt.Rows.Add("Group 1", 1);
                dt.Rows.Add("Group 1", 2);
                dt.Rows.Add("Group 1", 3);
                report.ResultSet = dt;
                report.ExportOptions.Type = FileTypes.PNG;
                MemoryStream ms = new MemoryStream();
                await report.Export(ms, System.Threading.CancellationToken.None);
                // ToArray copies the whole written buffer, whatever the stream's position is after
                // export.
                byte[] b = ms.ToArray();
                return File(b, "image/png");
            }
            catch (Exception)
            {
                return BadRequest("Template not found with id: " + id + rando);
            }
        }
    }
}

/*
 * Evaluates a formula that is being edited and returns a sample of its results without saving the
 * formula. Post builds a temporary calculated field, or a grouping calculated field, with a new
 * id. It adds the field to the shared data dictionary so that the field can be resolved there, and
 * fills it from the model. It then runs a quick report, limited to the top 20 distinct rows, that
 * holds the field's inputs and the field itself. If the field has a format, a text column with the
 * formatted values is added. The temporary field is removed from the dictionary on both the
 * success path and the error path, and errors come back as 400 responses with a message.
 */
using DrasaLio.DataDictionary;
using DrasaLio.DataEngine;
using DrasaLio.ExpressionEvaluator;
using DrasaLio.Localization;
using DrasaLio.Plugins;
using DrasaLio.ReportEngine;
using DrasaLio.Security;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;

namespace DrasaLio.Web
{
    [ApiController]
    [Route("api/[controller]")]
    [ResponseCache(NoStore = true, Location = ResponseCacheLocation.None)]
    public class FormulaPreviewController : SQBaseApiController
    {
        private readonly IContextFactory _contextfactory;
        private readonly IDataDictionary _datadictionary;
        private readonly IDataEngineManager _dataenginemanager;
        private readonly ILocalizer _localizer;
        private readonly ISecurity _security;
        private readonly ILogger _logger;

        public FormulaPreviewController(IContextFactory evalcontextfactory, IDataDictionary datadictionary, 
            IDataEngineManager dataenginemanager, ILocalizer localizer, ISecurity security,
            ILogger<FormulaPreviewController> logger)
        {
            _contextfactory = evalcontextfactory;
            _datadictionary = datadictionary;
            _dataenginemanager = dataenginemanager;
            _localizer = localizer;
            _security = security;
            _logger = logger;
        }

        [HttpPost]
        public async Task<ActionResult<DataTable>> Post(FormulaModel formulaModel)
        {
            RequestHelper.SetRequestContext(SessionCache, Security, User.Identity, () => IdentityHelper.Signout(this));

            // The id is always replaced with a new one, so a preview never reuses an id that an
            // existing field may hold.
            formulaModel.ID = Guid.NewGuid();
            CalculatedField field;

            if (formulaModel.FormulaType == FormulaTypes.Formula)
                field = new CalculatedField() { ID = formulaModel.ID };
            else
                field = new GroupingCalculatedField() { ID = formulaModel.ID };

            // This must happen before UpdateFormulaFields and SetModelProperties, because they
            // resolve fields through the dictionary. Every return path after this point removes
            // the field again.
            _datadictionary.Fields.Add(field);

            try
            {
                FormulasController.UpdateFormulaFields(formulaModel, _datadictionary);

                formulaModel.SetModelProperties(field, _datadictionary, _security);

                var dataEngine = _dataenginemanager.GetDataEngine();

                var previewreport = new QuickReport();
                // The quick report gets only security, localization, the evaluation context
                // factory and the data dictionary; every other reference is null.
                previewreport.SetReferences(_security, _localizer, null, null /*templates*/, null, null, 
                    _contextfactory, null, _datadictionary, null, null, null, null, null);
                // Distinct rows over every field together with the Top 20 limit give up to 20
                // different combinations, not the first 20 raw rows.
                previewreport.AddDistinct = AddDistinctType.AllFields;

                // Only add fields that need to be, so not 'Group by' or 'Display in Report' fields
                if (formulaModel.FormulaType == FormulaTypes.Formula)
                {
                    foreach (var f in field.FieldList)
                    {
                        AddFieldToReport(previewreport, f);
                    }
                }
                else
                {
                    // For a grouping formula only its grouping fields are added, without recursion
                    // into their sub-fields as in the plain formula branch.
                    foreach (var f in ((GroupingCalculatedField)field).GroupingFields)
                    {
                        previewreport.Fields.Add(new QuickReportField(f));
                    }
                }

                var qrField = new QuickReportField(field);
                previewreport.Fields.Add(qrField);

                previewreport.TopOptions.Type = TopTypes.Top;
                previewreport.TopOptions.Value = 20;

                DataTable data = await dataEngine.RetrieveDataForReportAsync(previewreport);

                // After an engine error the first field gets sort order 1 and the query is tried
                // once more; a second failure is turned into an exception below.
                if (data == null && !string.IsNullOrEmpty(dataEngine.Error))
                {
                    // Ensure distinct works
                    previewreport.Fields[0].SortOrder = 1;
                    data = await dataEngine.RetrieveDataForReportAsync(previewreport);
                }

                if (!string.IsNullOrEmpty(field.Format))
                {
                    try
                    {
                        var format = field.Format;
                        var name = qrField.ResultSetFieldName;
                        // For a result column named "Amount" the formatted text goes into a new
                        // string column "Amount_Formatted".
                        var formatteddataname = qrField.ResultSetFieldName + "_Formatted";

                        data.Columns.Add(formatteddataname, typeof(string));
                        foreach (DataRow datarow in data.Rows)
                        {
                            if (datarow[name] == null || datarow[name] is DBNull)
                                datarow[formatteddataname] = string.Empty;
                            else if (field.EffectiveDataType == typeof(DateTime) && !(datarow[name] is DateTime))
                            {
                                var converted = DateTime.Parse(datarow[name].ToString());
                                datarow[formatteddataname] = string.Format(format, converted);
                            }
                            else
                                datarow[formatteddataname] = string.Format(format, datarow[name]);
                        }
                    }
                    catch (Exception) { } // if format is bad, just ignore it to get preview, the save will report error
                }

                if (data == null && !string.IsNullOrEmpty(dataEngine.Error))
                    throw new Exception(dataEngine.Error);

                _datadictionary.Fields.Remove(field);
                return data;
            }
            catch (Exception ex)
            {
                _datadictionary.Fields.Remove(field);
                _logger.Error("Error occurred when evaluating a formula.", ex);

                // The check compares the exact type, so an exception type derived from
                // AggregateException falls through to the plain message below.
                if (ex.GetType() == typeof(AggregateException))
                {
                    var aex = (AggregateException)ex;
                    // "RootExpressionElement: Cannot convert type" is exactly 42 characters long,
                    // so the length check keeps Substring from throwing on shorter messages. A
                    // single conversion error is returned as its bare message.
                    if (aex.InnerExceptions.Count == 1 && aex.InnerExceptions[0].Message.Length >= 42 && 
                        aex.InnerExceptions[0].Message.Substring(0, 42) == "RootExpressionElement: Cannot convert type")
                    {
                        return BadRequest(aex.InnerExceptions[0].Message);
                    }

                    string list = string.Empty;
                    for (int i = 0; i < aex.InnerExceptions.Count; i++)
                    {
                        // Messages are joined with ";\n", so two inner errors A and B give
                        // "A;\nB;\n", and each one is logged with its index.
                        list += aex.InnerExceptions[i].Message + ";\n";
                        _logger.Error("Multiple errors. " + i + ". ", aex.InnerExceptions[i]);
                    }

                    return BadRequest(new { Success = false, Message = list });
                }
                return BadRequest(new { Success = false, Message = ex.Message });
            }
        }

        /// <summary>
        /// Adds a field and then, depth-first, every field in its FieldList. For a formula built
        /// from B, where B is built from C, the order is B then C. A field reached through two
        /// paths is added once for each path.
        /// </summary>
        private void AddFieldToReport(QuickReport previewreport, Field sourceField)
        {
            previewreport.Fields.Add(new QuickReportField(sourceField));
            foreach (var field in sourceField.FieldList)
            {
                AddFieldToReport(previewreport, field);
            }
        }
    }
}

/*
 * Serves the REST endpoints for user-defined formula fields in the data dictionary: listing them,
 * fetching one, and creating or updating one. Each action first binds the request context through
 * RequestHelper, then reads or changes _datadictionary.Fields. When tenants are enabled and the
 * user is not an administrator, reads hide any field whose tenant the user lacks. Post first
 * recomputes the fields the formula refers to with UpdateFormulaFields. SetModelProperties then
 * copies the model onto a field object, which is saved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;

using DrasaLio.Security;
using DrasaLio.Collections;
using DrasaLio.ReportEngine;
using DrasaLio.DataDictionary;

namespace DrasaLio.Web
{
    [ApiController]
    [Route("api/[controller]")]
    [ResponseCache(NoStore = true, Location = ResponseCacheLocation.None)]
    public class FormulasController : SQBaseApiController
    {
        private readonly IDataDictionary _datadictionary;
        private readonly IReportEngine _reportengine;
        private readonly ISecurity _security;
        private readonly ILogger _logger;
        private readonly FieldFormats _fieldFormats;


        public FormulasController(IDataDictionary datadictionary, IReportEngine reportengine, ISecurity security, Microsoft.Extensions.Logging.ILogger<FormulasController> logger, FieldFormats fieldFormats)
        {
            _datadictionary = datadictionary;
            _reportengine = reportengine;
            _security = security;
            _logger = logger;
            _fieldFormats = fieldFormats;
        }

        /// <summary>
        /// Returns each user-defined formula on a reportable table that the caller may see, sorted
        /// by caption. Each one is tagged with the names of the reports that use it.
        /// </summary>
        public IEnumerable<FormulaModel> Get()
        {
            RequestHelper.SetRequestContext(SessionCache, this.Security, User.Identity, () => IdentityHelper.Signout(this));

            List<FormulaModel> results = new List<FormulaModel>();

            List<CalculatedField> formulas = new List<CalculatedField>();
            // Without tenant support, or for an administrator, all calculated fields are
            // candidates. Otherwise only fields with no tenant, or with a tenant the user holds,
            // are candidates.
            if (!ProjectSettings.SupportTenants || _security.CurrentUser.IsInRole(_security.AdministratorRole))
            {
                formulas = _datadictionary.Fields.Where(x => x is CalculatedField).Select(y => y as CalculatedField).ToList();
            }
            else
            {
                formulas = _datadictionary.Fields.Where(x => x is CalculatedField && (x.Tenant == null || _security.CurrentUser.HasTenant(x.Tenant.ID))).Select(y => y as CalculatedField).ToList();
            }

            foreach (CalculatedField formula in formulas)
            {
                // Calculated fields that are not user-defined are skipped, and so are those with
                // no table or a non-reportable table.
                if (formula.UserDefinedFormula && formula.Table != null && formula.Table.Reportable)
                {
                    results.Add(new FormulaModel(formula, _reportengine, _security, _fieldFormats));
                }
            }

            // A report's distinct field IDs are matched against the formula IDs, so a formula used
            // by two reports gets both names in ContainingReports. A report that uses no listed
            // formula adds nothing.
            foreach (IReport report in _reportengine.Reports.Where(x => x is IReport).Select(y => y as IReport))
            {
                IEnumerable<Guid> fields = report.GetFields().Select(x => x.Field.ID).Distinct();
                foreach (FormulaModel formulaModel in results.Where(x => fields.Contains(x.ID)))
                {
                    formulaModel.ContainingReports.Add(report.Name);
                }
            }

            results = results.OrderBy(x => x.Caption).ToList();

            return results;
        }

        /// <summary>
        /// Returns 404 for an unknown ID or one hidden by the tenant rule. Returns 400 when the
        /// field exists but is not a user-defined calculated field, so plain fields cannot be read
        /// here.
        /// </summary>
        [HttpGet("{id}")]
        public ActionResult<FormulaModel> Get(Guid id)
        {
            RequestHelper.SetRequestContext(SessionCache, this.Security, User.Identity, () => IdentityHelper.Signout(this));

            // SingleOrDefault throws if two fields share the ID.
            var item = _datadictionary.Fields.Where(x => x.ID == id).SingleOrDefault();
            if (item == null || (ProjectSettings.SupportTenants && !_security.CurrentUser.IsInRole(_security.AdministratorRole) && item.Tenant != null && !_security.CurrentUser.HasTenant(item.Tenant.ID)))
            {
                return NotFound();
            }

            if (item is CalculatedField field && field.UserDefinedFormula)
            {
                return new FormulaModel(field, _reportengine, _security, _fieldFormats);
            }

            return BadRequest();
        }

        [HttpPost]
        public IActionResult Post([FromBody] FormulaModel formulaModel)
        {
            RequestHelper.SetRequestContext(SessionCache, this.Security, User.Identity, () => IdentityHelper.Signout(this));
            // Users without the formulas resource get 400, not 403.
            if (!SecurityResources.CurrentUserHasAccess(SecurityResources.FormulasResourceName, _security, ProjectSettings))
            {
                return BadRequest();
            }

            try
            {
                // This runs before the lookup so that FieldList is current when SetModelProperties
                // copies it onto the field.
                UpdateFormulaFields(formulaModel, _datadictionary);
                Field item = _datadictionary.Fields.Where(x => x.ID == formulaModel.ID).SingleOrDefault();
                if (item != null)
                {
                    if (item is CalculatedField field)
                    {
                        if (field.UserDefinedFormula)
                        {
                            // A changed table is handled by deleting the field and adding a fresh
                            // one with the same ID. The new field keeps the grouping or plain kind
                            // of the old one, and SetModelProperties then fills it in.
                            if (formulaModel.TableID != field.Table.ID) // move tables
                            {
                                _datadictionary.Fields.DeleteItem(item);
                                item = field is GroupingCalculatedField ? new GroupingCalculatedField()
                                {
                                    ID = formulaModel.ID
                                } : new CalculatedField()
                                {
                                    ID = formulaModel.ID
                                };
                                _datadictionary.Fields.Add(item);
                            }
                            formulaModel.SetModelProperties(item, _datadictionary, _security);
                        } else
                        {
                            return BadRequest();
                        }
                    } else
                    {
                        return BadRequest();
                    }
                } else {
                    // No field has this ID yet, so one is created. Any FormulaType other than
                    // Formula creates a grouping field.
                    if(formulaModel.FormulaType == FormulaTypes.Formula) {
                        item = new CalculatedField()
                        {
                            ID = formulaModel.ID
                        };
                    } else {
                        item = new GroupingCalculatedField()
                        {
                            ID = formulaModel.ID
                        };
                    }

                    _datadictionary.Fields.Add(item);
                    formulaModel.SetModelProperties(item, _datadictionary, _security);
                }
                _datadictionary.Fields.SaveItem(item);
                // Responds 201 with a Location that points at Get(id), and the ID as the body.
                return CreatedAtAction("Get", new { id = formulaModel.ID }, formulaModel.ID);
            }
            catch (Exception e)
            {
                // Any failure, including one from SaveItem, is logged and turned into a bare 400.
                _logger.Error(e.ToString());
                return BadRequest();
            }
        }

        /// <summary>
        /// Rebuilds model.FieldList from the expression: each reportable field other than the
        /// formula itself whose name appears in the expression text. Names are compared
        /// case-insensitively as plain substrings. Example: the expression "[Salary] * 2" lists a
        /// field named "salary", and also a field named "Sal", since "sal" occurs inside it.
        /// </summary>
        public static void UpdateFormulaFields(FormulaModel model, IDataDictionary dataDictionary)
        {
            List<IField> foundFields = new List<IField>();
            List<Field> fieldsToCheck = dataDictionary.Fields.Where(x => x != null && x.Reportable && x.ID != model.ID).ToList();
            foreach (Field field in fieldsToCheck)
            {
                string actualFormula = model.Expression.ToLower();
                bool formulaMentionsField = !string.IsNullOrEmpty(field.Name) && actualFormula.Contains(field.Name.ToLower());
                bool alreadyFound = foundFields.Contains(field);
                if(formulaMentionsField && !alreadyFound)
                    foundFields.Add(field);
            }
            // Clearing first drops any IDs from an earlier save that the expression no longer
            // names.
            model.FieldList.Clear();
            model.FieldList.AddRange(foundFields.Select(x => x.ID));
        }
    }
}

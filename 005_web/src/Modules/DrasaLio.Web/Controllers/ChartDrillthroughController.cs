/*
 * Drills from a clicked chart element into a linked child report. It loads the parent chart from
 * the session context and clones the child from the engine collection. It then rewrites the
 * child's filter conditions from the first linked-report entry: chart-field parameters take the
 * clicked series, category or data value, and filter-condition parameters copy the parent
 * condition's values. The filtered clone is stored in the session context. Unless the clone is
 * itself a chart, it also becomes the current report. A missing parent, or a child that is not a
 * Report, returns 400.
 */
using DrasaLio.Library;
using DrasaLio.ReportEngine;
using Microsoft.AspNetCore.Mvc;
using System;

namespace DrasaLio.Web
{
    [ApiController()]
    [Route("api/[controller]")]
    [ResponseCache(NoStore = true, Location = ResponseCacheLocation.None)]
    public class ChartDrillthroughController : SQBaseApiController
    {
        private readonly IReportEngine _reportengine;

        public ChartDrillthroughController(IReportEngine reportengine)
        {
            _reportengine = reportengine;
        }

        [HttpPost()]
        public IActionResult Post(ChartDrillthroughOptions options)
        {
            RequestHelper.SetRequestContext(SessionCache, Security, User.Identity, () => { IdentityHelper.Signout(this); });
            var parent = RequestHelper.GetReportForContext(SessionCache, HttpContext.RequestServices, User.Identity, options.ParentID) as ChartReport;
            if (parent != null)
            {
                if (_reportengine.Reports[options.ChildID] is Report child)
                {
                    // Cloning keeps the filter values set below in this session's copy, leaving
                    // the shared report in the collection unchanged.
                    child = child.Clone() as Report;
                    foreach (var parameter in parent.LinkedReports[0].Parameters)
                    {
                        if (parameter.Type == LinkedReportParameterTypes.ChartField)
                        {
                            // In this branch the parameter's Value holds a parent field ID; in the
                            // filter-condition branch it holds a parent condition ID.
                            var chartField = parent.Fields.FirstOrDefault(x => x.ID == parameter.Value);
                            var condition = child.FilterConditions[parameter.Condition.ID];
                            // The child's saved values are cleared first, so drill values replace
                            // them instead of being appended.
                            condition.Values.Clear();
                            // The three checks are independent, so one field can add several
                            // values. For example, a field that is both the series field and a
                            // data field adds Series and then Data.
                            if(parent.SeriesField == chartField)
                            {
                                condition.Values.Add(options.Series);
                            }
                            if (parent.CategoryField == chartField)
                            {
                                condition.Values.Add(options.Category);
                            }
                            if (parent.DataFields.Contains(chartField))
                            {
                                condition.Values.Add(options.Data);
                            }
                        }
                        if (parameter.Type == LinkedReportParameterTypes.FilterCondition)
                        {
                            var parentCondition = parent.FilterConditions[parameter.Value];
                            var condition = child.FilterConditions[parameter.Condition.ID];
                            condition.Values.Clear();
                            foreach(var value  in parentCondition.Values)
                            {
                                object val = value;
                                // When the parent field has a value converter, the element's Value
                                // property is used instead of the element itself.
                                if(!string.IsNullOrEmpty(parentCondition.Field.ValueConverter))
                                {
                                    val = value.Value;
                                }

                                //add special cases for unusual data types that need to be parsed
                                Type type = parentCondition.Field.EffectiveDataType;
                                // The switch matches on the type's full name. A DateTime value is
                                // reparsed from its string form; every other type is added as it
                                // is.
                                switch(type.ToString())
                                {
                                    case "System.DateTime":
                                        condition.Values.Add(DateTime.Parse(val.ToString()));
                                        break;
                                    default:
                                        condition.Values.Add(val);
                                        break;
                                }

                              
                            }
                        }
                    }
                    RequestHelper.StoreReportForContext(SessionCache, User.Identity, child);
                    // A chart child is only stored. Any other report type also becomes
                    // CurrentReport, so later requests act on the drilled report.
                    if (!(child is ChartReport))
                    {
                        RequestHelper.SetContextPropertyValue(SessionCache, User.Identity, child.ID, ContextPropertyTypes.CurrentReport);
                    }

                    return CreatedAtAction(nameof(Post), new { id = options.ParentID }, options);
                }
            }

            return BadRequest();
        }
    }
}

/*
 * Adapts a batch report task to and from an editable view model that holds four lists of prompted
 * values: filter conditions, exclude conditions, group-filter conditions and parameters. The
 * constructor copies the usable saved values out of the task. When the counts disagree, it falls
 * back to the report's own ask-at-runtime definitions. SetModelProperties later writes the edited
 * lists back into a task, reusing existing conditions by ID, and then hands off to the base
 * wrapper.
 */
using DrasaLio.Filtering;
using DrasaLio.Library;
using DrasaLio.ReportEngine;
using DrasaLio.Security;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DrasaLio.Web
{
    public class BatchReportTaskModel : WrapperBase<IBatchReportTask>
    {
        public BatchReportTaskModel(IBatchReportTask underlyingmodel)
            : base(underlyingmodel)
        {
            AskAtRuntimeFilterValues = new List<FilterConditionModel>();
            // A saved filter is kept only if it has a field, that field is filterable, and the
            // value is visible and not ignored.
            foreach (var filter in underlyingmodel.AskAtRuntimeFilterValues.Where(x => x.Field != null && x.Field.Filterable && x.Visible && !x.Ignore))
            {
                AskAtRuntimeFilterValues.Add(new FilterConditionModel(filter));
            }

            //in case the filters have changed.
            if (AskAtRuntimeFilterValues.Count != underlyingmodel.Report.FilterConditions.Count(x => x.AskAtRuntime))
            {
                // If the kept values and the report's ask-at-runtime filter definitions differ in
                // number, the saved values are dropped and the list is rebuilt from the
                // definitions. For example, 2 usable saved values against 3 prompted report
                // filters gives 2 ≠ 3, so all 3 come fresh from the report.
                AskAtRuntimeFilterValues = underlyingmodel.Report.FilterConditions.Where(x => x.AskAtRuntime).Select(x => new FilterConditionModel(x)).ToList();
            }

            //exclude filter conditions.
            AskAtRuntimeExcludeValues = new List<FilterConditionModel>();
            foreach (var exclude in underlyingmodel.AskAtRuntimeExcludeValues.Where(x => x.Field != null && x.Field.Filterable && x.Visible && !x.Ignore))
            {
                AskAtRuntimeExcludeValues.Add(new FilterConditionModel(exclude));
            }

            //in case the excludes have changed.
            if (AskAtRuntimeExcludeValues.Count != underlyingmodel.Report.ExcludeConditions.Count(x => x.AskAtRuntime))
            {
                // The same keep-then-compare rule applies here, checked against the report's
                // exclude conditions.
                AskAtRuntimeExcludeValues = underlyingmodel.Report.ExcludeConditions.Where(x => x.AskAtRuntime).Select(x => new FilterConditionModel(x)).ToList();
            }

            //group exclude filter conditions.
            AskAtRuntimeGroupValues = new List<FilterConditionModel>();
            foreach (var exclude in underlyingmodel.AskAtRuntimeGroupValues.Where(x => x.Field != null && x.Field.Filterable && x.Visible && !x.Ignore))
            {
                AskAtRuntimeGroupValues.Add(new FilterConditionModel(exclude));
            }

            //in case the filters have changed.
            if (AskAtRuntimeGroupValues.Count != underlyingmodel.Report.GroupFilterConditions.Count(x => x.AskAtRuntime))
            {
                // The same rule again, checked against the report's group filter conditions.
                AskAtRuntimeGroupValues = underlyingmodel.Report.GroupFilterConditions.Where(x => x.AskAtRuntime).Select(x => new FilterConditionModel(x)).ToList();
            }

            // Parameters are copied exactly as saved, with no filtering and no comparison against
            // the report.
            AskAtRuntimeParameterValues = new List<ParameterModel>();
            foreach(var parameter in underlyingmodel.AskAtRuntimeParameterValues)
            {
                AskAtRuntimeParameterValues.Add(new ParameterModel(parameter));
            }            
            ReportID = underlyingmodel.Report.ID;
            ReportName = underlyingmodel.Report.Name;
        }

        /// <summary>
        /// All four lists start empty rather than null, because SetModelProperties iterates them
        /// and would throw on null.
        /// </summary>
        public BatchReportTaskModel() : base()
        {
            AskAtRuntimeFilterValues = new List<FilterConditionModel>();
            AskAtRuntimeExcludeValues = new List<FilterConditionModel>();
            AskAtRuntimeGroupValues = new List<FilterConditionModel>();
            AskAtRuntimeParameterValues = new List<ParameterModel>();
        }

        public void SetModelProperties(IBatchReportTask underlyingmodel, DataDictionary.IDataDictionary dataDictionary)
        {
            // An existing ID is kept; only an empty one is replaced with a new GUID.
            if (ID == Guid.Empty)
            {
                ID = Guid.NewGuid();
            }

            SetFilterCollectionValues(underlyingmodel.AskAtRuntimeFilterValues, AskAtRuntimeFilterValues, dataDictionary);
            SetFilterCollectionValues(underlyingmodel.AskAtRuntimeExcludeValues, AskAtRuntimeExcludeValues, dataDictionary);
            SetFilterCollectionValues(underlyingmodel.AskAtRuntimeGroupValues, AskAtRuntimeGroupValues, dataDictionary);

            // Parameters are rebuilt by name after clearing, so any parameter absent from the
            // model list disappears from the task.
            underlyingmodel.AskAtRuntimeParameterValues.Clear();
            foreach (var parameter in AskAtRuntimeParameterValues)
            {
                var param = underlyingmodel.AskAtRuntimeParameterValues.New(parameter.Name);
                parameter.SetModelProperties(param);
            }
           
            base.SetModelProperties(underlyingmodel);
        }

        public string ReportName { get; set; }

        public Guid ID { get; set; }

        public Guid ReportID { get; set; }

        public List<FilterConditionModel> AskAtRuntimeFilterValues { get; set; }

        public List<FilterConditionModel> AskAtRuntimeExcludeValues { get; set; }

        public List<FilterConditionModel> AskAtRuntimeGroupValues { get; set; }

        public List<ParameterModel> AskAtRuntimeParameterValues { get; set; }

        /// <summary>
        /// Replaces the contents of realconditions with the model's ask-at-runtime conditions and
        /// keeps the existing condition objects whose IDs still appear.
        /// </summary>
        private static void SetFilterCollectionValues(IFilterConditions realconditions, List<FilterConditionModel> modelconditions, DataDictionary.IDataDictionary dataDictionary)
        {
            // The snapshot is taken before Clear so that existing conditions can still be found by
            // ID and re-added.
            List<IFilterCondition> todelete = realconditions.ToList();
            realconditions.Clear();
            // Model conditions with AskAtRuntime false are dropped, and the rebuilt order follows
            // the model list.
            foreach (var filtercondition in modelconditions.Where(x => x.AskAtRuntime))
            {
                // SingleOrDefault throws if more than one snapshot entry shares this ID.
                var realfilter = todelete.Where(x => x.ID == filtercondition.ID).SingleOrDefault();
                if (realfilter == null)
                {
                    // With no match, a fresh condition is created through the collection's New
                    // using the model's field.
                    realfilter = realconditions.New(filtercondition.Field);
                }
                else
                {
                    // A reused condition has its field re-resolved from the data dictionary and is
                    // re-added to the cleared collection.
                    realfilter.Field = dataDictionary.Fields[filtercondition.Field];
                    realconditions.Add(realfilter);
                }
                filtercondition.SetModelProperties(realfilter, dataDictionary);
            }
        }
    }
}

using DrasaLio.ReportEngine;
using DrasaLio.SQLServices;
using DrasaLio.DataDictionary;
using DrasaLio.ExpressionEvaluator;
using DrasaLio.Filtering;
using DrasaLio.Localization;
using DrasaLio.ConfigurationManager;
using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;

namespace DrasaLio.DataEngine
{
    public static class ReportExtensions
    {
        public static string ExpandMultiValueParameters(this string sql, List<Parameter> parameters)
        {
            StringBuilder tmp = new StringBuilder();
            string[] placeholdercheck = (sql + " ").Split('?');
            tmp.Append(placeholdercheck[0]);
            for (int i = 1; i < placeholdercheck.Length; i++)
            {
                Parameter para = parameters[i - 1];
                if (para.MultiValue)
                {
                    string[] values = para.Value.ToString().Split(',');
                    string addvalues = string.Join(",", values.Select(x => "?"));
                    tmp.Append(addvalues);
                }
                else
                { 
                    tmp.Append('?');
                }
                tmp.Append(placeholdercheck[i]);
            }
            return tmp.ToString();
        }
        
        public static AggregateFunctionType ToAggregateFunctionType(this SummaryTypes type)
        {
            AggregateFunctionType result;
            switch (type)
            {
                case SummaryTypes.Average:
                    result = AggregateFunctionType.AVERAGE;
                    break;
                case SummaryTypes.Count:
                    result = AggregateFunctionType.COUNT;
                    break;
                case SummaryTypes.CountDistinct:
                    result = AggregateFunctionType.COUNTDISTINCT;
                    break;
                case SummaryTypes.Max:
                    result = AggregateFunctionType.MAX;
                    break;
                case SummaryTypes.Min:
                    result = AggregateFunctionType.MIN;
                    break;
                case SummaryTypes.None:
                    result = AggregateFunctionType.NONE;
                    break;
                case SummaryTypes.Sum:
                    result = AggregateFunctionType.SUM;
                    break;
                default:
                    result = AggregateFunctionType.NONE;
                    break;
            }
            return result;
        }

        public static IReport ToReport(this GroupingCalculatedField calcField, string datasource, IDataDictionary datadictionary, IContextFactory contextFactory, ILocalizer localizer, IProjectSettings projectSettings, IApplicationSettings applicationSettings, IUserSettingsCollection users)
        {

                QuickReport report = new QuickReport();
                report.SetReferences(null, localizer, null, null, null, null, contextFactory, null, datadictionary, projectSettings, applicationSettings, null, null, users);
                int group = 1;

                foreach (Field groupfield in calcField.GroupingFields)
                {

                    QuickReportField field = new QuickReportField(groupfield)
                    {
                        Group = group
                    };

                    group++;
                    report.Fields.Add(field);
                }

                QuickReportField fieldary = new QuickReportField(calcField.ToField())
                {
                    SummaryType = calcField.SummaryType
                };

                report.Fields.Add(fieldary);

                foreach (IFilterCondition cond in calcField.FilterConditions)
                {
                    report.FilterConditions.Add(cond);
                }

                report.DataSources.Add(datasource);
                report.Summary = true;
                report.AddDistinct = AddDistinctType.Never;

                return report;
        }

        private static Field ToField(this GroupingCalculatedField calcField)
        {
            if (DataDictionaryExtensions.ExpressionType(calcField) == ExpressionTypes.FieldExpression)
            {
                return new Field(calcField.Name)
                {
                    DataType = calcField.DataType,
                    PluginData = calcField.PluginData,
                    Table = calcField.Table,
                    ValueConverter = calcField.ValueConverter
                };
            }
            else
            {
                CalculatedField calculatedField = new CalculatedField(calcField.Name)
                {
                    Expression = calcField.Expression,
                    ExpressionType = calcField.ExpressionType,
                    DataType = calcField.DataType
                };
                foreach (Field field in calcField.FieldList)
                    calculatedField.FieldList.Add(field);
                calculatedField.PluginData = calcField.PluginData;
                calculatedField.Table = calcField.Table;
                calculatedField.ValueConverter = calcField.ValueConverter;
                return calculatedField;
            }
        }
    }
}

/*
 * Declares the enums for tree view items. EntityType tags each node's kind; the search controller
 * sets Database, Table, Field, CalculatedField and Join. FormulaTypes and FilterShowFieldsOptions
 * follow; the latter's members carry key strings in Description attributes.
 */
using Microsoft.AspNetCore.Mvc;
using DrasaLio.Security;
using DrasaLio.Collections;
using DrasaLio.Localization;
using DrasaLio.DataDictionary;
using DrasaLio.ExpressionEvaluator;
using System.ComponentModel;

namespace DrasaLio.Web
{
    public enum EntityType
    {
        Database,
        Table,
        Field,
        Fields,
        Joins,
        Join,
        CalculatedField,
        CalculatedFields,
        Databases,
        Tables,
    }

    public enum FormulaTypes
    {
        Formula,
        GroupingFormula
    }

    public enum FilterShowFieldsOptions
    {
        [Description("FILTER_SHOW_ALL_FIELDS")]
        AllFields,
        [Description("FILTER_SHOW_SELECTED_FIELDS")]
        SelectedFields,
        [Description("FILTER_SHOW_SELECTED_TABLES")]
        SelectedTables
    }
}

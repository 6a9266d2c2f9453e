namespace DrasaLio.Web;

using System.Collections.Generic;
using System.Linq;
using DrasaLio.ReportEngine;

/// <summary>
/// A field format for the report designers, with the data types and report types it applies to
/// </summary>
public class FieldFormatModel
{
    public FieldFormatModel()
    {
        Types = new List<string>();
        ReportTypes = new List<ReportTypes>();
    }

    public FieldFormatModel(IFieldFormat format)
    {
        Caption = format.DisplayCaption;
        Format = format.Format;
        Types = format.Types.Select(x => x.Name).ToList();
        ReportTypes = format.ReportTypes.ToList();
    }

    public string Caption { get; set; }
    public string Format { get; set; }
    /// <summary>
    /// The names of the data types the format applies to
    /// </summary>
    public List<string> Types { get; set; }
    public List<ReportTypes> ReportTypes { get; set; }
}

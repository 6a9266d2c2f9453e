using System;
using System.Collections.Generic;
using System.Text.Json;
using DevExpress.XtraPivotGrid;
using DevExpress.XtraReports.UI;

namespace DrasaLio.ReportEngine
{
    public class ConditionalFormat
    {
        public string Condition { get; set; }
        public List<PropertyValue> Properties { get; private set; }

        public ConditionalFormat()
        {
            Properties = new List<PropertyValue>();
        }
    }

    class ColumnCaption
    {
        public string Caption;
        public TextAlignment HorizontalAlignment;
        public override string ToString()
        {
            return Caption;
        }

        public int StartingColumn = -1;
        public int EndingColumn = -1;
    }

    class ColumnSettings
    {
        public int Width = 0;
        public string Format;
        public PivotGridValueType Type = PivotGridValueType.Value;
        public List<ColumnCaption> Captions = new List<ColumnCaption>();
    }

    class DataFieldColumn
    {
        public CrossTabField Field;
        public string Caption;
        public string Format;
        public int Width;
    }
}

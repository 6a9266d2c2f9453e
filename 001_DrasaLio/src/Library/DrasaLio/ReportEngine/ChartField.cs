using System;
using System.Xml;
using DrasaLio.DataDictionary;
using DrasaLio.Library;

namespace DrasaLio.ReportEngine;

public class ChartField : ReportField
{
    public ChartField() : this(null!)
    {
    }

    public ChartField(Field field)
    {
        Field = field;
        SortDirection = SortDirection.None;
    }

    private AxisLocation _axis;

    [DontAutomaticallyTest]
    public DateFormats DateFormat
    {
        get
        {
            DateFormats dateFormat;

            var format = EffectiveFormat;

            switch (format)
            {
                case "{0:d}":
                    dateFormat = DateFormats.Date;
                    break;
                case "{0:dd}":
                    dateFormat = DateFormats.Day;
                    break;
                case "{0:dddd}":
                    dateFormat = DateFormats.DayOfWeek;
                    break;
                case "{0:ddd}":
                    dateFormat = DateFormats.AbbreviatedDayOfWeek;
                    break;
                case "{0:MMMM}":
                    dateFormat = DateFormats.Month;
                    break;
                case "{0:MMM}":
                    dateFormat = DateFormats.AbbreviatedMonth;
                    break;
                case "{0:y}":
                    dateFormat = DateFormats.MonthYear;
                    break;
                case "{0:MMM yyyy}":
                    dateFormat = DateFormats.AbbreviatedMonthYear;
                    break;
                case "{0:yyyy}":
                    dateFormat = DateFormats.Year;
                    break;
                case "{0:HH}":
                    dateFormat = DateFormats.Hour;
                    break;
                default:
                    dateFormat = string.IsNullOrWhiteSpace(format) ? DateFormats.None : DateFormats.Custom;
                    break;
            }

            return dateFormat;
        }
    }

    public AxisLocation Axis
    {
        get => _axis;
        set
        {
            if (_axis != value)
            {
                _axis = value;
                OnPropertyChanged(nameof(Axis));
            }
        }
    }

    public override XmlElement Serialize(XmlElement parent)
    {
        var element = base.Serialize(parent);
        var axisElement = parent.OwnerDocument!.CreateElement("axis");
        axisElement.InnerText = Axis.ToString();
        element.AppendChild(axisElement);
        return element;
    }

    public override void Deserialize(XmlNode node)
    {
        base.Deserialize(node);
        var axisNode = node.SelectSingleNode("axis");
        if (axisNode != null)
        {
            Axis = (AxisLocation)Enum.Parse(typeof(AxisLocation), axisNode.InnerText);
        }
    }
}

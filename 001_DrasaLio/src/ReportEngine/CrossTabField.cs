/*
 * Holds the display and behaviour settings of one field placed in a cross-tab report and saves
 * them to and restores them from XML. Each setting lives in a private field with a property that
 * calls OnPropertyChanged only when the value really changes. Serialize adds one child element per
 * setting after the base class has written its own part. Deserialize reads them back through the
 * same properties, so a restored value that differs from the current one also raises the change
 * notice. A date display format is derived from the inherited EffectiveFormat string rather than
 * stored.
 */
using System;
using System.Globalization;
using System.Xml;
using DrasaLio.DataDictionary;
using DevExpress.XtraPivotGrid;
using DevExpress.XtraReports.UserDesigner;
using DrasaLio.Library;

namespace DrasaLio.ReportEngine
{
    /// <summary>
    /// Only the settings declared here are added to what ReportField already saves and loads; the
    /// base calls come first in both directions.
    /// </summary>
    public class CrossTabField : ReportField
    {
        /// <summary>
        /// These defaults stay in effect when an older saved element lacks the matching optional
        /// child: autofit and suppress default to true, and alignment to Center.
        /// </summary>
        bool _autoFit = true;
        TextAlignment _horizontalAlignment = TextAlignment.Center;
        bool _showChangeAmount;
        bool _showChangePercent;
        PercentOfTotalTypes _showPercentOfTotal;
        bool _suppressRepeatingValues = true;
        bool _startOnNewPage;
        bool _moveToPageHeader;
        /// <summary>
        /// Width starts at 0 until set or loaded.
        /// </summary>
        float _width;

        public bool AutoFit
        {
            get { return _autoFit; }
            set
            {
                // The equality check keeps OnPropertyChanged from firing when a caller assigns the
                // value already held; every property below follows the same pattern.
                if (_autoFit != value)
                {
                    _autoFit = value;
                    OnPropertyChanged("AutoFit");
                }
            }
        }
    /// <summary>
    /// Read-only, so XML persistence covers only the format string it is derived from.
    /// </summary>
    [DontAutomaticallyTest]
        public DateFormatsCrossTab DateFormat
        {
            get
            {
                // The format string is matched literally, so any other text, including null, falls
                // through to None. Two strings map to DayOfWeek ("{0:ddd}" and "{0:dddd}"), so the
                // enum alone cannot tell which of them is in use.
                switch (EffectiveFormat)
                {
                    case "{0:d}":
                        return DateFormatsCrossTab.Date;
                    case "{0:dd}":
                        return DateFormatsCrossTab.Day;
                    case "{0:ddd}":
                    case "{0:dddd}":
                        return DateFormatsCrossTab.DayOfWeek;
                    case "{0:MMMM}":
                        return DateFormatsCrossTab.Month;
                    case "{0:y}":
                        return DateFormatsCrossTab.MonthYear;
                    case "{0:MMM}":
                        return DateFormatsCrossTab.AbbreviatedMonth;
                    case "{0:MMM yyyy}":
                        return DateFormatsCrossTab.AbbreviatedMonthYear;
                    case "{0:yyyy}":
                        return DateFormatsCrossTab.Year;
                    case "{0:HH}":
                        return DateFormatsCrossTab.Hour;
                    case "{0:Q}":
                        return DateFormatsCrossTab.Quarter;
                    case "{0:QY}":
                        return DateFormatsCrossTab.QuarterYear;
                }
                return DateFormatsCrossTab.None;
            }
        }

        public TextAlignment HorizontalAlignment
        {
            get { return _horizontalAlignment; }
            set
            {
                if (_horizontalAlignment != value)
                {
                    _horizontalAlignment = value;
                    OnPropertyChanged("HorizontalAlignment");
                }
            }
        }

        public bool ShowChangeAmount
        {
            get { return _showChangeAmount; }
            set
            {
                if (_showChangeAmount != value)
                {
                    _showChangeAmount = value;
                    OnPropertyChanged("ShowChangeAmount");
                }
            }
        }

        public bool ShowChangePercent
        {
            get { return _showChangePercent; }
            set
            {
                if (_showChangePercent != value)
                {
                    _showChangePercent = value;
                    OnPropertyChanged("ShowChangePercent");
                }
            }
        }

        public PercentOfTotalTypes ShowPercentOfTotal
        {
            get { return _showPercentOfTotal; }
            set
            {
                if (_showPercentOfTotal != value)
                {
                    _showPercentOfTotal = value;
                    OnPropertyChanged("ShowPercentOfTotal");
                }
            }
        }

        public bool StartOnNewPage
        {
            get { return _startOnNewPage; }
            set
            {
                if (_startOnNewPage != value)
                {
                    _startOnNewPage = value;
                    OnPropertyChanged("StartOnNewPage");
                }
            }
        }

        public bool MoveToPageHeader
        {
            get { return _moveToPageHeader; }
            set
            {
                if (_moveToPageHeader != value)
                {
                    _moveToPageHeader = value;
                    OnPropertyChanged("MoveToPageHeader");
                }
            }
        }

        public bool SuppressRepeatingValues
        {
            get { return _suppressRepeatingValues; }
            set
            {
                if (_suppressRepeatingValues != value)
                {
                    _suppressRepeatingValues = value;
                    OnPropertyChanged("SuppressRepeatingValues");
                }
            }
        }

        public float Width
        {
            get { return _width; }
            set
            {
                if (_width != value)
                {
                    _width = value;
                    OnPropertyChanged("Width");
                }
            }
        }

        /// <summary>
        /// Chains to the other constructor with a null Field.
        /// </summary>
        public CrossTabField() : this(null)
        {
        }

        public CrossTabField(Field field)
        {
            Field = field;
        }

        public override XmlElement Serialize(XmlElement parent)
        {
            // The base element is the one extended here, and its OwnerDocument is the document
            // that creates the child elements.
            XmlElement xml = base.Serialize(parent);
            XmlDocument doc = parent.OwnerDocument;

            XmlElement elem = doc.CreateElement("showchangeamt");
            // Booleans are written in lower case, for example "true"; Convert.ToBoolean in
            // Deserialize reads either case.
            elem.InnerText = ShowChangeAmount.ToString().ToLower();
            xml.AppendChild(elem);

            elem = doc.CreateElement("showchange");
            elem.InnerText = ShowChangePercent.ToString().ToLower();
            xml.AppendChild(elem);

            elem = doc.CreateElement("showpercent");
            // Enums are written by member name, which Enum.Parse in Deserialize expects back.
            elem.InnerText = ShowPercentOfTotal.ToString();
            xml.AppendChild(elem);

            elem = doc.CreateElement("suppress");
            elem.InnerText = SuppressRepeatingValues.ToString().ToLower();
            xml.AppendChild(elem);

            elem = doc.CreateElement("autofit");
            elem.InnerText = AutoFit.ToString().ToLower();
            xml.AppendChild(elem);

            elem = doc.CreateElement("width");
            // Invariant culture keeps the decimal point fixed, so 12.5 is always written as "12.5"
            // whatever the machine's culture.
            elem.InnerText = Width.ToString(CultureInfo.InvariantCulture);
            xml.AppendChild(elem);

            elem = doc.CreateElement("horizontalalignment");
            elem.InnerText = HorizontalAlignment.ToString();
            xml.AppendChild(elem);

            elem = doc.CreateElement("startonnewpage");
            elem.InnerText = StartOnNewPage.ToString().ToLower();
            xml.AppendChild(elem);

            elem = doc.CreateElement("movetopageheader");
            elem.InnerText = MoveToPageHeader.ToString().ToLower();
            xml.AppendChild(elem);

            return xml;
        }

        public override void Deserialize(XmlNode node)
        {
            base.Deserialize(node);

            // These first three elements are required. SelectSingleNode returns null when one is
            // absent, and reading InnerText from that null throws. A bad boolean or enum name also
            // throws.
            ShowChangeAmount = Convert.ToBoolean(node.SelectSingleNode("showchangeamt").InnerText);
            ShowChangePercent = Convert.ToBoolean(node.SelectSingleNode("showchange").InnerText);
            ShowPercentOfTotal = (PercentOfTotalTypes)Enum.Parse(typeof(PercentOfTotalTypes), node.SelectSingleNode("showpercent").InnerText);

            // From here on each element is optional, and a missing one leaves the current value
            // untouched.
            XmlNode suppressNode = node.SelectSingleNode("suppress");
            if (suppressNode != null)
            {
                SuppressRepeatingValues = Convert.ToBoolean(suppressNode.InnerText);
            }

            XmlNode autofitNode = node.SelectSingleNode("autofit");
            if (autofitNode != null)
            {
                AutoFit = Convert.ToBoolean(autofitNode.InnerText);
            }

            XmlNode widthNode = node.SelectSingleNode("width");
            if (widthNode != null)
            {
                float width;
                if (float.TryParse(widthNode.InnerText, NumberStyles.Float, CultureInfo.InvariantCulture, out width))
                    Width = width;
                else
                    Width = (float)Convert.ToDouble(widthNode.InnerText);
            }

            XmlNode horizontalAlignmentNode = node.SelectSingleNode("horizontalalignment");
            if (horizontalAlignmentNode != null)
            {
                // Enum.Parse is case-sensitive here, so the name must match a TextAlignment member
                // exactly as Serialize wrote it.
                HorizontalAlignment = (TextAlignment)Enum.Parse(typeof(TextAlignment), horizontalAlignmentNode.InnerText);
            }

            XmlNode startOnNewPageNode = node.SelectSingleNode("startonnewpage");
            if (startOnNewPageNode != null)
            {
                // As with the other optional flags, a missing element keeps the default of false.
                StartOnNewPage = Convert.ToBoolean(startOnNewPageNode.InnerText);
            }

            XmlNode moveToPageHeaderNode = node.SelectSingleNode("movetopageheader");
            if (moveToPageHeaderNode != null)
            {
                MoveToPageHeader = Convert.ToBoolean(moveToPageHeaderNode.InnerText);
            }
        }
    }
}

/*
 * Describes one field on a label: the type of report control it becomes, its alignment, width,
 * wrapping, barcode options and conditional formats. Each setter raises a change notification only
 * when the value actually changes. BarcodeOptions and ConditionalFormats are created lazily, and
 * their own change events are forwarded as notifications of this field. Serialize writes these
 * settings under the base field XML, and Deserialize reads them back, resolving the control type
 * and barcode symbology by name.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Xml;
using DevExpress.XtraPrinting.BarCode;
using DevExpress.XtraReports.UI;
using DrasaLio.DataDictionary;
using DrasaLio.Library;

namespace DrasaLio.ReportEngine;

public class LabelField : ReportField
{
    private BarcodeOptions _barcodeOptions;

    private ObservableCollection<ConditionalFormat> _conditionalFormats;

    /// <summary>
    /// New fields become plain text labels unless another control type is assigned.
    /// </summary>
    private System.Type _controlType = typeof(XRLabel);
    private TextAlignment _horizontalAlignment;

    private float _width;
    private bool _wordWrap;

    public LabelField() : this(null)
    {
    }

    public LabelField(Field field)
    {
        Field = field;
    }

    public BarcodeOptions BarcodeOptions
    {
        get
        {
            // Only an instance created here is hooked to MemberChanged. An instance assigned
            // through the setter is stored without that subscription.
            if (_barcodeOptions == null)
            {
                _barcodeOptions = new BarcodeOptions();
                _barcodeOptions.PropertyChanged += MemberChanged;
            }

            return _barcodeOptions;
        }
        set
        {
            if (_barcodeOptions != value)
            {
                _barcodeOptions = value;
                OnPropertyChanged("BarcodeOptions");
            }
        }
    }

    protected virtual void MemberChanged(object sender, PropertyChangedEventArgs e)
    {
        // Nested changes are reported with a dotted name, so a change to ShowText arrives as
        // "BarcodeOptions.ShowText".
        OnPropertyChanged("BarcodeOptions." + e.PropertyName);
    }


    public ObservableCollection<ConditionalFormat> ConditionalFormats
    {
        get
        {
            if (_conditionalFormats == null)
            {
                _conditionalFormats = new ObservableCollection<ConditionalFormat>();
                _conditionalFormats.CollectionChanged += ConditionalFormatsChanged;
            }

            return _conditionalFormats;
        }
    }

    private void ConditionalFormatsChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        OnPropertyChanged("ConditionalFormats");
    }

    public System.Type ControlType
    {
        get => _controlType;
        set
        {
            if (_controlType != value)
            {
                _controlType = value;
                OnPropertyChanged("ControlType");
            }
        }
    }

    [DontAutomaticallyTest]
    public DateFormats DateFormat
    {
        get
        {
            // Maps the exact format string to a named date format, so "{0:dddd}" gives DayOfWeek.
            // Any other non-blank string gives Custom, and a null or whitespace format gives None.
            return EffectiveFormat switch
            {
                "{0:d}" => DateFormats.Date,
                "{0:dd}" => DateFormats.Day,
                "{0:dddd}" => DateFormats.DayOfWeek,
                "{0:ddd}" => DateFormats.AbbreviatedDayOfWeek,
                "{0:MMMM}" => DateFormats.Month,
                "{0:MMM}" => DateFormats.AbbreviatedMonth,
                "{0:y}" => DateFormats.MonthYear,
                "{0:MMM yyyy}" => DateFormats.AbbreviatedMonthYear,
                "{0:yyyy}" => DateFormats.Year,
                "{0:HH}" => DateFormats.Hour,
                _ => string.IsNullOrWhiteSpace(EffectiveFormat) ? DateFormats.None : DateFormats.Custom
            };
        }
    }
    public TextAlignment HorizontalAlignment
    {
        get => _horizontalAlignment;
        set
        {
            if (_horizontalAlignment != value)
            {
                _horizontalAlignment = value;
                OnPropertyChanged("HorizontalAlignment");
            }
        }
    }

    public float Width
    {
        get => _width;
        set
        {
            if (_width != value)
            {
                _width = value;
                OnPropertyChanged("Width");
            }
        }
    }

    public bool WordWrap
    {
        get => _wordWrap;
        set
        {
            if (_wordWrap != value)
            {
                _wordWrap = value;
                OnPropertyChanged("WordWrap");
            }
        }
    }

    public override XmlElement Serialize(XmlElement parent)
    {
        var root = base.Serialize(parent);
        var document = parent.OwnerDocument;
        XmlElement node = document.CreateElement("controltype");
        //Note: If the control type is a control located in the DrasaLio namespace, we will 
        //only save the class name and not the whole namespace in order to ensure proper loading
        //if the DrasaLio namespace is ever changed. And conversely, if this ever happens, we
        //will be able to open reports that contain DrasaLio control types.
        if (ControlType.FullName.Contains("DrasaLio"))
            node.InnerText = ObjectFunctions.GetClassName(ControlType.FullName);
        else
            node.InnerText = ControlType.ToString();

        root.AppendChild(node);

        node = document.CreateElement("horalign");
        node.InnerText = HorizontalAlignment.ToString();
        root.AppendChild(node);
        node = document.CreateElement("width");
        node.InnerText = Width.ToString(CultureInfo.InvariantCulture);
        root.AppendChild(node);
        node = document.CreateElement("wordwrap");
        // Booleans are written in lower case. Convert.ToBoolean in Deserialize reads them without
        // regard to case.
        node.InnerText = WordWrap.ToString().ToLower();
        root.AppendChild(node);

        // Barcode settings are always written, even for non-barcode controls, because the getter
        // creates default options on demand.
        var bc = document.CreateElement("barcodeoptions");
        root.AppendChild(bc);
        node = document.CreateElement("showtext");
        node.InnerText = BarcodeOptions.ShowText.ToString().ToLower();
        bc.AppendChild(node);
        node = document.CreateElement("height");
        node.InnerText = BarcodeOptions.Size.Height.ToString(CultureInfo.InvariantCulture);
        bc.AppendChild(node);
        node = document.CreateElement("width");
        node.InnerText = BarcodeOptions.Size.Width.ToString(CultureInfo.InvariantCulture);
        bc.AppendChild(node);
        node = document.CreateElement("style");
        node.InnerText = BarcodeOptions.Style.ToString();
        bc.AppendChild(node);

        var cond = document.CreateElement("condformats");
        root.AppendChild(cond);
        foreach (var cf in ConditionalFormats)
        {
            var format = document.CreateElement("condformat");
            cond.AppendChild(format);
            XmlAttribute name = document.CreateAttribute("condition");
            name.Value = cf.Condition;
            format.Attributes.Append(name);

            var props = document.CreateElement("properties");
            format.AppendChild(props);
            foreach (var property in cf.Properties)
            {
                var pn = document.CreateElement("property");
                props.AppendChild(pn);

                name = document.CreateAttribute("name");
                name.Value = property.PropertyName;
                pn.Attributes.Append(name);
                name = document.CreateAttribute("type");
                // The value's runtime type is stored by assembly-qualified name so it can be
                // resolved on load. Each property value must therefore be non-null.
                var t = property.Value.GetType();
                name.Value = t.AssemblyQualifiedName;
                pn.Attributes.Append(name);
                name = document.CreateAttribute("value");
                // The type's converter turns the value into text, and Deserialize uses the
                // matching converter to turn it back.
                var converter = TypeDescriptor.GetConverter(t);
                name.Value = converter.ConvertToString(property.Value);
                pn.Attributes.Append(name);
            }
        }

        return root;
    }

    public override void Deserialize(XmlNode node)
    {
        base.Deserialize(node);
        var s = node.SelectSingleNode("controltype").InnerText;
        // A name without a dot is one saved by Serialize as a bare class name. It is expanded to a
        // full name relative to this class.
        if (!s.Contains('.')) s = ObjectFunctions.GetFullClassName(s, GetType());
        // Known controls are matched by substring in this order, and the first match wins.
        if (s.Contains("XRLabel"))
        {
            ControlType = typeof(XRLabel);
        }
        else if (s.Contains("XRCheckBox"))
        {
            ControlType = typeof(XRCheckBox);
        }
        else if (s.Contains("XRBarCode"))
        {
            ControlType = typeof(XRBarCode);
        }
        else if (s.Contains("XRPictureBox"))
        {
            ControlType = typeof(XRPictureBox);
        }
        else if (s.Contains("XRRichText"))
        {
            ControlType = typeof(XRRichText);
        }
        else if (s.Contains("XRZipCode"))
        {
            ControlType = typeof(XRZipCode);
        }
        else
        {
            // Other names are resolved first through the runtime and then through ObjectFunctions.
            // A type that resolves but is not an XRControl is rejected, and an unresolved name
            // falls back to XRLabel.
            var controlType = System.Type.GetType(s) ?? ObjectFunctions.GetType(s);
            if (controlType != null && !typeof(XRControl).IsAssignableFrom(controlType))
                throw new InvalidCastException($"Type '{s}' is not a report control.");
            ControlType = controlType ?? typeof(XRLabel);
        }

        HorizontalAlignment =
            (TextAlignment) Enum.Parse(typeof(TextAlignment), node.SelectSingleNode("horalign").InnerText);
        Width = (float) Convert.ToDouble(node.SelectSingleNode("width").InnerText, CultureInfo.InvariantCulture);
        WordWrap = Convert.ToBoolean(node.SelectSingleNode("wordwrap").InnerText);
        BarcodeOptions.ShowText = Convert.ToBoolean(node.SelectSingleNode("barcodeoptions/showtext").InnerText);
        var height = (float) Convert.ToDecimal(node.SelectSingleNode("barcodeoptions/height").InnerText, CultureInfo.InvariantCulture);
        var width = (float) Convert.ToDecimal(node.SelectSingleNode("barcodeoptions/width").InnerText, CultureInfo.InvariantCulture);
        BarcodeOptions.Size = new SizeF(width, height);
        var styleName = node.SelectSingleNode("barcodeoptions/style").InnerText;
        var t = ObjectFunctions.GetType(styleName);
        // The style must resolve to a concrete BarCodeGeneratorBase subclass. An instance is then
        // created through its parameterless constructor.
        if (t == null || t.IsAbstract || !typeof(BarCodeGeneratorBase).IsAssignableFrom(t))
            throw new InvalidCastException($"Type '{styleName}' is not a barcode symbology.");
        BarcodeOptions.Style = (BarCodeGeneratorBase) Activator.CreateInstance(t);

        var nl = node.SelectNodes("condformats/condformat");
        // Loaded formats are appended to whatever ConditionalFormats already holds. Each Add
        // raises the "ConditionalFormats" notification before the condition is filled in.
        foreach (XmlNode format in nl)
        {
            var cf = new ConditionalFormat();
            ConditionalFormats.Add(cf);
            cf.Condition = format.Attributes["condition"].Value;
            var propNodes = format.SelectNodes("properties/property");
            foreach (XmlNode pn in propNodes)
            {
                var name = pn.Attributes["name"].Value;
                var tn = pn.Attributes["type"].Value;
                var value = pn.Attributes["value"].Value;
                // The stored assembly-qualified name selects the converter that turns the saved
                // text back into a value of the original type.
                var converter = TypeDescriptor.GetConverter(System.Type.GetType(tn));
                var obj = converter.ConvertFromString(value);
                cf.Properties.Add(new PropertyValue(name, obj));
            }
        }
    }
}

/*
 * Holds the layout, grouping, link and barcode settings of one field in a quick report, and writes
 * them to and reads them from XML. Each setter raises a change notification through the base
 * class, and changes inside the barcode options or the conditional-format list are re-raised as
 * changes of this field. Links to other fields are kept as Guid IDs and resolved lazily against
 * the owning QuickReportFieldCollection. Deserialize can therefore store raw IDs before the field
 * belongs to a collection. The collection sets that back-reference when a field is added, and
 * clears every link to a field before removing it.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Xml;
using DevExpress.XtraPrinting.BarCode;
using DevExpress.XtraReports.UI;
using DrasaLio.DataDictionary;

namespace DrasaLio.ReportEngine;

/// <summary>
/// Settings use change-only setters, so assigning an equal value raises no notification; the
/// exceptions are the four field-link setters and the two nested objects.
/// </summary>
public class QuickReportField : ReportField
{
    /// <summary>
    /// Starts true, so a new field auto-fits until told otherwise.
    /// </summary>
    private bool _autoFit = true;
    private BarcodeOptions _barcodeOptions;
    private bool _bookmark;
    private ObservableCollection<ConditionalFormat> _conditionalFormats;
    /// <summary>
    /// Starts as a plain label; SetFieldDefaults and Deserialize may replace it, and the setter
    /// never lets it become null.
    /// </summary>
    private Type _controlType = typeof(XRLabel);
    /// <summary>
    /// Stays null until a link is set; clearing the link through EmailField stores Guid.Empty, not
    /// null.
    /// </summary>
    internal Guid? _emailID;
    private SortDirection _groupDirection;
    private GroupStartTypes _groupStart;
    private TextAlignment _horizontalAlignment;

    /// <summary>
    /// Holds the linked field's ID, which Deserialize and SetHorizontalPositionID fill before any
    /// lookup is possible; the getter resolves it into _horizontalPosition on first use.
    /// </summary>
    internal Guid _horizontalPositionID;
    private QuickReportField _horizontalPosition;
    private bool _includeCountInGroupFooter;
    /// <summary>
    /// Same ID-plus-cache pairing as _horizontalPositionID, used for the group-header link.
    /// </summary>
    internal Guid _inGroupHeaderID;
    private QuickReportField _inGroupHeader;
    private bool _showPercentOfTotal;
    private bool _stackFieldsInGroupHeader;
    private bool _suppressRepeatingValues;
    internal Guid? _urlID;
    internal Guid? _linkActionID;
    private Guid _linkActionPlugin;
    /// <summary>
    /// Starts at -1; the HorizontalPosition setter writes this field directly, so those adjustments
    /// raise no VerticalPosition notification.
    /// </summary>
    private int _verticalPosition = -1;
    private float _width;
    private bool _wordWrap;
    /// <summary>
    /// Set by QuickReportFieldCollection when the field is added; the link getters query it, so
    /// they need the field to be in a collection first.
    /// </summary>
    public QuickReportFieldCollection _reportFields;

    public bool AutoFit
    {
        get => _autoFit;
        set
        {
            if (_autoFit != value)
            {
                _autoFit = value;
                OnPropertyChanged("AutoFit");
            }
        }
    }

    /// <summary>
    /// Created on first read and subscribed to MemberChanged, so a nested change such as ShowText
    /// arrives as "BarcodeOptions.ShowText"; Serialize and Deserialize read it through this getter,
    /// which always creates it.
    /// </summary>
    public BarcodeOptions BarcodeOptions
    {
        get
        {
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

    /// <summary>
    /// Re-raises a nested barcode change under a dotted name, so listeners on this field see which
    /// option changed.
    /// </summary>
    protected virtual void MemberChanged(object sender, PropertyChangedEventArgs e)
    {
        OnPropertyChanged($"BarcodeOptions.{e.PropertyName}");
    }

    public bool Bookmark
    {
        get => _bookmark;
        set
        {
            if (_bookmark != value)
            {
                _bookmark = value;
                OnPropertyChanged("Bookmark");
            }
        }
    }

    /// <summary>
    /// Created on first read; any add, remove or replace in the list raises a "ConditionalFormats"
    /// change through CollectionChanged.
    /// </summary>
    public ObservableCollection<ConditionalFormat> ConditionalFormats
    {
        get
        {
            if (_conditionalFormats == null)
            {
                _conditionalFormats = new ObservableCollection<ConditionalFormat>();
                _conditionalFormats.CollectionChanged += CollectionChanged;
            }

            return _conditionalFormats;
        }
    }

    void CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
        OnPropertyChanged("ConditionalFormats");
    }

    /// <summary>
    /// Null is ignored, so ControlType stays non-null and Serialize can safely read FullName.
    /// </summary>
    public Type ControlType
    {
        get => _controlType;
        set
        {
            if (_controlType != value && value != null)
            {
                _controlType = value;
                OnPropertyChanged("ControlType");
            }
        }
    }

    /// <summary>
    /// Maps the composite format string from EffectiveFormat onto a named date format; for example
    /// "{0:MMM yyyy}" gives AbbreviatedMonthYear and "{0:N2}" gives Custom.
    /// </summary>
    [Library.DontAutomaticallyTest]
    public DateFormats DateFormat
    {
        get
        {
            switch (EffectiveFormat)
            {
                case "{0:d}":
                    return DateFormats.Date;
                case "{0:dd}":
                    return DateFormats.Day;
                case "{0:dddd}":
                    return DateFormats.DayOfWeek;
                case "{0:ddd}":
                    return DateFormats.AbbreviatedDayOfWeek;
                case "{0:MMMM}":
                    return DateFormats.Month;
                case "{0:MMM}":
                    return DateFormats.AbbreviatedMonth;
                case "{0:y}":
                    return DateFormats.MonthYear;
                case "{0:MMM yyyy}":
                    return DateFormats.AbbreviatedMonthYear;
                case "{0:yyyy}":
                    return DateFormats.Year;
                case "{0:HH}":
                    return DateFormats.Hour;
                default:
                    // An unmatched format counts as Custom only when it has text; null, empty or
                    // whitespace gives None.
                    return string.IsNullOrWhiteSpace(EffectiveFormat) ? DateFormats.None : DateFormats.Custom;
            }
        }
    }

    /// <summary>
    /// Only stores the ID; if the header was already resolved, the cached reference still wins in
    /// the InGroupHeader getter.
    /// </summary>
    public void SetGroupHeaderID(Guid iD) => _inGroupHeaderID = iD;

    [Library.DontAutomaticallyTest]
    public QuickReportField EmailField
    {
        // Searches the collection on every read rather than caching, so it reflects the current
        // members.
        get => _reportFields.Where(f => f.ID == _emailID).FirstOrDefault();
        set
        {
            // Clearing stores Guid.Empty, and the change is raised even when the value is
            // unchanged.
            _emailID = value == null ? Guid.Empty : value.ID;
            OnPropertyChanged("EmailField");
        }
    }

    public SortDirection GroupDirection
    {
        get => _groupDirection;
        set
        {
            if (_groupDirection != value)
            {
                _groupDirection = value;
                OnPropertyChanged("GroupDirection");
            }
        }
    }

    public GroupStartTypes GroupStart
    {
        get => _groupStart;
        set
        {
            if (_groupStart != value)
            {
                _groupStart = value;
                OnPropertyChanged("GroupStart");
            }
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

    /// <summary>
    /// Resolves the stored ID once and caches the result; a default ID or an ID with no matching
    /// field leaves it null, and the lookup is then retried on later reads.
    /// </summary>
    public QuickReportField HorizontalPosition
    {
        get
        {
            if (_horizontalPosition == null)
            {
                if (_horizontalPositionID != default(Guid))
                    _horizontalPosition = _reportFields.Where(f => f.ID == _horizontalPositionID).FirstOrDefault();
            }

            return _horizontalPosition;
        }
        // Keeps the ID in step with the reference, so Serialize and later lookups agree.
        set
        {
            if (_horizontalPosition != value)
            {
                _horizontalPosition = value;
                _horizontalPositionID = value != null ? value.ID : default(Guid);
                if (_horizontalPosition != null)
                {
                    // A field positioned beside another needs a vertical position of at least 1;
                    // for example -1 becomes 1 while 3 stays 3.
                    _verticalPosition = Math.Max(_verticalPosition, 1);
                }
                else
                {
                    // Unlinking resets the vertical position to 0 whatever it was before.
                    _verticalPosition = 0;
                }

                OnPropertyChanged("HorizontalPosition");
            }
        }
    }

    public bool IncludeCountInGroupFooter
    {
        get => _includeCountInGroupFooter;
        set
        {
            if (_includeCountInGroupFooter != value)
            {
                _includeCountInGroupFooter = value;
                OnPropertyChanged("IncludeCountInGroupFooter");
            }
        }
    }

    /// <summary>
    /// Resolves the group-header ID lazily the same way as HorizontalPosition; the ID is
    /// re-resolved only while the cache is null.
    /// </summary>
    public QuickReportField InGroupHeader
    {
        get
        {
            if (_inGroupHeader == null)
            {
                if (_inGroupHeaderID != default(Guid))
                    _inGroupHeader = _reportFields.Where(f => f.ID == _inGroupHeaderID).FirstOrDefault();
            }

            return _inGroupHeader;
        }
        // Updates the cached field and the stored ID together; null resets the ID to the default
        // Guid.
        set
        {
            if (_inGroupHeader != value)
            {
                _inGroupHeader = value;
                if (value != null)
                {
                    _inGroupHeaderID = value.ID;
                }
                else
                {
                    _inGroupHeaderID = default(Guid);
                }

                OnPropertyChanged("InGroupHeader");
            }
        }
    }

    public bool ShowPercentOfTotal
    {
        get => _showPercentOfTotal;
        set
        {
            if (_showPercentOfTotal != value)
            {
                _showPercentOfTotal = value;
                OnPropertyChanged("ShowPercentOfTotal");
            }
        }
    }

    public bool StackFieldsInGroupHeader
    {
        get => _stackFieldsInGroupHeader;
        set
        {
            if (_stackFieldsInGroupHeader != value)
            {
                _stackFieldsInGroupHeader = value;
                OnPropertyChanged("StackFieldsInGroupHeader");
            }
        }
    }

    public bool SuppressRepeatingValues
    {
        get => _suppressRepeatingValues;
        set
        {
            if (_suppressRepeatingValues != value)
            {
                _suppressRepeatingValues = value;
                OnPropertyChanged("SuppressRepeatingValues");
            }
        }
    }

    [Library.DontAutomaticallyTest]
    public QuickReportField URLField
    {
        // Resolved by search on every read, like EmailField; clearing stores Guid.Empty.
        get => _reportFields.Where(f => f.ID == _urlID).FirstOrDefault();
        set
        {
            _urlID = value == null ? Guid.Empty : value.ID;
            OnPropertyChanged("URLField");
        }
    }

    [Library.DontAutomaticallyTest]
    public QuickReportField LinkActionField
    {
        // Same lookup-on-read pattern; Serialize writes LinkActionPlugin only when this resolves
        // to a field.
        get => _reportFields.Where(f => f.ID == _linkActionID).FirstOrDefault();
        set
        {
            _linkActionID = value == null ? Guid.Empty : value.ID;
            OnPropertyChanged("LinkActionField");
        }
    }

    [Library.DontAutomaticallyTest]
    public Guid LinkActionPlugin
    {
        get => _linkActionPlugin;
        set
        {
            if (_linkActionPlugin != value)
            {
                _linkActionPlugin = value;
                OnPropertyChanged("LinkActionPlugin");
            }
        }
    }


    /// <summary>
    /// While a horizontally positioned field is linked, a value of 0 or below is dropped without
    /// notice; for example, setting 0 while linked keeps the old value.
    /// </summary>
    [Library.DontAutomaticallyTest]
    public int VerticalPosition
    {
        get => _verticalPosition;
        set
        {
            if (_verticalPosition != value)
            {
                // Tests the cached reference, not the ID, so before the link is resolved, as
                // during Deserialize, any value is accepted.
                if (_horizontalPosition == null || value > 0)
                {
                    _verticalPosition = value;
                    OnPropertyChanged("VerticalPosition");
                }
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

    /// <summary>
    /// Delegates with a null field, so a field created this way has no data field until Field is
    /// assigned.
    /// </summary>
    public QuickReportField() : this(null) { }

    public QuickReportField(Field field) => Field = field;

    /// <summary>
    /// Unlike SetGroupHeaderID, this also resolves the reference at once when the field is already
    /// in a collection, replacing any cached header.
    /// </summary>
    public void SetInGroupHeaderID(Guid inGroupHeaderID)
    {
        _inGroupHeaderID = inGroupHeaderID;
        if (_reportFields != null)
            _inGroupHeader = _reportFields.Where(f => f.ID == inGroupHeaderID).FirstOrDefault();
    }

    /// <summary>
    /// These setters store only the ID, with no notification and no cache update; EmailField,
    /// URLField and LinkActionField search on each read, so they see the new ID at once.
    /// </summary>
    public void SetEmailFieldID(Guid emailID) => _emailID = emailID;

    public void SetURLFieldID(Guid urlID) => _urlID = urlID;

    public void SetLinkActionFieldID(Guid linkActionID) => _linkActionID = linkActionID;

    /// <summary>
    /// HorizontalPosition reads this ID only while its cache is null, so a link that is already
    /// resolved hides the new ID.
    /// </summary>
    public void SetHorizontalPositionID(Guid fieldID) => _horizontalPositionID = fieldID;


    /// <summary>
    /// Numeric columns are right-aligned only when the field is not being loaded, so alignment read
    /// from a saved report is not overwritten; the control type is still chosen from the content
    /// type.
    /// </summary>
    protected override void SetFieldDefaults()
    {
        base.SetFieldDefaults();

        if (!Loading)
        {
            // Only these six types qualify; for example an Int32 field becomes right-aligned,
            // while a byte or unsigned field keeps its alignment.
            if (Field.EffectiveDataType == typeof(Decimal) || Field.EffectiveDataType == typeof(float) || Field.EffectiveDataType == typeof(double) || Field.EffectiveDataType == typeof(Int16)
                || Field.EffectiveDataType == typeof(Int32) || Field.EffectiveDataType == typeof(Int64))
            {
                HorizontalAlignment = TextAlignment.Right;
            }
        }

        // HTML and RTF share the rich-text control, and both image kinds share the picture box;
        // any other content type leaves ControlType as it is.
        switch (Field.ContentType)
        {
            case ContentTypes.Normal:
                ControlType = typeof(XRLabel);
                break;
            case ContentTypes.HTML:
                ControlType = typeof(XRRichText);
                break;
            case ContentTypes.RTF:
                ControlType = typeof(XRRichText);
                break;
            case ContentTypes.Image:
                ControlType = typeof(XRPictureBox);
                break;
            case ContentTypes.ImagePath:
                ControlType = typeof(XRPictureBox);
                break;
        }
    }

    /// <summary>
    /// Appends this field's settings as child elements of the node the base class creates; booleans
    /// are written in lower case, and numbers use the invariant culture so the file reads back the
    /// same under any locale.
    /// </summary>
    public override XmlElement Serialize(XmlElement parent)
    {
        var node = base.Serialize(parent);
        var doc = parent.OwnerDocument;

        var autoFitNode = doc.CreateElement("autofit");
        autoFitNode.InnerText = AutoFit.ToString().ToLower();
        node.AppendChild(autoFitNode);

        var bookmarkNode = doc.CreateElement("bookmark");
        bookmarkNode.InnerText = Bookmark.ToString().ToLower();
        node.AppendChild(bookmarkNode);

        var controlTypeNode = doc.CreateElement("controltype");
        // Types whose full name contains "DrasaLio" are saved as a short class name, which
        // Deserialize expands because it contains no dot; other types keep their full name.
        if (ControlType.FullName.Contains("DrasaLio"))
        {
            controlTypeNode.InnerText = Library.ObjectFunctions.GetClassName(ControlType.FullName);
        }
        else
        {
            controlTypeNode.InnerText = ControlType.ToString();
        }

        node.AppendChild(controlTypeNode);

        var groupDirectionNode = doc.CreateElement("groupdirection");
        groupDirectionNode.InnerText = GroupDirection.ToString();
        node.AppendChild(groupDirectionNode);

        var groupStartNode = doc.CreateElement("groupstart");
        groupStartNode.InnerText = GroupStart.ToString();
        node.AppendChild(groupStartNode);

        var horAlignNode = doc.CreateElement("horalign");
        horAlignNode.InnerText = HorizontalAlignment.ToString();
        node.AppendChild(horAlignNode);

        // A missing link is written as an empty element rather than left out, because Deserialize
        // reads each of these elements without a null check.
        var horzOrderNode = doc.CreateElement("hposition");
        if (HorizontalPosition != null)
        {
            horzOrderNode.InnerText = HorizontalPosition.ID.ToString();
        }

        node.AppendChild(horzOrderNode);

        var vOrderNode = doc.CreateElement("vposition");
        vOrderNode.InnerText = VerticalPosition.ToString();
        node.AppendChild(vOrderNode);

        var groupCountNode = doc.CreateElement("groupcount");
        groupCountNode.InnerText = IncludeCountInGroupFooter.ToString().ToLower();
        node.AppendChild(groupCountNode);

        var inGroupNode = doc.CreateElement("ingroup");
        if (InGroupHeader != null)
        {
            inGroupNode.InnerText = InGroupHeader.ID.ToString();
        }

        node.AppendChild(inGroupNode);

        // The header's field name is written next to its ID as readable context; Deserialize never
        // reads it back.
        if (InGroupHeader != null)
        {
            var inGroupFieldNode = doc.CreateElement("ingroupfield");
            inGroupFieldNode.InnerText = InGroupHeader.Field.Name;
            node.AppendChild(inGroupFieldNode);
        }

        var showPercentNode = doc.CreateElement("showpercent");
        showPercentNode.InnerText = ShowPercentOfTotal.ToString().ToLower();
        node.AppendChild(showPercentNode);

        var stackFieldsNode = doc.CreateElement("stackfields");
        stackFieldsNode.InnerText = StackFieldsInGroupHeader.ToString().ToLower();
        node.AppendChild(stackFieldsNode);

        var suppressNode = doc.CreateElement("suppress");
        suppressNode.InnerText = SuppressRepeatingValues.ToString().ToLower();
        node.AppendChild(suppressNode);

        var widthNode = doc.CreateElement("width");
        widthNode.InnerText = Width.ToString(CultureInfo.InvariantCulture);
        node.AppendChild(widthNode);

        var wordWrapNode = doc.CreateElement("wordwrap");
        wordWrapNode.InnerText = WordWrap.ToString().ToLower();
        node.AppendChild(wordWrapNode);

        var urlNode = doc.CreateElement("urlfield");
        if (URLField != null)
        {
            urlNode.InnerText = URLField.ID.ToString();
        }

        node.AppendChild(urlNode);

        var emailFieldNode = doc.CreateElement("emailfield");
        if (EmailField != null)
        {
            emailFieldNode.InnerText = EmailField.ID.ToString();
        }

        node.AppendChild(emailFieldNode);

        var linkActionNode = doc.CreateElement("linkactionfield");
        if (LinkActionField != null)
        {
            linkActionNode.InnerText = LinkActionField.ID.ToString();
        }

        node.AppendChild(linkActionNode);

        // The plugin element is always written, but it has text only when a link-action field
        // exists, which matches Deserialize reading the plugin only in that case.
        var linkActionPluginNode = doc.CreateElement("linkactionplugin");
        if (LinkActionField != null)
        {
            linkActionPluginNode.InnerText = LinkActionPlugin.ToString();
        }

        node.AppendChild(linkActionPluginNode);

        //Serialize the BarCode Properties
        var barcodeNode = doc.CreateElement("barcodeoptions");
        node.AppendChild(barcodeNode);

        var showTextNode = doc.CreateElement("showtext");
        showTextNode.InnerText = BarcodeOptions.ShowText.ToString().ToLower();
        barcodeNode.AppendChild(showTextNode);

        var heightNode = doc.CreateElement("height");
        heightNode.InnerText = BarcodeOptions.Size.Height.ToString(CultureInfo.InvariantCulture);
        barcodeNode.AppendChild(heightNode);

        var barcodeWidthNode = doc.CreateElement("width");
        barcodeWidthNode.InnerText = BarcodeOptions.Size.Width.ToString(CultureInfo.InvariantCulture);
        barcodeNode.AppendChild(barcodeWidthNode);

        var styleNode = doc.CreateElement("style");
        styleNode.InnerText = BarcodeOptions.Style.ToString();
        barcodeNode.AppendChild(styleNode);

        var conditionalFormatsNode = doc.CreateElement("condformats");
        node.AppendChild(conditionalFormatsNode);

        // Formats with a blank condition are skipped, and Deserialize skips them too, so they
        // never survive a save.
        foreach (var condForm in ConditionalFormats)
        {
            if (string.IsNullOrWhiteSpace(condForm.Condition))
                continue;

            var condFormatNode = doc.CreateElement("condformat");
            conditionalFormatsNode.AppendChild(condFormatNode);

            var condFormatAttribute = doc.CreateAttribute("condition");
            condFormatAttribute.Value = condForm.Condition;
            condFormatNode.Attributes.Append(condFormatAttribute);

            var properties = doc.CreateElement("properties");
            condFormatNode.AppendChild(properties);

            foreach (var pv in condForm.Properties)
            {
                var property = doc.CreateElement("property");
                properties.AppendChild(property);

                condFormatAttribute = doc.CreateAttribute("name");
                condFormatAttribute.Value = pv.PropertyName;
                property.Attributes.Append(condFormatAttribute);

                condFormatAttribute = doc.CreateAttribute("type");
                // Records the runtime type of the stored value, not the declared property type, so
                // the converter can rebuild the same type; this requires the value to be non-null.
                var propType = pv.Value.GetType();
                condFormatAttribute.Value = propType.AssemblyQualifiedName;
                property.Attributes.Append(condFormatAttribute);

                condFormatAttribute = doc.CreateAttribute("value");
                var converter = System.ComponentModel.TypeDescriptor.GetConverter(propType);
                condFormatAttribute.Value = converter.ConvertToString(pv.Value);
                property.Attributes.Append(condFormatAttribute);
            }
        }

        return node;
    }

    /// <summary>
    /// Reads the elements written by Serialize; all except linkactionfield and barcodeoptions are
    /// read without a null check, so they must be present.
    /// </summary>
    public override void Deserialize(XmlNode node)
    {
        base.Deserialize(node);

        AutoFit = Convert.ToBoolean(node.SelectSingleNode("autofit").InnerText);
        Bookmark = Convert.ToBoolean(node.SelectSingleNode("bookmark").InnerText);

        // A name without a dot is one Serialize shortened; it is expanded relative to this class's
        // type.
        var type = node.SelectSingleNode("controltype").InnerText;
        if (!type.Contains('.'))
            type = Library.ObjectFunctions.GetFullClassName(type, GetType());

        // Known controls are matched by substring in this order, so a name containing "XRLabel"
        // wins over any later match.
        if (type.Contains("XRLabel"))
        {
            ControlType = typeof(XRLabel);
        }
        else if (type.Contains("XRCheckBox"))
        {
            ControlType = typeof(XRCheckBox);
        }
        else if (type.Contains("XRBarCode"))
        {
            ControlType = typeof(XRBarCode);
        }
        else if (type.Contains("XRPictureBox"))
        {
            ControlType = typeof(XRPictureBox);
        }
        else if (type.Contains("XRRichText"))
        {
            ControlType = typeof(XRRichText);
        }
        else if (type.Contains("XRZipCode"))
        {
            ControlType = typeof(XRZipCode);
        }
        else
        {
            // Any other name is tried through Type.GetType and then the library lookup, and is
            // accepted only if it derives from XRControl; otherwise ControlType keeps its previous
            // value.
            var ct = Type.GetType(type) ?? Library.ObjectFunctions.GetType(type);

            if (ct != null && typeof(XRControl).IsAssignableFrom(ct))
                ControlType = ct;
        }

        GroupDirection = (SortDirection)Enum.Parse(typeof(SortDirection), node.SelectSingleNode("groupdirection").InnerText);
        GroupStart = (GroupStartTypes)Enum.Parse(typeof(GroupStartTypes), node.SelectSingleNode("groupstart").InnerText);
        HorizontalAlignment = (TextAlignment)Enum.Parse(typeof(TextAlignment), node.SelectSingleNode("horalign").InnerText);

        // Only the ID is stored, because the other fields may not be loaded yet; the link resolves
        // on first read once the collection exists. An empty element leaves the current ID
        // unchanged.
        var horPosition = node.SelectSingleNode("hposition").InnerText;
        if (horPosition != string.Empty)
        {
            _horizontalPositionID = Guid.Parse(horPosition);
        }

        // Read after the ID but while the cached link is still null, so the VerticalPosition
        // setter accepts the saved value even when it is 0 or below.
        VerticalPosition = Convert.ToInt32(node.SelectSingleNode("vposition").InnerText);
        IncludeCountInGroupFooter = Convert.ToBoolean(node.SelectSingleNode("groupcount").InnerText);

        var inGroup = node.SelectSingleNode("ingroup").InnerText;
        if (inGroup != string.Empty)
        {
            _inGroupHeaderID = Guid.Parse(inGroup);
        }

        ShowPercentOfTotal = Convert.ToBoolean(node.SelectSingleNode("showpercent").InnerText);
        StackFieldsInGroupHeader = Convert.ToBoolean(node.SelectSingleNode("stackfields").InnerText);
        SuppressRepeatingValues = Convert.ToBoolean(node.SelectSingleNode("suppress").InnerText);
        Width = (float)Convert.ToDouble(node.SelectSingleNode("width").InnerText, CultureInfo.InvariantCulture);
        WordWrap = Convert.ToBoolean(node.SelectSingleNode("wordwrap").InnerText);

        var urlField = node.SelectSingleNode("urlfield").InnerText;
        if (urlField != string.Empty)
        {
            _urlID = Guid.Parse(urlField);
        }

        var emailField = node.SelectSingleNode("emailfield").InnerText;
        if (emailField != string.Empty)
        {
            _emailID = Guid.Parse(emailField);
        }

        // Optional element; the plugin Guid is parsed only when a link-action ID is present,
        // mirroring Serialize.
        var linkActionNode = node.SelectSingleNode("linkactionfield");

        if (linkActionNode != null && linkActionNode.InnerText != string.Empty)
        {
            _linkActionID = Guid.Parse(linkActionNode.InnerText);
            _linkActionPlugin = Guid.Parse(node.SelectSingleNode("linkactionplugin").InnerText);
        }

        //Deserialize BarCode Properties
        if (node.SelectSingleNode("barcodeoptions/showtext") != null)
        {
            BarcodeOptions.ShowText = Convert.ToBoolean(node.SelectSingleNode("barcodeoptions/showtext").InnerText);
            var height = (float)Convert.ToDecimal(node.SelectSingleNode("barcodeoptions/height").InnerText, CultureInfo.InvariantCulture);
            var width = (float)Convert.ToDecimal(node.SelectSingleNode("barcodeoptions/width").InnerText, CultureInfo.InvariantCulture);
            BarcodeOptions.Size = new SizeF(width, height);
            var styleType = Library.ObjectFunctions.GetType(node.SelectSingleNode("barcodeoptions/style").InnerText);
            // The style is created with its parameterless constructor, and only for a concrete
            // BarCodeGeneratorBase subclass; otherwise the current style stays.
            if (styleType != null && !styleType.IsAbstract && typeof(BarCodeGeneratorBase).IsAssignableFrom(styleType))
                BarcodeOptions.Style = (BarCodeGeneratorBase)Activator.CreateInstance(styleType);
        }

        // Formats are appended to the existing list, so each one added raises a ConditionalFormats
        // change; ControlType must already be parsed, because the property filter below checks
        // against it.
        foreach (XmlNode condNde in node.SelectNodes("condformats/condformat"))
        {
            if (string.IsNullOrWhiteSpace(condNde.Attributes["condition"].Value))
                continue;

            var condFormat = new ConditionalFormat();
            ConditionalFormats.Add(condFormat);
            condFormat.Condition = condNde.Attributes["condition"].Value;

            foreach (XmlNode propNde in condNde.SelectNodes("properties/property"))
            {
                var propName = propNde.Attributes["name"].Value;
                var valTyp = propNde.Attributes["type"].Value;
                var val = propNde.Attributes["value"].Value;

                // A property is kept only if its type resolves, the current ControlType has a
                // property of that name, and that property can take the value; for example a
                // property missing from an XRLabel is dropped.
                var valueType = Type.GetType(valTyp);
                var targetProperty = System.ComponentModel.TypeDescriptor.GetProperties(ControlType).Find(propName, false);
                if (valueType == null || targetProperty == null || !targetProperty.PropertyType.IsAssignableFrom(valueType))
                    continue;

                // The value is rebuilt from its saved string by the converter for its recorded
                // type, the reverse of ConvertToString in Serialize.
                var propval = System.ComponentModel.TypeDescriptor.GetConverter(valueType).ConvertFromString(val);
                condFormat.Properties.Add(new PropertyValue(propName, propval));
            }
        }

    }
}

/// <summary>
/// Gives each added field a back-reference to this collection, which its link getters search.
/// </summary>
public class QuickReportFieldCollection : ReportFieldCollection<QuickReportField>
{
    protected override void SetItemProperties(QuickReportField item)
    {
        base.SetItemProperties(item);

        item._reportFields = this;
    }

    /// <summary>
    /// Before the field is removed, clears every link to it from the other fields through their
    /// setters, so change notifications fire and the stored IDs are reset.
    /// </summary>
    protected override void RemoveItem(int index)
    {
        var field = this[index];
        // Only the fields' properties change here, not the collection, so each Where enumeration
        // stays valid while links are cleared.
        foreach (var f in this.Where(f => f.EmailField == field))
        {
            f.EmailField = null;
        }

        foreach (var f in this.Where(f => f.URLField == field))
        {
            f.URLField = null;
        }

        foreach (var f in this.Where(f => f.HorizontalPosition == field))
        {
            f.HorizontalPosition = null;
        }

        foreach (var f in this.Where(f => f.InGroupHeader == field))
        {
            f.InGroupHeader = null;
        }

        foreach (var f in this.Where(f => f.LinkActionField == field))
        {
            f.LinkActionField = null;
        }

        base.RemoveItem(index);
    }
}

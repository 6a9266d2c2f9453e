using DevExpress.Drawing;
using DrasaLio.Collections;
using DrasaLio.DataDictionary;
using DrasaLio.ExpressionEvaluator;
using DrasaLio.Library;
using DrasaLio.Localization;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Xml;

namespace DrasaLio.ReportEngine;

/// <summary>
/// A field selected for a report: a data dictionary field with the report's settings for it (heading, format, grouping, sorting, summary).
/// </summary>
public class ReportField : IReportField, IItem
{
	private Color? _backgroundColor;
	private bool _display = true;
	private string _displayExpression;
	private Field _field;
	private DXFont _font;
	private Color? _foregroundColor;
	private string _format;
	private int _group;
	private string _heading;
	private Guid _id = Guid.NewGuid();
	private string _resultSetFieldName;
	private Table _selectedTable;
	private SortDirection _sortDirection = SortDirection.Ascending;
	private int _sortOrder;
	private SummaryTypes _summaryType = SummaryTypes.None;
	private bool _useDefaultFormat = true;

	// measured column width, cached by LayoutHelper for the font it was measured with
	internal TextSize textSize;
	internal SizeF size;

	protected IEvaluatorFactory<string> _evaluatorFactory;
	protected IDataDictionary _dataDictionary;
	protected ILocalizer _localizer;

	public event PropertyChangedEventHandler PropertyChanged;

	public event EventHandler<IDChangedEventArgs> IDChanged;

	/// <summary>
	/// True while the field is being read from XML (defaults that depend on the data dictionary field are not applied then).
	/// </summary>
	protected bool Loading { get; set; }

	#region properties

	public Color? BackgroundColor
	{
		get => _backgroundColor;
		set
		{
			if (_backgroundColor != value)
			{
				_backgroundColor = value;
				OnPropertyChanged(nameof(BackgroundColor));
			}
		}
	}

	public bool Display
	{
		get => _display;
		set
		{
			if (_display != value)
			{
				_display = value;
				OnPropertyChanged(nameof(Display));
			}
		}
	}

	public string DisplayHeading
	{
		get
		{
			string heading = Heading;
			if (string.IsNullOrWhiteSpace(heading))
			{
				return heading;
			}

			if (_evaluatorFactory != null && heading.StartsWith("{") && heading.EndsWith("}"))
			{
				heading = _evaluatorFactory.EvaluateExpression(heading, this);
			}

			return _localizer == null ? heading : _localizer.LanguageResources[heading];
		}
	}

	public string DisplayExpression
	{
		get => _displayExpression;
		set
		{
			if (_displayExpression != value)
			{
				_displayExpression = value;
				OnPropertyChanged(nameof(DisplayExpression));
			}
		}
	}

	public bool DynamicFormat
	{
		get
		{
			string format = EffectiveFormat;
			return !string.IsNullOrWhiteSpace(format) && format.StartsWith("{") && !format.StartsWith("{0");
		}
	}

	public string EffectiveFormat => UseDefaultFormat && Field != null ? Field.Format ?? string.Empty : Format;

	public Field Field
	{
		get => _field;
		set
		{
			if (_field != value)
			{
				_field = value;
				if (_field != null)
				{
					SetFieldDefaults();
				}
				OnPropertyChanged(nameof(Field));
			}
		}
	}

	public DXFont Font
	{
		get => _font;
		set
		{
			if (_font != value)
			{
				_font = value;
				OnPropertyChanged(nameof(Font));
			}
		}
	}

	public Color? ForegroundColor
	{
		get => _foregroundColor;
		set
		{
			if (_foregroundColor != value)
			{
				_foregroundColor = value;
				OnPropertyChanged(nameof(ForegroundColor));
			}
		}
	}

	public string Format
	{
		get => _format;
		set
		{
			if (_format != value)
			{
				_format = value;
				OnPropertyChanged(nameof(Format));
			}
		}
	}

	public int Group
	{
		get => _group;
		set
		{
			if (_group != value)
			{
				_group = value;
				OnPropertyChanged(nameof(Group));
			}
		}
	}

	public string Heading
	{
		get => _heading ?? Field?.Heading;
		set
		{
			if (_heading != value)
			{
				_heading = value;
				OnPropertyChanged(nameof(Heading));
			}
		}
	}

	public Guid ID
	{
		get => _id;
		set
		{
			if (_id != value)
			{
				Guid oldID = _id;
				_id = value;
				IDChanged?.Invoke(this, new IDChangedEventArgs(oldID, value));
				OnPropertyChanged(nameof(ID));
			}
		}
	}

	public string ResultSetFieldName
	{
		get => string.IsNullOrEmpty(_resultSetFieldName) ? Field?.Name : _resultSetFieldName;
		set
		{
			if (_resultSetFieldName != value)
			{
				_resultSetFieldName = value;
				OnPropertyChanged(nameof(ResultSetFieldName));
			}
		}
	}

	public Table SelectedTable
	{
		get => _selectedTable ?? Field?.Table;
		set
		{
			if (_selectedTable != value)
			{
				_selectedTable = value;
				OnPropertyChanged(nameof(SelectedTable));
			}
		}
	}

	public SortDirection SortDirection
	{
		get => _sortDirection;
		set
		{
			if (_sortDirection != value)
			{
				_sortDirection = value;
				OnPropertyChanged(nameof(SortDirection));
			}
		}
	}

	public int SortOrder
	{
		get => _sortOrder;
		set
		{
			if (_sortOrder != value)
			{
				_sortOrder = value;
				OnPropertyChanged(nameof(SortOrder));
			}
		}
	}

	public SummaryTypes SummaryType
	{
		get => _summaryType;
		set
		{
			if (_summaryType != value)
			{
				_summaryType = value;
				OnPropertyChanged(nameof(SummaryType));
			}
		}
	}

	public object Tag { get; set; }

	public bool UseDefaultFormat
	{
		get => _useDefaultFormat;
		set
		{
			if (_useDefaultFormat != value)
			{
				_useDefaultFormat = value;
				OnPropertyChanged(nameof(UseDefaultFormat));
			}
		}
	}

	#endregion properties

	#region methods

	/// <summary>
	/// Sets the services the field needs to evaluate expressions and find its data dictionary field.
	/// </summary>
	public void SetReferences(IEvaluatorFactory<string> evaluatorFactory, IDataDictionary dataDictionary, ILocalizer localizer)
	{
		_evaluatorFactory = evaluatorFactory;
		_dataDictionary = dataDictionary;
		_localizer = localizer;
	}

	/// <summary>
	/// Sets the settings that follow from the data dictionary field; subclasses add their own.
	/// </summary>
	protected virtual void SetFieldDefaults()
	{
		if (!Loading && string.IsNullOrEmpty(_format))
		{
			_format = Field.Format;
		}
	}

	/// <summary>
	/// Writes the field as a "field" element under parent and returns that element.
	/// </summary>
	public virtual XmlElement Serialize(XmlElement parent)
	{
		XmlDocument doc = parent.OwnerDocument;
		XmlElement root = doc.CreateElement("field");
		parent.AppendChild(root);

		void Add(string name, string value)
		{
			XmlElement node = doc.CreateElement(name);
			node.InnerText = value ?? "";
			root.AppendChild(node);
		}

		Add("id", ID.ToString());
		Add("fieldid", Field?.ID.ToString());
		Add("fieldname", Field?.Name);
		Add("selectedtable", _selectedTable?.ID.ToString());
		Add("heading", _heading);
		Add("display", Display.ToString().ToLower());
		Add("displayexpression", DisplayExpression);
		Add("format", Format);
		Add("usedefaultformat", UseDefaultFormat.ToString().ToLower());
		Add("group", Group.ToString());
		Add("sortorder", SortOrder.ToString());
		Add("sortdirection", SortDirection.ToString());
		Add("summarytype", SummaryType.ToString());
		Add("resultsetfieldname", _resultSetFieldName);
		Add("backgroundcolor", BackgroundColor.HasValue ? ColorTranslator.ToHtml(BackgroundColor.Value) : "");
		Add("foregroundcolor", ForegroundColor.HasValue ? ColorTranslator.ToHtml(ForegroundColor.Value) : "");
		if (Font != null)
		{
			XmlElement font = doc.CreateElement("font");
			font.SetAttribute("name", Font.Name);
			font.SetAttribute("size", Font.Size.ToString(CultureInfo.InvariantCulture));
			font.SetAttribute("style", Font.Style.ToString());
			root.AppendChild(font);
		}

		return root;
	}

	/// <summary>
	/// Reads the field from a "field" element written by Serialize.
	/// </summary>
	public virtual void Deserialize(XmlNode node)
	{
		Loading = true;
		try
		{
			string Get(string name) => node.SelectSingleNode(name)?.InnerText;

			ID = Guid.Parse(Get("id"));
			string fieldID = Get("fieldid");
			if (!string.IsNullOrEmpty(fieldID) && _dataDictionary != null)
			{
				Field = _dataDictionary.Fields[Guid.Parse(fieldID)];
			}
			// the fields of an SQL pass-through report are made for the statement's columns, not kept in the data dictionary: the report puts them on its table
			string fieldName = Get("fieldname");
			if (Field == null && fieldName != null && fieldName.Contains(".PASSTHROUGHFIELD_"))
			{
				Field = new Field(fieldName) { ID = Guid.Parse(fieldID), Caption = fieldName.Split(".PASSTHROUGHFIELD_")[1] };
			}
			string tableID = Get("selectedtable");
			if (!string.IsNullOrEmpty(tableID) && _dataDictionary != null)
			{
				SelectedTable = _dataDictionary.Tables[Guid.Parse(tableID)];
			}
			string heading = Get("heading");
			Heading = string.IsNullOrEmpty(heading) ? null : heading;
			Display = Get("display") != "false";
			DisplayExpression = Get("displayexpression");
			Format = Get("format");
			UseDefaultFormat = Get("usedefaultformat") != "false";
			Group = int.TryParse(Get("group"), out int group) ? group : 0;
			SortOrder = int.TryParse(Get("sortorder"), out int sortOrder) ? sortOrder : 0;
			if (Enum.TryParse(Get("sortdirection"), out SortDirection sortDirection))
			{
				SortDirection = sortDirection;
			}
			if (Enum.TryParse(Get("summarytype"), out SummaryTypes summaryType))
			{
				SummaryType = summaryType;
			}
			string resultSetFieldName = Get("resultsetfieldname");
			ResultSetFieldName = string.IsNullOrEmpty(resultSetFieldName) ? null : resultSetFieldName;
			string color = Get("backgroundcolor");
			BackgroundColor = string.IsNullOrEmpty(color) ? null : ColorTranslator.FromHtml(color);
			color = Get("foregroundcolor");
			ForegroundColor = string.IsNullOrEmpty(color) ? null : ColorTranslator.FromHtml(color);
			XmlElement font = node.SelectSingleNode("font") as XmlElement;
			if (font != null)
			{
				Font = new DXFont(font.GetAttribute("name"), float.Parse(font.GetAttribute("size"), CultureInfo.InvariantCulture),
					(DXFontStyle)Enum.Parse(typeof(DXFontStyle), font.GetAttribute("style")));
			}
		}
		finally
		{
			Loading = false;
		}
	}

	protected virtual void OnPropertyChanged(string propertyName)
	{
		PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
	}

	public override string ToString()
	{
		return DisplayHeading ?? base.ToString();
	}

	#endregion methods
}

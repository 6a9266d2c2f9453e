using DrasaLio.Collections;
using DrasaLio.DataDictionary;
using DrasaLio.ExpressionEvaluator;
using DrasaLio.Localization;
using System.Xml;

namespace DrasaLio.ReportEngine;

/// <summary>
/// The fields of a report, of one field class; saved to and loaded from the report's XML.
/// </summary>
public class ReportFieldCollection<T> : BaseObservableCollection<T>, IReportFieldCollection<T>
	where T : ReportField, new()
{
	private IEvaluatorFactory<string> _evaluatorFactory;
	private IDataDictionary _dataDictionary;
	private ILocalizer _localizer;

	/// <summary>
	/// Sets the services the fields need and passes them on to the fields already in the collection.
	/// </summary>
	public void SetReferences(IEvaluatorFactory<string> evaluatorFactory, IDataDictionary dataDictionary, ILocalizer localizer)
	{
		_evaluatorFactory = evaluatorFactory;
		_dataDictionary = dataDictionary;
		_localizer = localizer;
		foreach (T item in this)
		{
			item.SetReferences(evaluatorFactory, dataDictionary, localizer);
		}
	}

	/// <summary>
	/// Creates a report field for the data dictionary field and adds it to the collection.
	/// </summary>
	public T New(Field field)
	{
		T item = CreateItem();
		SetItemProperties(item);
		item.Field = field;
		Add(item);
		return item;
	}

	protected override void SetItemProperties(T item)
	{
		base.SetItemProperties(item);
		item.SetReferences(_evaluatorFactory, _dataDictionary, _localizer);
	}

	protected override void InsertItem(int index, T item)
	{
		SetItemProperties(item);
		base.InsertItem(index, item);
	}

	/// <summary>
	/// Writes the fields as a "fields" element under root.
	/// </summary>
	public void SaveCollection(XmlElement root)
	{
		XmlElement fields = root.OwnerDocument.CreateElement("fields");
		root.AppendChild(fields);
		foreach (T item in this)
		{
			item.Serialize(fields);
		}
	}

	/// <summary>
	/// Replaces the fields with the ones in the "fields" element under root.
	/// </summary>
	public void LoadCollection(XmlNode root)
	{
		Clear();
		foreach (XmlNode node in root.SelectNodes("fields/field"))
		{
			T item = CreateItem();
			SetItemProperties(item);
			item.Deserialize(node);
			Add(item);
		}
	}
}

/*
 * Holds the settings of a label report: the label style, label size, pitches and the label field
 * collection. It saves them to XML and loads them back. Assigning LabelStyle copies the style's
 * size, pitches, margins and paper kind into the report, and LabelCreator later reads these values
 * to build the page grid. Fields can be filtered by data-dictionary roles before they reach layout
 * creation. Creator is built on first use from the references held by the base report.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Xml;
using DrasaLio.ConfigurationManager;
using DrasaLio.DataDictionary;
using DrasaLio.ExpressionEvaluator;
using DrasaLio.Library;
using DrasaLio.Licensing;
using DrasaLio.Localization;
using DrasaLio.Plugins;
using DrasaLio.Security;
using Microsoft.Extensions.Logging;

namespace DrasaLio.ReportEngine;

public class LabelReport : Report
{
    private IReportCreator _creator;

    /// <summary>
    /// The last style assigned. It is compared by reference in the setter, so assigning the same
    /// style object again does not re-apply its dimensions.
    /// </summary>
    private LabelStyle _labelStyle;

    private float _labelWidth;
    private float _labelHeight;
    private float _verticalPitch;
    private float _horizontalPitch;

    public LabelReport()
    {
        SetPropertiesToDefault();
    }

    public override IReportCreator Creator
    {
        get
        {
            // Built once and cached. It receives the reference fields as they are at first access,
            // so later SetReferences calls do not reach an existing creator.
            if (_creator == null)
                _creator = new LabelCreator(_localizer, _appsettings, _users, _security, _reportEngine);

            return _creator;
        }
    }

    [DontAutomaticallyTest]
    public LabelFieldCollection Fields { get; private set; }

    public LabelStyle LabelStyle
    {
        get => _labelStyle;
        set
        {
            // After a style is applied, changes made directly to LabelWidth and the other
            // dimensions are kept, and the style is not updated to match them.
            if (_labelStyle != value)
            {
                _labelStyle = value;
                LabelWidth = _labelStyle.Width;
                LabelHeight = _labelStyle.Height;
                VerticalPitch = _labelStyle.VerticalPitch;
                HorizontalPitch = _labelStyle.HorizontalPitch;
                Margins.Top = _labelStyle.TopMargin;
                Margins.Left = _labelStyle.SideMargin;
                PaperKind = _labelStyle.PaperKind;

                OnPropertyChanged("LabelStyle");
            }
        }
    }

    public float LabelWidth
    {
        get => _labelWidth;
        set
        {
            if (_labelWidth != value)
            {
                _labelWidth = value;
                OnPropertyChanged("LabelWidth");
            }
        }
    }

    public float LabelHeight
    {
        get => _labelHeight;
        set
        {
            if (_labelHeight != value)
            {
                _labelHeight = value;
                OnPropertyChanged("LabelHeight");
            }
        }
    }

    public float VerticalPitch
    {
        get => _verticalPitch;
        set
        {
            if (_verticalPitch != value)
            {
                _verticalPitch = value;
                OnPropertyChanged("VerticalPitch");
            }
        }
    }

    public float HorizontalPitch
    {
        get => _horizontalPitch;
        set
        {
            if (_horizontalPitch != value)
            {
                _horizontalPitch = value;
                OnPropertyChanged("HorizontalPitch");
            }
        }
    }

    private void SetPropertiesToDefault()
    {
        Fields = new LabelFieldCollection();
        // Subscribing here routes collection changes through the CollectionChanged override, which
        // raises the "Fields" change notification.
        Fields.CollectionChanged += CollectionChanged;

        // A new report starts with the dimensions of this named style, applied through the
        // LabelStyle setter.
        LabelStyle = LabelStyles.GetStyle("5160 Address");
    }

    public override void SetReferences(ISecurity security, ILocalizer localizer,
        IPluginRepository plugins, ITemplateCollection templates, IReportCollection reports, ITagCollection tags,
        IContextFactory context,
        ILogger logger,
        IDataDictionary dataDictionary, IProjectSettings projsettings, IApplicationSettings appsettings,
        ILicenseManager licenseManager, IReportEngine reportEngine, IUserSettingsCollection users)
    {
        base.SetReferences(security, localizer, plugins, templates, reports, tags, context, logger, dataDictionary,
            projsettings, appsettings, licenseManager,
            reportEngine, users);
        // Fields receive the evaluator factory and dictionary only after the base class has set up
        // its references.
        Fields.SetReferences(EvaluatorFactory, _dataDictionary, _localizer);
        Template = null;
    }

    protected override void CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        if (sender is LabelFieldCollection)
        {
            OnPropertyChanged("Fields");
            // Parameter setup runs only for additions made outside loading, and only for the first
            // item in NewItems.
            if (e.Action == NotifyCollectionChangedAction.Add && !Loading)
            {
                var newFields = new List<IReportField>
                    { (IReportField) e.NewItems[0] };
                AddParametersForVirtualTables(newFields);
                AddParametersForGetParameterFunction(newFields);
            }
        }
        else
        {
            base.CollectionChanged(sender, e);
        }
    }

    protected override void SaveFields(XmlElement root)
    {
        Fields.SaveCollection(root);
    }

    protected override void SaveOtherProperties(XmlElement root)
    {
        var document = root.OwnerDocument;
        var node = document.CreateElement("labelstyle");
        // A null style is saved as an empty element, and LoadOtherProperties skips empty elements.
        if (LabelStyle != null) node.InnerText = LabelStyle.Name;

        root.AppendChild(node);

        node = document.CreateElement("width");
        // The invariant culture keeps the decimal separator the same whatever the machine's
        // locale, and loading parses with the same culture.
        node.InnerText = LabelWidth.ToString(CultureInfo.InvariantCulture);
        root.AppendChild(node);

        node = document.CreateElement("height");
        node.InnerText = LabelHeight.ToString(CultureInfo.InvariantCulture);
        root.AppendChild(node);

        node = document.CreateElement("vpitch");
        node.InnerText = VerticalPitch.ToString(CultureInfo.InvariantCulture);
        root.AppendChild(node);

        node = document.CreateElement("hpitch");
        node.InnerText = HorizontalPitch.ToString(CultureInfo.InvariantCulture);
        root.AppendChild(node);
    }

    protected override void LoadFields(XmlNode root)
    {
        Fields.LoadCollection(root);
    }

    protected override void LoadOtherProperties(XmlNode root)
    {
        // Each element read here must exist, or InnerText is read from null. The style is applied
        // first, so the explicit width, height and pitch values read next override the style's
        // copies.
        var style = root.SelectSingleNode("labelstyle").InnerText;
        if (style != "") LabelStyle = LabelStyles.GetStyle(style);

        var swidth = root.SelectSingleNode("width").InnerText;
        if (!string.IsNullOrEmpty(swidth)) LabelWidth = (float) Convert.ToDecimal(swidth, CultureInfo.InvariantCulture);

        var sheight = root.SelectSingleNode("height").InnerText;
        if (!string.IsNullOrEmpty(sheight)) LabelHeight = (float) Convert.ToDecimal(sheight, CultureInfo.InvariantCulture);

        var svp = root.SelectSingleNode("vpitch").InnerText;
        if (!string.IsNullOrEmpty(svp)) VerticalPitch = (float) Convert.ToDecimal(svp, CultureInfo.InvariantCulture);

        var shp = root.SelectSingleNode("hpitch").InnerText;
        if (!string.IsNullOrEmpty(shp)) HorizontalPitch = (float) Convert.ToDecimal(shp, CultureInfo.InvariantCulture);

        var stop = root.SelectSingleNode("topmargin").InnerText;
        if (!string.IsNullOrEmpty(stop)) Margins.Top = (float) Convert.ToDecimal(stop);

        var sleft = root.SelectSingleNode("leftmargin").InnerText;
        // A left margin of "-1" is skipped, which leaves the margin as the style or constructor
        // set it.
        if (!string.IsNullOrEmpty(sleft) && sleft != "-1") Margins.Left = (float) Convert.ToDecimal(sleft);
    }

    protected override ReportResult CanCreateLayout()
    {
        // The check counts every field in the collection, including fields that GetFields would
        // filter out.
        var result = Fields.Count == 0 ? ReportResult.NoFields : base.CanCreateLayout();

        return result;
    }

    public override IReportField AddField(Field field)
    {
        return Fields.New(field);
    }

    public override List<IReportField> GetFields()
    {
        // When roles are in use and the project allows reports without field access, a field is
        // kept only if its field and its table still resolve in the data dictionary. This
        // presumably drops entries the current user cannot see.
        if (!Loading && _projsettings is {AllowAccessToReportsWhenNoAccessToFields: true}
                     && (_dataDictionary.Fields.UsingRoles || _dataDictionary.Tables.UsingRoles))
        {
            var localFields = Fields.Where(f =>
                f.Field != null && f.Field.Reportable && _dataDictionary.Fields[f.Field.ID] != null &&
                f.Field.Table != null && _dataDictionary.Tables[f.Field.Table.ID] != null).ToList();
            return localFields.Cast<IReportField>().ToList();
        }

        // Fields whose Field is null or not reportable are always left out. A new list is built on
        // each call.
        var fields = Fields.Where(f => f.Field != null && f.Field.Reportable).ToList();
        return fields.Cast<IReportField>().ToList();
    }

    protected override int GetFieldCount()
    {
        return Fields.Count;
    }
}

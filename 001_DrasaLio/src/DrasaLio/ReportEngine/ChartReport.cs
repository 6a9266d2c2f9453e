/*
 * Holds every setting of a chart report (its fields, chart types, title, legend, three axes, fill,
 * palette, point labels and size) and writes them to and reads them back from XML. Fields is the
 * master field list: DataFields, CategoryField and SeriesField each add their members to it, and
 * CollectionChanged keeps that true for DataFields. SaveFields and LoadFields store the category,
 * series and data fields only as Guid IDs and resolve them against Fields, so Fields must be
 * loaded before any ID is looked up. SaveOtherProperties and LoadOtherProperties use the same
 * element names and value formats, and each calls its base version last. GetSampleImage builds a
 * throwaway chart filled with random numbers in the layout the current settings imply, styles it
 * through the ChartCreator from Creator, and renders it to a PNG stream.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Xml;
using System.ComponentModel;
using System.Drawing.Drawing2D;
using System.Linq;
using DevExpress.XtraCharts;
using DrasaLio.Library;
using DrasaLio.Security;
using System.Data;
using System.IO;
using DevExpress.XtraReports.UI;
using DevExpress.XtraPrinting;
using DrasaLio.DataDictionary;
using DrasaLio.ConfigurationManager;
using DrasaLio.ExpressionEvaluator;
using System.Collections.Specialized;
using DashStyle = DevExpress.XtraCharts.DashStyle;
using FillMode = DevExpress.XtraCharts.FillMode;

namespace DrasaLio.ReportEngine
{
    public class ChartReport : ReportWithLinkedReport
    {
        /// <summary>
        /// Appearance name that is persisted as the "appearance" element. It starts as "Chameleon"
        /// until a loaded report or a caller replaces it.
        /// </summary>
        private string _appearanceName = "Chameleon";
        private Color _backColor = Color.White;
        /// <summary>
        /// One title object for the report's lifetime, exposed through ChartTitle. That getter
        /// fills in a Tahoma 18 font whenever the font is null, so readers never see a title
        /// without a font.
        /// </summary>
        private readonly ChartTitle _chartTitle = new ChartTitle();
        /// <summary>
        /// Chart types in series order. GetSampleImage gives series i the entry at index i, or the
        /// last entry once i runs past the end of the list. SetPropertiesToDefault seeds a single
        /// Bar, and LoadOtherProperties clears the list before it refills it.
        /// </summary>
        private readonly List<ViewType> _chartTypes = new List<ViewType>();
        private LegendDisplayTypes _legendDisplayType = LegendDisplayTypes.Both;
        /// <summary>
        /// Chart height, stored as a float and persisted with the invariant culture. GetSampleImage
        /// is called with a height and a width that it multiplies by 100 before handing them to the
        /// creator.
        /// </summary>
        private float _height = 4;
        private string _paletteName;
        /// <summary>
        /// Palette base colour number, kept beside PaletteName and persisted as the "palettecolor"
        /// element.
        /// </summary>
        private int _paletteBaseColorNumber;
        /// <summary>
        /// Point-label overlap mode. It starts at Default and is written by name, so it can be read
        /// back with Enum.Parse.
        /// </summary>
        private ResolveOverlappingMode _pointLabelsResolveOverlappingMode = ResolveOverlappingMode.Default;
        /// <summary>
        /// Point labels start visible. The saved value is written in lower case ("true"), and
        /// Convert.ToBoolean reads either case.
        /// </summary>
        private bool _pointLabelsVisible = true;
        private bool _pointLabelsDisplayPercent;
        /// <summary>
        /// Free-text label position. It is saved only when it is non-empty, so an unset value
        /// leaves no element behind.
        /// </summary>
        private string _seriesLabelPosition;
        /// <summary>
        /// Shadow flag, saved as "True" or "False" and read back with Boolean.Parse.
        /// </summary>
        private bool _shadow;

        /// <summary>
        /// Default width, paired with the default height of 4.
        /// </summary>
        private float _width = 6.5F;
        /// <summary>
        /// Secondary Y axis kept apart from _chart and never added to its diagram here.
        /// GetSampleImage creates its own secondary axis on the sample chart and copies the
        /// settings across from this one through SetYAxisProperties.
        /// </summary>
        private readonly SecondaryAxisY _rightYAxis = new SecondaryAxisY("Secondary Y-Axis");

        /// <summary>
        /// ChartCreator instance, created lazily by the Creator getter on first use and reused
        /// afterwards.
        /// </summary>
        private IReportCreator _creator;

        /// <summary>
        /// Backing chart whose Diagram, FillStyle and Legend stand behind the XAxis, YAxis,
        /// FillStyle and Legend properties. Settings changed through those properties live on this
        /// object and are saved from it. It is never rendered; GetSampleImage builds a separate
        /// chart.
        /// </summary>
        private readonly XRChart _chart = new XRChart();
        public XRChart Chart;

        /// <summary>
        /// Sets defaults only. SetReferences must be called before Creator, the field collections'
        /// references or GetFields rely on the injected services.
        /// </summary>
        public ChartReport()
        {
            SetPropertiesToDefault();
        }

        /// <summary>
        /// Defaults come first because SetPropertiesToDefault creates Fields and DataFields, and
        /// SetReferences then passes services into those two collections.
        /// </summary>
        public ChartReport(ISecurity security, DrasaLio.Localization.ILocalizer localizer, DrasaLio.Plugins.IPluginRepository plugins, ITemplateCollection templates, IReportCollection reports, ITagCollection tags, IContextFactory context, Microsoft.Extensions.Logging.ILogger logger, IDataDictionary dataDictionary, IProjectSettings projsettings, IApplicationSettings appsettings, IReportEngine reportEngine, DrasaLio.Licensing.ILicenseManager licenseManager, IUserSettingsCollection users)
        {
            SetPropertiesToDefault();
            SetReferences(security, localizer, plugins, templates, reports, tags, context, logger, dataDictionary, projsettings, appsettings, licenseManager, reportEngine, users);
        }

        /// <summary>
        /// Builds both field collections and hooks them to CollectionChanged. It then seeds one Bar
        /// chart type, gives _chart one Bar series, and prepares blank, visible titles for all
        /// three axes.
        /// </summary>
        protected void SetPropertiesToDefault()
        {
            //Create collections
            Fields = new ChartFieldCollection();
            // Fields and DataFields share one handler. Only DataFields gets the Area "Data" tag,
            // which is how CollectionChanged tells the two apart.
            Fields.CollectionChanged += CollectionChanged;

            DataFields = new ChartFieldCollection();
            DataFields.Area = "Data";
            DataFields.CollectionChanged += CollectionChanged;

            //Add default chart type
            _chartTypes.Add(ViewType.Bar);

            //Add chart title
            _chartTitle.TextColor = Color.Black;

            //Add series and default formatting
            var chartSeries = new Series("Series1", ViewType.Bar);
            // The series is added before the axes are touched. XAxis and YAxis read the axes off
            // _chart.Diagram as an XY diagram, so the chart needs a series view to supply that
            // diagram.
            _chart.Series.Add(chartSeries);

            //Apply axis setting
            var xaxis = XAxis as Axis2D;
            // Blank but visible axis titles. CategoryField and CollectionChanged fill a title with
            // a field heading only while its text is blank or whitespace.
            xaxis.Title.Text = "";
            xaxis.Title.Visibility = DevExpress.Utils.DefaultBoolean.True;
            xaxis.Tickmarks.MinorVisible = false;

            var yaxis = YAxis as Axis2D;
            yaxis.Title.Text = "";
            yaxis.Title.Visibility = DevExpress.Utils.DefaultBoolean.True;

            RightYAxis.Title.Text = "";
            RightYAxis.Title.Visibility = DevExpress.Utils.DefaultBoolean.True;

            // Category labels start at a 315 degree angle, the same as -45 degrees, so long
            // category names slope instead of overlapping.
            XAxis.Label.Angle = 315;

            // "{V}" makes each point label show only the point's value.
            chartSeries.Label.TextPattern = "{V}";

        }

        /// <summary>
        /// Sets the base references first. It then hands the base's EvaluatorFactory, the data
        /// dictionary and the localizer to both field collections, so fields added later can be
        /// evaluated against the dictionary.
        /// </summary>
        public override void SetReferences(ISecurity security, DrasaLio.Localization.ILocalizer localizer, DrasaLio.Plugins.IPluginRepository plugins, ITemplateCollection templates, IReportCollection reports, ITagCollection tags, IContextFactory context, Microsoft.Extensions.Logging.ILogger logger, IDataDictionary dataDictionary, IProjectSettings projsettings, IApplicationSettings appsettings, DrasaLio.Licensing.ILicenseManager licenseManager, IReportEngine reportEngine, IUserSettingsCollection users)
        {
            base.SetReferences(security, localizer, plugins, templates, reports, tags, context, logger, dataDictionary, projsettings, appsettings, licenseManager, reportEngine, users);

            Fields.SetReferences(EvaluatorFactory, dataDictionary, localizer);
            DataFields.SetReferences(EvaluatorFactory, dataDictionary, localizer);
        }

        /// <summary>
        /// Handles changes to Fields and DataFields. Changes from any other collection go to the
        /// base handler. For the two chart collections it raises the "DataFields" notice, does
        /// parameter and axis-title work on additions, and copies every new item into Fields.
        /// </summary>
        protected override void CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            var collection = sender as ChartFieldCollection;
            if (collection != null)
            {
                string area = collection.Area;
                if (area == "Data")
                {
                    // Only DataFields changes raise a property notice here. Additions to Fields
                    // raise none from this handler.
                    OnPropertyChanged("DataFields");
                }

                // The parameter and axis-title work runs only for Add actions while Loading is
                // false, so reading a saved report does not add parameters or overwrite titles.
                if (e.Action == NotifyCollectionChangedAction.Add && Loading == false)
                {
                    // Only the first new item is looked at here. Adding several fields in one
                    // change event sets up parameters for just the first of them.
                    List<IReportField> newfields = new List<IReportField> { (IReportField)e.NewItems[0] };
                    AddParametersForVirtualTables(newfields);
                    AddParametersForGetParameterFunction(newfields);

                    // When DataFields grows from none to one, a blank Y axis title takes that
                    // field's heading. A second data field never changes the title.
                    if (area == "Data" && DataFields.Count == 1)
                        if (YAxis is Axis2D yaxis && string.IsNullOrWhiteSpace(yaxis.Title.Text))
                            yaxis.Title.Text = DataFields[0].DisplayHeading;
                }

                // Any added item, from either collection and whether or not Loading is set, is
                // also put into Fields. This keeps DataFields a subset of Fields. When the sender
                // is Fields itself, Contains is already true, so the handler does not add the item
                // again.
                if (e.NewItems != null && e.NewItems.Count > 0)
                {
                    // Every new item is cast to ChartField, so a different IReportField type in
                    // NewItems would throw InvalidCastException here.
                    foreach (ChartField f in e.NewItems)
                    {
                        if (!Fields.Contains(f))
                            Fields.Add(f);
                    }
                }
            }
            else
                base.CollectionChanged(sender, e);
        }

        /// <summary>
        /// Writes the Fields collection first. It then writes a "categoryfield" and a "seriesfield"
        /// element holding a Guid ID, or left empty when that field is null, and a "datafields"
        /// element with one "field" child per data field, in order. LoadFields reads this same
        /// layout back.
        /// </summary>
        protected override void SaveFields(XmlElement root)
        {
            Fields.SaveCollection(root);

            //Save category field
            XmlDocument doc = root.OwnerDocument;
            XmlElement node = doc.CreateElement("categoryfield");
            root.AppendChild(node);
            // A null category field still gets an element with empty text, which LoadFields skips
            // because it ignores blank text.
            if (CategoryField != null)
                node.InnerText = CategoryField.ID.ToString();

            //Save series field
            node = doc.CreateElement("seriesfield");
            root.AppendChild(node);
            if (SeriesField != null)
                node.InnerText = SeriesField.ID.ToString();

            //Save values
            node = doc.CreateElement("datafields");
            root.AppendChild(node);
            // Only IDs are written here. The full field definitions come from
            // Fields.SaveCollection above, which is why every data field must also be in Fields.
            foreach (ChartField field in DataFields)
            {
                XmlElement fieldnode = doc.CreateElement("field");
                node.AppendChild(fieldnode);
                fieldnode.InnerText = field.ID.ToString();
            }
        }

        /// <summary>
        /// Fields is loaded first so every ID below can be resolved. Guid.Parse throws
        /// FormatException on malformed text, and First throws InvalidOperationException when no
        /// loaded field has that ID.
        /// </summary>
        protected override void LoadFields(XmlNode root)
        {
            Fields.LoadCollection(root);

            Guid ID;
            ChartField field;

            //Load category field
            foreach (XmlNode node in root.SelectNodes("categoryfields/field"))
            {
                // Entries under "categoryfields/field" are accepted as well. Each one overwrites
                // CategoryField, so the last entry wins, and a non-blank "categoryfield" element
                // read just after takes precedence over all of them.
                ID = Guid.Parse(node.InnerText);
                field = Fields.Where(f => f.ID == ID).First();
                // Setting CategoryField also fills a blank X axis title with the field's heading.
                // It is already in Fields, so it is not added a second time.
                CategoryField = field;
            }
            // The single-element form that SaveFields writes. Empty or whitespace text means no
            // category field and leaves the current value in place.
            XmlNode catfieldnode = root.SelectSingleNode("categoryfield");
            if (catfieldnode != null && !(string.IsNullOrWhiteSpace(catfieldnode.InnerText)))
            {
                ID = Guid.Parse(catfieldnode.InnerText);
                field = Fields.Where(f => f.ID == ID).First();
                CategoryField = field;
            }

            //Load series field
            foreach (XmlNode node in root.SelectNodes("seriesfields/field"))
            {
                // Same precedence as the category field: list entries first, each overwriting the
                // last, then the single "seriesfield" element if it has text.
                ID = Guid.Parse(node.InnerText);
                field = Fields.Where(f => f.ID == ID).First();
                SeriesField = field;
            }
            XmlNode seriesfieldnode = root.SelectSingleNode("seriesfield");
            // Blank text leaves SeriesField as it was, which is how a chart saved without a series
            // field comes back.
            if (seriesfieldnode != null && !(string.IsNullOrWhiteSpace(seriesfieldnode.InnerText)))
            {
                ID = Guid.Parse(seriesfieldnode.InnerText);
                field = Fields.Where(f => f.ID == ID).First();
                SeriesField = field;
            }

            //Load data fields
            DataFields.Clear();
            // DataFields was cleared just before this loop, so the order of "field" children
            // becomes the order of DataFields. GetSampleImage relies on that order when it pairs
            // data field i with chart type i.
            foreach (XmlNode node in root.SelectNodes("datafields/field"))
            {
                ID = Guid.Parse(node.InnerText);
                field = Fields.Where(f => f.ID == ID).First();
                // Each Add raises CollectionChanged. If Loading is false at this point, parameters
                // are added and an empty Y axis title is set from the first field.
                DataFields.Add(field);
            }
        }

        /// <summary>
        /// Reads back what SaveOtherProperties writes. The elements up to "palettecolor" have no
        /// null checks and must be present; from "pointlabelsvisible" on, a missing element keeps
        /// the current value. Inside "xaxis", "yaxis" and "rightyaxis" the label, minorcount,
        /// gridlines, interlace, tickmarks and title children must exist, while colour, tickmark
        /// values and title values are optional. Base properties are read last.
        /// </summary>
        protected override void LoadOtherProperties(XmlNode root)
        {
            XmlNode node = root.SelectSingleNode("appearance");
            AppearanceName = node.InnerText;

            node = root.SelectSingleNode("backcolor");
            // Colours are stored as signed ARGB integers. For example, white is saved as -1
            // (0xFFFFFFFF), and Color.FromArgb(-1) gives opaque white again.
            BackColor = Color.FromArgb(Int32.Parse(node.InnerText));

            node = root.SelectSingleNode("charttitlealignment");
            ChartTitle.Alignment = (StringAlignment)Enum.Parse(typeof(StringAlignment), node.InnerText);

            node = root.SelectSingleNode("charttitledock");
            ChartTitle.Dock = (ChartTitleDockStyle)Enum.Parse(typeof(ChartTitleDockStyle), node.InnerText);

            node = root.SelectSingleNode("charttitlefont");
            // One DXFont type converter is reused for the title, the legend and all axis fonts, in
            // the same way SaveOtherProperties turns fonts into strings.
            var fontConverter = TypeDescriptor.GetConverter(typeof(DevExpress.Drawing.DXFont));
            // Empty text, or text containing "none", falls back to Tahoma 18, the same default the
            // ChartTitle getter uses.
            if (!string.IsNullOrEmpty(node.InnerText) & !(node.InnerText.Contains("none")))
                ChartTitle.DXFont = fontConverter.ConvertFromString(node.InnerText) as DevExpress.Drawing.DXFont;
            else
                ChartTitle.DXFont = new DevExpress.Drawing.DXFont("Tahoma", 18);

            node = root.SelectSingleNode("charttitleindent");
            // Indent, line count and colour are plain integers and must parse, otherwise
            // Int32.Parse throws FormatException.
            ChartTitle.Indent = Int32.Parse(node.InnerText);

            node = root.SelectSingleNode("charttitlecolor");
            ChartTitle.TextColor = Color.FromArgb(Int32.Parse(node.InnerText));

            node = root.SelectSingleNode("charttitlewrap");
            ChartTitle.WordWrap = Convert.ToBoolean(node.InnerText);

            node = root.SelectSingleNode("charttitlelines");
            ChartTitle.MaxLineCount = Int32.Parse(node.InnerText);


            // ChartTypes is emptied before either form is read. A lone "charttype" element is
            // added first, then every "charttypes/charttype" entry in document order. If neither
            // is present the list stays empty, and GetSampleImage's single-series path needs at
            // least one entry.
            ChartTypes.Clear();
            node = root.SelectSingleNode("charttype");
            if (node != null)
            {
                ChartTypes.Add((ViewType)Enum.Parse(typeof(ViewType), node.InnerText));
            }
            XmlNodeList childnodes = root.SelectNodes("charttypes/charttype");
            if (childnodes != null)
            {
                foreach (XmlNode childnode in childnodes)
                {
                    ChartTypes.Add((ViewType)Enum.Parse(typeof(ViewType), childnode.InnerText));
                }
            }

            node = root.SelectSingleNode("fillstylemode");
            // FillMode is set before the options are cast because the casts below expect Options
            // to be the gradient or hatch options type that matches the new mode.
            // "fillstylefillmode" holds a gradient mode in one case and a hatch style in the
            // other.
            FillStyle.FillMode = (FillMode)Enum.Parse(typeof(FillMode), node.InnerText);
            if (FillStyle.FillMode == FillMode.Gradient)
            {
                node = root.SelectSingleNode("fillstylecolor2");
                (FillStyle.Options as RectangleGradientFillOptions).Color2 = Color.FromArgb(Int32.Parse(node.InnerText));

                node = root.SelectSingleNode("fillstylefillmode");
                (FillStyle.Options as RectangleGradientFillOptions).GradientMode = (RectangleGradientMode)Enum.Parse(typeof(RectangleGradientMode), node.InnerText);
            }
            else if (FillStyle.FillMode == FillMode.Hatch)
            {
                node = root.SelectSingleNode("fillstylecolor2");
                (FillStyle.Options as HatchFillOptions).Color2 = Color.FromArgb(Int32.Parse(node.InnerText));

                node = root.SelectSingleNode("fillstylefillmode");
                (FillStyle.Options as HatchFillOptions).HatchStyle = (HatchStyle)Enum.Parse(typeof(HatchStyle), node.InnerText);
            }

            node = root.SelectSingleNode("palette");
            // Palette name and base colour number have no null checks, so both elements must be
            // present.
            PaletteName = node.InnerText;

            node = root.SelectSingleNode("palettecolor");
            PaletteBaseColorNumber = Int32.Parse(node.InnerText);

            node = root.SelectSingleNode("pointlabelsvisible");
            // From here on each element is optional, and a missing one leaves the value from
            // SetPropertiesToDefault or an earlier load.
            if (node != null)
                PointLabelsVisible = Convert.ToBoolean(node.InnerText);

            node = root.SelectSingleNode("pointlabelsresolveoverlapping");
            if (node != null)
                PointLabelsResolveOverlappingMode = (ResolveOverlappingMode)Enum.Parse(typeof(ResolveOverlappingMode), node.InnerText);

            node = root.SelectSingleNode("pointlabelsdisplaypercent");
            // Boolean.Parse ignores case, so "True" and "true" both load.
            if (node != null)
                PointLabelsDisplayPercent = Boolean.Parse(node.InnerText);

            node = root.SelectSingleNode("serieslabelposition");
            if (node != null)
                SeriesLabelPosition = node.InnerText;

            node = root.SelectSingleNode("shadow");
            if (node != null)
                Shadow = Boolean.Parse(node.InnerText);

            node = root.SelectSingleNode("legenddisplaytype");
            if (node != null)
                LegendDisplayType = (LegendDisplayTypes)Enum.Parse(typeof(LegendDisplayTypes), node.InnerText);

            //Legend
            node = root.SelectSingleNode("legend");
            // A "legend" element needs all five children. Visibility is parsed with ignoreCase
            // true, so "True", "true" and "Default" all resolve to DefaultBoolean values.
            if (node != null)
            {
                XmlNode child = node.SelectSingleNode("visible");
                Legend.Visibility = (DevExpress.Utils.DefaultBoolean)Enum.Parse(typeof(DevExpress.Utils.DefaultBoolean), child.InnerText, true);

                child = node.SelectSingleNode("shadow");
                Legend.Shadow.Visible = Convert.ToBoolean(child.InnerText);

                child = node.SelectSingleNode("font");
                // A missing or "none" legend font becomes Tahoma 8. Here the text is checked with
                // && so Contains is not reached for empty text.
                if (!string.IsNullOrEmpty(child.InnerText) && !(child.InnerText.Contains("none")))
                    Legend.DXFont = fontConverter.ConvertFromString(child.InnerText) as DevExpress.Drawing.DXFont;
                else
                    Legend.DXFont = new DevExpress.Drawing.DXFont("Tahoma", 8);

                child = node.SelectSingleNode("alignhor");
                Legend.AlignmentHorizontal = (LegendAlignmentHorizontal)Enum.Parse(typeof(LegendAlignmentHorizontal), child.InnerText);

                child = node.SelectSingleNode("alignvert");
                Legend.AlignmentVertical = (LegendAlignmentVertical)Enum.Parse(typeof(LegendAlignmentVertical), child.InnerText);
            }

            //X-Axis
            node = root.SelectSingleNode("xaxis");
            // When "xaxis" exists, its "label", "gridlines", "tickmarks" and "title" children must
            // also exist, because they are dereferenced without checks. The values under tickmarks
            // and title are each optional.
            if (node != null)
            {
                // Label, grid-line, interlace and minor-count settings are set through AxisBase.
                // Colour, tickmarks and title need the Axis2D view of the same axis.
                var axis = XAxis as Axis2D;

                XmlNode labelnode = node.SelectSingleNode("label");

                XmlNode child = labelnode.SelectSingleNode("visible");
                XAxis.Label.Visible = Convert.ToBoolean(child.InnerText);

                child = labelnode.SelectSingleNode("angle");
                // The angle is read back in whole degrees. The default 315 from
                // SetPropertiesToDefault round-trips as "315".
                XAxis.Label.Angle = Convert.ToInt32(child.InnerText);

                child = labelnode.SelectSingleNode("font");
                if (!string.IsNullOrEmpty(child.InnerText) && !(child.InnerText.Contains("none")))
                    XAxis.Label.DXFont = fontConverter.ConvertFromString(child.InnerText) as DevExpress.Drawing.DXFont;
                else
                    XAxis.Label.DXFont = new DevExpress.Drawing.DXFont("Tahoma", 8);

                child = labelnode.SelectSingleNode("color");
                XAxis.Label.TextColor = Color.FromArgb(Int32.Parse(child.InnerText));

                child = labelnode.SelectSingleNode("staggered");
                XAxis.Label.Staggered = Convert.ToBoolean(child.InnerText);

                child = node.SelectSingleNode("minorcount");
                // MinorCount is the number of minor divisions between major ticks. Convert.ToInt32
                // throws on non-numeric text.
                XAxis.MinorCount = Convert.ToInt32(child.InnerText);

                XmlNode gridlinesnode = node.SelectSingleNode("gridlines");

                child = gridlinesnode.SelectSingleNode("majorvisible");
                XAxis.GridLines.Visible = Convert.ToBoolean(child.InnerText);

                child = gridlinesnode.SelectSingleNode("majorcolor");
                XAxis.GridLines.Color = Color.FromArgb(Int32.Parse(child.InnerText));

                child = gridlinesnode.SelectSingleNode("majorlinestyle");
                // Dash styles are stored by enum name, for example "Dash", and Enum.Parse here is
                // case-sensitive.
                XAxis.GridLines.LineStyle.DashStyle = (DashStyle)Enum.Parse(typeof(DashStyle), child.InnerText);

                child = gridlinesnode.SelectSingleNode("minorvisible");
                XAxis.GridLines.MinorVisible = Convert.ToBoolean(child.InnerText);

                child = gridlinesnode.SelectSingleNode("minorcolor");
                XAxis.GridLines.MinorColor = Color.FromArgb(Int32.Parse(child.InnerText));

                child = gridlinesnode.SelectSingleNode("minorlinestyle");
                XAxis.GridLines.MinorLineStyle.DashStyle = (DashStyle)Enum.Parse(typeof(DashStyle), child.InnerText);

                child = node.SelectSingleNode("interlaced");
                XAxis.Interlaced = Convert.ToBoolean(child.InnerText);

                child = node.SelectSingleNode("interlacecolor");
                XAxis.InterlacedColor = Color.FromArgb(Int32.Parse(child.InnerText));

                child = node.SelectSingleNode("color");
                // Axis colour is optional, so a missing element keeps the chart's current axis
                // colour.
                if (child != null)
                    axis.Color = Color.FromArgb(Int32.Parse(child.InnerText));

                XmlNode tickmarksnode = node.SelectSingleNode("tickmarks");

                child = tickmarksnode.SelectSingleNode("majorvisible");
                if (child != null)
                    axis.Tickmarks.Visible = Convert.ToBoolean(child.InnerText);

                child = tickmarksnode.SelectSingleNode("majorlength");
                if (child != null)
                    axis.Tickmarks.Length = Convert.ToInt32(child.InnerText);

                child = tickmarksnode.SelectSingleNode("minorvisible");
                if (child != null)
                    axis.Tickmarks.MinorVisible = Convert.ToBoolean(child.InnerText);

                child = tickmarksnode.SelectSingleNode("minorlength");
                if (child != null)
                    axis.Tickmarks.MinorLength = Convert.ToInt32(child.InnerText);

                XmlNode titlenode = node.SelectSingleNode("title");

                child = titlenode.SelectSingleNode("visible");
                if (child != null)
                    axis.Title.Visibility = (DevExpress.Utils.DefaultBoolean)Enum.Parse(typeof(DevExpress.Utils.DefaultBoolean), child.InnerText, true);

                child = titlenode.SelectSingleNode("text");
                // A saved title text, even an empty one, replaces the current title. An empty
                // title later lets CategoryField write the field heading into it again.
                if (child != null)
                    axis.Title.Text = child.InnerText;

                child = titlenode.SelectSingleNode("font");
                // Tahoma 8 is used when the title font element is missing, empty or contains
                // "none".
                if (child != null && !(string.IsNullOrEmpty(child.InnerText)) && !(child.InnerText.Contains("none")))
                    axis.Title.DXFont = fontConverter.ConvertFromString(child.InnerText) as DevExpress.Drawing.DXFont;
                else
                    axis.Title.DXFont = new DevExpress.Drawing.DXFont("Tahoma", 8);

                child = titlenode.SelectSingleNode("color");
                if (child != null)
                    axis.Title.TextColor = Color.FromArgb(Int32.Parse(child.InnerText));

                child = titlenode.SelectSingleNode("alignment");
                if (child != null)
                    axis.Title.Alignment = (StringAlignment)Enum.Parse(typeof(StringAlignment), child.InnerText);
            }

            //Y-Axis
            node = root.SelectSingleNode("yaxis");
            if (node != null)
            {
                // The Y axis block mirrors the X axis block element for element. Only the label
                // font element is null-checked inside "label".
                var axis = YAxis as Axis2D;

                XmlNode labelnode = node.SelectSingleNode("label");

                XmlNode child = labelnode.SelectSingleNode("visible");
                YAxis.Label.Visible = Convert.ToBoolean(child.InnerText);

                child = labelnode.SelectSingleNode("angle");
                YAxis.Label.Angle = Convert.ToInt32(child.InnerText);

                child = labelnode.SelectSingleNode("font");
                // A missing label font element also falls back to Tahoma 8 instead of throwing.
                if (child != null && !string.IsNullOrEmpty(child.InnerText) && !(child.InnerText.Contains("none")))
                    YAxis.Label.DXFont = fontConverter.ConvertFromString(child.InnerText) as DevExpress.Drawing.DXFont;
                else
                    YAxis.Label.DXFont = new DevExpress.Drawing.DXFont("Tahoma", 8);

                child = labelnode.SelectSingleNode("color");
                YAxis.Label.TextColor = Color.FromArgb(Int32.Parse(child.InnerText));

                child = labelnode.SelectSingleNode("staggered");
                YAxis.Label.Staggered = Convert.ToBoolean(child.InnerText);

                child = node.SelectSingleNode("minorcount");
                // Minor count for the main Y axis. This element must be present once "yaxis" is
                // present.
                YAxis.MinorCount = Convert.ToInt32(child.InnerText);

                XmlNode gridlinesnode = node.SelectSingleNode("gridlines");

                child = gridlinesnode.SelectSingleNode("majorvisible");
                YAxis.GridLines.Visible = Convert.ToBoolean(child.InnerText);

                child = gridlinesnode.SelectSingleNode("majorcolor");
                YAxis.GridLines.Color = Color.FromArgb(Int32.Parse(child.InnerText));

                child = gridlinesnode.SelectSingleNode("majorlinestyle");
                YAxis.GridLines.LineStyle.DashStyle = (DashStyle)Enum.Parse(typeof(DashStyle), child.InnerText);

                child = gridlinesnode.SelectSingleNode("minorvisible");
                YAxis.GridLines.MinorVisible = Convert.ToBoolean(child.InnerText);

                child = gridlinesnode.SelectSingleNode("minorcolor");
                YAxis.GridLines.MinorColor = Color.FromArgb(Int32.Parse(child.InnerText));

                child = gridlinesnode.SelectSingleNode("minorlinestyle");
                YAxis.GridLines.MinorLineStyle.DashStyle = (DashStyle)Enum.Parse(typeof(DashStyle), child.InnerText);

                child = node.SelectSingleNode("interlaced");
                // Interlacing alternates background bands between grid lines, and its colour comes
                // from "interlacecolor".
                YAxis.Interlaced = Convert.ToBoolean(child.InnerText);

                child = node.SelectSingleNode("interlacecolor");
                YAxis.InterlacedColor = Color.FromArgb(Int32.Parse(child.InnerText));

                child = node.SelectSingleNode("color");
                if (child != null)
                    axis.Color = Color.FromArgb(Int32.Parse(child.InnerText));

                XmlNode tickmarksnode = node.SelectSingleNode("tickmarks");

                child = tickmarksnode.SelectSingleNode("majorvisible");
                if (child != null)
                    axis.Tickmarks.Visible = Convert.ToBoolean(child.InnerText);

                child = tickmarksnode.SelectSingleNode("majorlength");
                if (child != null)
                    axis.Tickmarks.Length = Convert.ToInt32(child.InnerText);

                child = tickmarksnode.SelectSingleNode("minorvisible");
                if (child != null)
                    axis.Tickmarks.MinorVisible = Convert.ToBoolean(child.InnerText);

                child = tickmarksnode.SelectSingleNode("minorlength");
                if (child != null)
                    axis.Tickmarks.MinorLength = Convert.ToInt32(child.InnerText);

                XmlNode titlenode = node.SelectSingleNode("title");

                child = titlenode.SelectSingleNode("visible");
                if (child != null)
                    axis.Title.Visibility = (DevExpress.Utils.DefaultBoolean)Enum.Parse(typeof(DevExpress.Utils.DefaultBoolean), child.InnerText, true);

                child = titlenode.SelectSingleNode("text");
                if (child != null)
                    axis.Title.Text = child.InnerText;

                child = titlenode.SelectSingleNode("font");
                if (child != null && !string.IsNullOrEmpty(child.InnerText) && !(child.InnerText.Contains("none")))
                    axis.Title.DXFont = fontConverter.ConvertFromString(child.InnerText) as DevExpress.Drawing.DXFont;
                else
                    axis.Title.DXFont = new DevExpress.Drawing.DXFont("Tahoma", 8);

                child = titlenode.SelectSingleNode("color");
                if (child != null)
                    axis.Title.TextColor = Color.FromArgb(Int32.Parse(child.InnerText));

                child = titlenode.SelectSingleNode("alignment");
                if (child != null)
                    axis.Title.Alignment = (StringAlignment)Enum.Parse(typeof(StringAlignment), child.InnerText);
            }

            //Right Y-Axis
            node = root.SelectSingleNode("rightyaxis");
            if (node != null)
            {
                // RightYAxis is already a SecondaryAxisY, an Axis2D type, so no cast is needed.
                // Its settings are applied to the stored axis that GetSampleImage later copies
                // from.
                var axis = RightYAxis;

                XmlNode labelnode = node.SelectSingleNode("label");

                XmlNode child = labelnode.SelectSingleNode("visible");
                RightYAxis.Label.Visible = Convert.ToBoolean(child.InnerText);

                child = labelnode.SelectSingleNode("angle");
                RightYAxis.Label.Angle = Convert.ToInt32(child.InnerText);

                child = labelnode.SelectSingleNode("font");
                if (child != null && !string.IsNullOrEmpty(child.InnerText) && !(child.InnerText.Contains("none")))
                    RightYAxis.Label.DXFont = fontConverter.ConvertFromString(child.InnerText) as DevExpress.Drawing.DXFont;
                else
                    RightYAxis.Label.DXFont = new DevExpress.Drawing.DXFont("Tahoma", 8);

                child = labelnode.SelectSingleNode("color");
                RightYAxis.Label.TextColor = Color.FromArgb(Int32.Parse(child.InnerText));

                child = labelnode.SelectSingleNode("staggered");
                RightYAxis.Label.Staggered = Convert.ToBoolean(child.InnerText);

                child = node.SelectSingleNode("minorcount");
                // Same required children as the other axes: label, minorcount, gridlines,
                // interlace values, tickmarks and title.
                RightYAxis.MinorCount = Convert.ToInt32(child.InnerText);

                XmlNode gridlinesnode = node.SelectSingleNode("gridlines");

                child = gridlinesnode.SelectSingleNode("majorvisible");
                RightYAxis.GridLines.Visible = Convert.ToBoolean(child.InnerText);

                child = gridlinesnode.SelectSingleNode("majorcolor");
                RightYAxis.GridLines.Color = Color.FromArgb(Int32.Parse(child.InnerText));

                child = gridlinesnode.SelectSingleNode("majorlinestyle");
                RightYAxis.GridLines.LineStyle.DashStyle = (DashStyle)Enum.Parse(typeof(DashStyle), child.InnerText);

                child = gridlinesnode.SelectSingleNode("minorvisible");
                RightYAxis.GridLines.MinorVisible = Convert.ToBoolean(child.InnerText);

                child = gridlinesnode.SelectSingleNode("minorcolor");
                RightYAxis.GridLines.MinorColor = Color.FromArgb(Int32.Parse(child.InnerText));

                child = gridlinesnode.SelectSingleNode("minorlinestyle");
                RightYAxis.GridLines.MinorLineStyle.DashStyle = (DashStyle)Enum.Parse(typeof(DashStyle), child.InnerText);

                child = node.SelectSingleNode("interlaced");
                RightYAxis.Interlaced = Convert.ToBoolean(child.InnerText);

                child = node.SelectSingleNode("interlacecolor");
                RightYAxis.InterlacedColor = Color.FromArgb(Int32.Parse(child.InnerText));

                child = node.SelectSingleNode("color");
                if (child != null)
                    axis.Color = Color.FromArgb(Int32.Parse(child.InnerText));

                XmlNode tickmarksnode = node.SelectSingleNode("tickmarks");

                child = tickmarksnode.SelectSingleNode("majorvisible");
                // Tickmark values are each optional, and a missing one keeps the current setting.
                if (child != null)
                    axis.Tickmarks.Visible = Convert.ToBoolean(child.InnerText);

                child = tickmarksnode.SelectSingleNode("majorlength");
                if (child != null)
                    axis.Tickmarks.Length = Convert.ToInt32(child.InnerText);

                child = tickmarksnode.SelectSingleNode("minorvisible");
                if (child != null)
                    axis.Tickmarks.MinorVisible = Convert.ToBoolean(child.InnerText);

                child = tickmarksnode.SelectSingleNode("minorlength");
                if (child != null)
                    axis.Tickmarks.MinorLength = Convert.ToInt32(child.InnerText);

                XmlNode titlenode = node.SelectSingleNode("title");

                child = titlenode.SelectSingleNode("visible");
                if (child != null)
                    axis.Title.Visibility = (DevExpress.Utils.DefaultBoolean)Enum.Parse(typeof(DevExpress.Utils.DefaultBoolean), child.InnerText, true);

                child = titlenode.SelectSingleNode("text");
                if (child != null)
                    axis.Title.Text = child.InnerText;

                child = titlenode.SelectSingleNode("font");
                if (child != null && !string.IsNullOrEmpty(child.InnerText) && !(child.InnerText.Contains("none")))
                    axis.Title.DXFont = fontConverter.ConvertFromString(child.InnerText) as DevExpress.Drawing.DXFont;
                else
                    axis.Title.DXFont = new DevExpress.Drawing.DXFont("Tahoma", 8);

                child = titlenode.SelectSingleNode("color");
                if (child != null)
                    axis.Title.TextColor = Color.FromArgb(Int32.Parse(child.InnerText));

                child = titlenode.SelectSingleNode("alignment");
                if (child != null)
                    axis.Title.Alignment = (StringAlignment)Enum.Parse(typeof(StringAlignment), child.InnerText);
            }


            node = root.SelectSingleNode("height");
            // Invariant culture makes "6.5" parse the same way on machines whose decimal separator
            // is a comma, matching how SaveOtherProperties writes it.
            if (node != null)
                Height = Single.Parse(node.InnerText, CultureInfo.InvariantCulture);

            node = root.SelectSingleNode("width");
            if (node != null)
                Width = Single.Parse(node.InnerText, CultureInfo.InvariantCulture);

            // Base properties are read after the chart ones, in the same order SaveOtherProperties
            // writes them.
            base.LoadOtherProperties(root);
        }

        /// <summary>
        /// Writes chart settings as child elements of root, in the order LoadOtherProperties reads
        /// them. Colours become ARGB integers, enums become names and fonts become converter
        /// strings. Some booleans are lower-cased, which both Convert.ToBoolean and Boolean.Parse
        /// accept. Base properties are written last.
        /// </summary>
        protected override void SaveOtherProperties(XmlElement root)
        {
            XmlDocument doc = root.OwnerDocument;
            XmlElement node = doc.CreateElement("appearance");
            root.AppendChild(node);
            node.InnerText = AppearanceName;

            node = doc.CreateElement("backcolor");
            root.AppendChild(node);
            // ToArgb keeps the alpha channel, so a colour with transparency round-trips through
            // Color.FromArgb.
            node.InnerText = BackColor.ToArgb().ToString();

            node = doc.CreateElement("charttitlealignment");
            root.AppendChild(node);
            node.InnerText = ChartTitle.Alignment.ToString();

            node = doc.CreateElement("charttitledock");
            root.AppendChild(node);
            node.InnerText = ChartTitle.Dock.ToString();

            node = doc.CreateElement("charttitlefont");
            root.AppendChild(node);
            var fontConverter = TypeDescriptor.GetConverter(typeof(DevExpress.Drawing.DXFont));
            // The font's string form is exactly what LoadOtherProperties passes to
            // ConvertFromString, as long as it contains no "none".
            node.InnerText = fontConverter.ConvertToString(ChartTitle.DXFont);

            node = doc.CreateElement("charttitleindent");
            root.AppendChild(node);
            node.InnerText = ChartTitle.Indent.ToString();

            node = doc.CreateElement("charttitlecolor");
            root.AppendChild(node);
            node.InnerText = ChartTitle.TextColor.ToArgb().ToString();

            node = doc.CreateElement("charttitlewrap");
            root.AppendChild(node);
            node.InnerText = ChartTitle.WordWrap.ToString();

            node = doc.CreateElement("charttitlelines");
            root.AppendChild(node);
            node.InnerText = ChartTitle.MaxLineCount.ToString();


            // Only the list form is written. A chart with no chart types still gets an empty
            // "charttypes" element.
            node = doc.CreateElement("charttypes");
            root.AppendChild(node);
            foreach (ViewType type in ChartTypes)
            {
                XmlNode childnode = doc.CreateElement("charttype");
                node.AppendChild(childnode);
                childnode.InnerText = type.ToString();
            }

            node = doc.CreateElement("fillstylemode");
            root.AppendChild(node);
            node.InnerText = FillStyle.FillMode.ToString();

            // The second colour and the mode are written only for gradient and hatch fills. The
            // loader looks for them only in those same two modes.
            if (FillStyle.FillMode == FillMode.Gradient)
            {
                //Second fill mode color
                node = doc.CreateElement("fillstylecolor2");
                root.AppendChild(node);
                node.InnerText = (FillStyle.Options as RectangleGradientFillOptions).Color2.ToArgb().ToString();

                node = doc.CreateElement("fillstylefillmode");
                root.AppendChild(node);
                node.InnerText = (FillStyle.Options as RectangleGradientFillOptions).GradientMode.ToString();
            }
            else if (FillStyle.FillMode == FillMode.Hatch)
            {
                node = doc.CreateElement("fillstylecolor2");
                root.AppendChild(node);
                node.InnerText = (FillStyle.Options as HatchFillOptions).Color2.ToArgb().ToString();

                node = doc.CreateElement("fillstylefillmode");
                root.AppendChild(node);
                node.InnerText = (FillStyle.Options as HatchFillOptions).HatchStyle.ToString();
            }

            node = doc.CreateElement("palette");
            root.AppendChild(node);
            node.InnerText = PaletteName;

            node = doc.CreateElement("palettecolor");
            root.AppendChild(node);
            node.InnerText = PaletteBaseColorNumber.ToString();

            node = doc.CreateElement("pointlabelsvisible");
            root.AppendChild(node);
            // Lower-cased "true" or "false". The loader reads this with Convert.ToBoolean, which
            // ignores case.
            node.InnerText = PointLabelsVisible.ToString().ToLower();

            node = doc.CreateElement("pointlabelsresolveoverlapping");
            root.AppendChild(node);
            node.InnerText = PointLabelsResolveOverlappingMode.ToString();

            node = doc.CreateElement("pointlabelsdisplaypercent");
            root.AppendChild(node);
            node.InnerText = PointLabelsDisplayPercent.ToString();

            // Omitted when null or empty. On load, an absent element leaves SeriesLabelPosition
            // unchanged.
            if (!string.IsNullOrEmpty(SeriesLabelPosition))
            {
                node = doc.CreateElement("serieslabelposition");
                root.AppendChild(node);
                node.InnerText = SeriesLabelPosition.ToString();
            }

            node = doc.CreateElement("shadow");
            root.AppendChild(node);
            node.InnerText = Shadow.ToString();

            node = doc.CreateElement("legenddisplaytype");
            root.AppendChild(node);
            node.InnerText = LegendDisplayType.ToString();

            //Legend
            XmlNode parent = doc.CreateElement("legend");
            // The legend gets a nested element. Visibility is written as a DefaultBoolean name
            // such as "True" or "Default".
            root.AppendChild(parent);
            node = doc.CreateElement("visible");
            parent.AppendChild(node);
            node.InnerText = Legend.Visibility.ToString();

            node = doc.CreateElement("shadow");
            parent.AppendChild(node);
            node.InnerText = Legend.Shadow.Visible.ToString().ToLower();

            node = doc.CreateElement("font");
            parent.AppendChild(node);
            node.InnerText = fontConverter.ConvertToString(Legend.DXFont);

            node = doc.CreateElement("alignhor");
            parent.AppendChild(node);
            node.InnerText = Legend.AlignmentHorizontal.ToString();

            node = doc.CreateElement("alignvert");
            parent.AppendChild(node);
            node.InnerText = Legend.AlignmentVertical.ToString();

            //X-Axis
            if (XAxis != null)
            {
                // The label, minorcount, gridlines and interlace values are always written.
                // Colour, tickmarks and title follow only when the axis is an Axis2D.
                XmlNode axis = doc.CreateElement("xaxis");
                root.AppendChild(axis);

                XmlNode labelnode = doc.CreateElement("label");
                axis.AppendChild(labelnode);

                node = doc.CreateElement("visible");
                labelnode.AppendChild(node);
                // Visibility is lower-cased, while the enum-valued settings below keep their enum
                // names.
                node.InnerText = XAxis.Label.Visible.ToString().ToLower();

                node = doc.CreateElement("angle");
                labelnode.AppendChild(node);
                node.InnerText = XAxis.Label.Angle.ToString();

                node = doc.CreateElement("font");
                labelnode.AppendChild(node);
                node.InnerText = fontConverter.ConvertToString(XAxis.Label.DXFont);

                node = doc.CreateElement("color");
                labelnode.AppendChild(node);
                node.InnerText = XAxis.Label.TextColor.ToArgb().ToString();

                node = doc.CreateElement("staggered");
                labelnode.AppendChild(node);
                node.InnerText = XAxis.Label.Staggered.ToString().ToLower();


                node = doc.CreateElement("minorcount");
                axis.AppendChild(node);
                node.InnerText = XAxis.MinorCount.ToString();

                XmlNode gridlinesnode = doc.CreateElement("gridlines");
                axis.AppendChild(gridlinesnode);

                node = doc.CreateElement("majorvisible");
                gridlinesnode.AppendChild(node);
                node.InnerText = XAxis.GridLines.Visible.ToString().ToLower();

                node = doc.CreateElement("majorcolor");
                gridlinesnode.AppendChild(node);
                node.InnerText = XAxis.GridLines.Color.ToArgb().ToString();

                node = doc.CreateElement("majorlinestyle");
                gridlinesnode.AppendChild(node);
                node.InnerText = XAxis.GridLines.LineStyle.DashStyle.ToString();

                node = doc.CreateElement("minorvisible");
                gridlinesnode.AppendChild(node);
                node.InnerText = XAxis.GridLines.MinorVisible.ToString().ToLower();

                node = doc.CreateElement("minorcolor");
                gridlinesnode.AppendChild(node);
                node.InnerText = XAxis.GridLines.MinorColor.ToArgb().ToString();

                node = doc.CreateElement("minorlinestyle");
                gridlinesnode.AppendChild(node);
                node.InnerText = XAxis.GridLines.MinorLineStyle.DashStyle.ToString();

                node = doc.CreateElement("interlaced");
                axis.AppendChild(node);
                node.InnerText = XAxis.Interlaced.ToString().ToLower();

                node = doc.CreateElement("interlacecolor");
                axis.AppendChild(node);
                node.InnerText = XAxis.InterlacedColor.ToArgb().ToString();

                var xaxis = XAxis as Axis2D;
                // Colour, tickmarks and title exist only on Axis2D, so they are written inside
                // this check.
                if (xaxis != null)
                {
                    node = doc.CreateElement("color");
                    axis.AppendChild(node);
                    node.InnerText = xaxis.Color.ToArgb().ToString();

                    XmlNode tickmarksnode = doc.CreateElement("tickmarks");
                    axis.AppendChild(tickmarksnode);

                    node = doc.CreateElement("majorvisible");
                    tickmarksnode.AppendChild(node);
                    node.InnerText = xaxis.Tickmarks.Visible.ToString().ToLower();

                    node = doc.CreateElement("majorlength");
                    tickmarksnode.AppendChild(node);
                    node.InnerText = xaxis.Tickmarks.Length.ToString();

                    node = doc.CreateElement("minorvisible");
                    tickmarksnode.AppendChild(node);
                    node.InnerText = xaxis.Tickmarks.MinorVisible.ToString().ToLower();

                    node = doc.CreateElement("minorlength");
                    tickmarksnode.AppendChild(node);
                    node.InnerText = xaxis.Tickmarks.MinorLength.ToString();


                    XmlNode titlenode = doc.CreateElement("title");
                    axis.AppendChild(titlenode);

                    node = doc.CreateElement("visible");
                    titlenode.AppendChild(node);
                    node.InnerText = xaxis.Title.Visibility.ToString();

                    node = doc.CreateElement("text");
                    titlenode.AppendChild(node);
                    // Title text is saved as is, including empty text, which the loader restores
                    // as empty.
                    node.InnerText = xaxis.Title.Text;

                    node = doc.CreateElement("font");
                    titlenode.AppendChild(node);
                    node.InnerText = fontConverter.ConvertToString(xaxis.Title.DXFont);

                    node = doc.CreateElement("color");
                    titlenode.AppendChild(node);
                    node.InnerText = xaxis.Title.TextColor.ToArgb().ToString();

                    node = doc.CreateElement("alignment");
                    titlenode.AppendChild(node);
                    node.InnerText = xaxis.Title.Alignment.ToString();
                }
            }

            //Y-Axis
            if (YAxis != null)
            {
                // Same layout as the X axis, under "yaxis".
                XmlNode axis = doc.CreateElement("yaxis");
                root.AppendChild(axis);

                XmlNode labelnode = doc.CreateElement("label");
                axis.AppendChild(labelnode);

                node = doc.CreateElement("visible");
                labelnode.AppendChild(node);
                node.InnerText = YAxis.Label.Visible.ToString().ToLower();

                node = doc.CreateElement("angle");
                labelnode.AppendChild(node);
                node.InnerText = YAxis.Label.Angle.ToString();

                node = doc.CreateElement("font");
                labelnode.AppendChild(node);
                node.InnerText = fontConverter.ConvertToString(YAxis.Label.DXFont);

                node = doc.CreateElement("color");
                labelnode.AppendChild(node);
                node.InnerText = YAxis.Label.TextColor.ToArgb().ToString();

                node = doc.CreateElement("staggered");
                labelnode.AppendChild(node);
                node.InnerText = YAxis.Label.Staggered.ToString().ToLower();


                node = doc.CreateElement("minorcount");
                axis.AppendChild(node);
                node.InnerText = YAxis.MinorCount.ToString();

                XmlNode gridlinesnode = doc.CreateElement("gridlines");
                axis.AppendChild(gridlinesnode);

                node = doc.CreateElement("majorvisible");
                gridlinesnode.AppendChild(node);
                node.InnerText = YAxis.GridLines.Visible.ToString().ToLower();

                node = doc.CreateElement("majorcolor");
                gridlinesnode.AppendChild(node);
                node.InnerText = YAxis.GridLines.Color.ToArgb().ToString();

                node = doc.CreateElement("majorlinestyle");
                gridlinesnode.AppendChild(node);
                node.InnerText = YAxis.GridLines.LineStyle.DashStyle.ToString();

                node = doc.CreateElement("minorvisible");
                gridlinesnode.AppendChild(node);
                node.InnerText = YAxis.GridLines.MinorVisible.ToString().ToLower();

                node = doc.CreateElement("minorcolor");
                gridlinesnode.AppendChild(node);
                node.InnerText = YAxis.GridLines.MinorColor.ToArgb().ToString();

                node = doc.CreateElement("minorlinestyle");
                gridlinesnode.AppendChild(node);
                node.InnerText = YAxis.GridLines.MinorLineStyle.DashStyle.ToString();

                node = doc.CreateElement("interlaced");
                axis.AppendChild(node);
                node.InnerText = YAxis.Interlaced.ToString().ToLower();

                node = doc.CreateElement("interlacecolor");
                axis.AppendChild(node);
                node.InnerText = YAxis.InterlacedColor.ToArgb().ToString();

                var yaxis = YAxis as Axis2D;
                // As on the X axis, only an Axis2D adds colour, tickmarks and title.
                if (yaxis != null)
                {
                    node = doc.CreateElement("color");
                    axis.AppendChild(node);
                    node.InnerText = yaxis.Color.ToArgb().ToString();

                    XmlNode tickmarksnode = doc.CreateElement("tickmarks");
                    axis.AppendChild(tickmarksnode);

                    node = doc.CreateElement("majorvisible");
                    tickmarksnode.AppendChild(node);
                    node.InnerText = yaxis.Tickmarks.Visible.ToString().ToLower();

                    node = doc.CreateElement("majorlength");
                    tickmarksnode.AppendChild(node);
                    node.InnerText = yaxis.Tickmarks.Length.ToString();

                    node = doc.CreateElement("minorvisible");
                    tickmarksnode.AppendChild(node);
                    node.InnerText = yaxis.Tickmarks.MinorVisible.ToString().ToLower();

                    node = doc.CreateElement("minorlength");
                    tickmarksnode.AppendChild(node);
                    node.InnerText = yaxis.Tickmarks.MinorLength.ToString();


                    XmlNode titlenode = doc.CreateElement("title");
                    axis.AppendChild(titlenode);

                    node = doc.CreateElement("visible");
                    titlenode.AppendChild(node);
                    node.InnerText = yaxis.Title.Visibility.ToString();

                    node = doc.CreateElement("text");
                    titlenode.AppendChild(node);
                    node.InnerText = yaxis.Title.Text;

                    node = doc.CreateElement("font");
                    titlenode.AppendChild(node);
                    node.InnerText = fontConverter.ConvertToString(yaxis.Title.DXFont);

                    node = doc.CreateElement("color");
                    titlenode.AppendChild(node);
                    node.InnerText = yaxis.Title.TextColor.ToArgb().ToString();

                    node = doc.CreateElement("alignment");
                    titlenode.AppendChild(node);
                    node.InnerText = yaxis.Title.Alignment.ToString();
                }
            }

            //Right Y-Axis
            if (RightYAxis != null)
            {
                // The secondary axis uses the same layout under "rightyaxis". It is always written
                // because RightYAxis is created with the object.
                XmlNode axis = doc.CreateElement("rightyaxis");
                root.AppendChild(axis);

                XmlNode labelnode = doc.CreateElement("label");
                axis.AppendChild(labelnode);

                node = doc.CreateElement("visible");
                labelnode.AppendChild(node);
                node.InnerText = RightYAxis.Label.Visible.ToString().ToLower();

                node = doc.CreateElement("angle");
                labelnode.AppendChild(node);
                node.InnerText = RightYAxis.Label.Angle.ToString();

                node = doc.CreateElement("font");
                labelnode.AppendChild(node);
                node.InnerText = fontConverter.ConvertToString(RightYAxis.Label.DXFont);

                node = doc.CreateElement("color");
                labelnode.AppendChild(node);
                node.InnerText = RightYAxis.Label.TextColor.ToArgb().ToString();

                node = doc.CreateElement("staggered");
                labelnode.AppendChild(node);
                node.InnerText = RightYAxis.Label.Staggered.ToString().ToLower();


                node = doc.CreateElement("minorcount");
                axis.AppendChild(node);
                node.InnerText = RightYAxis.MinorCount.ToString();

                XmlNode gridlinesnode = doc.CreateElement("gridlines");
                axis.AppendChild(gridlinesnode);

                node = doc.CreateElement("majorvisible");
                gridlinesnode.AppendChild(node);
                node.InnerText = RightYAxis.GridLines.Visible.ToString().ToLower();

                node = doc.CreateElement("majorcolor");
                gridlinesnode.AppendChild(node);
                node.InnerText = RightYAxis.GridLines.Color.ToArgb().ToString();

                node = doc.CreateElement("majorlinestyle");
                gridlinesnode.AppendChild(node);
                node.InnerText = RightYAxis.GridLines.LineStyle.DashStyle.ToString();

                node = doc.CreateElement("minorvisible");
                gridlinesnode.AppendChild(node);
                node.InnerText = RightYAxis.GridLines.MinorVisible.ToString().ToLower();

                node = doc.CreateElement("minorcolor");
                gridlinesnode.AppendChild(node);
                node.InnerText = RightYAxis.GridLines.MinorColor.ToArgb().ToString();

                node = doc.CreateElement("minorlinestyle");
                gridlinesnode.AppendChild(node);
                node.InnerText = RightYAxis.GridLines.MinorLineStyle.DashStyle.ToString();

                node = doc.CreateElement("interlaced");
                axis.AppendChild(node);
                node.InnerText = RightYAxis.Interlaced.ToString().ToLower();

                node = doc.CreateElement("interlacecolor");
                axis.AppendChild(node);
                node.InnerText = RightYAxis.InterlacedColor.ToArgb().ToString();

                // RightYAxis is already the concrete secondary axis type, so no cast is needed for
                // colour, tickmarks and title.
                var yaxis = RightYAxis;
                if (yaxis != null)
                {
                    node = doc.CreateElement("color");
                    axis.AppendChild(node);
                    node.InnerText = yaxis.Color.ToArgb().ToString();

                    XmlNode tickmarksnode = doc.CreateElement("tickmarks");
                    axis.AppendChild(tickmarksnode);

                    node = doc.CreateElement("majorvisible");
                    tickmarksnode.AppendChild(node);
                    node.InnerText = yaxis.Tickmarks.Visible.ToString().ToLower();

                    node = doc.CreateElement("majorlength");
                    tickmarksnode.AppendChild(node);
                    node.InnerText = yaxis.Tickmarks.Length.ToString();

                    node = doc.CreateElement("minorvisible");
                    tickmarksnode.AppendChild(node);
                    node.InnerText = yaxis.Tickmarks.MinorVisible.ToString().ToLower();

                    node = doc.CreateElement("minorlength");
                    tickmarksnode.AppendChild(node);
                    node.InnerText = yaxis.Tickmarks.MinorLength.ToString();


                    XmlNode titlenode = doc.CreateElement("title");
                    axis.AppendChild(titlenode);

                    node = doc.CreateElement("visible");
                    titlenode.AppendChild(node);
                    node.InnerText = yaxis.Title.Visibility.ToString();

                    node = doc.CreateElement("text");
                    titlenode.AppendChild(node);
                    node.InnerText = yaxis.Title.Text;

                    node = doc.CreateElement("font");
                    titlenode.AppendChild(node);
                    node.InnerText = fontConverter.ConvertToString(yaxis.Title.DXFont);

                    node = doc.CreateElement("color");
                    titlenode.AppendChild(node);
                    node.InnerText = yaxis.Title.TextColor.ToArgb().ToString();

                    node = doc.CreateElement("alignment");
                    titlenode.AppendChild(node);
                    node.InnerText = yaxis.Title.Alignment.ToString();
                }
            }


            node = doc.CreateElement("height");
            root.AppendChild(node);
            // Invariant culture, so 6.5 is written as "6.5" and not "6,5", matching the parse in
            // LoadOtherProperties.
            node.InnerText = Height.ToString(CultureInfo.InvariantCulture);

            node = doc.CreateElement("width");
            root.AppendChild(node);
            node.InnerText = Width.ToString(CultureInfo.InvariantCulture);

            // Base settings go last, mirroring LoadOtherProperties.
            base.SaveOtherProperties(root);
        }

        /// <summary>
        /// A layout needs a category field, then at least one data field, then whatever the base
        /// checks. The first missing item decides the result, so a report with neither gets
        /// NoCategoryFields.
        /// </summary>
        protected override ReportResult CanCreateLayout()
        {
            ReportResult result;
            if (CategoryField == null)
                result = ReportResult.NoCategoryFields;
            else if (DataFields.Count == 0)
                result = ReportResult.NoDataFields;
            else
                result = base.CanCreateLayout();

            return result;
        }

        /// <summary>
        /// New fields are created in Fields, the master list. They only become category, series or
        /// data fields when assigned to those roles.
        /// </summary>
        public override IReportField AddField(Field field)
        {
            return Fields.New(field);
        }

        public override List<IReportField> GetFields()
        {
            // When the settings allow report access without field access and the dictionary uses
            // roles, a field is kept only if its dictionary field and its table still resolve by
            // ID. Otherwise any reportable field with a Field is returned. Skipping this filter
            // while Loading lets the load finish before role lookups run.
            if (!(Loading) && _projsettings.AllowAccessToReportsWhenNoAccessToFields && (_dataDictionary.Fields.UsingRoles || _dataDictionary.Tables.UsingRoles))
            {
                // Loading is checked here to prevent a circular reference when loading the report
                return Fields.Where(f => f.Field != null && f.Field.Reportable && _dataDictionary.Fields[f.Field.ID] != null && f.Field.Table != null && _dataDictionary.Tables[f.Field.Table.ID] != null).ToList<IReportField>();
            }
            else
            {
                return Fields.Where(f => f.Field != null && f.Field.Reportable).ToList<IReportField>();
            }
        }

        protected override int GetFieldCount()
        {
            // Counts every field in Fields, including ones GetFields would filter out as not
            // reportable.
            return Fields.Count;
        }

        #region Chart Properties
        /// <summary>
        /// The setters from here on raise PropertyChanged only when the value actually changes, so
        /// assigning the current value is silent.
        /// </summary>
        public string AppearanceName
        {
            get { return _appearanceName; }
            set
            {
                if (_appearanceName != value)
                {
                    _appearanceName = value;
                    OnPropertyChanged("AppearanceName");
                }
            }
        }

        [DontAutomaticallyTest]
        public Color BackColor
        {
            get { return _backColor; }
            set
            {
                if (_backColor != value)
                {
                    _backColor = value;
                    OnPropertyChanged("BackColor");
                }
            }
        }

        public ChartTitle ChartTitle
        {
            // The title font is filled in lazily here, so callers and SaveOtherProperties never
            // see a null font.
            get
            {
                if (_chartTitle.DXFont == null)
                    _chartTitle.DXFont = new DevExpress.Drawing.DXFont("Tahoma", 18F);
                return _chartTitle;
            }
        }
        /// <summary>
        /// Returns the live list, not a copy. Callers and AddChartType change it directly, and no
        /// change notice is raised.
        /// </summary>
        [DontAutomaticallyTest]
        public List<ViewType> ChartTypes => _chartTypes;

        /// <summary>
        /// Fill style and legend belong to _chart, so any change made through these properties is
        /// what SaveOtherProperties writes.
        /// </summary>
        public RectangleFillStyle FillStyle => _chart.FillStyle;

        public Legend Legend => _chart.Legend;

        public LegendDisplayTypes LegendDisplayType
        {
            get { return _legendDisplayType; }
            set
            {
                if (_legendDisplayType != value)
                {
                    _legendDisplayType = value;
                    OnPropertyChanged("LegendDisplayType");
                }
            }
        }

        public float Height
        {
            get { return _height; }
            set
            {
                if (_height != value)
                {
                    _height = value;
                    OnPropertyChanged("Height");
                }
            }
        }

        public string PaletteName
        {
            get { return _paletteName; }
            set
            {
                if (_paletteName != value)
                {
                    _paletteName = value;
                    OnPropertyChanged("PaletteName");
                }
            }
        }

        public int PaletteBaseColorNumber
        {
            get { return _paletteBaseColorNumber; }
            set
            {
                if (_paletteBaseColorNumber != value)
                {
                    _paletteBaseColorNumber = value;
                    OnPropertyChanged("PaletteBaseColorNumber");
                }
            }
        }

        public ResolveOverlappingMode PointLabelsResolveOverlappingMode
        {
            get { return _pointLabelsResolveOverlappingMode; }
            set
            {
                if (_pointLabelsResolveOverlappingMode != value)
                {
                    _pointLabelsResolveOverlappingMode = value;
                    OnPropertyChanged("PointLabelsResolveOverlappingMode");
                }
            }
        }

        public bool PointLabelsVisible
        {
            get { return _pointLabelsVisible; }
            set
            {
                if (_pointLabelsVisible != value)
                {
                    _pointLabelsVisible = value;
                    OnPropertyChanged("PointLabelsVisible");
                }
            }
        }

        public bool PointLabelsDisplayPercent
        {
            get { return _pointLabelsDisplayPercent; }
            set
            {
                if (_pointLabelsDisplayPercent != value)
                {
                    _pointLabelsDisplayPercent = value;
                    OnPropertyChanged("PointLabelsDisplayPercent");
                }
            }
        }

        /// <summary>
        /// Held as text and never parsed here. It is saved only when non-empty.
        /// </summary>
        public string SeriesLabelPosition
        {
            get { return _seriesLabelPosition; }
            set
            {
                if (_seriesLabelPosition != value)
                {
                    _seriesLabelPosition = value;
                }
            }
        }

        public bool Shadow
        {
            get { return _shadow; }
            set
            {
                if (_shadow != value)
                {
                    _shadow = value;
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
        /// Both axes are read from _chart.Diagram through the XY diagram interface. The Bar series
        /// added in SetPropertiesToDefault gives _chart that diagram, and nothing in this class
        /// replaces that series, whatever ChartTypes holds.
        /// </summary>
        public AxisBase XAxis => ((DevExpress.Charts.Native.IXYDiagram)_chart.Diagram).AxisX as AxisBase;

        public AxisBase YAxis => ((DevExpress.Charts.Native.IXYDiagram)_chart.Diagram).AxisY as AxisBase;

        public SecondaryAxisY RightYAxis => _rightYAxis;

        /// <summary>
        /// Created on first access with the services held at that moment. A later SetReferences
        /// call does not reach an already created creator. GetSampleImage casts this value to
        /// ChartCreator.
        /// </summary>
        public override IReportCreator Creator
        {
            get
            {
                if (_creator == null)
                {
                    _creator = new ChartCreator(_localizer, _appsettings, _users, _security, _reportEngine, _contextFactory, _dataDictionary);
                }
                return _creator;
            }
        }

        [DontAutomaticallyTest]
        public ChartFieldCollection Fields { get; private set; }
        /// <summary>
        /// Assigning a field also adds it to Fields if it is not already there, so SaveFields can
        /// store it by ID. A blank X axis title takes the field's heading. Assigning null clears
        /// the field, and neither step runs.
        /// </summary>
        public ChartField CategoryField
        {
            get { return _categoryField; }
            set
            {
                if (_categoryField != value)
                {
                    _categoryField = value;
                    OnPropertyChanged("CategoryField");
                    if (!Fields.Contains(value) && value != null)
                        Fields.Add(value);

                    if (_categoryField != null && XAxis is Axis2D xaxis && string.IsNullOrWhiteSpace(xaxis.Title.Text)) 
                        xaxis.Title.Text = _categoryField.DisplayHeading;
                }
            }
        }

        /// <summary>
        /// Same Fields bookkeeping as CategoryField, but no axis title is changed.
        /// </summary>
        public ChartField SeriesField
        {
            get { return _seriesField; }
            set
            {
                if (_seriesField != value)
                {
                    _seriesField = value;
                    OnPropertyChanged("SeriesField");
                    if (!Fields.Contains(value) && value != null)
                        Fields.Add(value);
                }
            }
        }

        private ChartField _categoryField;
        private ChartField _seriesField;

        [DontAutomaticallyTest]
        public ChartFieldCollection DataFields { get; private set; }

        /// <summary>
        /// Names come from the backing chart, so they match what AppearanceName may hold.
        /// </summary>
        public string[] GetAppearanceNames()
        {
            return _chart.GetAppearanceNames();
        }

        public string[] GetPaletteNames()
        {
            return _chart.GetPaletteNames();
        }

        /// <summary>
        /// Builds a new list on each call. It holds XY kinds including stacked and full-stacked
        /// variants and leaves out pie, doughnut and funnel.
        /// </summary>
        public static List<ViewType> GetSeriesChartTypes()
        {

            return new List<ViewType>
                {   ViewType.Area,
					ViewType.Area3D,
					ViewType.Bar,
					ViewType.Bar3D,
					ViewType.FullStackedArea,
					ViewType.FullStackedArea3D,
					ViewType.FullStackedBar,
					ViewType.FullStackedBar3D,
					ViewType.FullStackedLine,
					ViewType.FullStackedLine3D,
					ViewType.FullStackedSplineArea,
					ViewType.FullStackedSplineArea3D,
					ViewType.Line,
					ViewType.Line3D,
					ViewType.ManhattanBar,
					ViewType.Point,
					ViewType.ScatterLine,
					ViewType.Spline,
					ViewType.Spline3D,
					ViewType.SplineArea,
					ViewType.SplineArea3D,
					ViewType.StackedArea,
					ViewType.StackedArea3D,
					ViewType.StackedBar,
					ViewType.StackedBar3D,
					ViewType.StackedLine,
					ViewType.StackedLine3D,
					ViewType.StackedSplineArea,
					ViewType.StackedSplineArea3D,
					ViewType.StepArea,
					ViewType.StepArea3D,
					ViewType.StepLine,
					ViewType.StepLine3D,
					ViewType.SwiftPlot
			    };
        }

        /// <summary>
        /// Unlike the series list, this one includes pie, doughnut and funnel kinds and leaves out
        /// the stacked, full-stacked and Manhattan kinds.
        /// </summary>
        public static List<ViewType> GetNonSeriesChartTypes()
        {
            return new List<ViewType>
                {   ViewType.Area,
					ViewType.Area3D,
					ViewType.Bar,
					ViewType.Bar3D,
					ViewType.Doughnut,
					ViewType.Doughnut3D,
					ViewType.Funnel,
					ViewType.Funnel3D,
					ViewType.Line,
					ViewType.Line3D,
					ViewType.Pie,
					ViewType.Pie3D,
					ViewType.Point,
					ViewType.ScatterLine,
					ViewType.Spline,
					ViewType.Spline3D,
					ViewType.SplineArea,
					ViewType.SplineArea3D,
					ViewType.StepArea,
					ViewType.StepArea3D,
					ViewType.StepLine,
					ViewType.StepLine3D,
					ViewType.SwiftPlot
			    };
        }

        /// <summary>
        /// Only 2D XY kinds appear here. GetSampleImage casts the sample diagram to XYDiagram when
        /// a data field sits on the right axis, which these kinds support.
        /// </summary>
        public static List<ViewType> GetMultiDataFieldChartTypes()
        {
            return new List<ViewType>
                {   ViewType.Area,
					ViewType.Bar,
					ViewType.Line,
					ViewType.Point,
					ViewType.ScatterLine,
					ViewType.Spline,
					ViewType.SplineArea,
					ViewType.StepArea,
					ViewType.StepLine
			    };
        }

        /// <summary>
        /// Picks one of three layouts: several data fields (one series each), a series field (two
        /// random series), or a single series. It fills a DataTable with random values from 0 to 99
        /// for categories "A" to "E" and styles the chart through ChartCreator. It passes height
        /// and width times 100, so 4 by 6.5 becomes 400 by 650. The result is a PNG stream
        /// positioned at 0.
        /// </summary>
        public MemoryStream GetSampleImage(float height, float width)
        {
            XRChart sampleChart = new XRChart();
            DataTable data = new DataTable();
            sampleChart.DataSource = data;

            Random r = new Random();

            // The pattern is "{V:#,##0}", so 1234 would show as "1,234". The sample values stay
            // below 100, so no separators appear.
            string numberFormat = "{" + "V:#,##0" + "}";

            // More than one data field takes priority over a series field. The columns are
            // "Category" and "Data0" to "DataN-1", one per data field.
            if (DataFields.Count > 1)
            {
                data.Columns.Add("Category", typeof(string));
                for (int i = 0; i < DataFields.Count; i++)
                {
                    data.Columns.Add("Data" + i.ToString(), typeof(Int32));
                }

                for (int i = 0; i < 5; i++)
                {
                    DataRow row = data.NewRow();
                    // (char)(i + 65) turns 0 to 4 into "A" to "E".
                    row["Category"] = ((char)(i + 65)).ToString();
                    for (int j = 0; j < DataFields.Count; j++)
                    {
                        row["Data" + j.ToString()] = r.Next(100);
                    }
                    data.Rows.Add(row);
                }

                // Created only when the first right-axis field appears and then shared, so three
                // right-axis fields produce one secondary axis, not three.
                SecondaryAxisY secondAxis = null;
                for (int i = 0; i < DataFields.Count; i++)
                {
                    var area = DataFields[i];

                    ViewType chartType;
                    // With ChartTypes [Bar, Line] and three data fields, the series get Bar, Line
                    // and Line, because indexes past the end reuse the last entry.
                    if (ChartTypes.Count >= (i + 1))
                        chartType = ChartTypes[i];
                    else
                        chartType = ChartTypes[ChartTypes.Count - 1];

                    Series series = new Series("Series " + i.ToString(), chartType);
                    sampleChart.Series.Add(series);
                    series.DataSource = data;
                    series.ArgumentDataMember = "Category";
                    series.ValueDataMembers.AddRange(new string[] { "Data" + i.ToString() });

                    // Right-axis fields are plotted against the shared secondary axis. The
                    // settings from RightYAxis are copied only once, when that axis is created.
                    if (area.Axis == AxisLocation.Right)
                    {
                        if (secondAxis == null)
                        {
                            //Make sure we have the second axis created
                            secondAxis = new SecondaryAxisY("Secondary Y-Axis");
                            ((XYDiagram)sampleChart.Diagram).SecondaryAxesY.Add(secondAxis);
                            ((ChartCreator)Creator).SetYAxisProperties(series, secondAxis, RightYAxis, numberFormat, area.DisplayHeading, this);
                        }
                        ((XYDiagramSeriesViewBase)series.View).AxisY = secondAxis;
                    }
                    ((ChartCreator)Creator).SetSeriesLabelProperties(series, numberFormat);
                }
            }
            else if (SeriesField != null)
            {
                // Two series named "Series 1" and "Series 2", each with five categories, give ten
                // rows.
                data.Columns.Add("Series", typeof(string));
                data.Columns.Add("Category", typeof(string));
                data.Columns.Add("Data", typeof(Int32));

                // i runs 1 and 2, so the series names start at 1, not 0.
                for (int i = 1; i < 3; i++)
                {
                    for (int j = 0; j < 5; j++)
                    {
                        DataRow row = data.NewRow();
                        row["Series"] = "Series " + i.ToString();
                        row["Category"] = ((char)(j + 65)).ToString();
                        row["Data"] = r.Next(100);
                        data.Rows.Add(row);
                    }
                }

                // ToTable with distinct true keeps one row per Series value in first-seen order,
                // giving "Series 1" then "Series 2".
                DataTable seriesdata = data.DefaultView.ToTable(true, new[] { "Series" });
                for (int i = 0; i < seriesdata.Rows.Count; i++)
                {
                    DataRow seriesValue = seriesdata.Rows[i];

                    ViewType type;
                    if (ChartTypes.Count >= (i + 1))
                        type = ChartTypes[i];
                    else
                        type = ChartTypes[ChartTypes.Count - 1];

                    Series series = new Series(seriesValue["Series"].ToString(), type);
                    sampleChart.Series.Add(series);

                    DataView view = new DataView(data);
                    // Each series reads its own filtered view of the shared table, for example
                    // Series='Series 1'.
                    view.RowFilter = "Series='" + seriesValue["Series"] + "'";

                    series.DataSource = view;
                    series.ArgumentDataMember = "Category";
                    series.ValueDataMembers.AddRange(new string[] { "Data" });

                    ((ChartCreator)Creator).SetSeriesLabelProperties(series, numberFormat);
                    // Each series shows in the legend, so the two generated names appear there.
                    series.ShowInLegend = true;
                }
            }
            else
            {
                // ChartTypes must hold at least one entry here. Only the first entry is used,
                // since there is one series.
                Series series = new Series("Series1", ChartTypes[0]);
                sampleChart.Series.Add(series);

                data.Columns.Add("Category", typeof(string));
                data.Columns.Add("Data", typeof(Int32));

                for (int i = 0; i < 5; i++)
                {
                    DataRow row = data.NewRow();
                    row["Category"] = ((char)(i + 65)).ToString();
                    row["Data"] = r.Next(100);
                    data.Rows.Add(row);
                }

                series.DataSource = data;
                series.ArgumentDataMember = "Category";
                // A new series starts with one value data member slot, and this code sets that
                // slot rather than adding another.
                series.ValueDataMembers[0] = "Data";

                // With a single series, ColorEach gives every category its own palette colour. The
                // 2D and 3D views have separate base types, so each needs its own check.
                if (series.View is SeriesViewColorEachSupportBase)
                {
                    ((SeriesViewColorEachSupportBase)series.View).ColorEach = true;
                }
                else if (series.View is SeriesView3DColorEachSupportBase)
                {
                    ((SeriesView3DColorEachSupportBase)series.View).ColorEach = true;
                }

                ((ChartCreator)Creator).SetSeriesLabelProperties(series, numberFormat);
                series.ShowInLegend = true;
            }

            ((ChartCreator)Creator).SetChartProperties(sampleChart, this, height * 100, width * 100, numberFormat);


            //Render the chart to an image
            ReportLayout report = new ReportLayout();

            //Add a blank band so that we can add the chart to the report
            Band band = new DetailBand();
            // The chart is placed in a detail band of a new ReportLayout so the report's image
            // export can render it.
            report.Bands.Add(band);

            //Add the chart to the report
            band.Controls.Add(sampleChart);

            var exportOptions = new ExportOptions();
            // The export format is set to PNG on the image options that ExportToImage receives.
            exportOptions.Image.Format = DevExpress.Drawing.DXImageFormat.Png;
            var stream = new MemoryStream();
            report.ExportToImage(stream, exportOptions.Image);
            // The stream is rewound so the caller reads the image from its first byte.
            stream.Seek(0, SeekOrigin.Begin);
            return stream;
        }

        /// <summary>
        /// Appends a chart type by its ViewType name. Enum.Parse here is case-sensitive, so "Bar"
        /// works, "bar" throws ArgumentException, and so does an unknown name.
        /// </summary>
        public void AddChartType(string type)
        {
            var ct = (ViewType)Enum.Parse(typeof(ViewType), type);
            _chartTypes.Add(ct);
        }

        #endregion
    }
}

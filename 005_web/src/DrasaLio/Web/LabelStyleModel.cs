namespace DrasaLio.Web;

using DrasaLio.ConfigurationManager;
using DrasaLio.ReportEngine;

/// <summary>
/// A label style for the label report designer, in the length units of the user
/// </summary>
public class LabelStyleModel
{
    private const float CentimetersPerInch = 2.54f;

    public LabelStyleModel(LabelStyle style, IUserSettings config)
    {
        Name = style.Name;
        Product = style.Product;
        PaperKind = style.PaperKind.ToString();

        //label styles are stored in inches
        float factor = config != null && config.LengthUnits == LengthUnit.Centimeters ? CentimetersPerInch : 1;
        Width = style.Width * factor;
        Height = style.Height * factor;
        HorizontalPitch = style.HorizontalPitch * factor;
        VerticalPitch = style.VerticalPitch * factor;
        TopMargin = style.TopMargin * factor;
        SideMargin = style.SideMargin * factor;
    }

    public string Name { get; set; }
    public string Product { get; set; }
    public string PaperKind { get; set; }
    public float Width { get; set; }
    public float Height { get; set; }
    public float HorizontalPitch { get; set; }
    public float VerticalPitch { get; set; }
    public float TopMargin { get; set; }
    public float SideMargin { get; set; }
}

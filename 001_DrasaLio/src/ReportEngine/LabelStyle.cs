using System;
using System.Data;
using DevExpress.Drawing.Printing;

namespace DrasaLio.ReportEngine;

public class LabelStyle
{
    private readonly HRPaperSize _paperSize = new();

    public string Name { get; set; }
    public float Height { get; set; }
    public float Width { get; set; }
    public float VerticalPitch { get; set; }
    public float HorizontalPitch { get; set; }
    public float TopMargin { get; set; }
    public float SideMargin { get; set; }
    public string Product { get; set; }
    public DXPaperKind PaperKind { get; set; }

    public HRPaperSize PaperSize => _paperSize;

    public override string ToString()
    {
        return Name;
    }

    public void Load(DataRow labelRow, DataRow labelProductRow, DataRow paperKindRow)
    {
        Name = labelRow["Name"].ToString();
        Width = (float) Convert.ToDecimal(labelRow["Width"]) / 100;
        Height = (float) Convert.ToDecimal(labelRow["Height"]) / 100;
        HorizontalPitch = (float) Convert.ToDecimal(labelRow["HPitch"]) / 100;
        VerticalPitch = (float) Convert.ToDecimal(labelRow["VPitch"]) / 100;
        TopMargin = (float) Convert.ToDecimal(labelRow["TopMargin"]) / 100;
        SideMargin = (float) Convert.ToDecimal(labelRow["SideMargin"]) / 100;
        Product = labelProductRow["Name"].ToString();

        var pk = paperKindRow["Name"].ToString();
        switch (pk)
        {
            case "Letter":
                PaperKind = DXPaperKind.Letter;
                return;
            case "Letter Landscape":
                PaperKind = DXPaperKind.LetterRotated;
                return;
            case "A4":
                PaperKind = DXPaperKind.A4;
                return;
            case "A4 Landscape":
                PaperKind = DXPaperKind.A4Rotated;
                return;
            case "B4 JIS":
                PaperKind = DXPaperKind.B4JisRotated;
                return;
            case "B5":
                PaperKind = DXPaperKind.B5;
                return;
            case "Mini":
                PaperKind = DXPaperKind.Custom;
                PaperSize.Height = Convert.ToInt32(paperKindRow["Height"]);
                PaperSize.Width = Convert.ToInt32(paperKindRow["Width"]);
                break;
        }
    }
}

namespace DrasaLio.ReportEngine;

public class HRPaperSize
{
    public HRPaperSize()
    {
    }

    public HRPaperSize(string paperkind, int height, int width)
    {
        Width = width;
        Height = height;
        PaperKind = paperkind;
    }


    public int Width { get; set; }
    public int Height { get; set; }
    public string PaperKind { get; set; }
}

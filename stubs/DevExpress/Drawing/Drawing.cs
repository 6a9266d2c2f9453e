// Stand-in for DevExpress.Drawing (DXFont, DXGraphics, DXBitmap, DXImage, DXMargins, DXPaperKind):
// a font model and a plausible text measurer; no real rasteriser.
using System.Drawing;

namespace DevExpress.Drawing
{
	[Flags]
	public enum DXFontStyle { Regular = 0, Bold = 1, Italic = 2, Underline = 4, Strikeout = 8 }

	public enum DXGraphicsUnit { World = 0, Display = 1, Pixel = 2, Point = 3, Inch = 4, Document = 5, Millimeter = 6 }

	/// <summary>Converts a font to and from its invariant text form ("Arial, 9.75pt, style=Bold").</summary>
	public class DXFontConverter : System.ComponentModel.TypeConverter
	{
		public override bool CanConvertFrom(System.ComponentModel.ITypeDescriptorContext context, Type sourceType) => sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
		public override bool CanConvertTo(System.ComponentModel.ITypeDescriptorContext context, Type destinationType) => destinationType == typeof(string) || base.CanConvertTo(context, destinationType);
		public override object ConvertFrom(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value) => value is string s ? DXFont.Parse(s) : base.ConvertFrom(context, culture, value);
		public override object ConvertTo(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType == typeof(string))
				return value is DXFont f ? f.ToInvariantString() : "";
			return base.ConvertTo(context, culture, value, destinationType);
		}
	}

	[System.ComponentModel.TypeConverter(typeof(DXFontConverter))]
	public class DXFont : ICloneable
	{
		public DXFont(string name, float size) : this(name, size, DXFontStyle.Regular, DXGraphicsUnit.Point) { }
		public DXFont(string name, float size, DXFontStyle style) : this(name, size, style, DXGraphicsUnit.Point) { }
		public DXFont(string name, float size, DXFontStyle style, DXGraphicsUnit unit)
		{
			Name = string.IsNullOrEmpty(name) ? "Arial" : name;
			Size = size;
			Style = style;
			Unit = unit;
		}
		public DXFont(DXFont prototype, DXFontStyle style) : this(prototype.Name, prototype.Size, style, prototype.Unit) { }
		public DXFont(DXFont prototype, float size) : this(prototype.Name, size, prototype.Style, prototype.Unit) { }

		public string Name { get; }
		public string FamilyName => Name;
		public float Size { get; }
		public float SizeInPoints => DXGraphics.Convert(Size, Unit, DXGraphicsUnit.Point);
		public DXFontStyle Style { get; }
		public DXGraphicsUnit Unit { get; }
		public bool Bold => (Style & DXFontStyle.Bold) != 0;
		public bool Italic => (Style & DXFontStyle.Italic) != 0;
		public bool Underline => (Style & DXFontStyle.Underline) != 0;
		public bool Strikeout => (Style & DXFontStyle.Strikeout) != 0;
		/// <summary>Line height in points.</summary>
		public float Height => SizeInPoints * 1.15f;

		public object Clone() => new DXFont(Name, Size, Style, Unit);
		public override bool Equals(object obj) => obj is DXFont f && f.Name == Name && f.Size == Size && f.Style == Style && f.Unit == Unit;
		public override int GetHashCode() => HashCode.Combine(Name, Size, Style, Unit);
		public override string ToString() => $"{Name}, {Size}pt, style={Style}";

		/// <summary>Invariant text form used by the layout XML ("Arial, 9.75pt, style=Bold").</summary>
		public static DXFont Parse(string text)
		{
			if (string.IsNullOrWhiteSpace(text))
				return null;
			var parts = text.Split(',');
			var name = parts[0].Trim();
			float size = 9.75f;
			var style = DXFontStyle.Regular;
			if (parts.Length > 1)
				float.TryParse(parts[1].Trim().Replace("pt", ""), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out size);
			if (parts.Length > 2)
			{
				var st = string.Join(",", parts.Skip(2)).Replace("style=", "").Trim();
				Enum.TryParse(st, true, out style);
			}
			return new DXFont(name, size, style);
		}
		public string ToInvariantString() => string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}, {1}pt, style={2}", Name, Size, Style);
	}

	public class DXFontData
	{
		public DXFontData(string name, byte[] data) { Name = name; Data = data; }
		public string Name { get; }
		public byte[] Data { get; }
	}

	/// <summary>Keeps the custom fonts the program registers (they only affect names here).</summary>
	public class DXFontRepository
	{
		public static DXFontRepository Instance { get; } = new DXFontRepository();
		private readonly List<string> _fonts = new List<string>();
		public void AddFont(string path) { _fonts.Add(path); }
		public void AddFont(Stream stream) { _fonts.Add("stream"); }
		public void AddFont(byte[] data) { _fonts.Add("data"); }
		public IList<DXFontData> GetFonts() => _fonts.Select(f => new DXFontData(Path.GetFileNameWithoutExtension(f), null)).ToList();
		public void ClearFonts() => _fonts.Clear();
	}

	[Flags]
	public enum DXStringFormatFlags { None = 0, DirectionRightToLeft = 1, DirectionVertical = 2, FitBlackBox = 4, NoWrap = 4096, LineLimit = 8192, NoClip = 16384, MeasureTrailingSpaces = 2048 }

	public enum DXStringAlignment { Near, Center, Far }
	public enum DXStringTrimming { None, Character, Word, EllipsisCharacter, EllipsisWord, EllipsisPath }

	public class DXStringFormat : ICloneable
	{
		public DXStringFormatFlags FormatFlags { get; set; }
		public DXStringAlignment Alignment { get; set; }
		public DXStringAlignment LineAlignment { get; set; }
		public DXStringTrimming Trimming { get; set; }
		public static DXStringFormat CreateGenericTypographic() => new DXStringFormat { FormatFlags = DXStringFormatFlags.FitBlackBox | DXStringFormatFlags.LineLimit | DXStringFormatFlags.NoClip };
		public static DXStringFormat GenericDefault => new DXStringFormat();
		public object Clone() => MemberwiseClone();
	}

	public enum DXImageFormat { Png, Jpeg, Bmp, Gif, Tiff, Emf, Wmf, Svg, Icon, Exif, Unknown }
	public enum DXFileType { Png, Jpeg, Bmp, Gif, Tiff, Emf, Wmf, Svg, Icon }

	public class DXImage : IDisposable
	{
		public int Width { get; protected set; }
		public int Height { get; protected set; }
		public Size Size => new Size(Width, Height);
		public byte[] Data { get; protected set; }
		public DXImageFormat ImageFormat { get; protected set; } = DXImageFormat.Png;
		/// <summary>Pixels of a bitmap made in memory (drawn on through DXGraphics).</summary>
		internal SixLabors.ImageSharp.Image<SixLabors.ImageSharp.PixelFormats.Rgba32> Pixels { get; set; }
		public float HorizontalResolution { get; set; } = 96;
		public float VerticalResolution { get; set; } = 96;

		public static DXImage FromStream(Stream stream)
		{
			var ms = new MemoryStream();
			stream.CopyTo(ms);
			var data = ms.ToArray();
			var info = SixLabors.ImageSharp.Image.Identify(data, out var format);
			if (info == null)
				throw new ArgumentException("The stream does not hold an image.");
			var fmt = DXImageFormat.Unknown;
			switch (format?.Name?.ToUpperInvariant())
			{
				case "PNG": fmt = DXImageFormat.Png; break;
				case "JPEG": fmt = DXImageFormat.Jpeg; break;
				case "BMP": fmt = DXImageFormat.Bmp; break;
				case "GIF": fmt = DXImageFormat.Gif; break;
				case "TIFF": fmt = DXImageFormat.Tiff; break;
			}
			return new DXImage { Width = info.Width, Height = info.Height, Data = data, ImageFormat = fmt };
		}
		public static DXImage FromFile(string path) { using (var fs = File.OpenRead(path)) return FromStream(fs); }

		public void Save(Stream stream) => Save(stream, ImageFormat);
		public void Save(Stream stream, DXImageFormat format)
		{
			if (Pixels != null)
			{
				using (var copy = Pixels.Clone())
					Encode(copy, stream, format);
				return;
			}
			if (Data != null && format == ImageFormat)
			{
				stream.Write(Data, 0, Data.Length);
				return;
			}
			using (var img = Data != null ? SixLabors.ImageSharp.Image.Load(Data) : new SixLabors.ImageSharp.Image<SixLabors.ImageSharp.PixelFormats.Rgba32>(Math.Max(1, Width), Math.Max(1, Height), new SixLabors.ImageSharp.PixelFormats.Rgba32(255, 255, 255, 255)))
				Encode(img, stream, format);
		}

		private static void Encode(SixLabors.ImageSharp.Image img, Stream stream, DXImageFormat format)
		{
			switch (format)
			{
				case DXImageFormat.Jpeg: SixLabors.ImageSharp.ImageExtensions.SaveAsJpeg(img, stream); break;
				case DXImageFormat.Bmp: SixLabors.ImageSharp.ImageExtensions.SaveAsBmp(img, stream); break;
				case DXImageFormat.Gif: SixLabors.ImageSharp.ImageExtensions.SaveAsGif(img, stream); break;
				case DXImageFormat.Tiff: SixLabors.ImageSharp.ImageExtensions.SaveAsTiff(img, stream); break;
				default: SixLabors.ImageSharp.ImageExtensions.SaveAsPng(img, stream); break;
			}
		}
		public void Save(string path, DXImageFormat format) { using (var fs = File.Create(path)) Save(fs, format); }
		public virtual void Dispose() { }
	}

	public class DXBitmap : DXImage
	{
		public DXBitmap(int width, int height)
		{
			Width = width;
			Height = height;
			if ((long)width * height <= 16_000_000)
				Pixels = new SixLabors.ImageSharp.Image<SixLabors.ImageSharp.PixelFormats.Rgba32>(Math.Max(1, width), Math.Max(1, height));
		}
		public override void Dispose() { Pixels?.Dispose(); Pixels = null; }
		public DXBitmap(DXImage image, int width, int height) { Width = width; Height = height; }
	}

	public class DXBrush { public Color Color { get; set; } }
	public class DXSolidBrush : DXBrush { public DXSolidBrush(Color color) { Color = color; } }
	public static class DXBrushes
	{
		public static DXBrush Black => new DXSolidBrush(Color.Black);
		public static DXBrush White => new DXSolidBrush(Color.White);
		public static DXBrush Transparent => new DXSolidBrush(Color.Transparent);
	}

	/// <summary>
	/// Measures text from the font size: the average glyph advance of the family (about 0.5 em for
	/// proportional fonts, 0.6 em for monospace), bold adding 10 %, and wraps at the given width.
	/// </summary>
	public class DXGraphics : IDisposable
	{
		public DXGraphicsUnit PageUnit { get; set; } = DXGraphicsUnit.Pixel;
		public float PageScale { get; set; } = 1f;
		public float DpiX => 96f;
		public float DpiY => 96f;

		private DXImage _image;
		public static DXGraphics FromImage(DXImage image) => new DXGraphics { _image = image };

		public void Clear(Color color) => FillRectangle(new DXSolidBrush(color), 0, 0, _image?.Width ?? 0, _image?.Height ?? 0);
		public void FillRectangle(DXBrush brush, RectangleF rect) => FillRectangle(brush, rect.X, rect.Y, rect.Width, rect.Height);
		public void FillRectangle(DXBrush brush, float x, float y, float width, float height)
		{
			var px = _image?.Pixels;
			if (px == null || brush == null) return;
			var c = brush.Color;
			var color = new SixLabors.ImageSharp.PixelFormats.Rgba32(c.R, c.G, c.B, c.A);
			int x0 = Math.Max(0, (int)x), y0 = Math.Max(0, (int)y);
			int x1 = Math.Min(px.Width, (int)(x + width)), y1 = Math.Min(px.Height, (int)(y + height));
			for (int j = y0; j < y1; j++)
				for (int i = x0; i < x1; i++)
					px[i, j] = color;
		}

		public static float Convert(float value, DXGraphicsUnit from, DXGraphicsUnit to)
		{
			return value * UnitsPerInch(to) / UnitsPerInch(from);
		}
		private static float UnitsPerInch(DXGraphicsUnit unit)
		{
			switch (unit)
			{
				case DXGraphicsUnit.Point: return 72f;
				case DXGraphicsUnit.Inch: return 1f;
				case DXGraphicsUnit.Document: return 300f;
				case DXGraphicsUnit.Millimeter: return 25.4f;
				case DXGraphicsUnit.Display: return 100f;
				default: return 96f;
			}
		}

		private static float CharWidthEm(char c, bool mono)
		{
			if (mono) return 0.6f;
			if (c == ' ') return 0.28f;
			if ("il.,;:!|'`".IndexOf(c) >= 0) return 0.25f;
			if ("fjrtI()[]{}/\\-\"".IndexOf(c) >= 0) return 0.35f;
			if ("mwMW@%".IndexOf(c) >= 0) return 0.85f;
			if (char.IsUpper(c)) return 0.66f;
			if (char.IsDigit(c)) return 0.556f;
			return 0.52f;
		}

		/// <summary>Width of one line of text in points.</summary>
		public static float LineWidthPoints(string text, DXFont font)
		{
			var mono = font.Name.IndexOf("Courier", StringComparison.OrdinalIgnoreCase) >= 0 || font.Name.IndexOf("Mono", StringComparison.OrdinalIgnoreCase) >= 0 || font.Name.IndexOf("Consol", StringComparison.OrdinalIgnoreCase) >= 0;
			float em = 0;
			foreach (var c in text)
				em += CharWidthEm(c, mono);
			if (font.Bold) em *= 1.1f;
			return em * font.SizeInPoints;
		}

		public SizeF MeasureString(string text, DXFont font) => MeasureString(text, font, float.MaxValue, null);
		public SizeF MeasureString(string text, DXFont font, float width) => MeasureString(text, font, width, null);
		public SizeF MeasureString(string text, DXFont font, float width, DXStringFormat format)
		{
			text = text ?? "";
			if (format == null || (format.FormatFlags & DXStringFormatFlags.MeasureTrailingSpaces) == 0)
				text = text.TrimEnd(' ');
			var scale = UnitsPerInch(PageUnit) / 72f / PageScale;
			var maxPoints = width >= float.MaxValue / 2 || width <= 0 ? float.MaxValue : width / scale;
			var noWrap = format != null && (format.FormatFlags & DXStringFormatFlags.NoWrap) != 0;
			float widest = 0;
			int lines = 0;
			foreach (var para in text.Replace("\r\n", "\n").Split('\n'))
			{
				var lineWidth = LineWidthPoints(para, font);
				if (noWrap || lineWidth <= maxPoints)
				{
					widest = Math.Max(widest, lineWidth);
					lines++;
					continue;
				}
				// word wrap
				float current = 0;
				var space = LineWidthPoints(" ", font);
				lines++;
				foreach (var word in para.Split(' '))
				{
					var w = LineWidthPoints(word, font);
					var add = current > 0 ? space + w : w;
					if (current > 0 && current + add > maxPoints)
					{
						widest = Math.Max(widest, current);
						lines++;
						current = w;
					}
					else
						current += add;
				}
				widest = Math.Max(widest, Math.Min(current, maxPoints));
			}
			return new SizeF(widest * scale, Math.Max(1, lines) * font.Height * scale);
		}

		public void Dispose() { }
	}

	public class DXMargins
	{
		public DXMargins() { }
		public DXMargins(int left, int right, int top, int bottom) { Left = left; Right = right; Top = top; Bottom = bottom; }
		public DXMargins(float left, float right, float top, float bottom) { Left = left; Right = right; Top = top; Bottom = bottom; }
		public float Left { get; set; }
		public float Right { get; set; }
		public float Top { get; set; }
		public float Bottom { get; set; }
		public override bool Equals(object obj) => obj is DXMargins m && m.Left == Left && m.Right == Right && m.Top == Top && m.Bottom == Bottom;
		public override int GetHashCode() => HashCode.Combine(Left, Right, Top, Bottom);
	}
}

namespace DevExpress.Drawing.Printing
{
	public enum DXPaperKind
	{
		Custom = 0, Letter = 1, LetterSmall = 2, Tabloid = 3, Ledger = 4, Legal = 5, Statement = 6, Executive = 7,
		A3 = 8, A4 = 9, A4Small = 10, A5 = 11, B4 = 12, B5 = 13, Folio = 14, Quarto = 15, Standard10x14 = 16,
		Standard11x17 = 17, Note = 18, Number9Envelope = 19, Number10Envelope = 20, Number11Envelope = 21,
		Number12Envelope = 22, Number14Envelope = 23, CSheet = 24, DSheet = 25, ESheet = 26, DLEnvelope = 27,
		C5Envelope = 28, C3Envelope = 29, C4Envelope = 30, C6Envelope = 31, C65Envelope = 32, B4Envelope = 33,
		B5Envelope = 34, B6Envelope = 35, ItalyEnvelope = 36, MonarchEnvelope = 37, PersonalEnvelope = 38,
		USStandardFanfold = 39, GermanStandardFanfold = 40, GermanLegalFanfold = 41, IsoB4 = 42,
		JapanesePostcard = 43, Standard9x11 = 44, Standard10x11 = 45, Standard15x11 = 46, InviteEnvelope = 47,
		LetterExtra = 50, LegalExtra = 51, TabloidExtra = 52, A4Extra = 53, LetterTransverse = 54,
		A4Transverse = 55, LetterExtraTransverse = 56, APlus = 57, BPlus = 58, LetterPlus = 59, A4Plus = 60,
		A5Transverse = 61, B5Transverse = 62, A3Extra = 63, A5Extra = 64, B5Extra = 65, A2 = 66,
		A3Transverse = 67, A3ExtraTransverse = 68, JapaneseDoublePostcard = 69, A6 = 70, JapaneseEnvelopeKakuNumber2 = 71,
		JapaneseEnvelopeKakuNumber3 = 72, JapaneseEnvelopeChouNumber3 = 73, JapaneseEnvelopeChouNumber4 = 74,
		LetterRotated = 75, A3Rotated = 76, A4Rotated = 77, A5Rotated = 78, B4JisRotated = 79, B5JisRotated = 80,
		JapanesePostcardRotated = 81, JapaneseDoublePostcardRotated = 82, A6Rotated = 83, JapaneseEnvelopeKakuNumber2Rotated = 84,
		JapaneseEnvelopeKakuNumber3Rotated = 85, JapaneseEnvelopeChouNumber3Rotated = 86, JapaneseEnvelopeChouNumber4Rotated = 87,
		B6Jis = 88, B6JisRotated = 89, Standard12x11 = 90, JapaneseEnvelopeYouNumber4 = 91, JapaneseEnvelopeYouNumber4Rotated = 92,
		Prc16K = 93, Prc32K = 94, Prc32KBig = 95, PrcEnvelopeNumber1 = 96, PrcEnvelopeNumber2 = 97, PrcEnvelopeNumber3 = 98,
		PrcEnvelopeNumber4 = 99, PrcEnvelopeNumber5 = 100, PrcEnvelopeNumber6 = 101, PrcEnvelopeNumber7 = 102,
		PrcEnvelopeNumber8 = 103, PrcEnvelopeNumber9 = 104, PrcEnvelopeNumber10 = 105, Prc16KRotated = 106, Prc32KRotated = 107,
		Prc32KBigRotated = 108, PrcEnvelopeNumber1Rotated = 109, PrcEnvelopeNumber2Rotated = 110, PrcEnvelopeNumber3Rotated = 111,
		PrcEnvelopeNumber4Rotated = 112, PrcEnvelopeNumber5Rotated = 113, PrcEnvelopeNumber6Rotated = 114,
		PrcEnvelopeNumber7Rotated = 115, PrcEnvelopeNumber8Rotated = 116, PrcEnvelopeNumber9Rotated = 117, PrcEnvelopeNumber10Rotated = 118,
	}

	/// <summary>Page sizes in hundredths of an inch.</summary>
	public static class DXPaperSizes
	{
		public static System.Drawing.Size GetSize(DXPaperKind kind)
		{
			switch (kind)
			{
				case DXPaperKind.Legal: return new System.Drawing.Size(850, 1400);
				case DXPaperKind.LetterRotated: return new System.Drawing.Size(1100, 850);
				case DXPaperKind.A4Rotated: return new System.Drawing.Size(1169, 827);
				case DXPaperKind.A3Rotated: return new System.Drawing.Size(1654, 1169);
				case DXPaperKind.A5Rotated: return new System.Drawing.Size(827, 583);
				case DXPaperKind.B4JisRotated: return new System.Drawing.Size(1433, 1012);
				case DXPaperKind.B5JisRotated: return new System.Drawing.Size(1012, 717);
				case DXPaperKind.A4: case DXPaperKind.A4Small: return new System.Drawing.Size(827, 1169);
				case DXPaperKind.A3: return new System.Drawing.Size(1169, 1654);
				case DXPaperKind.A5: return new System.Drawing.Size(583, 827);
				case DXPaperKind.A6: return new System.Drawing.Size(413, 583);
				case DXPaperKind.Tabloid: return new System.Drawing.Size(1100, 1700);
				case DXPaperKind.Ledger: return new System.Drawing.Size(1700, 1100);
				case DXPaperKind.Executive: return new System.Drawing.Size(725, 1050);
				case DXPaperKind.B5: return new System.Drawing.Size(717, 1012);
				case DXPaperKind.B4: return new System.Drawing.Size(1012, 1433);
				default: return new System.Drawing.Size(850, 1100);
			}
		}
	}
}

using System.ComponentModel;
using System.Drawing;
using DevExpress.XtraPrinting.BarCode;

namespace DrasaLio.ReportEngine;

/// <summary>
/// The settings of a field shown as a barcode.
/// </summary>
public class BarcodeOptions : INotifyPropertyChanged
{
	private bool _showText = true;
	private SizeF _size = new SizeF(2f, 0.75f);
	private BarCodeGeneratorBase _style = new Code128Generator();

	public event PropertyChangedEventHandler PropertyChanged;

	/// <summary>
	/// True to show the text of the value below the barcode.
	/// </summary>
	public bool ShowText
	{
		get => _showText;
		set
		{
			if (_showText != value)
			{
				_showText = value;
				OnPropertyChanged("ShowText");
			}
		}
	}

	/// <summary>
	/// The size of the barcode in inches.
	/// </summary>
	public SizeF Size
	{
		get => _size;
		set
		{
			if (_size != value)
			{
				_size = value;
				OnPropertyChanged("Size");
			}
		}
	}

	/// <summary>
	/// The symbology (generator) of the barcode.
	/// </summary>
	public BarCodeGeneratorBase Style
	{
		get => _style;
		set
		{
			if (_style != value)
			{
				_style = value;
				OnPropertyChanged("Style");
			}
		}
	}

	protected virtual void OnPropertyChanged(string propertyName)
	{
		PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
	}
}

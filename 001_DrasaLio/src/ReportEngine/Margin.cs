using System.ComponentModel;

namespace DrasaLio.ReportEngine;

/// <summary>
/// The margins of a report in inches; a negative value means the margin of the report's template is used.
/// </summary>
public class Margin : IMargin
{
	private float _bottom = -1;
	private float _left = -1;
	private float _right = -1;
	private float _top = -1;

	public event PropertyChangedEventHandler PropertyChanged;

	public float Bottom
	{
		get => _bottom;
		set
		{
			if (_bottom != value)
			{
				_bottom = value;
				OnPropertyChanged(nameof(Bottom));
			}
		}
	}

	public float Left
	{
		get => _left;
		set
		{
			if (_left != value)
			{
				_left = value;
				OnPropertyChanged(nameof(Left));
			}
		}
	}

	public float Right
	{
		get => _right;
		set
		{
			if (_right != value)
			{
				_right = value;
				OnPropertyChanged(nameof(Right));
			}
		}
	}

	public float Top
	{
		get => _top;
		set
		{
			if (_top != value)
			{
				_top = value;
				OnPropertyChanged(nameof(Top));
			}
		}
	}

	protected virtual void OnPropertyChanged(string propertyName)
	{
		PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
	}
}

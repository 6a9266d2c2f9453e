// Stand-in for DevExpress.Utils (DefaultBoolean, HorzAlignment, ...) and its .Extensions / .Menu parts.
namespace DevExpress.Utils
{
	public enum DefaultBoolean { True = 0, False = 1, Default = 2 }
	public enum HorzAlignment { Default, Near, Center, Far }
	public enum VertAlignment { Default, Top, Center, Bottom }
	public enum WordWrap { Default, NoWrap, Wrap }

	public static class DefaultBooleanExtensions
	{
		public static bool ToBoolean(this DefaultBoolean value, bool defaultValue) => value == DefaultBoolean.Default ? defaultValue : value == DefaultBoolean.True;
	}
}

namespace DevExpress.Utils.Extensions
{
	public static class EnumerableExtensions
	{
		public static void ForEach<T>(this IEnumerable<T> source, Action<T> action) { foreach (var item in source) action(item); }
	}
}

namespace DevExpress.Utils.Menu
{
	public class DXMenuItem
	{
		public DXMenuItem() { }
		public DXMenuItem(string caption) { Caption = caption; }
		public DXMenuItem(string caption, EventHandler click) { Caption = caption; Click += click; }
		public string Caption { get; set; }
		public bool Enabled { get; set; } = true;
		public bool Visible { get; set; } = true;
		public object Tag { get; set; }
		public event EventHandler Click;
		public void PerformClick() => Click?.Invoke(this, EventArgs.Empty);
	}
	public class DXMenuItemCollection : List<DXMenuItem> { }
	public class DXPopupMenu : DXMenuItem { public DXMenuItemCollection Items { get; } = new DXMenuItemCollection(); }
}

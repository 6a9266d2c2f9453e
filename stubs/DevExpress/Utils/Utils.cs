// Stand-in for DevExpress.Utils (DefaultBoolean, HorzAlignment) and the namespaces DevExpress.Utils.Extensions
// and DevExpress.Utils.Menu, which files import without using their types.
namespace DevExpress.Utils
{
	public enum DefaultBoolean { True = 0, False = 1, Default = 2 }
	public enum HorzAlignment { Default, Near, Center, Far }
}

namespace DevExpress.Utils.Extensions
{
	internal static class NamespaceMarker
	{
	}
}

namespace DevExpress.Utils.Menu
{
	internal static class NamespaceMarker
	{
	}
}


/*
 * Process-wide static state: custom style and script flags, and the theme list.
 */
namespace DrasaLio.Web;

public static class Globals
{
      public static bool HasCustomStyle { get; set; }
      public static bool HasCustomScript { get; set; }

      public static List<Theme> Themes { get; set; }
}

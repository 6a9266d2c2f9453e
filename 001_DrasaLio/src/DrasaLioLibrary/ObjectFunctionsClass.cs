/*
 * String helpers for type names: strip or add a namespace prefix at the last dot, and find a type
 * by its full name among loaded assemblies.
 */
using System.Reflection;

namespace DrasaLio.Library
{
    public static class ObjectFunctions
    {
        public static string GetClassName(this object item) 
        {
            var classname = item.GetType().ToString();
            // Type.ToString gives the namespace-qualified name, so "DrasaLio.Library.OdbcDSN"
            // becomes "OdbcDSN"; with no dot LastIndexOf is -1 and the whole name is kept.
            return classname.Substring(classname.LastIndexOf(".") + 1);
        }

        public static string GetClassName(this string fullClass)
        {
            return fullClass.Substring(fullClass.LastIndexOf(".") + 1);
        }

        public static string GetFullClassName(this string className, Type referenceClass)
        {
            var classname = referenceClass.ToString();
            // Keeps referenceClass's namespace with its trailing dot, so "Foo" with OdbcDSN gives
            // "DrasaLio.Library.Foo".
            return classname.Substring(0, classname.LastIndexOf(".") + 1) + className;
        }

        public static Type? GetType(string type)
        {
            var assemblies = AppDomain.CurrentDomain.GetAssemblies();
            Type? t = null;
            // Returns the first match in the AppDomain's assembly order, or null; only assemblies
            // already loaded are searched.
            foreach (Assembly a in assemblies)
            {
                t = a.GetType(type);
                if(t != null)
                {
                    break;
                }
            }
            return t;
        }
    }
}

using System;
using System.Collections.Concurrent;
using System.Threading;
namespace DrasaLio.Library
{
    public static class CallContext
    {
        static readonly ConcurrentDictionary<string, AsyncLocal<object>> state = new ConcurrentDictionary<string, AsyncLocal<object>>();

        public static void SetData(string name, object data) =>
            state.GetOrAdd(name, _ => new AsyncLocal<object>()).Value = data;

        public static object GetData(string name) =>
            state.TryGetValue(name, out AsyncLocal<object> data) ? data.Value : null;
    }

    public static class ContextHelper
    {
        public const String CurrentUser = "CurrentUser";
        public const String CurrentDatasource = "CurrentDatasource";
        public static void SetContextValue(String keyvalue, String data)
        {
            CallContext.SetData(keyvalue, data);
        }
        public static String GetContextValue(String valuekey)
        {
            object value = CallContext.GetData(valuekey);
            if (value != null)
            {
                return value.ToString();
            }
            else
            {
                return null;
            }
        }
    }


}

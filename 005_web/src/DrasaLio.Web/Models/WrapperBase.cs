/*
 * Base for view models that copy public properties to and from an underlying object by reflection.
 * A property pairs with one on the underlying object only when both name and type match exactly.
 * When T is an interface, the underlying object's properties are read from the interface of that
 * name found on its runtime type, so only that interface's members take part. ModelType records
 * the concrete wrapper class name.
 */
using DrasaLio.Collections;
using DrasaLio.Library;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using DrasaLio.SQLServices;
using Microsoft.SqlServer.TransactSql.ScriptDom;

namespace DrasaLio.Web
{
    public abstract class WrapperBase<T>
    {
        public WrapperBase()
        {
            ModelType = GetType().Name;
        }

        public WrapperBase(T underlyingmodel)
        {
            var myimports = ReflectionFunctions.GetPublicProperties(GetType());
            PropertyInfo[] theirprops;

            //Map properties
            if (typeof(T).IsInterface)
            {
                // The interface is found by simple name on the runtime type. A null
                // underlyingmodel throws here despite the null-forgiving operator.
                theirprops = ReflectionFunctions.GetPublicProperties(underlyingmodel!.GetType().GetInterface(typeof(T).Name));
            }
            else
            {
                theirprops = ReflectionFunctions.GetPublicProperties(underlyingmodel!.GetType());
            }

            foreach (var wrapperprop in myimports)
            {
                // SingleOrDefault throws InvalidOperationException if more than one property has
                // the same name and type.
                var pinfo = (from t in theirprops where t.Name == wrapperprop.Name && t.PropertyType == wrapperprop.PropertyType select t).SingleOrDefault();
                if (pinfo != null && pinfo.CanRead)
                {
                    // Properties that cannot be read on the underlying object are skipped.
                    wrapperprop.SetValue(this, pinfo.GetValue(underlyingmodel));
                }
            }
            // Set after the loop so that a same-named property on the underlying object cannot
            // leave ModelType holding something other than this class name.
            ModelType = GetType().Name;
        }

        public virtual void SetModelProperties(T underlyingmodel)
        {
            var wrapperprops = ReflectionFunctions.GetPublicProperties(GetType());
            PropertyInfo[] methodprops;

            if (typeof(T).IsInterface)
            {
                methodprops = ReflectionFunctions.GetPublicProperties(underlyingmodel!.GetType().GetInterface(typeof(T).Name));
            }
            else
            {
                methodprops = ReflectionFunctions.GetPublicProperties(underlyingmodel!.GetType());
            }

            foreach (var wrapperprop in wrapperprops)
            {
                var methodprop = (from t in methodprops where t.Name == wrapperprop.Name && t.PropertyType == wrapperprop.PropertyType select t).SingleOrDefault();
                // Only properties with a public or otherwise non-private setter receive the
                // wrapper's value, and read-only or privately set properties are skipped.
                // ModelType is written too if the underlying object has a matching one.
                if (methodprop != null && methodprop.CanWrite && !methodprop.SetMethod.IsPrivate)
                {
                    methodprop.SetValue(underlyingmodel, wrapperprop.GetValue(this));
                }
            }
        }

        public string ModelType { get; set; }

    }

}

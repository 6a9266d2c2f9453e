using System.Reflection;

namespace DrasaLio.Library
{
    public static class ReflectionFunctions
    {
        /// <summary>
        /// The public instance properties of a type (no indexers). For an interface this includes the properties
        /// of the interfaces it inherits, which Type.GetProperties leaves out; a name hidden by a nearer
        /// interface is given once.
        /// </summary>
        public static PropertyInfo[] GetPublicProperties(Type type)
        {
            const BindingFlags flags = BindingFlags.FlattenHierarchy | BindingFlags.Public | BindingFlags.Instance;
            if (!type.IsInterface)
            {
                return type.GetProperties(flags).Where(p => p.GetIndexParameters().Length == 0).ToArray();
            }

            var properties = new List<PropertyInfo>();
            var considered = new HashSet<Type> { type };
            var queue = new Queue<Type>();
            queue.Enqueue(type);
            while (queue.Count > 0)
            {
                var subType = queue.Dequeue();
                foreach (var subInterface in subType.GetInterfaces())
                {
                    if (considered.Add(subInterface))
                    {
                        queue.Enqueue(subInterface);
                    }
                }
                foreach (var property in subType.GetProperties(flags))
                {
                    if (property.GetIndexParameters().Length == 0 && !properties.Any(p => p.Name == property.Name))
                    {
                        properties.Add(property);
                    }
                }
            }
            return properties.ToArray();
        }
    }
}

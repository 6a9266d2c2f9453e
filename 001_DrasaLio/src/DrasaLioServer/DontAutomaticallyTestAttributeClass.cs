/*
 * Defines a marker attribute with no data, allowed on any target.
 */
using System;

namespace DrasaLio.Library
{
    [AttributeUsage(AttributeTargets.All)]
    public class DontAutomaticallyTestAttribute : Attribute
    {
        public DontAutomaticallyTestAttribute() 
        {
        }
    }
}

/*
 * Declares an attribute with no members of its own, allowed at most once on a method, constructor,
 * property, field or parameter.
 */
using System;

namespace Zenject
{
    [AttributeUsage(
        AttributeTargets.Method
        | AttributeTargets.Constructor
        | AttributeTargets.Property
        | AttributeTargets.Field
        | AttributeTargets.Parameter,
        AllowMultiple = false)]
    public class InjectAttribute : InjectAttributeBase
    {
        public InjectAttribute()
        {
        }
    }
}

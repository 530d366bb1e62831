using System;
using System.Linq.Expressions;

namespace TwinCAT.Measurement.Scope.API.Helper
{
    /// <summary>
    /// Names of members and relations of types, taken from the code rather than written as text.
    /// </summary>
    internal static class ReflectionHelper
    {
        /// <summary>The name of the property that the expression reads, e.g. m => m.Name gives "Name".</summary>
        public static string PropertyName<T>(Expression<Func<T, object>> property)
        {
            Expression body = property.Body;
            if (body is UnaryExpression convert)
                body = convert.Operand;
            return ((MemberExpression)body).Member.Name;
        }
    }

    internal static class TypeHelper
    {
        /// <summary>Whether the type is the other type itself or one of its base types.</summary>
        public static bool IsBaseTypeOf(Type type, Type other)
        {
            return other != null && type.IsAssignableFrom(other);
        }
    }
}

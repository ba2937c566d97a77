using System;
using System.Linq.Expressions;
using System.Reflection;

/// <summary>
/// Reads public properties by name, and names them from a lambda so a rename keeps them in step.
/// </summary>
public static class PropertyHelper
{
    public static object GetPropertyValue(object target, string propertyName)
    {
        return target.GetType().GetProperty(propertyName).GetValue(target, null);
    }
}

public static class PropertyHelper<T>
{
    /// <summary>The property that the lambda reads, such as x =&gt; x.row.</summary>
    public static PropertyInfo GetProperty<TValue>(Expression<Func<T, TValue>> selector)
    {
        Expression body = selector.Body;
        if (body is UnaryExpression)
            body = ((UnaryExpression)body).Operand;
        return (PropertyInfo)((MemberExpression)body).Member;
    }
}

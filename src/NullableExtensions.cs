// Extension methods on nullable values.
using System;

public static class NullableExtensions
{
    public static void IfNotNull<T>(this T? value, Action<T> action) where T : struct
    {
        if (value.HasValue)
            action(value.Value);
    }
}

/*
 * Guard helpers that throw a plain Exception with the given message when a reference is null or a
 * condition is false.
 */
using System;

public class Assert
{
    public static T NonNull<T>(T val, string errorMessage = "Assert.NonNull failed") where T : class
    {
        if (val == null)
            throw new Exception(errorMessage);

        return val;
    }

    public static void Condition(bool condition, string errorMessage = "Assert.Condition failed")
    {
        if (!condition)
            throw new Exception(errorMessage);
    }
}

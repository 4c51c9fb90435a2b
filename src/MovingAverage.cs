/*
 * Averages the last windowLength values of any T that supports + with itself and / by a float. The
 * static constructor compiles these operators once per T from expression trees. Insert keeps the
 * queue trimmed to the window, and Value sums the queue starting from its first element, then
 * divides by the count.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Collections.Generic;

// Uses generic.. fairly inefficient.. don't use it in game code for now
public class MovingAverage<T>
{
    private static AdditionDelegate Add;
    private static DivisionDelegate Divide;

    private int windowLength;
    private Queue<T> window = new Queue<T>();

    public MovingAverage(int windowLength)
    {
        this.windowLength = windowLength;
    }

    /// <summary>
    /// If T lacks these operators, building the expressions throws, and that surfaces as a
    /// TypeInitializationException on first use of the type.
    /// </summary>
    static MovingAverage()
    {
        ParameterExpression valueA = Expression.Parameter(typeof(T), "a");
        ParameterExpression valueB = Expression.Parameter(typeof(T), "b");

        // these expressions are cached, so this is pretty performant

        MovingAverage<T>.Add = Expression.Lambda<AdditionDelegate>
        (
            Expression.Add(valueA, valueB), valueA, valueB
        ).Compile();

        ParameterExpression floatValueB = Expression.Parameter(typeof(float), "b");

        MovingAverage<T>.Divide = Expression.Lambda<DivisionDelegate>
        (
            Expression.Divide(valueA, floatValueB), valueA, floatValueB
        ).Compile();
    }

    public void Insert(T value)
    {
        window.Enqueue(value);

        // Once the window is full, each insert drops the oldest value. For example, a window of 3
        // holds 2, 3, 4 after inserting 1, 2, 3, 4.
        if (window.Count > windowLength)
            window.Dequeue();
    }

    public T Value
    {
        get
        {
            // Starts from the first element because a generic T has no known zero. For example, a
            // window of 2, 3, 4 gives (2 + 3 + 4) / 3 = 3.
            IEnumerator<T> iterator = window.GetEnumerator();
            iterator.MoveNext();
            T total = iterator.Current;

            while (iterator.MoveNext())
                total = Add(total, iterator.Current);

            // window.Count converts implicitly to float for the compiled division.
            return Divide(total, window.Count);
        }
    }

    private delegate T AdditionDelegate(T a, T b);
    private delegate T DivisionDelegate(T a, float b);
}

/*
 * Adapts a non-generic sequence to IEnumerable<T> for LINQ, without copying it.
 */
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Rows as IEnumerable&lt;T&gt; for LINQ
/// </summary>
public class EnumerableDataRowList<T> : IEnumerable<T>
{
    private IEnumerable _rows;

    public EnumerableDataRowList(IEnumerable rows)
    {
        _rows = rows;
    }

    public IEnumerator<T> GetEnumerator()
    {
        // Each item is cast to T only when enumeration reaches it. An item of another type throws
        // InvalidCastException at that point. A null source throws on the first enumeration.
        foreach (T row in _rows)
            yield return row;
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }
}

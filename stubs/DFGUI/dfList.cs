// Stand-in for Daikon Forge GUI's dfList<T> (its pooled list): a List<T> whose Where gives a
// dfList again, as Daikon Forge's does.
using System;
using System.Collections.Generic;

public class dfList<T> : List<T>
{
    public dfList<T> Where(Func<T, bool> predicate)
    {
        var result = new dfList<T>();
        foreach (var item in this)
        {
            if (predicate(item))
                result.Add(item);
        }
        return result;
    }
}

// Stand-in for Daikon Forge GUI's dfList<T> (its pooled list): a plain List<T>.
using System.Collections.Generic;

public class dfList<T> : List<T>
{
}

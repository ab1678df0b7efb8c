/*
 * A generic contract that turns a list into a filtered list.
 */
using System.Collections.Generic;

namespace Dragon
{
    public interface IFilter<T>
    {
        IList<T> Filter(IList<T> list);
    }
}

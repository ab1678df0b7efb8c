/*
 * Adds up the Value of every PieSegment in an observable collection, as an extension method.
 */
using System.Collections.ObjectModel;
using System.Linq;

namespace RtUICtrlLib
{
    /// <summary>
    /// Pie图对应的结果
    /// </summary>
    public static class PieCollectionHelper
    {
        /// <summary>
        /// 获取一个ObservableCollection<PieSegment>集合中给定属性的和
        /// </summary>
        /// <param name="collection"></param>
        /// <returns></returns>
        public static double GetTotal(this ObservableCollection<PieSegment> collection)
        {
            // An empty collection sums to 0.
            return collection.Sum(a => a.Value);
        }

    }
}

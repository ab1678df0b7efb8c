using System.Windows.Media;

namespace RtUICtrlLib
{
    /// <summary>
    /// One slice of a PieControl: its share is Value over the collection's GetTotal().
    /// </summary>
    public class PieSegment
    {
        public Color Color { get; set; }
        public double Value { get; set; }
        public string Name { get; set; }
    }
}

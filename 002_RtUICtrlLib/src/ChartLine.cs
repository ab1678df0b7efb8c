/*
 * Holds a list of WPF Line shapes that share one stroke brush and thickness. Add and the indexer
 * setter stamp the current LineColor and Thickness onto each line as it enters the list. Changing
 * those properties later leaves lines already stored unchanged. The class only keeps the list and
 * does not place lines in any panel.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;
using System.Windows.Shapes;

namespace RtUICtrlLib
{
    /// <summary>
    /// Chart Coordinate의 경계 Line
    /// </summary>
    public class ChartLine
    {
        #region "Constructors"
        /// <summary>
        /// These defaults, a black stroke 2 units thick, apply only to lines added afterwards.
        /// </summary>
        public ChartLine()
        {
            LineColor = Brushes.Black;
            Thickness = 2;
        }

        public ChartLine(Brush lineColor, double thickness)
        {
            LineColor = lineColor;
            Thickness = thickness;
        }
        #endregion

        #region "Fields"
        private List<Line> _Lines = new List<Line>();
        #endregion

        #region "Properties"
        public Brush LineColor
        {
            get;
            set;
        }

        public double Thickness
        {
            get;
            set;
        }

        /// <summary>
        /// Reading or writing an index outside 0 to Count-1 throws from List, unlike RemoveAt,
        /// which returns false instead.
        /// </summary>
        public Line this[int index]
        {
            get { return _Lines[index]; }
            set 
            {
                // The replacing line is restyled before it is stored, so it matches lines added
                // through Add.
                value.Stroke = this.LineColor;
                value.StrokeThickness = this.Thickness;
                _Lines[index] = value; 
            }
        }
        #endregion

        #region "Interfaces"
        public void Add(Line line)
        {
            line.Stroke = this.LineColor;
            line.StrokeThickness = this.Thickness;
            _Lines.Add(line);
        }

        /// <summary>
        /// Lines Count
        /// </summary>
        public int Count
        {
            get { return _Lines.Count; }
        }

        /// <summary>
        /// index에 해당하는 line을 삭제
        /// </summary>
        /// <param name="index">Index</param>
        /// <returns>삭제 성공 여부 (잘못된 index일경우 false)</returns>
        public bool RemoveAt(int index)
        {
            if (index < 0 || index >= _Lines.Count)
                return false;           
            _Lines.RemoveAt(index);
            return true;
        }

        /// <summary>
        /// List를 Clear
        /// </summary>
        public void Clear()
        {
            _Lines.Clear();
        }
        #endregion
    }
}

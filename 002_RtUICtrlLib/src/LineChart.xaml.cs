/*
 * Draws named data series as chains of WPF Line segments on myCanvas, with a legend entry for each
 * series in myLineList. A series is registered with addNewLine, then values are appended one by
 * one with addNewValue. Each value is scaled between minValue and maxValue to a pixel height and
 * drawn as a segment xoffset pixels wide. Once a series passes x 300, every append shifts all of
 * its segments left, drops the ones that leave the left border, and scrolls the grid layer. _lines
 * and the canvas children hold the same Line objects, so both are updated together.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;

using System.Windows.Threading;

using System.ComponentModel.Design;
using System.Windows.Media.Animation;


using System.Collections.Generic;
using System.Linq;


namespace RtUICtrlLib
{
    /// <summary>
    /// LineChart.xaml 的交互逻辑
    /// 动态折线图，可以简单的画折线，显示波形图，在屏幕中每个一段时间显示。数据只要不删除就一直都在，滑倒左边看起来像是滚动条
    /// 增加了算法，现在显示的就只有数据在缩进长度以内，更新的数据会顶掉之前的，之前的数据被clear
    /// </summary>
    public partial class LineChart : UserControl
    {
        /// <summary>
        /// Maps each series name to its ChartLine, which holds that series' Line segments oldest
        /// first; the same Line objects are also children of myCanvas.
        /// </summary>
        private Dictionary<String, ChartLine> _lines = new Dictionary<string, ChartLine>();

        private double _minValue = 0;

        /// <summary>
        /// Pixels each new value adds to the right, and also the distance every segment moves on a
        /// shift.
        /// </summary>
        private int xoffset = 5;
        private double _maxValue = 100;
        private Brush _chartTextColor = Brushes.Black;
        private int _chartFontSize = 12;
        private Thickness _chartBorderThickness = new Thickness(2);
        private Brush _chartBorderColor = Brushes.Silver;
        public LineChart()
        {
            InitializeComponent();
            this.SizeChanged += LineChart_SizeChanged;
        }

        private void LineChart_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Y positions come from ActualHeight when a point is added, so after a resize the old
            // segments would no longer fit; they are all dropped, while series names and legend
            // entries stay.
            this.ClearChart();
        }

        /// <summary>
        /// X轴方向点间隔，xoffset表示：
        /// 一个数据在X轴上过去的距离(默认为5)
        /// </summary> 
        public int Xoffset
        {
            get { return xoffset; }
            set { xoffset = value; }
        }

        public double maxValue
        {
            get
            {
                return _maxValue;
            }
            set
            {
                // Only points added later use the new range; segments already drawn keep their
                // positions.
                _maxValue = value;
                MaxTag.Text = value.ToString();
            }
        }

        public double minValue
        {

            get
            {
                return _minValue;
            }
            set
            {
                _minValue = value;
                MinTag.Text = value.ToString();
            }
        }

        public Brush ChartTextColor
        {

            get
            {
                return _chartTextColor;
            }

            set
            {
                _chartTextColor = value;
                this.MaxTag.Foreground = value;
                this.MinTag.Foreground = value;
            }
        }

        public int ChartFontSize
        {
            get
            {
                return _chartFontSize;
            }

            set
            {
                _chartFontSize = value;
                this.MaxTag.FontSize = value;
                this.MinTag.FontSize = value;
            }
        }

        public Thickness ChartBorderThickness
        {

            get
            {
                return _chartBorderThickness;
            }

            set
            {
                _chartBorderThickness = value;
                this.CenterBorder.BorderThickness = value;
                // The negative right margin pushes CenterBorder's right edge out by the right
                // border width.
                this.CenterBorder.Margin = new Thickness(0, 0, -value.Right, 0);
                this.RightBorder.BorderThickness = value;
            }
        }

        public Brush ChartBorderColor
        {
            get
            {
                return _chartBorderColor;
            }

            set
            {
                _chartBorderColor = value;
                this.CenterBorder.BorderBrush = value;
                this.RightBorder.BorderBrush = value;
            }
        }

        public double BackgroundOpacity
        {
            get
            {
                return this.Background.Opacity;
            }
            set
            {
                // Builds a new brush instead of changing the current one; this throws
                // InvalidCastException if Background is not a SolidColorBrush.
                var newBrush = new SolidColorBrush(((SolidColorBrush)this.Background).Color);
                newBrush.Opacity = value;
                this.Background = newBrush;
            }
        }
        
        /// <summary>
        /// 代码隐藏部分
        /// </summary>
        public void SetBackgroundOpacity(double opacity)
        {
            myCanvas.Background.Opacity = opacity;
        }
        //为折线图的名字和Label;

        //添加名字
        public bool addNewLine(String name,double thickness, Brush brush,int ShowLineLength=20)
        {
            ChartLine TempLine = new ChartLine();
            TempLine.LineColor = brush;
            TempLine.Thickness = thickness;
            // Dictionary.Add throws ArgumentException for a duplicate name before any legend entry
            // is built; otherwise the method always returns true.
            this._lines.Add(name, TempLine);

            // The legend sample is a stroke ShowLineLength pixels long in the series color, placed
            // above the name.
            Line line = new Line();
            line.Stroke = brush;
            line.X1 = 0;
            line.X2 = ShowLineLength;
            line.StrokeThickness = thickness;
            line.HorizontalAlignment = HorizontalAlignment.Center;

            TextBlock infoLabel = new TextBlock();
            infoLabel.Text = name;
            infoLabel.FontSize = this._chartFontSize;
            infoLabel.Foreground = this._chartTextColor;
            infoLabel.Background = myLineList.Background;

            StackPanel SP = new StackPanel();
            SP.HorizontalAlignment = HorizontalAlignment.Center;
            SP.VerticalAlignment = VerticalAlignment.Top;
            SP.Margin = new Thickness(0, 10, 0, 0);

            SP.Children.Add(line);
            SP.Children.Add(infoLabel);

            myLineList.Children.Add(SP);

            return true;
        }



        private void ShiftLineLeft(String _name)
        {
            // The grid rectangle moves left 10 pixels per shift, the width of one GridTile cell,
            // so the grid background scrolls. Only the first series moves it, so it scrolls once
            // per tick however many series there are.
            if (_name == _lines.Keys.First())
                this.perLayer.Margin = new Thickness(this.perLayer.Margin.Left - 10, this.perLayer.Margin.Top, this.perLayer.Margin.Right, this.perLayer.Margin.Bottom);

            ChartLine CurLine = _lines[_name];
            if (CurLine.Count >= 1)
            {
                // Drops leading segments whose right end lies left of xoffset plus the left
                // border, because the shift below would push them past that border; with xoffset 5
                // and border 2, any segment ending before x 7 is removed.
                while (CurLine[0].X2 < xoffset + CenterBorder.BorderThickness.Left)
                {
                    myCanvas.Children.Remove(CurLine[0]);
                    CurLine.RemoveAt(0);
                }
            }
            else
            {
                return;
            }


            // Moves every remaining segment left by xoffset.
            for (int i = 0; i < _lines[_name].Count; i++)
            {
                _lines[_name][i].X1 = _lines[_name][i].X1 -xoffset;
                _lines[_name][i].X2 = _lines[_name][i].X2-xoffset;
            }
        }

        public bool addNewValue(String _name, double _value)
        {
            // Returns false without drawing for an unknown series, for zero client height (as
            // before layout), or for an empty value range, which would divide by zero.
            if(this._lines.Count==0 || !this._lines.ContainsKey(_name))
                return false;
            double heightClient = myCanvas.ActualHeight - CenterBorder.BorderThickness.Bottom - CenterBorder.BorderThickness.Top;
            if (heightClient == 0 || _maxValue - _minValue == 0)
                return false;
            // For example, ActualHeight 204 with 2-pixel borders gives 200; with min 0 and max 100
            // that is 2 pixels per unit. A value of 50 then gives Y = 204 - (50 - 0) * 2 - 2 = 102,
            // because canvas Y grows downward and values are measured up from the minimum.
            double ValueHeightPixelRate = heightClient / (_maxValue - _minValue);


            Line NewLine = new Line();
            NewLine.X2 = 0;
            NewLine.Y2 = myCanvas.ActualHeight - CenterBorder.BorderThickness.Bottom;

            // The first value of a series only lays an anchor at x 0 on the bottom edge; _value is
            // not used in this branch.
            if (_lines[_name].Count == 0)
            {
                NewLine.X1 = NewLine.X2;
                NewLine.Y1 = NewLine.Y2;
                _lines[_name].Add(NewLine);
            }
            else
            {
                Line LastNewLine = _lines[_name][_lines[_name].Count-1];
                // Starting one pixel left of the previous end makes neighbouring segments overlap,
                // so the stroke shows no gap.
                NewLine.X1 = LastNewLine.X2 - 1;
                NewLine.Y1 = LastNewLine.Y2;
                NewLine.X2 = LastNewLine.X2 + xoffset;
                NewLine.Y2 = myCanvas.ActualHeight - (_value - _minValue) * ValueHeightPixelRate - CenterBorder.BorderThickness.Bottom;
                _lines[_name].Add(NewLine);

                // With xoffset 5, a previous end at 305 gives a new end at 310, which the shift
                // moves back to 305, so the newest point stays there.
                if (LastNewLine.X2 > 300)
                {
                    ShiftLineLeft(_name);
                }
            }
            myCanvas.Children.Add(NewLine);
            return true;
        }
       

        public void ClearChart()
        {
            foreach(String name in _lines.Keys)
            {
                // Only the segment lists are emptied, so addNewValue still accepts every
                // registered name after a clear.
                _lines[name].Clear();
            }

            this.myCanvas.Children.Clear();
        }
    }
}

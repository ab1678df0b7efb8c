//==========================================
//後台程式
//==========================================

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace RtUICtrlLib
{
    /// <summary>
    /// progressScroll.xaml 的互動邏輯
    /// </summary>
    public partial class ProgressScroll : UserControl
    {
        /// <summary>
        /// Holds the element the left button was pressed on. It is non-null only between a press
        /// that starts a drag and the matching release, and MouseMove drags only while it is set.
        /// </summary>
        private Object MovingObject = null;
        /// <summary>
        /// The last pointer position relative to this control. Each drag step measures its
        /// horizontal delta from here and then moves this point forward.
        /// </summary>
        private Point CurrentScrollPosition;
        private ProgressTypeDefine _progressScrollType;
        /// <summary>
        /// Backing field for RestrictValue. It is the cap that CurrentValue may not exceed, and it
        /// is also the value that the thumb's position stands for.
        /// </summary>
        private double restrictValue = 0;
        public ProgressScroll()
        {
            InitializeComponent();
            myProgress.SizeChanged += new SizeChangedEventHandler(myProgress_SizeChanged);
        }

        public ProgressTypeDefine ProgressScrollType
        {
            get { return _progressScrollType; }
            set
            {
                _progressScrollType = value;
                // Setting the type applies the matching template from this control's resources.
                // The default branch handles any other integer cast into the enum.
                switch (_progressScrollType)
                {
                    case ProgressTypeDefine.DEFAULTTYPE:
                        this.myProgress.Template = (ControlTemplate)this.FindResource("defaultTemplate");
                        break;
                    case ProgressTypeDefine.RTKTYPE:
                        this.myProgress.Template = (ControlTemplate)this.FindResource("RTKTemplate");
                        break;
                    default:
                        this.myProgress.Template = (ControlTemplate)this.FindResource("defaultTemplate");
                        break;
                }
            }
        }

        /// <summary>
        /// Chooses which ControlTemplate the inner progress bar uses.
        /// </summary>
        public enum ProgressTypeDefine
        {
            DEFAULTTYPE,
            RTKTYPE
        }

        private void myProgress_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Reassigning the stored cap runs the RestrictValue setter again, which recomputes the
            // thumb margin for the new bar width.
            this.RestrictValue = restrictValue;
        }

        /// <summary>
        //底圖的色彩
        /// </summary>
        public Brush ProgressBackground
        {
            set { myProgress.Background = value; }
            get { return myProgress.Background; }
        }
        /// <summary>
        //進度圖的色彩
        /// </summary>
        public Brush ProgressForeground
        {
            set { myProgress.Foreground = value; }
            get { return myProgress.Foreground; }
        }

        /// <summary>
        //最大值
        /// </summary>
        public double MaxValue
        {
            // This passes straight through to the inner bar. The thumb is not repositioned until
            // RestrictValue is set again or the bar is resized.
            set { this.myProgress.Maximum = value; }
            get { return this.myProgress.Maximum; }
        }

        /// <summary>
        //最小值
        /// </summary>
        public double MinValue
        {
            set { this.myProgress.Minimum = value; }
            get { return this.myProgress.Minimum; }
        }

        /// <summary>
        //目前值
        /// </summary>
        public double CurrentValue
        {
            set
            {
                // The cap is checked before the minimum. For example, with MinValue 0 and cap 60,
                // setting 80 shows 60 and setting -5 shows 0. The bar's own Maximum is never
                // reached if the cap is lower.
                if (value > this.RestrictValue)
                {
                    myProgress.Value = this.RestrictValue;
                    return;
                }
                else if (value < this.MinValue)
                {
                    myProgress.Value = this.MinValue;
                    return;
                }
                myProgress.Value = value;
            }
            get
            {
                return myProgress.Value;
            }
        }
        /// <summary>
        //進度條透明度調整
        /// </summary>
        public double ProgressOpacity
        {
            set { this.myProgress.Opacity = value; }
            get { return this.myProgress.Opacity; }
        }

        /// <summary>
        //進度球可視化與否
        /// </summary>
        public Visibility ThumbVisibility
        {
            set { this.myThumb.Visibility = value; }
            get { return myThumb.Visibility; }
        }

        /// <summary>
        //進度值文字顏色
        /// </summary>
        public Brush FontColor
        {
            set { this.ProgressValue.Foreground = value; }
            get { return ProgressValue.Foreground; }
        }
        //進度值文字大小
        public double ProgressFontSize
        {
            set { this.ProgressValue.FontSize = value; }
            get { return ProgressValue.FontSize; }
        }

        /// <summary>
        //進度球的顏色
        /// </summary>
        public Brush ThumbColor
        {
            set { this.myThumb.Background = value; }
            get { return myThumb.Background; }
        }

        /// <summary>
        //進度球直徑setting
        /// </summary>
        public double ThumbWidth
        {
            set { myThumb.Width = value; }
            get { return myThumb.Width; }
        }

        /// <summary>
        //限制值
        /// </summary>
        public double RestrictValue
        {
            set
            {
                double distance = MaxValue - MinValue;
                // A zero range would divide by zero in the step below. In that case the cap resets
                // to 0 and the thumb margin is left unchanged.
                if (distance == 0)
                {
                    this.restrictValue = 0;
                    return;
                }
                // This gives pixels per value unit over the thumb's travel: bar width minus thumb
                // width minus a one-pixel inset, divided by the range. For example, a width of
                // 210, a thumb of 10 and a range of 0..100 give 199 / 100 = 1.99 px per unit.
                double step = (myProgress.RenderSize.Width - myThumb.ActualWidth - 1) / distance;
                double x = 0;

                if (value >= MaxValue)
                {
                    // At or above MaxValue the handle sits at the far end of its travel, past the
                    // same one-pixel inset, and the cap is clamped to MaxValue.
                    x = (MaxValue - MinValue) * step + 1;
                    restrictValue = MaxValue;
                }
                else if (value < MinValue)
                {
                    // Below the minimum, the cap becomes MinValue and the thumb rests at the
                    // one-pixel inset.
                    x = 1;
                    restrictValue = MinValue;
                }
                else
                {
                    // With the numbers above, a value of 50 gives x = 50 * 1.99 + 1 = 100.5.
                    x = (value - MinValue) * step + 1;
                    restrictValue = value;
                }
                // Only the left margin moves the thumb, so its position is an offset from the
                // bar's left edge.
                myThumb.Margin = new Thickness(x, 0, 0, 0);
            }
            get { return restrictValue; }
        }

        /// <summary>
        /// 滑鼠左鍵點下事件
        /// </summary>
        private void myScroll_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            CurrentScrollPosition = e.GetPosition(this);
            // A press on the value text starts a drag only when the pointer lies horizontally
            // within the thumb's span. A press on any other element wired to this handler starts a
            // drag at once.
            if (sender.Equals(ProgressValue))
            {
                if (CurrentScrollPosition.X < myThumb.Margin.Left || CurrentScrollPosition.X > (myThumb.Margin.Left + myThumb.Width))
                {
                    return;
                }
            }
            MovingObject = sender;
        }

        /// <summary>
        /// 滑鼠左鍵鬆開事件
        /// </summary>
        private void myScroll_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            CurrentScrollPosition = e.GetPosition(this);
            // Clearing MovingObject ends the drag, so later MouseMove events are ignored.
            MovingObject = null;
        }

        /// <summary>
        /// Keyboard input reaches these handlers but changes nothing.
        /// </summary>
        private void myScroll_KeyDown(object sender, KeyEventArgs e)
        {
        }

        private void myScroll_KeyUp(object sender, KeyEventArgs e)
        {
        }

        /// <summary>
        /// 滑鼠移動事件
        /// </summary>
        private void myScroll_MouseMove(object sender, MouseEventArgs e)
        {
            // Dragging requires both a held left button and a press that was accepted by the
            // MouseLeftButtonDown handler.
            if (e.LeftButton == MouseButtonState.Pressed && MovingObject != null)
            {
                Point cur = e.GetPosition(this);
                double offset_x = cur.X - CurrentScrollPosition.X;
                if (offset_x != 0)
                {

                    // This is the inverse of the setter's step: value units per pixel, which turns
                    // the pixel delta into a value delta. For example, 199 px of travel over a
                    // range of 100 gives about 0.5025 per pixel, so a 20 px move raises the cap by
                    // about 10.05.
                    double step = (MaxValue - MinValue) / (myProgress.ActualWidth - myThumb.ActualWidth - 1);
                    // The setter clamps the result to MinValue..MaxValue and moves the thumb.
                    // CurrentValue itself is not changed.
                    RestrictValue = restrictValue + (offset_x * step);
                }
                // Moving the reference point after every event makes each delta incremental rather
                // than measured from where the press began.
                CurrentScrollPosition = cur;
            }
        }

    }

}

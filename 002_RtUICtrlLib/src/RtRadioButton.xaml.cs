/*
 * Groups four child buttons, RB0 to RB3, into a single-choice set. rtRBSelection marks exactly one
 * child selected and the rest unselected, and the four click handlers go through that property, so
 * clicking one child deselects the others. rtRBQuantity shows the first one to four children and
 * hides the rest. The image properties copy one image to all four children, while EnableSelection
 * swaps the unfocused image and enabled state of a single child.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Windows.Media.Imaging;

namespace RtUICtrlLib
{
    /// <summary>
    /// RtRadioButton.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class RtRadioButton : UserControl
    {
        #region "Fields" 
        /// <summary>
        /// Both start at their undefined values, which the constructor replaces.
        /// </summary>
        private RBSelection     _rtRBSelection = RBSelection.UNDEFINDE;
        private RBQuantity      _rtRBQuantity = RBQuantity.UNDEFINE;
        private ImageSource     _ImageUnFocusSource;
        private ImageSource     _ImageFocusSource;
        private ImageSource     _ImageSelectSource;
        #endregion
        #region "Properties"
        /// <summary>
        /// Members 0 to 3 map to RB0 to RB3. RBSelectionChange treats UNDEFINDE as FIRST, and
        /// EnableSelection ignores it.
        /// </summary>
        public enum RBSelection
        {
            FIRST = 0,
            SECOND = 1,
            THIRD = 2,
            FOURTH = 3,
            UNDEFINDE = 4
        }

        /// <summary>
        /// Values are counts of visible children, 1 to 4; UNDEFINE shows one child, as ONE does.
        /// </summary>
        public enum RBQuantity
        {
            ONE = 1,
            TWO = 2,
            THREE = 3,
            FOUR = 4,
            UNDEFINE = 5
        }

        /// <summary>
        /// Every set reapplies the selection to all four children, even when the value is
        /// unchanged.
        /// </summary>
        public RBSelection rtRBSelection
        {
            get { return _rtRBSelection; }
            set { _rtRBSelection = value; RBSelectionChange(_rtRBSelection); }
        }

        /// <summary>
        /// Changes only visibility, so the current selection is kept even if its child becomes
        /// hidden.
        /// </summary>
        public RBQuantity rtRBQuantity
        {
            get { return _rtRBQuantity; }
            set { _rtRBQuantity = value; RBQuantityChange(_rtRBQuantity); }
        }

        /// <summary>
        /// Overwrites the unfocused image of all four children, including any disabled image set by
        /// EnableSelection. Setting it after disabling a child therefore replaces that child's
        /// disabled image.
        /// </summary>
        public ImageSource ImageUnFocusSource
        {
            get { return _ImageUnFocusSource; }
            set 
            { 
                _ImageUnFocusSource = value;
                RB0.ImageUnFocusSource = value;
                RB1.ImageUnFocusSource = value;
                RB2.ImageUnFocusSource = value;
                RB3.ImageUnFocusSource = value;
            }
        }

        /// <summary>
        /// Applied to all four children alike, with no per-child variant.
        /// </summary>
        public ImageSource ImageFocusSource
        {
            get { return _ImageFocusSource; }
            set 
            { 
                _ImageFocusSource = value;
                RB0.ImageFocusSource = value;
                RB1.ImageFocusSource = value;
                RB2.ImageFocusSource = value;
                RB3.ImageFocusSource = value;
            }
        }

        public ImageSource ImageSelectSource
        {
            get { return _ImageSelectSource; }
            set 
            { 
                _ImageSelectSource = value;
                RB0.ImageSelectSource = value;
                RB1.ImageSelectSource = value;
                RB2.ImageSelectSource = value;
                RB3.ImageSelectSource = value;
            }
        }
        #endregion

        #region "Initial process"
        /// <summary>
        /// Each branch sets all four flags, so exactly one child ends selected. UNDEFINDE, and any
        /// value outside the named members, falls back to the first child.
        /// </summary>
        private void RBSelectionChange(RBSelection _rbSelection)
        {
            switch (_rbSelection)
            {
                case RBSelection.FIRST:
                    RB0.IsSelected = true;
                    RB1.IsSelected = false;
                    RB2.IsSelected = false;
                    RB3.IsSelected = false;
                    break;
                case RBSelection.SECOND:
                    RB0.IsSelected = false;
                    RB1.IsSelected = true;
                    RB2.IsSelected = false;
                    RB3.IsSelected = false;
                    break;
                case RBSelection.THIRD:
                    RB0.IsSelected = false;
                    RB1.IsSelected = false;
                    RB2.IsSelected = true;
                    RB3.IsSelected = false;
                    break;
                case RBSelection.FOURTH:
                    RB0.IsSelected = false;
                    RB1.IsSelected = false;
                    RB2.IsSelected = false;
                    RB3.IsSelected = true;
                    break;
                default:
                    RB0.IsSelected = true;
                    RB1.IsSelected = false;
                    RB2.IsSelected = false;
                    RB3.IsSelected = false;
                    break;
            }
        }
        /// <summary>
        /// Hidden children keep their layout space, so the visible buttons do not shift when the
        /// count changes. For example, TWO shows RB0 and RB1.
        /// </summary>
        private void RBQuantityChange(RBQuantity _rtQuantity)
        {
            switch(_rtQuantity)
            {
                case RBQuantity.ONE:
                    RB0.Visibility = Visibility.Visible;
                    RB1.Visibility = Visibility.Hidden;
                    RB2.Visibility = Visibility.Hidden;
                    RB3.Visibility = Visibility.Hidden;
                    break;
                case RBQuantity.TWO:
                    RB0.Visibility = Visibility.Visible;
                    RB1.Visibility = Visibility.Visible;
                    RB2.Visibility = Visibility.Hidden;
                    RB3.Visibility = Visibility.Hidden;
                    break;
                case RBQuantity.THREE:
                    RB0.Visibility = Visibility.Visible;
                    RB1.Visibility = Visibility.Visible;
                    RB2.Visibility = Visibility.Visible;
                    RB3.Visibility = Visibility.Hidden;
                    break;
                case RBQuantity.FOUR:
                    RB0.Visibility = Visibility.Visible;
                    RB1.Visibility = Visibility.Visible;
                    RB2.Visibility = Visibility.Visible;
                    RB3.Visibility = Visibility.Visible;
                    break;
                default:
                    RB0.Visibility = Visibility.Visible;
                    RB1.Visibility = Visibility.Hidden;
                    RB2.Visibility = Visibility.Hidden;
                    RB3.Visibility = Visibility.Hidden;
                    break;
            }
        }
        #endregion

        #region "Interface"
        /// <summary>
        /// 특정 라디오 버튼의 사용 여부 설정
        /// </summary>
        /// <param name="_rbSelection">대상 라디오 버튼</param>
        /// <param name="_isEnable">사용 여부</param>
        public void EnableSelection(RBSelection _rbSelection, bool _isEnable)
        {
            // Enabling loads the normal unfocused image and disabling loads the disable image,
            // each from a relative URI, replacing whatever unfocused image the group property set.
            // UNDEFINDE does nothing.
            switch (_rbSelection)
            {
                case RBSelection.FIRST:
                    if (_isEnable)
                    {
                        RB0.ImageUnFocusSource = new BitmapImage(new Uri(@"image/radiobtn_none.png", UriKind.Relative));
                        RB0.IsEnabled = true;
                    }
                    else
                    {
                        RB0.ImageUnFocusSource = new BitmapImage(new Uri(@"image/radiobtn_disable.png", UriKind.Relative));
                        RB0.IsEnabled = false;
                    }
                    break;
                case RBSelection.SECOND:
                    if (_isEnable)
                    {
                        RB1.ImageUnFocusSource = new BitmapImage(new Uri(@"image/radiobtn_none.png", UriKind.Relative));
                        RB1.IsEnabled = true;
                    }
                    else
                    {
                        RB1.ImageUnFocusSource = new BitmapImage(new Uri(@"image/radiobtn_disable.png", UriKind.Relative));
                        RB1.IsEnabled = false;
                    }
                    break;
                case RBSelection.THIRD:
                    if (_isEnable)
                    {
                        RB2.ImageUnFocusSource = new BitmapImage(new Uri(@"image/radiobtn_none.png", UriKind.Relative));
                        RB2.IsEnabled = true;
                    }
                    else
                    {
                        RB2.ImageUnFocusSource = new BitmapImage(new Uri(@"image/radiobtn_disable.png", UriKind.Relative));
                        RB2.IsEnabled = false;
                    }
                    break;
                case RBSelection.FOURTH:
                    if (_isEnable)
                    {
                        RB3.ImageUnFocusSource = new BitmapImage(new Uri(@"image/radiobtn_none.png", UriKind.Relative));
                        RB3.IsEnabled = true;
                    }
                    else
                    {
                        RB3.ImageUnFocusSource = new BitmapImage(new Uri(@"image/radiobtn_disable.png", UriKind.Relative));
                        RB3.IsEnabled = false;
                    }
                    break;
                default:
                    break;
            }
        }
        #endregion

        /// <summary>
        /// InitializeComponent must run first because the setters below write to RB0 to RB3. The
        /// field initializers make both checks true here, so every instance starts with the first
        /// child selected and only that child visible. Values set from markup or code afterwards
        /// override these.
        /// </summary>
        public RtRadioButton()
        {
            InitializeComponent();
            if (_rtRBSelection == RBSelection.UNDEFINDE) rtRBSelection = RBSelection.FIRST;
            if (_rtRBQuantity == RBQuantity.UNDEFINE) rtRBQuantity = RBQuantity.ONE;
        }

        /// <summary>
        /// Clicking a child selects it through the property, which also clears the other three.
        /// </summary>
        private void RB0_Click(object sender, RoutedEventArgs e)
        {
            rtRBSelection = RBSelection.FIRST;
        }

        private void RB1_Click(object sender, RoutedEventArgs e)
        {
            rtRBSelection = RBSelection.SECOND;
        }

        private void RB2_Click(object sender, RoutedEventArgs e)
        {
            rtRBSelection = RBSelection.THIRD;
        }

        private void RB3_Click(object sender, RoutedEventArgs e)
        {
            rtRBSelection = RBSelection.FOURTH;
        }
    }
}

/*
 * Extends the image-and-text button with a selected state held in _isSelected. While the control
 * is unselected, the pointer handlers switch between the unfocused and focused image, text color
 * and font size. While it is selected, every handler does nothing, so the selected look stays
 * through hover and clicks. IsSelected applies one of two complete looks that set the cursor, the
 * image, the text color, a separate marker image and the inner element's background. No handler
 * here changes _isSelected, so code outside the control must set IsSelected.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Markup;

namespace RtUICtrlLib
{
    /// <summary>
    /// ImgSelectTxtBtnTypeA.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class ImgSelectTxtBtnTypeA : UserControl, INotifyPropertyChanged
    {
        #region "Dependency Property"
        /// <summary>
        /// The default is an empty string. The callback fires only on a real change; it then
        /// notifies listeners and copies the text into the text block.
        /// </summary>
        public static readonly DependencyProperty ImgSelectTxtBtnTypeATextProperty = DependencyProperty.Register("ImgSelectTxtBtnTypeAText",
                                                                                                                  typeof(string),
                                                                                                                  typeof(ImgSelectTxtBtnTypeA),
                                                                                                                  new PropertyMetadata(string.Empty, OnButtonTextPropertyChanged));
        #endregion

        #region "Notify Property Change"
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        private static void OnButtonTextPropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            (dependencyObject as ImgSelectTxtBtnTypeA).OnPropertyChanged("ImgSelectTxtBtnTypeAText");
            (dependencyObject as ImgSelectTxtBtnTypeA).OnButtonTextPropertyChanged(e);
        }

        private void OnButtonTextPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            buttonText.Text = ImgSelectTxtBtnTypeAText;
        }
        #endregion

        #region "Properties"
        public string ImgSelectTxtBtnTypeAText
        {
            get { return (string)GetValue(ImgSelectTxtBtnTypeATextProperty); }
            set { SetValue(ImgSelectTxtBtnTypeATextProperty, value); }
        }
        /// <summary>
        /// Stored because the hover and leave handlers reapply it.
        /// </summary>
        public HorizontalAlignment TextHorizontalAlignment
        {
            get { return _TextHorizontalAlignment; }
            set { _TextHorizontalAlignment = value; buttonText.HorizontalAlignment = value; }
        }

        public VerticalAlignment TextVerticalAlignment
        {
            get { return _TextVerticalAlignment; }
            set { _TextVerticalAlignment = value; buttonText.VerticalAlignment = value; }
        }

        /// <summary>
        /// Handlers go directly onto the inner element's Click, so their sender is that element.
        /// </summary>
        public event RoutedEventHandler Click
        {
            add { imgSelectTxtBtn.Click += value; }
            remove { imgSelectTxtBtn.Click -= value; }
        }

        /// <summary>
        /// Applied at once, and again whenever the unselected look is restored.
        /// </summary>
        public ImageSource ImageUnFocusSource
        {
            get { return _ImageUnFocusSource; }
            set { _ImageUnFocusSource = value; buttonImage.Source = value; }
        }

        public ImageSource ImageFocusSource
        {
            get { return _ImageFocusSource; }
            set { _ImageFocusSource = value; }
        }

        /// <summary>
        /// Shown at once in the marker image, whose visibility IsSelected toggles.
        /// </summary>
        public ImageSource ImageSelectSource
        {
            get { return _ImageSelectSource; }
            set { _ImageSelectSource = value; BtnSelectImage.Source = value; }
        }

        /// <summary>
        /// The constructor sets both sizes to the text's own font size, because the hover and leave
        /// handlers write them into FontSize even when they were never set.
        /// </summary>
        private int _TextFontSize = 1;
        public int TextFontSize
        {
            get { return _TextFontSize; }
            set { _TextFontSize = value; buttonText.FontSize = value; }
        }

        private int _TextFocusFontSize = 1;
        public int TextFocusFontSize
        {
            get { return _TextFocusFontSize; }
            set { _TextFocusFontSize = value; }
        }

        public FontWeight TextFontWeight
        {
            get { return _TextFontWeight; }
            set { _TextFontWeight = value; buttonText.FontWeight = value; }
        }

        public Thickness TextMargin
        {
            get { return _TextMargin; }
            set { _TextMargin = value; buttonText.Margin = value; }
        }

        /// <summary>
        /// Only stored; the hover and release handlers apply it while the control is unselected.
        /// </summary>
        public Brush TextFocusColor
        {
            get { return _TextFocusColor; }
            set { _TextFocusColor = value; }
        }

        public Brush TextUnFocusColor
        {
            get { return _TextUnFocusColor; }
            set { _TextUnFocusColor = value; buttonText.Foreground = value; }
        }

        private Brush _TextSelectedColor;
        /// <summary>
        /// Text color used only in the selected look; nothing else reads it.
        /// </summary>
        public Brush TextSelectedColor
        {
            get { return _TextSelectedColor;  }
            set { _TextSelectedColor = value; }
        }

        /// <summary>
        /// Both backgrounds default to white with alpha 0, which is fully transparent, so the
        /// element shows no background until these are set.
        /// </summary>
        private Brush _ImageUnFocusBkgrdColor = new SolidColorBrush(Color.FromArgb(0, 255, 255, 255));
        public Brush ImageUnFocusBkgrdColor
        {
            get { return _ImageUnFocusBkgrdColor;  }
            set { _ImageUnFocusBkgrdColor = value; }
        }

        private Brush _ImageFocusBkgrdColor = new SolidColorBrush(Color.FromArgb(0, 255, 255, 255));
        public Brush ImageFocusBkgrdColor
        {
            get { return _ImageFocusBkgrdColor;  }
            set { _ImageFocusBkgrdColor = value; }
        }
        #endregion

        #region "예전로직 기존 필드"
        HorizontalAlignment _TextHorizontalAlignment;
        VerticalAlignment   _TextVerticalAlignment;        
        ImageSource         _ImageUnFocusSource;
        ImageSource         _ImageFocusSource;
        ImageSource         _ImageSelectSource;        
        FontWeight          _TextFontWeight;
        Thickness           _TextMargin;
        Brush               _TextFocusColor;
        Brush               _TextUnFocusColor;
        /// <summary>
        /// Starts false, so the pointer handlers are active until IsSelected is set.
        /// </summary>
        private bool        _isSelected = false; 
        #endregion               

        /// <summary>
        /// InitializeComponent must run first because it creates buttonText. Both sizes are then
        /// seeded from the markup font size, truncated to int, so 13.5 becomes 13.
        /// </summary>
        public ImgSelectTxtBtnTypeA()
        {
            InitializeComponent();
            _TextFontSize = _TextFocusFontSize = (int)buttonText.FontSize;
        }
        

        #region "이벤트 처리 Interfaces"
        /// <summary>
        /// The hover look applies only while unselected, so a selected button keeps its selected
        /// colors under the pointer.
        /// </summary>
        private void ImgSelectTxtBtn_MouseEnter(object sender, MouseEventArgs e)
        {
            if (!_isSelected)
            {
                buttonImage.Source = _ImageFocusSource;
                buttonText.Foreground = _TextFocusColor;
                buttonText.FontSize = _TextFocusFontSize;
                buttonText.VerticalAlignment = _TextVerticalAlignment;
                buttonText.HorizontalAlignment = _TextHorizontalAlignment;
            }
        }

        /// <summary>
        /// Leaving restores the unfocused look but not the background. The background set on
        /// release stays until IsSelected is set to false.
        /// </summary>
        private void ImgSelectTxtBtn_MouseLeave(object sender, MouseEventArgs e)
        {
            if (!_isSelected)
            {
                buttonImage.Source = _ImageUnFocusSource;
                buttonText.Foreground = _TextUnFocusColor;
                buttonText.FontSize = _TextFontSize;
                buttonText.VerticalAlignment = _TextVerticalAlignment;
                buttonText.HorizontalAlignment = _TextHorizontalAlignment;
            }
        }

        /// <summary>
        /// A press shows the unfocused image as a pressed effect, again only while unselected.
        /// </summary>
        private void ImgSelectTxtBtn_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!_isSelected)
            {
                buttonImage.Source = _ImageUnFocusSource;    
            }            
        }

        /// <summary>
        /// Release restores the focused look and sets the focused background, which no pointer
        /// handler resets.
        /// </summary>
        private void ImgSelectTxtBtn_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (!_isSelected)
            {
                buttonImage.Source = _ImageFocusSource;
                buttonText.Foreground = _TextFocusColor;
                buttonText.FontSize = _TextFocusFontSize;
                imgSelectTxtBtn.Background = _ImageFocusBkgrdColor;
            }           
        }

        /// <summary>
        /// Setting the same value again reapplies the whole look, since no equality check guards
        /// it.
        /// </summary>
        public bool IsSelected
        {
            get { return _isSelected; }
            set 
            { 
                _isSelected = value;
                if (_isSelected == false)
                {
                    // Unselected look: hand cursor, unfocused image, color and font size, a marker
                    // hidden but still taking layout space, and the unfocused background.
                    this.Cursor = Cursors.Hand;
                    buttonImage.Source = _ImageUnFocusSource;
                    buttonText.Foreground = _TextUnFocusColor;
                    buttonText.FontSize = _TextFontSize;
                    BtnSelectImage.Visibility = Visibility.Hidden;
                    imgSelectTxtBtn.Background = _ImageUnFocusBkgrdColor;
                }
                else
                {
                    // Selected look: arrow cursor, focused image, selected text color, visible
                    // marker and focused background. Font size stays as it was, for example the
                    // focus size if selection follows a click that set it.
                    this.Cursor = Cursors.Arrow;
                    buttonImage.Source = _ImageFocusSource;
                    buttonText.Foreground = _TextSelectedColor;
                    BtnSelectImage.Visibility = Visibility.Visible;
                    imgSelectTxtBtn.Background = _ImageFocusBkgrdColor;
                }
            }
        }

        #endregion 
    }
}

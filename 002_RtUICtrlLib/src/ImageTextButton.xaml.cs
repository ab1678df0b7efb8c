/*
 * User control that pairs an image with a text block inside an inner clickable element and swaps
 * image, text color and font size between an unfocused and a focused look. Setters for the
 * unfocused values apply them to the children at once, while the focused values are only stored
 * until the pointer handlers use them. Pressing the left button shows the unfocused image and
 * releasing it shows the focused look again, which gives a pressed effect. ButtonText is a
 * dependency property and can be a binding target; the rest are plain properties.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace RtUICtrlLib
{
    /// <summary>
    /// ImageTextButton.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class ImageTextButton : UserControl, INotifyPropertyChanged
    {
        public ImageTextButton()
        {
            InitializeComponent();
        }

        #region "Notify Property Change"
        /// <summary>
        /// Raised only for ButtonText; the plain properties below do not notify.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #region "Dependency Property"
        /// <summary>
        /// The default is an empty string, and WPF does not run the change callback for the
        /// default, so the text block keeps its markup text until ButtonText is set to a different
        /// value.
        /// </summary>
        public static readonly DependencyProperty ButtonTextProperty = DependencyProperty.Register("ButtonText",
                                                                                                    typeof(string),
                                                                                                    typeof(ImageTextButton),
                                                                                                    new PropertyMetadata(string.Empty, OnButtonTextPropertyChanged));
        /// <summary>
        /// The static callback that the registration requires forwards to the instance. It first
        /// notifies listeners and then copies the new text into the text block.
        /// </summary>
        private static void OnButtonTextPropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            (dependencyObject as ImageTextButton).OnPropertyChanged("ButtonText");
            (dependencyObject as ImageTextButton).OnButtonTextPropertyChanged(e);
        }

        private void OnButtonTextPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            buttonText.Text = ButtonText;
        }
        #endregion
        #endregion

        #region "Properties"
        public string ButtonText
        {
            get { return (string)GetValue(ButtonTextProperty); }
            set { SetValue(ButtonTextProperty, value); }
        }

        /// <summary>
        /// Kept in a field as well as applied, because the enter and leave handlers reapply it to
        /// the text block.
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
        /// Handlers are attached straight to the inner element's Click event, so the sender they
        /// receive is that inner element, not this control.
        /// </summary>
        public event RoutedEventHandler Click
        {
            add { imageTextButton.Click += value; }
            remove { imageTextButton.Click -= value; }
        }
        #endregion

        #region "예전 로직 임시 보류"
        HorizontalAlignment _TextHorizontalAlignment;
        VerticalAlignment _TextVerticalAlignment;
        /// <summary>
        /// Hover look: focused image, focused color and focused font size, with alignment reapplied
        /// from the stored fields.
        /// </summary>
        private void ImageTextButton_MouseEnter(object sender, MouseEventArgs e)
        {
            buttonImage.Source = _ImageFocusSource;
            buttonText.Foreground = _TextFocusColor;
            buttonText.FontSize = _TextFocusFontSize;
            buttonText.VerticalAlignment = _TextVerticalAlignment;
            buttonText.HorizontalAlignment = _TextHorizontalAlignment;
        }

        /// <summary>
        /// Restores the unfocused image, the unfocused color and TextFontSize.
        /// </summary>
        private void ImageTextButton_MouseLeave(object sender, MouseEventArgs e)
        {
            buttonImage.Source = _ImageUnFocusSource;
            buttonText.Foreground = _TextUnFocusColor;
            buttonText.FontSize = _TextFontSize;
            buttonText.VerticalAlignment = _TextVerticalAlignment;
            buttonText.HorizontalAlignment = _TextHorizontalAlignment;
        }

        /// <summary>
        /// A press changes only the image back to unfocused; color and size keep their hover
        /// values.
        /// </summary>
        private void imageTextButton_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            buttonImage.Source = _ImageUnFocusSource;
        }

        /// <summary>
        /// On release, restores the focused image, color and size that the press partly undid.
        /// </summary>
        private void imageTextButton_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            buttonImage.Source = _ImageFocusSource;
            buttonText.Foreground = _TextFocusColor;
            buttonText.FontSize = _TextFocusFontSize;
        }

        ImageSource _ImageUnFocusSource = null;
        /// <summary>
        /// Shown at once, and again on each mouse leave and each button press.
        /// </summary>
        public ImageSource ImageUnFocusSource
        {
            get { return _ImageUnFocusSource; }
            set { _ImageUnFocusSource = value; buttonImage.Source = value; }
        }

        ImageSource _ImageFocusSource = null;
        /// <summary>
        /// Only stored; it first appears on hover or on button release.
        /// </summary>
        public ImageSource ImageFocusSource
        {
            get { return _ImageFocusSource; }
            set { _ImageFocusSource = value; }
        }

        int _TextFontSize = 0;
        /// <summary>
        /// Applied now and used again on mouse leave. Because it is an int, fractional sizes cannot
        /// be set.
        /// </summary>
        public int TextFontSize
        {
            get { return _TextFontSize; }
            set { _TextFontSize = value; buttonText.FontSize = value; }
        }

        int _TextFocusFontSize = 0;
        public int TextFocusFontSize
        {
            get { return _TextFocusFontSize; }
            set { _TextFocusFontSize = value; }
        }

        FontWeight _TextFontWeight;
        public FontWeight TextFontWeight
        {
            get { return _TextFontWeight; }
            set { _TextFontWeight = value; buttonText.FontWeight = value; }
        }

        Thickness _TextMargin;
        public Thickness TextMargin
        {
            get { return _TextMargin; }
            set { _TextMargin = value; buttonText.Margin = value; }
        }

        Brush _TextFocusColor = null;
        public Brush TextFocusColor
        {
            get { return _TextFocusColor; }
            set { _TextFocusColor = value; }
        }

        Brush _TextUnFocusColor = null;
        /// <summary>
        /// Applied now and restored on each mouse leave.
        /// </summary>
        public Brush TextUnFocusColor
        {
            get { return _TextUnFocusColor; }
            set { _TextUnFocusColor = value; buttonText.Foreground = value; }
        }
        #endregion
    }
}

/*
 * A check box whose pictures come from the caller: four state images, one for each pairing of
 * checked or unchecked with pointer over or away, plus an icon and a text passed straight through
 * to child elements. ShowStateImage sets stateImage to the one image matching IsChecked and
 * IsMouseOver. It runs each time any of the four image properties is set and from the
 * ImageCheckBox_StateChanged handler, so the images can be assigned in any order. RecBackground
 * and RecOpacity pass through to the background rectangle.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace RtUICtrlLib
{
    /// <summary>
    /// A check box with a program icon and a text. The state image follows IsChecked and whether
    /// the pointer is over the box.
    /// </summary>
    public partial class ImageCheckBox : CheckBox
    {
        /// <summary>
        /// Only ShowStateImage reads these fields; if one is left null, the state image is blank in
        /// that state.
        /// </summary>
        private ImageSource _ImageUnCheckUnFocusSource;
        private ImageSource _ImageCheckUnFocusSource;
        private ImageSource _ImageUnCheckFocusSource;
        private ImageSource _ImageCheckFocusSource;

        public ImageCheckBox()
        {
            InitializeComponent();
        }

        public string CheckBoxText
        {
            get { return checkBoxText.Text; }
            set { checkBoxText.Text = value; }
        }

        public ImageSource ImageIconSource
        {
            get { return iconImage.Source; }
            set { iconImage.Source = value; }
        }

        /// <summary>
        /// The file that the icon belongs to.
        /// </summary>
        public string ImageIconPath { get; set; }

        /// <summary>
        /// This sets the text's one Foreground for every state. ShowStateImage swaps only the state
        /// image, never this brush.
        /// </summary>
        public Brush TextUnFocusColor
        {
            get { return checkBoxText.Foreground; }
            set { checkBoxText.Foreground = value; }
        }

        public Brush RecBackground
        {
            get { return recBackground.Fill; }
            set { recBackground.Fill = value; }
        }

        public double RecOpacity
        {
            get { return recBackground.Opacity; }
            set { recBackground.Opacity = value; }
        }

        public ImageSource ImageUnCheckUnFocusSource
        {
            get { return _ImageUnCheckUnFocusSource; }
            set { _ImageUnCheckUnFocusSource = value; ShowStateImage(); }
        }

        public ImageSource ImageCheckUnFocusSource
        {
            get { return _ImageCheckUnFocusSource; }
            set { _ImageCheckUnFocusSource = value; ShowStateImage(); }
        }

        public ImageSource ImageUnCheckFocusSource
        {
            get { return _ImageUnCheckFocusSource; }
            set { _ImageUnCheckFocusSource = value; ShowStateImage(); }
        }

        public ImageSource ImageCheckFocusSource
        {
            get { return _ImageCheckFocusSource; }
            set { _ImageCheckFocusSource = value; ShowStateImage(); }
        }

        private void ImageCheckBox_StateChanged(object sender, RoutedEventArgs e)
        {
            ShowStateImage();
        }

        private void ShowStateImage()
        {
            // IsChecked is a nullable bool, so the indeterminate state (null) shows the unchecked
            // images.
            bool isChecked = IsChecked == true;
            // The "Focus" images follow the pointer being over the box, not keyboard focus.
            if (IsMouseOver)
                stateImage.Source = isChecked ? _ImageCheckFocusSource : _ImageUnCheckFocusSource;
            else
                stateImage.Source = isChecked ? _ImageCheckUnFocusSource : _ImageUnCheckUnFocusSource;
        }
    }
}

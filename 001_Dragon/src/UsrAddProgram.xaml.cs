/*
 * Represents one program entry and holds its display name, file name and full path.
 * AddProgram2Stackpanel builds the entry's visuals: a check image, the program's icon and its
 * wrapped name. It adds them to the grUsrAddProgram grid from the XAML and returns that grid.
 * GetIcon converts the file's associated icon into a WPF image source, or returns null when the
 * file is missing. The constructor fills the fields before InitializeComponent.
 */
using System;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using Image = System.Windows.Controls.Image;

namespace Dragon
{
    /// <summary>
    /// UsrAddProgram.xaml 的交互逻辑
    /// </summary>
    public partial class UsrAddProgram : UserControl, System.ComponentModel.INotifyPropertyChanged
    {
        public StackPanel InitAddProgram(string strDisplayName, string strFileLocation)
        {

            StackPanel _stackpanel = new StackPanel();
            return _stackpanel;
        }
        /// <summary>
        /// This one Image element belongs to the instance and is added to the grid by
        /// AddProgram2Stackpanel. Call that method at most once per instance, because WPF throws
        /// when an element that already has a parent is added again.
        /// </summary>
        public Image imgChkBox = new Image();
        /// <summary>
        /// 构造函数,显示文本框内容,文件路径: 用于快速添加
        /// </summary>
        public UsrAddProgram(string strDisplayName, string strFilePath)
        {
            this._DisplayName = strDisplayName;
            this._FileLocation = strFilePath;
            // GetFileName keeps the part after the last directory separator, so C:\Apps\tool.exe
            // gives tool.exe.
            this._FileName = System.IO.Path.GetFileName(strFilePath);

            this.InitializeComponent();
        }

        public Grid AddProgram2Stackpanel(string strDisplayName, string strFilePath)
        {
            // A 40 by 40 icon, 8 units from the left edge, which puts its right edge at 48.
            Image _img = new Image();
            _img.Width = 40;
            _img.Height = 40;
            _img.Margin = new Thickness(8, 0, 0, 0);
            _img.HorizontalAlignment = HorizontalAlignment.Left;
            // A null source from GetIcon for a missing file leaves the icon area blank.
            _img.Source = GetIcon(strFilePath);

            imgChkBox.Source = new BitmapImage(new System.Uri(@"image/add-check_selected.png", UriKind.Relative));
            // The check image is 200 by 55, the same size as the text grid, so it covers the whole
            // entry.
            imgChkBox.Width = 200;
            imgChkBox.Height = 55;
            imgChkBox.VerticalAlignment = VerticalAlignment.Bottom;
            imgChkBox.HorizontalAlignment = HorizontalAlignment.Left;

            TextBlock tx = new TextBlock();
            tx.TextWrapping = TextWrapping.Wrap;
            tx.Text = strDisplayName;
            tx.Width = 140;
            // A left margin of 50 starts the text just past the icon's right edge at 48.
            tx.Margin = new Thickness(50, 5, 0, 0);
            tx.Background = System.Windows.Media.Brushes.Transparent;
            tx.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.White);

            Grid _gr = new Grid();
            _gr.Width = 200;
            _gr.Height = 55;
            _gr.Background = System.Windows.Media.Brushes.Transparent;
            _gr.Children.Add(tx);

            // Grid draws later children on top, so the check image sits beneath the icon and the
            // text.
            grUsrAddProgram.Children.Add(imgChkBox);
            grUsrAddProgram.Children.Add(_img);
            grUsrAddProgram.Children.Add(_gr);
            // Returns the control's own XAML grid, not a new one.
            return grUsrAddProgram;
        }

        /// <summary>
        /// 从文件属性中获取程序图标信息
        /// 示例: addYouKu.Source=Program.GetIcon(@"C:\Program Files\YYFileCenter\LeiXunFileCenter.exe")
        /// </summary>
        /// <param name="fileName">文件路径</param>
        /// <returns>ImageSource</returns>
        public static System.Windows.Media.ImageSource GetIcon(string fileName)
        {
            // This takes the file's own icon or the icon of its associated program. A file that
            // no longer exists, such as one saved in UsrClick.dat and later deleted, gives null.
            if (!System.IO.File.Exists(fileName))
                return null;
            // Converts the GDI icon handle to a WPF ImageSource at the icon's own size, then
            // releases the icon.
            using (Icon fileIcon = Icon.ExtractAssociatedIcon(fileName))
                return Imaging.CreateBitmapSourceFromHIcon(fileIcon.Handle, new Int32Rect(0, 0, fileIcon.Width, fileIcon.Height), BitmapSizeOptions.FromEmptyOptions()); //转换为WPF可显示的ImageSource
        }

        #region INotifyPropertyChanged成员
        /// <summary>
        /// Plain public fields set by the constructor; assigning them raises no PropertyChanged.
        /// </summary>
        public string _DisplayName;
        public string _FileName;
        public string _FileLocation;
        public bool IsSelected;
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged with the given name when a handler is attached, and does nothing
        /// when none is.
        /// </summary>
        protected void OnPropertyChanged(string prop)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(prop));
            }
        }
        #endregion
    }
}

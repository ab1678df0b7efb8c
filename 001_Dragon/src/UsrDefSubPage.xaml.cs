/*
 * Shows the user-defined programs passed in, in columns of up to seven entries. Each entry is a
 * label with the icon of the program's file and the program's name. The columns are StackPanels
 * added to grUsrDefProgram inside the scroll viewer, and the list itself is only kept in a field.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Interop;

namespace Dragon
{
    /// <summary>
    /// UsrDefSubPage.xaml 的互動邏輯
    /// </summary>
    public partial class UsrDefSubPage : UserControl
    {        
        List<UsrDefList> usrDefProcessList;

        public UsrDefSubPage(List<UsrDefList> _usrDefProcessList)
        {
            InitializeComponent();
            usrDefProcessList = _usrDefProcessList;
            ListUsrDefApplication(usrDefProcessList);
        }        
        /// <summary>
        /// A new column starts before items 7, 14 and so on; for example, at index 7 the column
        /// holding items 0–6 is added. The last column is always added, so an empty list gives one
        /// empty column.
        /// </summary>
        private void ListUsrDefApplication(List<UsrDefList> usrDefProcessList)
        {
            StackPanel stackPanel = new StackPanel();
           
            InitUsrDefPoolStkpnl(ref stackPanel);
            int Index = 0;

            foreach (UsrDefList usrDefProcess in usrDefProcessList)
            {
                if (Index != 0 && Index % 7 == 0)
                {                   
                    grUsrDefProgram.Children.Add(stackPanel);
                    stackPanel = new StackPanel();
                    InitUsrDefPoolStkpnl(ref stackPanel);
                    stackPanel.Children.Add(AddProcess2Label(usrDefProcess.ProcessName, usrDefProcess.Location));
                }
                else
                {
                    stackPanel.Children.Add(AddProcess2Label(usrDefProcess.ProcessName, usrDefProcess.Location));
                }
                Index++;
            }
            grUsrDefProgram.Children.Add(stackPanel);
        }        
        /// <summary>
        /// With a height of 480, seven labels of 55 plus a 5-pixel top margin (420 in total) fit in
        /// one column.
        /// </summary>
        private void InitUsrDefPoolStkpnl(ref StackPanel stkpnl)
        {
            stkpnl.Height = 480;
            stkpnl.Width = 270;
            stkpnl.Margin = new System.Windows.Thickness(5, -9, 0, 0);
            stkpnl.Background = System.Windows.Media.Brushes.Transparent;
            stkpnl.Orientation = Orientation.Vertical;
            stkpnl.HorizontalAlignment = HorizontalAlignment.Left;
        }
        /// <summary>
        /// Each label holds a horizontal panel with a 50×40 icon and a name that wraps within 200
        /// pixels.
        /// </summary>
        private Label AddProcess2Label(string strProcessName, string strProcessLocation)
        {              
            Label label = new Label
            {
                Margin = new Thickness(0, 5, 0, 0),
                Background = System.Windows.Media.Brushes.Black,
                Foreground = System.Windows.Media.Brushes.White,
                Height = 55,
                Width = 270,
                HorizontalAlignment=HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Center
            };
            

            StackPanel sp = new StackPanel();            
            sp.Background = Brushes.Black;
            sp.Orientation = Orientation.Horizontal;
            sp.Width = 270;
            sp.VerticalAlignment = VerticalAlignment.Center;
            Image img = new Image();
            img.Width = 50;
            img.Height = 40;
            img.Source = GetIcon(strProcessLocation);
            TextBlock tb = new TextBlock();
            tb.Width = 200;
            tb.Text = strProcessName;
            tb.FontSize = 16;
            tb.TextWrapping = TextWrapping.Wrap;
            tb.VerticalAlignment = VerticalAlignment.Center;            
            sp.Children.Add(img);
            sp.Children.Add(tb);
            label.Content = sp;
            
            return label;
        }
        /// <summary>
        /// Works like UsrDefPage.GetIcon: the associated icon of an existing file, released once
        /// copied, or null for a location that no longer exists.
        /// </summary>
        private ImageSource GetIcon(string fileName)
        {
            if (!System.IO.File.Exists(fileName))
                return null;
            System.Drawing.Icon icon = System.Drawing.Icon.ExtractAssociatedIcon(fileName);
            System.Windows.Media.ImageSource imgsrc = System.Windows.Interop.
           Imaging.CreateBitmapSourceFromHIcon(
           icon.Handle,

           new System.Windows.Int32Rect(0, 0, icon.Width, icon.Height),

           System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
            icon.Dispose();
            return imgsrc;
        }

        /// <summary>
        /// Clearing Content removes this control's whole visual tree, leaving it blank.
        /// </summary>
        private void bnTmp_Click(object sender, RoutedEventArgs e)
        {
            this.Content = null;            
        }

        
    }
}

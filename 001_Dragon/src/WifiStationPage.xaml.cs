/*
 * Loads the markup for a page with a station switch button and a status list view; the code only
 * initializes those components.
 */
using System.Windows;
using System.Windows.Controls;

namespace Dragon
{
    /// <summary>
    /// WifiStationPage.xaml 的互動邏輯
    /// </summary>
    public partial class WifiStationPage : UserControl
    {

        public WifiStationPage()
        {
            InitializeComponent();
        }

        private void bnEnableWFStation_Click(object sender, RoutedEventArgs e)
        {

        }
    }
}

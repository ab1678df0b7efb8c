/*
 * The first traffic tab: the upload and download rates that the native library reports, drawn
 * as two lines of a LineChart and sampled once a second while the page is shown.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

namespace Dragon
{
    public partial class BwUsagePage : UserControl
    {
        private const string UPLOAD = "Upload";
        private const string DOWNLOAD = "Download";
        private readonly DispatcherTimer timer = new DispatcherTimer();

        public BwUsagePage()
        {
            InitializeComponent();
            lineChart.addNewLine(UPLOAD, 2, Brushes.OrangeRed);
            lineChart.addNewLine(DOWNLOAD, 2, Brushes.SeaGreen);

            timer.Interval = TimeSpan.FromSeconds(1);
            timer.Tick += Timer_Tick;
            timer.Start();
        }

        /// <summary>
        /// The rates come in KB/s; the chart's maximum grows to the largest rate seen.
        /// </summary>
        private void Timer_Tick(object sender, EventArgs e)
        {
            int nUp = 0, nDn = 0;
            InfoPage.API_GetTrafficUsage(ref nUp, ref nDn);
            lineChart.maxValue = Math.Max(lineChart.maxValue, Math.Max(nUp, nDn));
            lineChart.addNewValue(UPLOAD, nUp);
            lineChart.addNewValue(DOWNLOAD, nDn);
            txtUpload.Text = Properties.Resources.strLocUPLOAD + " " + nUp + " KB/s";
            txtDownload.Text = Properties.Resources.strLocDOWNLOAD + " " + nDn + " KB/s";
        }

        private void BwUsagePage_Unloaded(object sender, RoutedEventArgs e)
        {
            timer.Stop();
        }
    }
}

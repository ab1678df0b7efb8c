/*
 * The alarm tab: pings Constants.PingServer with Constants.PingData and lists every round trip
 * longer than Constants.unPingThreshold and every lost packet, or the ErrMsg text of Constants
 * when the test finds nothing or loses every packet.
 */
using System;
using System.Net.NetworkInformation;
using System.Text;
using System.Windows;
using System.Windows.Controls;

namespace Dragon
{
    public partial class AdvAlarmPage : UserControl
    {
        /// <summary>
        /// Ten pings per click; the "all lost" message at the end is chosen only when lost equals
        /// this count, so both stay tied to the same constant.
        /// </summary>
        private const int PINGCOUNT = 10;
        /// <summary>
        /// Timeout in milliseconds passed to each SendPingAsync call.
        /// </summary>
        private const int PINGTIMEOUT = 1000;
        SystemInfo systemInfo;

        public AdvAlarmPage(SystemInfo _systemInfo)
        {
            InitializeComponent();
            systemInfo = _systemInfo;
            txtCaption.Text = Properties.Resources.AdvAlarmPageCapiton;
            txtDesc.Text = Properties.Resources.AdvAlarmPageDesc;
            txtThresDesc.Text = Properties.Resources.AdvAlarmPageThresDesc;
            txtPingServer.Text = Properties.Resources.AdvAlarmPingServer + ": " + Constants.PingServer;
            txtThreshold.Text = Properties.Resources.AdvAlarmThreshold + ": " + Constants.unPingThreshold;
            bnStart.Content = Properties.Resources.AdvAlarm;
        }

        /// <summary>
        /// The loop awaits each ping in turn on the UI thread, so the window stays responsive. The
        /// button stays disabled for the whole run, so a second click cannot start another loop
        /// writing to the same list.
        /// </summary>
        private async void bnStart_Click(object sender, RoutedEventArgs e)
        {
            bnStart.IsEnabled = false;
            lbResult.Items.Clear();
            byte[] buffer = Encoding.ASCII.GetBytes(Constants.PingData);
            int lost = 0;
            using (Ping ping = new Ping())
            {
                for (int i = 1; i <= PINGCOUNT; i++)
                {
                    PingReply reply = null;
                    try
                    {
                        // A PingException leaves reply null, and the check below then counts that
                        // ping as lost and lists it as "Error".
                        reply = await ping.SendPingAsync(Constants.PingServer, PINGTIMEOUT, buffer);
                    }
                    catch (PingException)
                    {
                    }

                    // A null reply or any status other than Success counts as a lost packet.
                    if (reply == null || reply.Status != IPStatus.Success)
                    {
                        lost++;
                        lbResult.Items.Add(DateTime.Now.ToString("HH:mm:ss") + "  #" + i + "  " + (reply == null ? "Error" : reply.Status.ToString()));
                    }
                    else if (reply.RoundtripTime > Constants.unPingThreshold)
                    {
                        // A successful reply is listed only when it is slower than the threshold.
                        // For example, with a threshold of 100, a 120 ms reply is listed and an 80
                        // ms reply adds nothing.
                        lbResult.Items.Add(DateTime.Now.ToString("HH:mm:ss") + "  #" + i + "  " + reply.RoundtripTime + " ms");
                    }
                }
            }

            // With ten losses the list already holds ten lines, so the loss count is tested first.
            // An empty list means every reply was on time.
            if (lost == PINGCOUNT)
                lbResult.Items.Add(Constants.ErrMsg_DropAllPacket);
            else if (lbResult.Items.Count == 0)
                lbResult.Items.Add(Constants.ErrMsg_NoPingLost);
            bnStart.IsEnabled = true;
        }
    }
}

/*
 * Shows a row of five tab buttons above a page-transition control, and swaps the page below with a
 * slide-and-fade whenever a tab is picked. UserSelectTAB keeps exactly one button selected. Most
 * click handlers first check their own button's IsSelected, so clicking the active tab does
 * nothing; otherwise they mark the tab, build the page and pass it to ShowPage. The alarm page is
 * created once and kept in a field, so going back to it reuses the same instance, while the other
 * pages are built new on each visit. The SystemInfo given to the constructor is passed on to the
 * system information and alarm pages.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Management;
using System.IO.Compression;
using System.Windows.Media.Animation;

namespace Dragon
{
	/// <summary>
	/// InfoPage.xaml 的交互逻辑
	/// </summary>
	public partial class InfoPage : UserControl
	{
		[System.Runtime.InteropServices.DllImport("user32.dll")]
		public static extern void mouse_event(uint dwFlags, int dx, int dy, uint dwData, int dwExtraInfo);

		private const int KILOBYTE = 1024;
		private const int MEGABYTE = 1048576;
		private const int BYTE2BIT = 8;
		RtUICtrlLib.PageTransition _PrevPageTransitionCtrl;
		SystemInfo systemInfo;

		[System.Runtime.InteropServices.DllImport("RtBWCtrlMid.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
		public static extern void API_GetTrafficUsage(ref int ppnUP, ref int ppnDN);

		/// <summary>
		/// The numbers only serve as switch labels in UserSelectTAB; ERR_TYPE matches no case and
		/// falls to the default branch.
		/// </summary>
		private enum UITAB
		{
			SYSTEMINFO = 1,
			MONITORING = 2,
			ABOUT = 3,
			WIFISTATION = 4,
			ADVALARM = 5,
			ERR_TYPE = 0xFF
		};

		AdvAlarmPage advAlarmPage;

		/// <summary>
		/// Sets one button's IsSelected to true and the other four to false, so the click guards
		/// below can tell which tab is showing. Any value without its own case, such as ERR_TYPE,
		/// selects the system information tab.
		/// </summary>
		private void UserSelectTAB(UITAB _uiTab)
		{
			switch (_uiTab)
			{
				case UITAB.SYSTEMINFO:
					bnSysInfo.IsSelected = true;
					bnTraffic.IsSelected = false;
					bnAbout.IsSelected = false;
					bnWifiStation.IsSelected = false;
                    bnAdvAlarm.IsSelected = false;
					break;
				case UITAB.MONITORING:
					bnSysInfo.IsSelected = false;
					bnTraffic.IsSelected = true;
					bnAbout.IsSelected = false;
					bnWifiStation.IsSelected = false;
                    bnAdvAlarm.IsSelected = false;
					break;
				case UITAB.ABOUT:
					bnSysInfo.IsSelected = false;
					bnTraffic.IsSelected = false;
					bnAbout.IsSelected = true;
					bnWifiStation.IsSelected = false;
                    bnAdvAlarm.IsSelected = false;
					break;
				case UITAB.WIFISTATION:
					bnSysInfo.IsSelected = false;
					bnTraffic.IsSelected = false;
					bnAbout.IsSelected = false;
					bnWifiStation.IsSelected = true;
                    bnAdvAlarm.IsSelected = false;
					break;
                case UITAB.ADVALARM:
                    bnSysInfo.IsSelected = false;
                    bnTraffic.IsSelected = false;
                    bnAbout.IsSelected = false;
                    bnWifiStation.IsSelected = false;
                    bnAdvAlarm.IsSelected = true;
                    break;
				default:
					bnSysInfo.IsSelected = true;
					bnTraffic.IsSelected = false;
					bnAbout.IsSelected = false;
					bnWifiStation.IsSelected = false;
                    bnAdvAlarm.IsSelected = false;
					break;
			}
		}

		public InfoPage(SystemInfo _systemInfo)
		{
			this.InitializeComponent();

			// Stored before any page is built, because AdvAlarmPage here and SysInfoPage later
			// both take it in their constructors.
			systemInfo = _systemInfo;

			//页面切换效果
			pageTransitionCtrl.TransitionType = RtUICtrlLib.PageTransitionType.SlideAndFade;

			// The alarms tab is marked before its page is shown, so that a first click on that tab
			// is ignored by its guard. The field is still null at this point, so the null check
			// always creates the page here.
			UserSelectTAB(UITAB.ADVALARM);
			//界面实例化
			if (null == advAlarmPage)
			{
				advAlarmPage = new AdvAlarmPage(systemInfo);
			}
			//加载用户控件
			pageTransitionCtrl.ShowPage(advAlarmPage);
		}

		private void bnBack_Click(object sender, RoutedEventArgs e)
		{
			_PrevPageTransitionCtrl.UnloadPage();
		}

		private void bnSysInfo_Click(object sender, RoutedEventArgs e)
		{
			// Skips the click when this tab is already showing. Otherwise a new SysInfoPage is
			// built on each visit, so it starts from a fresh state.
			if (false == bnSysInfo.IsSelected)
			{
				UserSelectTAB(UITAB.SYSTEMINFO);
				//界面实例化
				SysInfoPage sysInfoPage = new SysInfoPage(systemInfo);
				//加载用户控件
				pageTransitionCtrl.ShowPage(sysInfoPage);
			}
		}

		private void bnTraffic_Click(object sender, RoutedEventArgs e)
		{
			// Same guard as the other tabs; the traffic page takes no arguments and is rebuilt on
			// every visit.
			if (false == bnTraffic.IsSelected)
			{
				UserSelectTAB(UITAB.MONITORING);
				//界面实例化
				TrafficUsagePage trafficUsagePage = new TrafficUsagePage();
				//加载用户控件
				pageTransitionCtrl.ShowPage(trafficUsagePage);
			}
		}

        private void bnAbout_Click(object sender, RoutedEventArgs e)
        {
			if (false == bnAbout.IsSelected)
			{
				UserSelectTAB(UITAB.ABOUT);
				//界面实例化
                AboutPage aboutPage = new AboutPage();
				//加载用户控件
                pageTransitionCtrl.ShowPage(aboutPage);
			}
        }

		#region DegreeToRadian
		/// <summary>
		/// 将角度转换为弧度
		/// </summary>
		/// <param name="angle">角度</param>
		/// <returns>弧度</returns>
		private double DegreeToRadian(double angle)
		{
			// For example, 90 degrees gives π × 90 / 180 = π/2 ≈ 1.5708 radians.
			return Math.PI * angle / 180.0;
		}
		#endregion DegreeToRadian

        private void bnWifiStation_Click(object sender, RoutedEventArgs e)
        {
            // This handler has no IsSelected check, so clicking the Wi-Fi tab while it is showing
            // builds another WifiStationPage and runs the transition again.
            UserSelectTAB(UITAB.WIFISTATION);
            //界面实例化
            WifiStationPage wifiStationPage = new WifiStationPage();
            //加载用户控件
            pageTransitionCtrl.ShowPage(wifiStationPage);
        }

        private void bnAdvAlarm_Click(object sender, RoutedEventArgs e)
        {
			// Reuses the cached advAlarmPage, so whatever state that page holds survives switching
			// to other tabs and back.
			if (false == bnAdvAlarm.IsSelected)
			{
				UserSelectTAB(UITAB.ADVALARM);
                //界面实例化
                if (null == advAlarmPage)
                {
                    advAlarmPage = new AdvAlarmPage(systemInfo);
                }
                //加载用户控件
                pageTransitionCtrl.ShowPage(advAlarmPage);
            }
        }

	}
}

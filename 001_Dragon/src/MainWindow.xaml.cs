/*
 * Hosts the main window. At construction it refuses to start a second copy, switches to a working
 * directory read from the registry, initialises the native bandwidth library, builds a tray icon
 * and shows the main page. Three tab buttons swap pages inside pageTransitionControl: the info and
 * setting pages are built once and reused, while the main page is rebuilt on every return to it. A
 * close request normally becomes a minimize, and a minimize hides the window unless the minimize
 * button asked to stay on the taskbar. Only the tray Exit item, the Escape key, one special
 * message and the duplicate-instance path set blClose. Exit and Escape first save rules and
 * process data through the native library, listNetworkProcess and systemInfo.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.IO;
using System.Drawing;
using System.Diagnostics;
using System.Management;
using System.ComponentModel;
using System.Windows.Media.Animation;


using Dragon;

using Color = System.Windows.Media.Color;
using RtUICtrlLib;
using Microsoft.Win32;
using System.IO.Compression;

namespace Dragon
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Stores the native initialisation result. InitEnvironment itself returns true whatever
        /// this holds.
        /// </summary>
        private bool bInitRuntimeEnv;

        [DllImport("msvcrt.dll")]
        public static extern int puts(string str);

        [DllImport("msvcrt.dll")]
        public static extern int _flushall();

        [DllImport("user32.dll", EntryPoint = "GetWindowText")]
        private static extern int GetWindowText(int hWnd, StringBuilder text, int count);
        
        private System.Windows.Forms.NotifyIcon notifyIcon;
        private System.Windows.Forms.ContextMenu contextMenu;
        private System.Windows.Forms.MenuItem menuItemExit;
        private System.Windows.Forms.MenuItem menuItemShow;
        private System.ComponentModel.IContainer components;  // 宣告一個元件容器



        /// <summary>
        /// Gate read by MainWindow_Closing: false turns any close into a minimize, and true lets
        /// the close go through.
        /// </summary>
        private bool blClose = false;
        /// <summary>
        /// Read by OnStateChanged: while this is false, minimizing also hides the window, so only
        /// the tray icon remains. bnMinimize_Click sets it true; the constructor and bnClose_Click
        /// set it false.
        /// </summary>
        private bool isShowOnTaskBar;

        /// <summary>
        /// ERR_TYPE has no button of its own; UserSelectTAB treats it like MAIN.
        /// </summary>
        private enum UITAB
        {
            MAIN = 1,
            INFO = 2,
            SETTING = 3,
            ERR_TYPE = 255
        };

        [DllImport("RtBWCtrlMid.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void API_SetAvailableBW(UInt64 nMaxSend, UInt64 nMaxRecv);

        [DllImport("RtBWCtrlMid.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool API_InitRuntimeEnv();

        [DllImport("RtBWCtrlMid.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void API_GetAvailableBW(ref int nMaxDN, ref int nMaxUP);

        [DllImport("RtBWCtrlMid.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void API_SaveRules();

        /// <summary>
        /// Shared by MainPage and SettingPage; both exit paths save its data before closing.
        /// </summary>
        private ListNetworkProcess listNetworkProcess = null;
        private SystemInfo systemInfo = null;
        private InfoPage infoPage = null;
        private SettingPage settingPage = null;

        public MainWindow()
        {
            InitializeComponent();
            // The window starts hidden and minimized, so the tray icon is the only entry point
            // until notifyIcon_Click.
            isShowOnTaskBar = false;
            this.Hide();
            this.WindowState = WindowState.Minimized;

            // A second copy closes at once; blClose is set first, or MainWindow_Closing would
            // cancel the close and just minimize.
            if (IsDragonExecute())
            {
                MessageBox.Show("PriroLia is already running");
                blClose = true;
                Close();
                return;
            }

            SetCurrentDirectory();
            InitEnvironment();
            systemInfo = new SystemInfo();
            InitNotifyIcon();
            // InitNotifyIcon has to run before this line, because the tray icon is handed to
            // ListNetworkProcess here and would otherwise still be null.
            listNetworkProcess = new ListNetworkProcess(systemInfo, notifyIcon);
            UserSelectTAB(UITAB.MAIN);
            this.PreviewKeyDown += new KeyEventHandler(MainWindow_PreviewKeyDown);

            // mainPage is not kept in a field; bnMain_Click builds a fresh one each time, whereas
            // infoPage and settingPage are created once here.
            MainPage mainPage = new MainPage(listNetworkProcess, systemInfo);
            infoPage = new InfoPage(systemInfo);
            settingPage = new SettingPage(systemInfo, listNetworkProcess);
            pageTransitionControl.ShowPage(mainPage);
        }

        /// <summary>
        /// Saves the native rules, removes the tray icon, and persists group process info for the
        /// current mode and the process list. blClose is set before Close, so MainWindow_Closing
        /// lets this close through.
        /// </summary>
        private void menuItemExit_Click(object Sender, EventArgs e)
        {
            API_SaveRules();
            notifyIcon.Visible = false;

            notifyIcon = null;
            blClose = true;
            listNetworkProcess.SaveGroupProcessInfo(systemInfo.UsrSelModeType);
            listNetworkProcess.Save2File();
            systemInfo.DragonClose();
            Close();
        }



        /// <summary>
        /// The hook is added here because the window has a Win32 handle only from this point on, so
        /// FromVisual can yield an HwndSource.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            HwndSource source = PresentationSource.FromVisual(this) as HwndSource;
            source.AddHook(WndProc);
        }

        /// <summary>
        /// Returns zero and never sets handled, so every message still reaches normal WPF
        /// processing.
        /// </summary>
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // Only message 16 carrying lParam 39612 sets blClose, so that close goes through; any
            // other close request is turned into a minimize by MainWindow_Closing.
            if (msg == 16)
            {
                if ((int)lParam == 39612)
                    blClose = true;
            }

            return IntPtr.Zero;
        }

        /// <summary>
        /// When blClose is true, the close proceeds and FadeOut is started with Close as its
        /// completion callback. Otherwise the close is cancelled and the window is minimized, which
        /// OnStateChanged may turn into a hide.
        /// </summary>
        private void MainWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (blClose)
            {
                e.Cancel = false;
                FadeOut(this, new EventHandler((s, args) =>
                {
                    Close();
                }));
            }
            else
            {
                WindowState = WindowState.Minimized;
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Builds the tray icon with a two-item menu (Show at index 0, Exit at 1), tooltip and
        /// balloon texts. A click on the icon and the Show item both lead to notifyIcon_Click.
        /// Always returns true.
        /// </summary>
        private bool InitNotifyIcon()
        {
            components = new System.ComponentModel.Container();
            contextMenu = new System.Windows.Forms.ContextMenu();
            menuItemExit = new System.Windows.Forms.MenuItem();
            menuItemShow = new System.Windows.Forms.MenuItem();
            notifyIcon = new System.Windows.Forms.NotifyIcon(this.components);

            //' Initialize contextMenu
            contextMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] { this.menuItemShow });
            contextMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] { this.menuItemExit });

            //' Initialize menuItemExit
            menuItemExit.Index = 1;
            menuItemExit.Text = "Exit";
            this.menuItemExit.Click += new System.EventHandler(this.menuItemExit_Click);

            //' Initialize menuItemShow
            menuItemShow.Index = 0;
            menuItemShow.Text = "Show";
            this.menuItemShow.Click += new System.EventHandler(this.notifyIcon_Click);

            //' Set up how the form should be displayed.
            notifyIcon.BalloonTipText = "PriroLia is working well";
            notifyIcon.Text = "PriroLia is monitoring your network traffic now!";
            // NotifyIcon needs a GDI+ Icon, so the packed WPF image is converted to a Bitmap and
            // made transparent. With no argument, MakeTransparent takes its colour from the
            // lower-left pixel. The result is then wrapped as an Icon through an HICON.
            BitmapImage bitmap = new BitmapImage(new Uri("pack://application:,,,/image/ico_game-mode.ico"));
            Bitmap _bitmap = BitmapImage2Bitmap(bitmap);
            _bitmap.MakeTransparent();
            notifyIcon.ContextMenu = this.contextMenu;
            notifyIcon.Icon = System.Drawing.Icon.FromHandle(_bitmap.GetHicon());

            notifyIcon.Visible = true;
            this.notifyIcon.Click += new System.EventHandler(this.notifyIcon_Click);

            return true;
        }

            

        /// <summary>
        /// Leaves exactly one of the three tab buttons selected. Any value other than INFO or
        /// SETTING, including ERR_TYPE, falls back to MAIN.
        /// </summary>
        private void UserSelectTAB(UITAB _uiTab)
        {
            if (UITAB.INFO == _uiTab)
            {
                bnMain.IsSelected = false;
                bnInfo.IsSelected = true;
                bnSetting.IsSelected = false;
            }
            else if (UITAB.MAIN == _uiTab)
            {
                bnMain.IsSelected = true;
                bnInfo.IsSelected = false;
                bnSetting.IsSelected = false;
            }
            else if (UITAB.SETTING == _uiTab)
            {
                bnMain.IsSelected = false;
                bnInfo.IsSelected = false;
                bnSetting.IsSelected = true;
            }
            else
            {
                bnMain.IsSelected = true;
                bnInfo.IsSelected = false;
                bnSetting.IsSelected = false;
            }
        }
        
        /// <summary>
        /// Tries the plain key under HKLM first, then the Wow6432Node view. If neither key exists,
        /// or the DragonPath value is missing, the working directory stays unchanged.
        /// </summary>
        private void SetCurrentDirectory()
        {
            RegistryKey GProduct = Registry.LocalMachine.OpenSubKey(@"Software\Daltazo\Dragon");
            if (null == GProduct)
                GProduct = Registry.LocalMachine.OpenSubKey(@"Software\Wow6432Node\Daltazo\Dragon");

            if (null == GProduct)
                return;

            if (GProduct.GetValue("DragonPath") != null)
                Directory.SetCurrentDirectory(GProduct.GetValue("DragonPath").ToString());

            GProduct.Close();
        }

        /// <summary>
        /// The current process is itself among the matches, so a count above one means another
        /// process with the same name is already running.
        /// </summary>
        private bool IsDragonExecute()
        {
            Boolean result = false;

            if (Process.GetProcessesByName(Process.GetCurrentProcess().ProcessName).Length > 1)
            {
                result = true;
            }
            return result;
        }

        private bool InitEnvironment()
        {
            bInitRuntimeEnv = API_InitRuntimeEnv();
            return true;
        }

        /// <summary>
        /// Tab and arrow keys are swallowed here before any control sees them, so focus and
        /// selection never move by keyboard. Escape runs the same save sequence as the tray Exit
        /// item, then closes.
        /// </summary>
        private void MainWindow_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Tab || e.Key == Key.Up || e.Key == Key.Down || e.Key == Key.Left || e.Key == Key.Right)
            {
                e.Handled = true;
            }

            if (e.Key == Key.Escape)
            {
                API_SaveRules();
                notifyIcon.Visible = false;
                notifyIcon = null;
                listNetworkProcess.SaveGroupProcessInfo(systemInfo.UsrSelModeType);
                listNetworkProcess.Save2File();
                systemInfo.DragonClose();
                blClose = true;
                Close();
            }
        }

        /// <summary>
        /// Makes a minimize go to the tray rather than the taskbar whenever isShowOnTaskBar is
        /// false.
        /// </summary>
        protected override void OnStateChanged(EventArgs e)
        {
            if (isShowOnTaskBar == false && WindowState == WindowState.Minimized) this.Hide();

            base.OnStateChanged(e);
        }

        /// <summary>
        /// A left-button press anywhere on the window surface starts DragMove, so the whole window
        /// acts as a drag handle.
        /// </summary>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            if (e.ButtonState == MouseButtonState.Pressed) this.DragMove();
        }

        /// <summary>
        /// The close and minimize buttons both minimize. They differ only in isShowOnTaskBar: this
        /// one sends the window to the tray, while bnMinimize keeps it on the taskbar.
        /// </summary>
        private void bnClose_Click(object sender, RoutedEventArgs e)
        {
            isShowOnTaskBar = false;
            this.WindowState = WindowState.Minimized;
        }

        private void bnMinimize_Click(object sender, RoutedEventArgs e)
        {
            isShowOnTaskBar = true;
            this.WindowState = WindowState.Minimized;
        }

        /// <summary>
        /// Animates Opacity from 0 to 100 over zero seconds, and the handler runs when the
        /// animation's Completed event fires. A null element throws; a null handler is simply not
        /// attached.
        /// </summary>
        public static void FadeOut(FrameworkElement frameworkElement, EventHandler completedEventHander)
        {
            if (frameworkElement == null)
                throw new ArgumentNullException("frameworkElement");

            DoubleAnimation dbla = new DoubleAnimation();
            dbla.From = 0;
            dbla.To = 100;
            dbla.Duration = new Duration(TimeSpan.FromSeconds(0));

            if (completedEventHander != null)
                dbla.Completed += completedEventHander;

            frameworkElement.BeginAnimation(UIElement.OpacityProperty, dbla);
        }
        
        /// <summary>
        /// Appends one "name,location" line to strFileName; File.AppendText creates the file if it
        /// does not exist yet.
        /// </summary>
        private void Store2EnvDatabaseProcess(string strProcessName, string strProcessLocation, string strFileName)
        {
            using (StreamWriter sw = File.AppendText(strFileName))
            {
                sw.WriteLine(strProcessName + "," + strProcessLocation);
                sw.Close();
            }
        }

        /// <summary>
        /// The import's first argument is the download value, so nDnBw is passed first. Info is
        /// then shown with a slide-and-fade transition.
        /// </summary>
        private void bnInfoOld_Click(object sender, RoutedEventArgs e)
        {
            int nUpBw = 0;
            int nDnBw = 0;
            API_GetAvailableBW(ref nDnBw, ref nUpBw);

            pageTransitionControl.TransitionType = PageTransitionType.SlideAndFade;
            pageTransitionControl.ShowPage(infoPage);
        }

        /// <summary>
        /// Show undoes the Hide done by OnStateChanged, and Normal undoes the minimize, bringing
        /// the window back from either tray or taskbar.
        /// </summary>
        private void notifyIcon_Click(Object Sender, EventArgs e)
        {
            this.Show();
            this.WindowState = WindowState.Normal;
        }

        /// <summary>
        /// Encodes the WPF image as BMP into memory and loads it into GDI+. A stream-backed Bitmap
        /// needs its stream for its whole lifetime, so a copy is returned that stays valid after
        /// the using block disposes the stream.
        /// </summary>
        private System.Drawing.Bitmap BitmapImage2Bitmap(BitmapImage bitmapImage)
        {
            using (MemoryStream outStream = new MemoryStream())
            {
                BitmapEncoder enc = new BmpBitmapEncoder();
                enc.Frames.Add(BitmapFrame.Create(bitmapImage));
                enc.Save(outStream);
                System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(outStream);

                return new System.Drawing.Bitmap(bitmap);
            }
        }

        private void bnAppList_Click(object sender, RoutedEventArgs e)
        {
        }

        public void UnLoadPage()
        {
            pageTransitionControl.UnloadPage();
        }

        /// <summary>
        /// A click on the tab that is already selected does nothing, so the page is not shown
        /// again; the setting and main handlers follow the same pattern.
        /// </summary>
        private void bnInfo_Click(object sender, RoutedEventArgs e)
        {
            if (!bnInfo.IsSelected)
            {
                UserSelectTAB(UITAB.INFO);
                pageTransitionControl.ShowPage(infoPage);
            }
        }

        private void bnSetting_Click(object sender, RoutedEventArgs e)
        {
            if (!bnSetting.IsSelected)
            {
                UserSelectTAB(UITAB.SETTING);
                pageTransitionControl.ShowPage(settingPage);
            }
        }

        /// <summary>
        /// Unlike the info and setting tabs, returning to main builds a new MainPage each time.
        /// </summary>
        private void bnMain_Click(object sender, RoutedEventArgs e)
        {
            if (!bnMain.IsSelected)
            {
                UserSelectTAB(UITAB.MAIN);
                MainPage mainPage = new MainPage(listNetworkProcess, systemInfo);
                pageTransitionControl.ShowPage(mainPage);
            }
        }
    }

    /// <summary>
    /// A Button with a Source dependency property, so XAML can bind an image to it; the CLR
    /// property only wraps GetValue and SetValue.
    /// </summary>
    public class ImageButton : Button
    {
        public ImageSource Source
        {
            get
            {
                return this.GetValue(SourceProperty) as ImageSource;
            }
            set
            {
                this.SetValue(SourceProperty, value);
            }
        }

        public static readonly DependencyProperty SourceProperty =
            DependencyProperty.Register("Source", typeof(ImageSource), typeof(ImageButton));
    }

}

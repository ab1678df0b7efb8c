/*
 * Shows three traffic views in one transition control: live bandwidth, top receivers and top
 * senders. The constructor opens the page on the live-bandwidth view. Each tab handler works the
 * same way. It sets the slide-and-fade transition, marks its own tab through UserSelectTAB, and
 * then passes a newly built page to ShowPage. UserSelectTAB keeps exactly one of the three tab
 * buttons selected.
 */
using System.Windows.Controls;

namespace Dragon
{
    /// <summary>
    /// TrafficUsagePage.xaml 的交互逻辑
    /// </summary>
    public partial class TrafficUsagePage : UserControl
    {
        /// <summary>
        /// Tab identifiers. UserSelectTAB treats any value other than the first three as the
        /// live-bandwidth tab, and that includes UNDEFINED.
        /// </summary>
        private enum UITAB
        {
            INST_TRAFFIC = 1,
            RECV_TOP = 2,
            SEND_TOP = 3,
            UNDEFINED = 255
        }

        private void UserSelectTAB(UITAB _uiTab)
        {
            switch (_uiTab)
            {
                case UITAB.INST_TRAFFIC:
                    bnImmediate.IsSelected = true;
                    bnTrafficDownload.IsSelected = false;
                    bnTrafficUpload.IsSelected = false;
                    break;

                case UITAB.RECV_TOP:
                    bnImmediate.IsSelected = false;
                    bnTrafficDownload.IsSelected = true;
                    bnTrafficUpload.IsSelected = false;
                    break;

                case UITAB.SEND_TOP:
                    bnImmediate.IsSelected = false;
                    bnTrafficDownload.IsSelected = false;
                    bnTrafficUpload.IsSelected = true;
                    break;

                // Falls back to the live tab, so UNDEFINED or a cast number still leaves one tab
                // selected rather than none.
                default:
                    bnImmediate.IsSelected = true;
                    bnTrafficDownload.IsSelected = false;
                    bnTrafficUpload.IsSelected = false;
                    break;
            }
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public TrafficUsagePage()
        {
            InitializeComponent();
            pageTransitionCtrl.TransitionType = RtUICtrlLib.PageTransitionType.SlideAndFade;
            UserSelectTAB(UITAB.INST_TRAFFIC);

            // A new page object is created on every switch and never reused. For example,
            // UpTop5Page reads its figures again each time it is constructed.
            BwUsagePage _page = new BwUsagePage();
            pageTransitionCtrl.ShowPage(_page);
        }

        #region 鼠标左键单击事件
        private void bnTrafficUpload_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Clicking the tab that is already selected does nothing, so the current page is not
            // rebuilt or animated a second time.
            if (bnTrafficUpload.IsSelected == false)
            {
                //选择流量Top5
                pageTransitionCtrl.TransitionType = RtUICtrlLib.PageTransitionType.SlideAndFade;
                UserSelectTAB(UITAB.SEND_TOP);
                UpTop5Page _page = new UpTop5Page();
                pageTransitionCtrl.ShowPage(_page);
            }
        }

        private void bnTrafficDownload_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (bnTrafficDownload.IsSelected == false)
            {
                //选择流量Top5
                pageTransitionCtrl.TransitionType = RtUICtrlLib.PageTransitionType.SlideAndFade;
                UserSelectTAB(UITAB.RECV_TOP);
                DnTop5Page _page = new DnTop5Page();
                pageTransitionCtrl.ShowPage(_page);
            }
        }

        private void bnImmediate_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (bnImmediate.IsSelected == false)
            {
                pageTransitionCtrl.TransitionType = RtUICtrlLib.PageTransitionType.SlideAndFade;
                UserSelectTAB(UITAB.INST_TRAFFIC);
                BwUsagePage _page = new BwUsagePage();
                pageTransitionCtrl.ShowPage(_page);
            }
        }
        #endregion
    }
}

/*
 * Shows one process as a WPF list row tied to a native bandwidth rule, which is identified by the
 * 64-bit handle given to the constructor. User actions on the row (priority button, block button,
 * group button, bandwidth bars) go to the native library through P/Invoke calls on that handle.
 * The owning view calls the Refresh methods with values read back from the library to redraw
 * images, text and bars. Priority has two modes: while the user-set flag is on, SetCurPriority
 * ignores outside values and the icon uses a lock image. Bandwidth is kept in bytes in fields and
 * in KB on the bars, and a limit above 95% of the maximum is sent as 0.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Runtime.InteropServices;
using System.Windows.Media.Imaging;
using RtUICtrlLib;
using System.Windows.Interop;
using System.IO;
using System.Windows.Input;
using System.Text;

namespace Dragon
{
    /// <summary>
    /// ProcessItem.xaml 的交互逻辑
    /// </summary>
    public partial class ProcessItem : UserControl
    {
        #region api
        /// <summary>
        /// Each import uses Cdecl and marshals its bool result as one byte (I1), which matches a
        /// C++ bool rather than the four-byte Win32 BOOL that is the default for bool returns.
        /// </summary>
        [DllImport("RtBWCtrlMid.dll", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool API_SetRuleBlocked(UInt64 _psrRule, bool blBlock);
        [DllImport("RtBWCtrlMid.dll", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool API_SetRulePriority(UInt64 pRuleMem, int nPriority);
        [DllImport("RtBWCtrlMid.dll", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool API_GetProcessNameByRule(UInt64 psrRule, [MarshalAs(UnmanagedType.LPWStr)] StringBuilder ProcessName, [MarshalAs(UnmanagedType.LPWStr)] StringBuilder ProcessPath);
        [DllImport("RtBWCtrlMid.dll", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool API_IsRuleExist(UInt64 _psrRule);
        [DllImport("RtBWCtrlMid.dll", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool API_SetRuleSendLimit(UInt64 psrRule, UInt64 nLimit);
        [DllImport("RtBWCtrlMid.dll", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool API_SetRuleRecvLimit(UInt64 psrRule, UInt64 nLimit);
        [DllImport("RtBWCtrlMid.dll", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I4)]
        public static extern int API_GetCRPriorityBindAdapter(int nPriorityIdx);              //获取ClientRouting优先级映射对应的网卡ID
        #endregion
        /// <summary>
        /// Every native call in this class passes this handle, so it must be set before any button
        /// or bar event fires.
        /// </summary>
        private UInt64 psrRule = 0;       //加速规则句柄
        private string ProcessName;
        private string processPath;
        private ModeType modeType = ModeType.ERR_TYPE;     //进程类型
        private ModeType oriModetype = ModeType.ERR_TYPE;  //原进程类型
        /// <summary>
        /// Besides 1 to 5 the code also stores 0, which is shown with the level-6 image and given
        /// sort weight 6 by GetSortPriority.
        /// </summary>
        private int nCurPriority = 1;      //当前优先级（1-5）
        /// <summary>
        /// Written only by btnPriority_Click and SetSetPriority, so it keeps the last clicked level
        /// even after RefreshUIPriority changes nCurPriority.
        /// </summary>
        private int nSetPriority;          //用户控制的优先级

        /// <summary>
        /// Set to true by a priority button click; while true, SetCurPriority does nothing and
        /// RefreshUIPriority draws the lock variants.
        /// </summary>
        private bool isUserSetPriority = false;    //用户控制优先级标志

        //内容已更改标志
        bool isUserChanged = false;

        //游戏或用户定义分组是否被用户操作过，添加进游戏分组或添加出游戏分组
        UsrGameGroupStatus usrGameGroupChanged = UsrGameGroupStatus.NOCHANGE;

        /// <summary>
        /// Byte maxima; the bars hold them divided by 1024. They are also the divisors when a bar's
        /// restriction is turned into a share of the maximum.
        /// </summary>
        private UInt64 nBWMaxDN = 1;         //下行带宽上限（字节）
        private UInt64 nBWMaxUP = 1;         //上行带宽上限（字节）
        /// <summary>
        /// Byte limits last computed from the bars and sent to the native library.
        /// </summary>
        private UInt64 nSendLimit = 1;       //上行带宽限制速度（字节）
        private UInt64 nRecvLimit = 1;       //下行带宽限制速度（字节）

        //用户是否操作带宽进度条
        bool isUsrControlPsDownload = false;
        /// <summary>
        /// Set on mouse-down and cleared on mouse-up of each bar; while either is true,
        /// RefreshUIBWLimit and CheckMaxBW return at once, so a drag in progress is not
        /// overwritten.
        /// </summary>
        bool isUsrControlPsUpload = false;

        public ProcessItem(UInt64 _psrRule, string _ProcessName, string _ProcessPath, UInt64 _nBWMaxDN, UInt64 _nBWMaxUP, ModeType _modeType, ModeType _oriModeType)
        {
            // The maxima and modes must be stored before ReInitUIAppearance, which reads them to
            // size the bars and pick the group colour. It makes no native call, so the rule handle
            // can be assigned afterwards.
            InitializeComponent();
            nBWMaxDN = _nBWMaxDN;
            nBWMaxUP = _nBWMaxUP;
            modeType = _modeType;
            oriModetype = _oriModeType;
            ReInitUIAppearance();

            psrRule = _psrRule;
            ProcessName = _ProcessName;
            processPath = _ProcessPath;

            // A null result from GetIcon leaves the image empty.
            imgProcess.Source = GetIcon(processPath);
            txtProcess.Text = ProcessName;
        }

        #region public member
        public bool IsUserChanged
        {
            get
            {
                return isUserChanged;
            }
            set
            {
                isUserChanged = value;
            }
        }

        /// <summary>
        /// bnGroup_Click sets this to ADD or REMOVE; the owner is expected to read it and reset it.
        /// </summary>
        public UsrGameGroupStatus UsrGameGroupChanged
        {
            get
            {
                return usrGameGroupChanged;
            }
            set
            {
                usrGameGroupChanged = value;
            }
        }

        public UInt64 GetPsrRule()
        {
            return psrRule;
        }

        //获取优先级排序权重
        public int GetSortPriority()
        {
            // Level 0 is the lowest, so mapping it to 6 sorts it after level 5; for example,
            // levels 3, 0 and 5 sort as 3, 5, 0.
            if (0 == nCurPriority)
            {
                return 6;
            }
            return nCurPriority;
        }

        //获取优先级
        public int GetPriority()
        {
            return nCurPriority;
        }

        //设置优先级
        public void SetCurPriority(int _nCurPriority)
        {
            // The native call is made only when the value changes, so repeated refreshes with the
            // same level cost nothing.
            if (!isUserSetPriority)
            {
                if (nCurPriority != _nCurPriority)
                {
                    nCurPriority = _nCurPriority;
                    API_SetRulePriority(psrRule, nCurPriority);
                }
            }
        }

        //设置用户是否控制优先级
        public void SetUserSetPriority(bool isSet)
        {
            isUserSetPriority = isSet;
        }

        //获取用户是否控制优先级
        public bool GetUserSetPriority()
        {
            return isUserSetPriority;
        }

        //设置优先级不判断isUserSetPri标志
        public void SetCurPriorityForce(int _nCurPriority, bool isInitSet = false)
        {
            // Clears the user flag first, taking control back from the user. isInitSet forces the
            // native call even when the level already matches; for example, at creation
            // nCurPriority is already 1 and a requested 1 would otherwise be skipped.
            isUserSetPriority = false;
            if (isInitSet || nCurPriority != _nCurPriority)
            {
                nCurPriority = _nCurPriority;
                API_SetRulePriority(psrRule, nCurPriority);
            }
        }

        public void EnablePriorityButton(bool _isEnable)
        {
            btnPriority.IsEnabled = _isEnable;
        }

        //用户定义分组操作，isSetorRemove=true则设置用户定义标签，isSetorRemove==false则取消用户定义标签
        public void SetUsrDefModeType(bool _isSetorRemove)
        {
            // true saves the current mode in oriModetype before switching to USERDEF_TYPE; false
            // restores it. Two true calls in a row store USERDEF_TYPE as the original, so a later
            // false keeps the user-defined look.
            BrushConverter converter = new BrushConverter();

            //isSetorRemove == true 设置用户定义标签
            if (_isSetorRemove)
            {
                oriModetype = modeType;
                modeType = ModeType.USERDEF_TYPE;
                recGroup.Fill = (Brush)converter.ConvertFrom("#F5D04C");
                imgGroup.Source = new BitmapImage(new Uri("image/group_user.png", UriKind.Relative));
            }
            else//取消用户定义
            {
                modeType = oriModetype;
                // Uses the same colours and images as ReInitUIAppearance. bnGroup is only ever
                // made visible here, never hidden, and ERR_TYPE matches no case, which leaves the
                // previous fill and image in place.
                switch (modeType)
                {
                    case ModeType.GAME_TYPE:
                        recGroup.Fill = (Brush)converter.ConvertFrom("#2C7FF2");
                        imgGroup.Source = new BitmapImage(new Uri("image/group_game.png", UriKind.Relative));
                        break;
                    case ModeType.BROWSER_TYPE:
                        recGroup.Fill = (Brush)converter.ConvertFrom("#E773F2");
                        imgGroup.Source = new BitmapImage(new Uri("image/group_web.png", UriKind.Relative));
                        break;
                    case ModeType.STREAM_TYPE:
                        recGroup.Fill = (Brush)converter.ConvertFrom("#00E074");
                        imgGroup.Source = new BitmapImage(new Uri("image/group_stream.png", UriKind.Relative));
                        break;
                    case ModeType.USERDEF_TYPE:
                        recGroup.Fill = (Brush)converter.ConvertFrom("#F5D04C");
                        imgGroup.Source = new BitmapImage(new Uri("image/group_user.png", UriKind.Relative));
                        break;
                    case ModeType.USRGAME_TYPE:
                        bnGroup.Visibility = Visibility.Visible;
                        recGroup.Fill = (Brush)converter.ConvertFrom("#2C7FF2");
                        imgGroup.Source = new BitmapImage(new Uri("image/group_game_add-none.png", UriKind.Relative));
                        break;
                    case ModeType.UNKNOW_TYPE:
                        bnGroup.Visibility = Visibility.Visible;
                        recGroup.Fill = (Brush)converter.ConvertFrom("#4A4D4A");
                        imgGroup.Source = new BitmapImage(new Uri("image/group_game_add-none.png", UriKind.Relative));
                        break;
                }
            }
        }

        public int GetSetPriority()
        {
            return nSetPriority;
        }

        /// <summary>
        /// Only stores the value; unlike the priority setters, it makes no native call.
        /// </summary>
        public void SetSetPriority(int _nSetPriority)
        {
            nSetPriority = _nSetPriority;
        }

        public string ProcessPath
        {
            get
            {
                return processPath;
            }
            set
            {
                processPath = value;
            }
        }

        public string GetProcessName()
        {
            return ProcessName;
        }

        public void RefreshUIBWLock(UInt64 _nBlock)
        {
            // Any nonzero value counts as blocked; for example, 2 gives true.
            bool isLock = Convert.ToBoolean(_nBlock);
            // The IsBWLock setter calls the native library and restyles the row on every
            // assignment, so the comparison skips both when the state already matches.
            if (IsBWLock != isLock)
            {
                IsBWLock = isLock;
            }
        }

        //获取类型
        public ModeType GetProcessItemMode()
        {
            return modeType;
        }
        #endregion

        #region 刷新UI

        //刷新优先级ui
        public void RefreshUIPriority(UInt64 _nDllPriority)
        {
            // The value from the library overwrites nCurPriority in both branches, even while the
            // user holds control. A value above 5 falls to default and leaves both the level and
            // the image unchanged.
            if (isUserSetPriority)//用户控制优先级，显示锁定图标
            {
                switch (_nDllPriority)
                {
                    case 5:
                        nCurPriority = 5;
                        imgPriority.Source = new BitmapImage(new Uri("image/Priority-5_lock.png", UriKind.Relative));
                        break;
                    case 4:
                        nCurPriority = 4;
                        imgPriority.Source = new BitmapImage(new Uri("image/Priority-4_lock.png", UriKind.Relative));
                        break;
                    case 3:
                        nCurPriority = 3;
                        imgPriority.Source = new BitmapImage(new Uri("image/Priority-3_lock.png", UriKind.Relative));
                        break;
                    case 2:
                        nCurPriority = 2;
                        imgPriority.Source = new BitmapImage(new Uri("image/Priority-2_lock.png", UriKind.Relative));
                        break;
                    case 1:
                        nCurPriority = 1;
                        imgPriority.Source = new BitmapImage(new Uri("image/Priority-1_lock.png", UriKind.Relative));
                        break;
                    case 0:
                        nCurPriority = 0;
                        imgPriority.Source = new BitmapImage(new Uri("image/Priority-6_lock.png", UriKind.Relative));
                        break;
                    default:
                        break;
                }
            }
            else
            {
                switch (_nDllPriority)
                {
                    case 5:
                        nCurPriority = 5;
                        imgPriority.Source = new BitmapImage(new Uri("image/Priority-5_none.png", UriKind.Relative));
                        break;
                    case 4:
                        nCurPriority = 4;
                        imgPriority.Source = new BitmapImage(new Uri("image/Priority-4_none.png", UriKind.Relative));
                        break;
                    case 3:
                        nCurPriority = 3;
                        imgPriority.Source = new BitmapImage(new Uri("image/Priority-3_none.png", UriKind.Relative));
                        break;
                    case 2:
                        nCurPriority = 2;
                        imgPriority.Source = new BitmapImage(new Uri("image/Priority-2_none.png", UriKind.Relative));
                        break;
                    case 1:
                        nCurPriority = 1;
                        imgPriority.Source = new BitmapImage(new Uri("image/Priority-1_none.png", UriKind.Relative));
                        break;
                    case 0:
                        nCurPriority = 0;
                        imgPriority.Source = new BitmapImage(new Uri("image/Priority-6_none.png", UriKind.Relative));
                        break;
                    default:
                        break;

                }
            }
        }

        //刷新带宽ui
        public void RefreshUIBW(UInt64 _nDownload, UInt64 _nUpload)
        {
            // Integer division truncates, so 1500 bytes shows as "1 KBytes" and anything under
            // 1024 bytes shows as 0.
            txtDownload.Text = string.Format("{0} KBytes", (_nDownload/1024).ToString());
            txtUpload.Text = string.Format("{0} KBytes", (_nUpload/1024).ToString());
            psDownload.CurrentValue = _nDownload/1024;   //单位为KB
            psUpload.CurrentValue = _nUpload / 1024;   //单位为KB
        }

        //刷新带宽限制数值
        public void RefreshUIBWLimit(UInt64 _nSendLimit, UInt64 _nRecvLimit)
        {
            //用户操作带宽进度条时，进程详细信息刷新不刷新带宽进度条数值
            if (isUsrControlPsDownload || isUsrControlPsUpload)
            {
                return;
            }

            //注意：从驱动读上来的是字节
            if (_nRecvLimit != 0)
            {
                // A zero value leaves the bar's restriction where it is; in this class 0 is also
                // the value sent when a limit is above 95% of the maximum.
                psDownload.RestrictValue = Convert.ToDouble(_nRecvLimit) / 1024;   //单位为KB
            }
            if (_nSendLimit != 0)
            {
                psUpload.RestrictValue = Convert.ToDouble(_nSendLimit) / 1024;   //单位为KB
            }
        }

        //刷新ui
        public void RefreshGroupUI(bool _isCFGroup, int _nUIAdapterIdx, bool _isWifi = false)
        {
            // When _isCFGroup is true, the adapter index and Wi-Fi flag are ignored. Otherwise
            // Wi-Fi takes precedence over the index, and an index outside 0 to 3 falls back to the
            // first network card image.
            if (_isCFGroup)
            {
                grGroup.Visibility = Visibility.Visible;
                grCFStatus.Visibility = Visibility.Collapsed;
            }
            else
            {
                if (_isWifi)
                {
                    imgRSGroup.Source = new BitmapImage(new Uri("image/SP_CF_Wifi_1.png", UriKind.Relative));
                }
                else
                {
                    switch (_nUIAdapterIdx)
                    {
                        case 0:
                            imgRSGroup.Source = new BitmapImage(new Uri("image/SP_CF_nic_1.png", UriKind.Relative));
                            break;
                        case 1:
                            imgRSGroup.Source = new BitmapImage(new Uri("image/SP_CF_nic_2.png", UriKind.Relative));
                            break;
                        case 2:
                            imgRSGroup.Source = new BitmapImage(new Uri("image/SP_CF_nic_3.png", UriKind.Relative));
                            break;
                        case 3:
                            imgRSGroup.Source = new BitmapImage(new Uri("image/SP_CF_nic_4.png", UriKind.Relative));
                            break;
                        default:
                            imgRSGroup.Source = new BitmapImage(new Uri("image/SP_CF_nic_1.png", UriKind.Relative));
                            break;
                    }
                }
                

                grGroup.Visibility = Visibility.Collapsed;
                grCFStatus.Visibility = Visibility.Visible;
            }
        }

        //最大带宽限制改变，按照百分比改变限制流速
        public void CheckMaxBW(UInt64 _nBWMaxDN, UInt64 _nBWMaxUP)
        {
            //用户操作带宽进度条时不刷新带宽进度条数值
            if (isUsrControlPsDownload || isUsrControlPsUpload)
            {
                return;
            }
            // The shares must be taken against the old maxima before the fields are replaced.
            // Example: old maximum 10,240,000 bytes with a 5,000 KB restriction gives 0.5; a new
            // maximum of 20,480,000 gives MaxValue 20,000, restriction 10,000 KB and nRecvLimit
            // 10,240,000 bytes.
            if (nBWMaxDN != _nBWMaxDN || nBWMaxUP != _nBWMaxUP)
            {
                double fDownloadRate = (psDownload.RestrictValue * 1024) / nBWMaxDN;
                double fUploadRate = (psUpload.RestrictValue * 1024) / nBWMaxUP;

                // After this step a share is either exactly 1 or in the range 0.1 to 0.95, so a
                // very low limit is raised to 10% of the new maximum.
                fDownloadRate = NormalizeLimitRate(fDownloadRate);
                fUploadRate = NormalizeLimitRate(fUploadRate);

                nBWMaxDN = _nBWMaxDN;
                nBWMaxUP = _nBWMaxUP;
                psDownload.MaxValue = nBWMaxDN / 1024;
                psDownload.RestrictValue = psDownload.MaxValue * fDownloadRate;
                // Convert.ToUInt64 rounds the KB value to the nearest whole number, with halves
                // going to the even one, before it is scaled back to bytes.
                nRecvLimit = Convert.ToUInt64(psDownload.RestrictValue)*1024;

                // After normalisation this test is true only when the share was set to 1. In that
                // case 0 is sent instead of the computed byte limit, although the bar still shows
                // the full maximum.
                if (fDownloadRate > 0.95)
                {
                    API_SetRuleRecvLimit(psrRule, 0);
                }
                else
                {
                    API_SetRuleRecvLimit(psrRule, nRecvLimit);
                }
                
                psUpload.MaxValue = nBWMaxUP / 1024;
                psUpload.RestrictValue = psUpload.MaxValue * fUploadRate;
                nSendLimit = Convert.ToUInt64(psUpload.RestrictValue) * 1024;

                if (fUploadRate > 0.95)
                {
                    API_SetRuleSendLimit(psrRule, 0);
                }
                else
                {
                    API_SetRuleSendLimit(psrRule, nSendLimit);
                }
                
            }
            
        }
        #endregion

        #region 对进程操作
        #region 优先级
        /// <summary>
        /// The user flag is set first, so a following SetCurPriority from the owner cannot undo the
        /// click. Each click steps the level 1→2→3→4→5→0→1, and any other stored value goes to 0.
        /// </summary>
        private void btnPriority_Click(object sender, RoutedEventArgs e)
        {
            isUserSetPriority = true;
            switch (nCurPriority)
            {
                case 1:
                    API_SetRulePriority(psrRule, 2);
                    imgPriority.Source = new BitmapImage(new Uri("image/Priority-2_lock.png", UriKind.Relative));
                    nCurPriority = 2;
                    nSetPriority = 2;
                    break;
                case 2:
                    API_SetRulePriority(psrRule, 3);
                    imgPriority.Source = new BitmapImage(new Uri("image/Priority-3_lock.png", UriKind.Relative));
                    nCurPriority = 3;
                    nSetPriority = 3;
                    break;
                case 3:
                    API_SetRulePriority(psrRule, 4);
                    imgPriority.Source = new BitmapImage(new Uri("image/Priority-4_lock.png", UriKind.Relative));
                    nCurPriority = 4;
                    nSetPriority = 4;
                    break;
                case 4:
                    API_SetRulePriority(psrRule, 5);
                    imgPriority.Source = new BitmapImage(new Uri("image/Priority-5_lock.png", UriKind.Relative));
                    nCurPriority = 5;
                    nSetPriority = 5;
                    break;
                case 5:
                    API_SetRulePriority(psrRule, 0);
                    imgPriority.Source = new BitmapImage(new Uri("image/Priority-6_lock.png", UriKind.Relative));
                    nCurPriority = 0;
                    nSetPriority = 0;
                    break;
                case 0:
                    API_SetRulePriority(psrRule, 1);
                    imgPriority.Source = new BitmapImage(new Uri("image/Priority-1_lock.png", UriKind.Relative));
                    nCurPriority = 1;
                    nSetPriority = 1;
                    break;
                default:
                    API_SetRulePriority(psrRule, 0);
                    imgPriority.Source = new BitmapImage(new Uri("image/Priority-6_lock.png", UriKind.Relative));
                    nCurPriority = 0;
                    nSetPriority = 0;
                    break;

            }
        }

        //右键恢复优先级控制权
        private void btnPriority_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Only the flag changes; the lock image stays until the next RefreshUIPriority draws
            // the unlocked variant.
            isUserSetPriority = false;
        }
        #endregion

        #region 阻塞进程
        //是否被阻塞
        bool _isLock = false;
        /// <summary>
        /// Every assignment restyles the row and calls API_SetRuleBlocked, even when the value is
        /// unchanged. A blocked row is dimmed to 0.2 opacity over a black background.
        /// </summary>
        public bool IsBWLock
        {
            get
            {
                return _isLock;
            }
            set
            {
                _isLock = value;

                if (!_isLock)
                {
                    grProcessItem.Opacity = 1;
                    BrushConverter converter = new BrushConverter();
                    recProcessItem.Fill = (Brush)converter.ConvertFrom("#434742");   //条目背景色GRAY
                    recProcessItem.Opacity = 0.6;
                    API_SetRuleBlocked(psrRule, false);
                    imgBlock.Source = new BitmapImage(new Uri("image/unblock.png", UriKind.Relative));

                }
                else
                {
                    grProcessItem.Opacity = 0.2;
                    recProcessItem.Fill = Brushes.Black;
                    recProcessItem.Opacity = 0.3;
                    API_SetRuleBlocked(psrRule, true);
                    imgBlock.Source = new BitmapImage(new Uri("image/block.png", UriKind.Relative));

                }
            }
        }

        //阻断按钮
        private void btnLock_Click(object sender, RoutedEventArgs e)
        {
            // Goes through the setter, so each click also updates the native rule.
            if (IsBWLock)
            {
                IsBWLock = false;
            }
            else
            {
                IsBWLock = true;
            }
        }

        //阻断按钮
        private void btnLock_MouseEnter(object sender, MouseEventArgs e)
        {
            // The icon is shown at full opacity on hover and at 0.7 otherwise.
            imgBlock.Opacity = 1.0;
        }

        private void btnLock_MouseLeave(object sender, MouseEventArgs e)
        {
            imgBlock.Opacity = 0.7;
        }
        #endregion

        #region 游戏分组
        /// <summary>
        /// Any mode other than UNKNOW_TYPE, including the built-in groups, is treated as a removal
        /// and becomes UNKNOW_TYPE. Only the fill changes here; imgGroup keeps its current image.
        /// </summary>
        private void bnGroup_Click(object sender, RoutedEventArgs e)
        {
            BrushConverter converter = new BrushConverter();
            if (this.modeType == ModeType.UNKNOW_TYPE)
            {
                this.usrGameGroupChanged = UsrGameGroupStatus.ADD;
                recGroup.Fill = (Brush)converter.ConvertFrom("#2C7FF2");
                this.modeType = ModeType.USRGAME_TYPE;
            }
            else
            {
                this.usrGameGroupChanged = UsrGameGroupStatus.REMOVE;
                recGroup.Fill = (Brush)converter.ConvertFrom("#4A4D4A");
                this.modeType = ModeType.UNKNOW_TYPE;
            }
        }
        #endregion


        //获取图标
        private ImageSource GetIcon(string fileName)
        {
            // A missing file returns null, so the row shows no program icon. The icon is released
            // once its image is copied.
            if (File.Exists(fileName))
            {
                using (System.Drawing.Icon icon = System.Drawing.Icon.ExtractAssociatedIcon(fileName))
                    return Imaging.CreateBitmapSourceFromHIcon(icon.Handle, new Int32Rect(0, 0,
                    icon.Width, icon.Height), BitmapSizeOptions.FromEmptyOptions());
            }
            else
            {
                return null;
            }
        }


        //根据优先级重新显示外观
        private void ReInitUIAppearance()
        {
            // Both bars start with the restriction equal to the maximum, which means no limit. The
            // KB maxima come from integer division, so a maximum under 1024 bytes gives a bar
            // maximum of 0.
            psUpload.MaxValue = nBWMaxUP / 1024;
            psUpload.RestrictValue = psUpload.MaxValue;
            psDownload.MaxValue = nBWMaxDN / 1024;
            psDownload.RestrictValue = psDownload.MaxValue;

                BrushConverter converter = new BrushConverter();
                // Same mapping as the restore branch of SetUsrDefModeType; ERR_TYPE leaves the
                // fill and image at their XAML defaults.
                switch (modeType)
                {
                    case ModeType.GAME_TYPE:
                        recGroup.Fill = (Brush)converter.ConvertFrom("#2C7FF2");
                        imgGroup.Source = new BitmapImage(new Uri("image/group_game.png", UriKind.Relative));
                        break;
                    case ModeType.BROWSER_TYPE:
                        recGroup.Fill = (Brush)converter.ConvertFrom("#E773F2");
                        imgGroup.Source = new BitmapImage(new Uri("image/group_web.png", UriKind.Relative));
                        break;
                    case ModeType.STREAM_TYPE:
                        recGroup.Fill = (Brush)converter.ConvertFrom("#00E074");
                        imgGroup.Source = new BitmapImage(new Uri("image/group_stream.png", UriKind.Relative));
                        break;
                    case ModeType.USERDEF_TYPE:
                        recGroup.Fill = (Brush)converter.ConvertFrom("#F5D04C");
                        imgGroup.Source = new BitmapImage(new Uri("image/group_user.png", UriKind.Relative));
                        break;
                    case ModeType.USRGAME_TYPE:
                        bnGroup.Visibility = Visibility.Visible;
                        recGroup.Fill = (Brush)converter.ConvertFrom("#2C7FF2");
                        imgGroup.Source = new BitmapImage(new Uri("image/group_game_add-none.png", UriKind.Relative));
                        break;
                    case ModeType.UNKNOW_TYPE:
                        bnGroup.Visibility = Visibility.Visible;
                        recGroup.Fill = (Brush)converter.ConvertFrom("#4A4D4A");
                        imgGroup.Source = new BitmapImage(new Uri("image/group_game_add-none.png", UriKind.Relative));
                        break;
                    
                }
        }
        #endregion
        #region 带宽限制流速处理
        //处理限速阈值，流速大于95%，不做限速；下限10%，均按最低10%限速
        private double NormalizeLimitRate(double _fLimit)
        {
            // For example, 0.97 becomes 1, 0.05 becomes 0.1, and 0.5 is returned unchanged.
            if (_fLimit > 0.95)
            {
                _fLimit = 1;
            }
            else if (_fLimit < 0.1)
            {
                _fLimit = 0.1;
            }
            return _fLimit;
        }
        #endregion

        
        #region 进度条鼠标事件
        //下载进度条
        private void psDownload_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // A share above 95% sends 0 and leaves nRecvLimit unchanged. Otherwise a restriction
            // under 1 KB is raised to 1 KB, so at least 1024 bytes is sent, and the cast drops any
            // fraction of a byte.
            if (((psDownload.RestrictValue * 1024) / nBWMaxDN) > 0.95)
            {
                API_SetRuleRecvLimit(psrRule, 0);
            }
            else
            {
                if (((int)psDownload.RestrictValue) < 1)
                {
                    psDownload.RestrictValue = 1.0;
                }

                nRecvLimit = (UInt64)(psDownload.RestrictValue * 1024);
                API_SetRuleRecvLimit(psrRule, nRecvLimit);
            }

            // Cleared last, so the refresh methods only resume after the new limit has been sent.
            isUsrControlPsDownload = false;
        }
        //下载进度条
        private void psDownload_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Preview events fire before the bar handles the press, so refreshes are blocked for
            // the whole drag.
            isUsrControlPsDownload = true;
        }

        //上传进度条
        private void psUpload_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Mirrors the download handler for the send limit: 0 above 95% of nBWMaxUP, otherwise
            // at least 1 KB in bytes.
            if (((psUpload.RestrictValue * 1024) / nBWMaxUP) > 0.95)
            {
                API_SetRuleSendLimit(psrRule, 0);
            }
            else
            {
                if (((int)psUpload.RestrictValue) < 1)
                {
                    psUpload.RestrictValue = 1.0;
                }

                nSendLimit = (UInt64)(psUpload.RestrictValue * 1024);
                API_SetRuleSendLimit(psrRule, nSendLimit);
            }

            isUsrControlPsUpload = false;
        }

        //上传进度条
        private void psUpload_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Set on press so that RefreshUIBWLimit and CheckMaxBW leave the upload bar alone
            // until release.
            isUsrControlPsUpload = true;
        }
        #endregion


    }
}

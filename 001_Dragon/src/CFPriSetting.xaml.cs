/*
 * Lets the user bind up to four network adapters to six priority rows and turn combining on or
 * off, using P/Invoke calls into the native RtBWCtrlMid library. The constructor runs a fixed
 * sequence. InitCFPriSetting reads the adapter count and assigns AdapterCount, whose setter
 * rebuilds the button-to-adapter map and the list of linked buttons. InitCFPriSelection then
 * spreads default choices over the rows, GetPriorityAdapterBinding replaces them with the bindings
 * the native side holds, and InitCFEnButton sets the switch. RButtonAdapterBinding, AdapterIsLink
 * and _nLinkCount are shared by these steps, so the setter must run before the others read them.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using RtUICtrlLib;
using System.Runtime.InteropServices;

namespace Dragon
{
    /// <summary>
    /// CFPriSetting.xaml 的交互逻辑
    /// </summary>
    public partial class CFPriSetting : UserControl
    {
        /// <summary>
        /// Compact list of the radio-button positions whose adapter reported a link, filled from
        /// index 0 in button order. Only the first _nLinkCount entries are meaningful; the rest
        /// stay UNDEFINE.
        /// </summary>
        private RtRadioButton.RBSelection[] AdapterIsLink = new RtRadioButton.RBSelection[MAXADAPTER];
        /// <summary>
        /// Maps a radio-button position to the native adapter index it stands for, with UNDEFINED
        /// marking a position with no adapter. It is read whenever selections are translated to or
        /// from native adapter indexes. The slot past the last position stands for UNDEFINDE and
        /// always holds UNDEFINED, so a row with no selection maps to no adapter.
        /// </summary>
        private int[] RButtonAdapterBinding = new int[MAXADAPTER + 1];
        RtRadioButton.RBQuantity _nAdapterCount = RtRadioButton.RBQuantity.UNDEFINE;//adapter count//
        const int MAXADAPTER = 4;
        private const int UNDEFINED = 0xFF;//未定义//

        /// <summary>
        /// Number of linked adapters counted by the AdapterCount setter; below two the whole
        /// control is disabled.
        /// </summary>
        int _nLinkCount;
        #region C++ API

        /// <summary>
        /// Writes the count into _nCount; InitCFPriSetting turns any nonzero value that matches no
        /// RBQuantity member into FOUR and ignores zero.
        /// </summary>
        [DllImport("RtBWCtrlMid.dll", EntryPoint = "API_GetNetAdapterCount", CallingConvention = CallingConvention.Cdecl)]
        public static extern void API_GetNetAdapterCount(ref int _nCount);

        /// <summary>
        /// A false return means the query failed; the setter then disables that adapter's choice
        /// just as it does for an unlinked one.
        /// </summary>
        [DllImport("RtBWCtrlMid.dll", EntryPoint = "API_GetSpeciAdapIsLink", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool API_GetSpeciAdapIsLink(int AdpIndex, ref bool isLink);

        /// <summary>
        /// ChangeWifiImage acts only when this returns true and the type is 1.
        /// </summary>
        [DllImport("RtBWCtrlMid.dll", EntryPoint = "API_GetSpeciAdapType", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool API_GetSpeciAdapType(int AdpIndex, ref int adapterType);//adapter:1,wifi 0 ethernet//

        /// <summary>
        /// Takes a native priority index (an ENUMPRIORITY value) and a native adapter index, not a
        /// button position, so SetCRPriorityBindAdapter translates through RButtonAdapterBinding
        /// first.
        /// </summary>
        [DllImport("RtBWCtrlMid.dll", EntryPoint = "API_SetCRPriorityBindAdapter", CallingConvention = CallingConvention.Cdecl)]
        public static extern void API_SetCRPriorityBindAdapter(int nPriorityIdx, int nAdapterIdx);

        /// <summary>
        /// Returns the native adapter index bound to a priority; ReverseAdapter2RButton turns it
        /// back into a button position.
        /// </summary>
        [DllImport("RtBWCtrlMid.dll", EntryPoint = "API_GetCRPriorityBindAdapter", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I4)]
        public static extern int API_GetCRPriorityBindAdapter(int nPriorityIdx);

        /// <summary>
        /// An int[] is blittable, so it is pinned for the call and any values the native side
        /// writes into it are visible in RButtonAdapterBinding afterwards.
        /// </summary>
        [DllImport("RtBWCtrlMid.dll", EntryPoint = "API_DllMapping2EnableAdapter", CallingConvention = CallingConvention.Cdecl)]
        public static extern void API_DllMapping2EnableAdapter(int nMaxSize, int[] MappingArray);
        #endregion

        /// <summary>
        /// Native priority indexes: FIRSTPRIORITY to FIFTHPRIORITY back rows RBPriority6 down to
        /// RBPriority2, and LOWESTPRIORITY backs RBPriority1. The other members are not used in
        /// this class.
        /// </summary>
        public enum ENUMPRIORITY
        {
            LOWESTPRIORITY = 0,
            FIRSTPRIORITY,
            SECONDPRIORITY,
            THIRDPRIORITY,
            FOURTHPRIORITY,
            FIFTHPRIORITY,
            SIXTHPRIORITY,
            SEVENTHPRIORITY,
            UNDEFINE
        };
        ///////////////////MEMBER VARIABLE/////////////////////
        private SystemInfo systemInfo;

        ///////////////////PUBLIC PROPERTY///////////////////////
        public RtRadioButton.RBQuantity AdapterCount
        {
            get { return _nAdapterCount; }
            // Setting the count rebuilds all link state from scratch; it is the only place
            // AdapterIsLink, RButtonAdapterBinding and _nLinkCount are filled. Assigning it again
            // repeats the native queries and, with fewer than two links, disables the control and
            // shows the message again.
            set
            {
                _nAdapterCount = value;
                for (int i = 0; i < AdapterIsLink.Length; i++)
                {
                    AdapterIsLink[i] = RtRadioButton.RBSelection.UNDEFINDE;
                }
                // Every position starts as UNDEFINED, so any entry the native mapping leaves
                // untouched is skipped by the loop below.
                for (int i = 0; i < RButtonAdapterBinding.Length; i++)
                {
                    RButtonAdapterBinding[i] = UNDEFINED;
                }

                API_DllMapping2EnableAdapter(MAXADAPTER, RButtonAdapterBinding);

                // All six rows get the same button count, so button position i means the same
                // adapter in every row.
                RBPriority6.rtRBQuantity = _nAdapterCount;
                RBPriority5.rtRBQuantity = _nAdapterCount;
                RBPriority4.rtRBQuantity = _nAdapterCount;
                RBPriority3.rtRBQuantity = _nAdapterCount;
                RBPriority2.rtRBQuantity = _nAdapterCount;
                RBPriority1.rtRBQuantity = _nAdapterCount;

                _nLinkCount = 0;

                // Walks the button positions up to the adapter count. A position with a mapped
                // adapter is enabled in all six rows only if the link query succeeds and reports a
                // link, and it is then appended to AdapterIsLink. For example, if positions 0 and
                // 2 are linked and 1 is not, AdapterIsLink starts with the selections for 0 and 2
                // and _nLinkCount ends at 2.
                for (int i = 0; i < (int)_nAdapterCount; i++)
                {
                    int nAdpIdx = RButtonAdapterBinding[i];

                    if (nAdpIdx != UNDEFINED)
                    {
                        ChangeWifiImage(nAdpIdx, (RtRadioButton.RBSelection)i);

                        bool _isLink = false;

                        if (API_GetSpeciAdapIsLink(nAdpIdx, ref _isLink))
                        {
                            if (_isLink)
                            {
                                AdapterIsLink[_nLinkCount] = (RtRadioButton.RBSelection)i;
                                _nLinkCount++;

                                RBPriority6.EnableSelection((RtRadioButton.RBSelection)i, true);
                                RBPriority5.EnableSelection((RtRadioButton.RBSelection)i, true);
                                RBPriority4.EnableSelection((RtRadioButton.RBSelection)i, true);
                                RBPriority3.EnableSelection((RtRadioButton.RBSelection)i, true);
                                RBPriority2.EnableSelection((RtRadioButton.RBSelection)i, true);
                                RBPriority1.EnableSelection((RtRadioButton.RBSelection)i, true);
                            }
                            else
                            {
                                RBPriority6.EnableSelection((RtRadioButton.RBSelection)i, false);
                                RBPriority5.EnableSelection((RtRadioButton.RBSelection)i, false);
                                RBPriority4.EnableSelection((RtRadioButton.RBSelection)i, false);
                                RBPriority3.EnableSelection((RtRadioButton.RBSelection)i, false);
                                RBPriority2.EnableSelection((RtRadioButton.RBSelection)i, false);
                                RBPriority1.EnableSelection((RtRadioButton.RBSelection)i, false);
                            }
                        }
                        else
                        {
                            RBPriority6.EnableSelection((RtRadioButton.RBSelection)i, false);
                            RBPriority5.EnableSelection((RtRadioButton.RBSelection)i, false);
                            RBPriority4.EnableSelection((RtRadioButton.RBSelection)i, false);
                            RBPriority3.EnableSelection((RtRadioButton.RBSelection)i, false);
                            RBPriority2.EnableSelection((RtRadioButton.RBSelection)i, false);
                            RBPriority1.EnableSelection((RtRadioButton.RBSelection)i, false);
                        }
                    }
                }

                // With zero or one linked adapter there is nothing to combine, so the whole
                // control is disabled and the message is shown once per assignment.
                if (_nLinkCount < 2)
                {
                    IsEnabled = false;
                    MessageBox.Show("There is no two or more than two network was linked, so disable this feature");
                }
            }
        }

        /// <summary>
        /// The adapter's type is queried by its native index, and its button position chooses
        /// which icon changes. Ethernet adapters or failed queries keep whatever image they
        /// already have.
        /// </summary>
        private void ChangeWifiImage(int nAdpIndex, RtRadioButton.RBSelection position)
        {
            int nType = 0;

            if (API_GetSpeciAdapType(nAdpIndex, ref nType))
            {
                if (nType == 1)//wifi//
                {
                    switch (position)
                    {
                        case RtRadioButton.RBSelection.FIRST:
                            imgNic1.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("image/SP_CF_Wifi_1.png", UriKind.Relative));
                            break;
                        case RtRadioButton.RBSelection.SECOND:
                            imgNic2.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("image/SP_CF_Wifi_1.png", UriKind.Relative));
                            break;
                        case RtRadioButton.RBSelection.THIRD:
                            imgNic3.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("image/SP_CF_Wifi_1.png", UriKind.Relative));
                            break;
                        case RtRadioButton.RBSelection.FOURTH:
                            imgNic4.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("image/SP_CF_Wifi_1.png", UriKind.Relative));
                            break;
                        default:
                            break;
                    }
                }

            }
        }


        ////////////////////PRIVATE FUNCTION/////////////////////
        private void InitCFPriSelection()
        {
            // Default spread of the linked adapters over the six rows, with RBPriority6 highest.
            // The case labels compare _nLinkCount with the integer values of the RBQuantity
            // members. TWO splits the rows three and three between the first two linked
            // adapters, and THREE gives each adapter two rows. FOUR gives the first
            // two adapters one row each and the last two adapters two rows each, and any other
            // count uses the first layout. The constructor then calls GetPriorityAdapterBinding,
            // which overwrites these defaults.
            RtRadioButton.RBSelection LINKADAPTER1 = AdapterIsLink[0];
            RtRadioButton.RBSelection LINKADAPTER2 = AdapterIsLink[1];
            RtRadioButton.RBSelection LINKADAPTER3 = AdapterIsLink[2];
            RtRadioButton.RBSelection LINKADAPTER4 = AdapterIsLink[3];
            switch (_nLinkCount)
            {
                case (int)RtRadioButton.RBQuantity.TWO:
                    RBPriority6.rtRBSelection = LINKADAPTER1;
                    RBPriority5.rtRBSelection = LINKADAPTER1;
                    RBPriority4.rtRBSelection = LINKADAPTER1;
                    RBPriority3.rtRBSelection = LINKADAPTER2;
                    RBPriority2.rtRBSelection = LINKADAPTER2;
                    RBPriority1.rtRBSelection = LINKADAPTER2;
                    break;
                case (int)RtRadioButton.RBQuantity.THREE:
                    RBPriority6.rtRBSelection = LINKADAPTER1;
                    RBPriority5.rtRBSelection = LINKADAPTER1;
                    RBPriority4.rtRBSelection = LINKADAPTER2;
                    RBPriority3.rtRBSelection = LINKADAPTER2;
                    RBPriority2.rtRBSelection = LINKADAPTER3;
                    RBPriority1.rtRBSelection = LINKADAPTER3;
                    break;
                case (int)RtRadioButton.RBQuantity.FOUR:
                    RBPriority6.rtRBSelection = LINKADAPTER1;
                    RBPriority5.rtRBSelection = LINKADAPTER2;
                    RBPriority4.rtRBSelection = LINKADAPTER3;
                    RBPriority3.rtRBSelection = LINKADAPTER3;
                    RBPriority2.rtRBSelection = LINKADAPTER4;
                    RBPriority1.rtRBSelection = LINKADAPTER4;
                    break;
                default:
                    RBPriority6.rtRBSelection = LINKADAPTER1;
                    RBPriority5.rtRBSelection = LINKADAPTER1;
                    RBPriority4.rtRBSelection = LINKADAPTER1;
                    RBPriority3.rtRBSelection = LINKADAPTER2;
                    RBPriority2.rtRBSelection = LINKADAPTER2;
                    RBPriority1.rtRBSelection = LINKADAPTER2;
                    break;
            }
        }

        /// <summary>
        /// Assigns AdapterCount, which runs the setter's full rebuild. A count of zero skips the
        /// assignment, so _nAdapterCount stays UNDEFINE, the setter never runs and _nLinkCount
        /// stays 0.
        /// </summary>
        private void InitCFPriSetting()
        {
            int _nCount = 0;
            API_GetNetAdapterCount(ref _nCount);
            switch (_nCount)
            {
                case (int)RtRadioButton.RBQuantity.ONE:
                    AdapterCount = RtRadioButton.RBQuantity.ONE;
                    break;
                case (int)RtRadioButton.RBQuantity.TWO:
                    AdapterCount = RtRadioButton.RBQuantity.TWO;
                    break;
                case (int)RtRadioButton.RBQuantity.THREE:
                    AdapterCount = RtRadioButton.RBQuantity.THREE;
                    break;
                case (int)RtRadioButton.RBQuantity.FOUR:
                    AdapterCount = RtRadioButton.RBQuantity.FOUR;
                    break;
                case 0:
                    break;
                default:
                    AdapterCount = RtRadioButton.RBQuantity.FOUR;
                    break;
            }
            // Shows one icon per adapter; the default case, reached when the count was zero, shows
            // only the first icon.
            switch (_nAdapterCount)
            {
                case RtRadioButton.RBQuantity.ONE:
                    imgNic1.Visibility = System.Windows.Visibility.Visible;
                    imgNic2.Visibility = System.Windows.Visibility.Hidden;
                    imgNic3.Visibility = System.Windows.Visibility.Hidden;
                    imgNic4.Visibility = System.Windows.Visibility.Hidden;
                    break;
                case RtRadioButton.RBQuantity.TWO:
                    imgNic1.Visibility = System.Windows.Visibility.Visible;
                    imgNic2.Visibility = System.Windows.Visibility.Visible;
                    imgNic3.Visibility = System.Windows.Visibility.Hidden;
                    imgNic4.Visibility = System.Windows.Visibility.Hidden;
                    break;
                case RtRadioButton.RBQuantity.THREE:
                    imgNic1.Visibility = System.Windows.Visibility.Visible;
                    imgNic2.Visibility = System.Windows.Visibility.Visible;
                    imgNic3.Visibility = System.Windows.Visibility.Visible;
                    imgNic4.Visibility = System.Windows.Visibility.Hidden;
                    break;
                case RtRadioButton.RBQuantity.FOUR:
                    imgNic1.Visibility = System.Windows.Visibility.Visible;
                    imgNic2.Visibility = System.Windows.Visibility.Visible;
                    imgNic3.Visibility = System.Windows.Visibility.Visible;
                    imgNic4.Visibility = System.Windows.Visibility.Visible;
                    break;
                default:
                    imgNic1.Visibility = System.Windows.Visibility.Visible;
                    imgNic2.Visibility = System.Windows.Visibility.Hidden;
                    imgNic3.Visibility = System.Windows.Visibility.Hidden;
                    imgNic4.Visibility = System.Windows.Visibility.Hidden;
                    break;
            }
        }

        /// <summary>
        /// While combining is on, the priority grid is disabled so bindings cannot be edited; when
        /// it is off they become editable again.
        /// </summary>
        private void InitCFEnButton()
        {
            if (systemInfo.IsEnableCrossFire)
            {
                imgCFSwitch.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("image/SP_CF_switch_on.png", UriKind.Relative));
                grPrioritySetting.IsEnabled = false;
            }
            else
            {
                imgCFSwitch.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("image/SP_CF_switch_off.png", UriKind.Relative));
                grPrioritySetting.IsEnabled = true;
            }
        }

        /// <summary>
        /// The row-to-priority pairing here must mirror SetCRPriorityBindAdapter, or a saved
        /// binding would come back in a different row. An adapter that no button position maps to
        /// yields UNDEFINDE for that row.
        /// </summary>
        private void GetPriorityAdapterBinding()
        {
            RBPriority1.rtRBSelection = ReverseAdapter2RButton(API_GetCRPriorityBindAdapter((int)ENUMPRIORITY.LOWESTPRIORITY));
            RBPriority6.rtRBSelection = ReverseAdapter2RButton(API_GetCRPriorityBindAdapter((int)ENUMPRIORITY.FIRSTPRIORITY));
            RBPriority5.rtRBSelection = ReverseAdapter2RButton(API_GetCRPriorityBindAdapter((int)ENUMPRIORITY.SECONDPRIORITY));
            RBPriority4.rtRBSelection = ReverseAdapter2RButton(API_GetCRPriorityBindAdapter((int)ENUMPRIORITY.THIRDPRIORITY));
            RBPriority3.rtRBSelection = ReverseAdapter2RButton(API_GetCRPriorityBindAdapter((int)ENUMPRIORITY.FOURTHPRIORITY));
            RBPriority2.rtRBSelection = ReverseAdapter2RButton(API_GetCRPriorityBindAdapter((int)ENUMPRIORITY.FIFTHPRIORITY));
        }

        /// <summary>
        /// Linear search of RButtonAdapterBinding for the native adapter index, bounded by both the
        /// adapter count and the array size. If two positions hold the same index, the later one
        /// wins. Example: with bindings {3, 5, UNDEFINED, UNDEFINED} and a count that covers the
        /// first two positions, adapter 5 gives the selection for position 1 and adapter 7 gives
        /// UNDEFINDE.
        /// </summary>
        private RtRadioButton.RBSelection ReverseAdapter2RButton(int nAdapter)
        {
            RtRadioButton.RBSelection nRet = RtRadioButton.RBSelection.UNDEFINDE;

            for (int i = 0; i < (int)_nAdapterCount && i < MAXADAPTER; i++)
            {
                if (RButtonAdapterBinding[i] == nAdapter)
                {
                    nRet = (RtRadioButton.RBSelection)i;
                }
            }

            return nRet;
        }

        ///////////////////////////////MEMBER FUNCTION//////////////////////////////////
        public CFPriSetting(SystemInfo _systemInfo)
        {
            InitializeComponent();

            systemInfo = _systemInfo;

            // The order matters: the count is set first because the next steps read the link list
            // and map it builds, and the native bindings are read last so they replace the
            // defaults.
            InitCFPriSetting();

            InitCFPriSelection();

            GetPriorityAdapterBinding();

            // The switch image and grid enablement follow the flag already stored in systemInfo.
            InitCFEnButton();
        }

        /// <summary>
        /// Toggles combining. Turning it on first sends the six rows' bindings to the native side,
        /// then sets the flag and locks the grid. Turning it off only clears the flag and unlocks
        /// the grid, without sending anything.
        /// </summary>
        private void bnEnableCF_Click(object sender, RoutedEventArgs e)
        {
            if (!systemInfo.IsEnableCrossFire)
            {
                imgCFSwitch.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("image/SP_CF_switch_on.png", UriKind.Relative));

                SetCRPriorityBindAdapter();

                systemInfo.IsEnableCrossFire = true;

                grPrioritySetting.IsEnabled = false;
            }
            else
            {
                imgCFSwitch.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("image/SP_CF_switch_off.png", UriKind.Relative));

                systemInfo.IsEnableCrossFire = false;

                grPrioritySetting.IsEnabled = true;
            }
        }

        /// <summary>
        /// 排序1交火绑定网卡(处理已经交火)
        /// </summary>
        private void SetCRPriorityBindAdapter()
        {
            // Translates each row's button position back to a native adapter index and sends it
            // with that row's priority. A row whose position maps to UNDEFINED, as UNDEFINDE does,
            // is skipped, leaving the native binding for that priority unchanged.
            int nTemp = UNDEFINED;

            nTemp = RButtonAdapterBinding[(int)RBPriority6.rtRBSelection];
            if (nTemp != UNDEFINED)
                API_SetCRPriorityBindAdapter((int)ENUMPRIORITY.FIRSTPRIORITY, nTemp);

            nTemp = RButtonAdapterBinding[(int)RBPriority5.rtRBSelection];
            if (nTemp != UNDEFINED)
                API_SetCRPriorityBindAdapter((int)ENUMPRIORITY.SECONDPRIORITY, nTemp);

            nTemp = RButtonAdapterBinding[(int)RBPriority4.rtRBSelection];
            if (nTemp != UNDEFINED)
                API_SetCRPriorityBindAdapter((int)ENUMPRIORITY.THIRDPRIORITY, nTemp);

            nTemp = RButtonAdapterBinding[(int)RBPriority3.rtRBSelection];
            if (nTemp != UNDEFINED)
                API_SetCRPriorityBindAdapter((int)ENUMPRIORITY.FOURTHPRIORITY, nTemp);

            nTemp = RButtonAdapterBinding[(int)RBPriority2.rtRBSelection];
            if (nTemp != UNDEFINED)
                API_SetCRPriorityBindAdapter((int)ENUMPRIORITY.FIFTHPRIORITY, nTemp);

            // RBPriority1 goes to LOWESTPRIORITY, matching the read side in
            // GetPriorityAdapterBinding.
            nTemp = RButtonAdapterBinding[(int)RBPriority1.rtRBSelection];
            if (nTemp != UNDEFINED)
                API_SetCRPriorityBindAdapter((int)ENUMPRIORITY.LOWESTPRIORITY, nTemp);
        }

    }
}

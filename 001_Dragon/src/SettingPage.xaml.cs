/*
 * The Setting tab: a row of four tab buttons above a page-transition control. It shows the
 * user-defined program list, the installed programs that can be added to that list, the
 * CrossFire adapter priorities, and the user-defined programs alone. Each page is built new on
 * each visit, so it shows fresh data.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Dragon
{
    public partial class SettingPage : UserControl
    {
        SystemInfo systemInfo;
        ListNetworkProcess listNetworkProcess;

        private enum UITAB
        {
            USRDEFINE = 1,
            ADDAPP = 2,
            CROSSFIRE = 3,
            USRDEFLIST = 4
        };

        public SettingPage(SystemInfo _systemInfo, ListNetworkProcess _listNetworkProcess)
        {
            InitializeComponent();
            systemInfo = _systemInfo;
            listNetworkProcess = _listNetworkProcess;

            pageTransitionCtrl.TransitionType = RtUICtrlLib.PageTransitionType.SlideAndFade;
            UserSelectTAB(UITAB.USRDEFINE);
            pageTransitionCtrl.ShowPage(new UsrDefPage(systemInfo, listNetworkProcess));
        }

        private void UserSelectTAB(UITAB _uiTab)
        {
            bnUsrDefine.IsSelected = _uiTab == UITAB.USRDEFINE;
            bnAddApp.IsSelected = _uiTab == UITAB.ADDAPP;
            bnCrossFire.IsSelected = _uiTab == UITAB.CROSSFIRE;
            bnUsrDefList.IsSelected = _uiTab == UITAB.USRDEFLIST;
        }

        private void bnUsrDefine_Click(object sender, RoutedEventArgs e)
        {
            if (false == bnUsrDefine.IsSelected)
            {
                UserSelectTAB(UITAB.USRDEFINE);
                pageTransitionCtrl.ShowPage(new UsrDefPage(systemInfo, listNetworkProcess));
            }
        }

        private void bnAddApp_Click(object sender, RoutedEventArgs e)
        {
            if (false == bnAddApp.IsSelected)
            {
                UserSelectTAB(UITAB.ADDAPP);
                pageTransitionCtrl.ShowPage(new UsrAddProgramPage(systemInfo.GetListAllProcess()));
            }
        }

        private void bnCrossFire_Click(object sender, RoutedEventArgs e)
        {
            if (false == bnCrossFire.IsSelected)
            {
                UserSelectTAB(UITAB.CROSSFIRE);
                pageTransitionCtrl.ShowPage(new CFPriSetting(systemInfo));
            }
        }

        private void bnUsrDefList_Click(object sender, RoutedEventArgs e)
        {
            if (false == bnUsrDefList.IsSelected)
            {
                UserSelectTAB(UITAB.USRDEFLIST);
                pageTransitionCtrl.ShowPage(new UsrDefSubPage(systemInfo.GetListAllProcess().GetUsrDefList()));
            }
        }
    }
}

/*
 * Code-behind for the traffic page, in which mode buttons and sort buttons drive a
 * ListNetworkProcess and a SystemInfo handed in by the caller. A click on a mode that isn't
 * already selected runs a fixed sequence: highlight its button, save group info under the mode
 * being left, store the new mode in SystemInfo, notify the process list, sort by priority and
 * rebind the ListView. Sort buttons reorder the list and rebind it without touching the mode.
 * UserModeSelected keeps the five mode buttons with at most one selected and sets whether Auto can
 * be clicked.
 */
using System.Windows;
using System.Windows.Controls;

namespace Dragon
{       
    public partial class MainPage : UserControl
    {
        /// <summary>
        /// Shared with the caller; its UsrSelModeType is read on construction and overwritten on
        /// every accepted mode click.
        /// </summary>
        private SystemInfo systemInfo;
        /// <summary>
        /// Holds the process list and its order; the page never edits items itself, it asks for a
        /// sort and binds UIListProcessList.
        /// </summary>
        private ListNetworkProcess listNetworkProcess;

        /// <summary>
        /// Restores the stored mode without calling SaveGroupProcessInfo, because no previous mode
        /// is being left, and lists by group rather than by priority as the mode clicks do.
        /// </summary>
        public MainPage(ListNetworkProcess _listNetworkProcess, SystemInfo _systemInfo)
        {
            InitializeComponent();
            listNetworkProcess = _listNetworkProcess;
            systemInfo = _systemInfo;

            //设置当前模式
            UserModeSelected(systemInfo.UsrSelModeType);
            listNetworkProcess.UserSelectModeChanged();
            listNetworkProcess.SortByGroup();
            lvListNetworkProcess.ItemsSource = listNetworkProcess.UIListProcessList;

        }

        private void bnAutoMode_Click(object sender, RoutedEventArgs e)
        {
            // Clicking the mode that is already selected does nothing, so the list and stored mode
            // are not rebuilt.
            if (bnAutoMode.IsSelected == false)
            {
                UserModeSelected(ModeType.USR_SEL_AUTO);
                // Runs before the assignment below, so it receives the mode being left; swapping
                // the two lines would pass the new mode instead.
                listNetworkProcess.SaveGroupProcessInfo(systemInfo.UsrSelModeType);
                systemInfo.UsrSelModeType = ModeType.USR_SEL_AUTO;
                // Called after the assignment, so the list is refreshed once UsrSelModeType
                // already holds the new mode.
                listNetworkProcess.UserSelectModeChanged();
                listNetworkProcess.SortByPriority();
                // Rebinding after the sort makes the ListView show the collection as the sort left
                // it.
                lvListNetworkProcess.ItemsSource = listNetworkProcess.UIListProcessList;
            }
        }

        private void bnGameMode_Click(object sender, RoutedEventArgs e)
        {
            if (bnGameMode.IsSelected == false)
            {
                UserModeSelected(ModeType.USR_SEL_GAME);
                // Same sequence as the Auto handler; save, assign and refresh depend on this order
                // in the same way.
                listNetworkProcess.SaveGroupProcessInfo(systemInfo.UsrSelModeType);
                systemInfo.UsrSelModeType = ModeType.USR_SEL_GAME;
                listNetworkProcess.UserSelectModeChanged();
                listNetworkProcess.SortByPriority();
                lvListNetworkProcess.ItemsSource = listNetworkProcess.UIListProcessList;
            }
        }

        private void bnStreamMode_Click(object sender, RoutedEventArgs e)
        {
            if (bnStreamMode.IsSelected == false)
            {
                UserModeSelected(ModeType.USR_SEL_STREAM);
                listNetworkProcess.SaveGroupProcessInfo(systemInfo.UsrSelModeType);
                systemInfo.UsrSelModeType = ModeType.USR_SEL_STREAM;
                listNetworkProcess.UserSelectModeChanged();
                listNetworkProcess.SortByPriority();
                lvListNetworkProcess.ItemsSource = listNetworkProcess.UIListProcessList;
            }
        }

        private void bnBrowserMode_Click(object sender, RoutedEventArgs e)
        {
            if (bnBrowserMode.IsSelected == false)
            {
                UserModeSelected(ModeType.USR_SEL_BROWSER);
                listNetworkProcess.SaveGroupProcessInfo(systemInfo.UsrSelModeType);
                systemInfo.UsrSelModeType = ModeType.USR_SEL_BROWSER;
                listNetworkProcess.UserSelectModeChanged();
                listNetworkProcess.SortByPriority();
                lvListNetworkProcess.ItemsSource = listNetworkProcess.UIListProcessList;
            }
        }

        private void bnUsrDefineMode_Click(object sender, RoutedEventArgs e)
        {

            // Checked before the selection test, so whenever the custom list is empty the warning
            // appears and nothing changes, even if custom mode is already selected.
            if (systemInfo.IsUsrDefListEmpty())
            {
                MessageBox.Show(Dragon.Properties.Resources.strLocUsrDefineWarning);
                return;
            }

            if (bnUsrDefineMode.IsSelected == false)
            {
                UserModeSelected(ModeType.USR_SEL_DEFINED);
                // The mode being left is saved here only after the empty-list check has passed, so
                // a refused click saves nothing.
                listNetworkProcess.SaveGroupProcessInfo(systemInfo.UsrSelModeType);
                systemInfo.UsrSelModeType = ModeType.USR_SEL_DEFINED;
                listNetworkProcess.UserSelectModeChanged();
                listNetworkProcess.SortByPriority();
                lvListNetworkProcess.ItemsSource = listNetworkProcess.UIListProcessList;
            }
        }

        /// <summary>
        /// Sort buttons change only the order of the list; the stored mode and the button selection
        /// stay as they are.
        /// </summary>
        private void bnSortGroup_Click(object sender, RoutedEventArgs e)
        {
            listNetworkProcess.SortByGroup();
            lvListNetworkProcess.ItemsSource = listNetworkProcess.UIListProcessList;
        }

        private void bnSortAppName_Click(object sender, RoutedEventArgs e)
        {
            listNetworkProcess.SortByName();
            lvListNetworkProcess.ItemsSource = listNetworkProcess.UIListProcessList;
        }


        private void bnSortPriority_Click(object sender, RoutedEventArgs e)
        {
            listNetworkProcess.SortByPriority();
            lvListNetworkProcess.ItemsSource = listNetworkProcess.UIListProcessList;
        }

        private void bnSortBlock_Click(object sender, RoutedEventArgs e)
        {
            listNetworkProcess.SortByBlock();
            lvListNetworkProcess.ItemsSource = listNetworkProcess.UIListProcessList;

        }

        private void bnSortLimit_Click(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Sets all five IsSelected flags in every branch, so at most one mode button ends up
        /// highlighted. For example, USR_SEL_SILENT highlights the user-defined button, while
        /// USR_SEL_ADVANCED or UNKNOW_TYPE clears all five.
        /// </summary>
        private void UserModeSelected(ModeType _modeType)
        {
            // Set on every call whatever the mode, so Auto can appear selected yet disabled when
            // IsAutoPriority is false.
            bnAutoMode.IsEnabled = systemInfo.IsAutoPriority;
            switch (_modeType)
            {
                case ModeType.USR_SEL_AUTO:
                    {
                        bnAutoMode.IsSelected = true;
                        bnGameMode.IsSelected = false;
                        bnStreamMode.IsSelected = false;
                        bnBrowserMode.IsSelected = false;
                        bnUsrDefineMode.IsSelected = false;
                    }
                    break;
                case ModeType.USR_SEL_GAME:
                    {
                        bnAutoMode.IsSelected = false;
                        bnGameMode.IsSelected = true;
                        bnStreamMode.IsSelected = false;
                        bnBrowserMode.IsSelected = false;
                        bnUsrDefineMode.IsSelected = false;
                    }
                    break;
                case ModeType.USR_SEL_STREAM:
                    {
                        bnAutoMode.IsSelected = false;
                        bnGameMode.IsSelected = false;
                        bnStreamMode.IsSelected = true;
                        bnBrowserMode.IsSelected = false;
                        bnUsrDefineMode.IsSelected = false;
                    }
                    break;
                case ModeType.USR_SEL_BROWSER:
                    {
                        bnAutoMode.IsSelected = false;
                        bnGameMode.IsSelected = false;
                        bnStreamMode.IsSelected = false;
                        bnBrowserMode.IsSelected = true;
                        bnUsrDefineMode.IsSelected = false;
                    }
                    break;
                // Silent mode has no button of its own and is shown as the user-defined button.
                case ModeType.USR_SEL_SILENT:
                case ModeType.USR_SEL_DEFINED:
                    {
                        bnAutoMode.IsSelected = false;
                        bnGameMode.IsSelected = false;
                        bnStreamMode.IsSelected = false;
                        bnBrowserMode.IsSelected = false;
                        bnUsrDefineMode.IsSelected = true;
                    }
                    break;
                case ModeType.UNKNOW_TYPE:
                    {
                        bnAutoMode.IsSelected = false;
                        bnGameMode.IsSelected = false;
                        bnStreamMode.IsSelected = false;
                        bnBrowserMode.IsSelected = false;
                        bnUsrDefineMode.IsSelected = false;
                    }
                    break;
                // Advanced mode, like an unknown mode, leaves no mode button highlighted.
                case ModeType.USR_SEL_ADVANCED:
                    {
                        bnAutoMode.IsSelected = false;
                        bnGameMode.IsSelected = false;
                        bnStreamMode.IsSelected = false;
                        bnBrowserMode.IsSelected = false;
                        bnUsrDefineMode.IsSelected = false;
                    }
                    break;
                // Any value not matched above falls back to showing Auto as selected.
                default:
                    {
                        bnAutoMode.IsSelected = true;
                        bnGameMode.IsSelected = false;
                        bnStreamMode.IsSelected = false;
                        bnBrowserMode.IsSelected = false;
                        bnUsrDefineMode.IsSelected = false;
                    }
                    break;
            }
        }

        
    }
}

/*
 * Keeps an observable list of ProcessItem rows in step with a native rule table, refreshed every
 * 500 ms by a dispatcher timer. Each tick reads the available bandwidth again and, when auto
 * priority is on, the foreground program. It then adds rows for rules that have live connections
 * and are shown, copies rates, priority, block and limits from native memory into every row, and
 * drops rows whose connections are gone. Priorities follow the user-selected mode held in
 * systemInfo. Per-mode lists of hand-set priorities are captured from the rows by
 * SaveGroupProcessInfo, written by Save2File and read back by OpenFile in the constructor.
 * Foreground detection sets CurrentProcess, currentMode and isModeChange, and the next row refresh
 * applies that change once and then clears the flag.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Threading;
using System.Windows.Forms;

using Dragon;

namespace Dragon
{
    /// <summary>
    /// All work runs on the dispatcher thread that built the timers, so the rows are only changed
    /// from timer ticks and from public calls made on that same thread.
    /// </summary>
    public class ListNetworkProcess
    {

        /// <summary>
        /// Rows in the current user-selected group are inserted at index 0 and other new rows are
        /// appended. The sort methods swap in a new collection instance, so holders of the old
        /// reference stop seeing updates.
        /// </summary>
        public ObservableCollection<ProcessItem> UIListProcessList { get; set; }

        private List<ulong> NetworkProcessList = new List<ulong>();

        /// <summary>
        /// DispatcherTimer fields take Dispatcher.CurrentDispatcher when the object is built, so
        /// the constructor must run on the UI thread that will handle the ticks.
        /// </summary>
        private DispatcherTimer TimerRefreshUI = new DispatcherTimer();
        private DispatcherTimer TimerGetActiveWindow = new DispatcherTimer();
        /// <summary>
        /// Foreground program name with ".exe" appended, compared case-insensitively. It starts
        /// empty, so the first foreground program found counts as a change unless that program is
        /// this application itself.
        /// </summary>
        private String CurrentProcess = "";
        /// <summary>
        /// Group of the foreground program as classified by systemInfo.CheckModeType. It only
        /// affects priorities on passes where isModeChange is set.
        /// </summary>
        private ModeType currentMode = ModeType.GAME_TYPE;
        /// <summary>
        /// Records the last sort applied. ClearSorting resets it without reordering anything.
        /// </summary>
        private Sorting currentSort = Sorting.None;

        private const int MAXADAPTER = 4;
        /// <summary>
        /// Passed as the adapter index to RefreshGroupUI when CrossFire is disabled.
        /// </summary>
        private const int UNDEFINED = 255;

        /// <summary>
        /// Filled by API_GetAvailableBW in the constructor and on every tick. These values are
        /// handed to new rows and re-applied to all rows through CheckMaxBW in IsRuleExist.
        /// </summary>
        private uint nBWMaxDN;
        private uint nBWMaxUP;

        /// <summary>
        /// Shared with the caller. This class reads UsrSelModeType and IsAutoPriority and also
        /// writes UsrSelModeType (to USR_SEL_ADVANCED), so that change is visible to every other
        /// holder.
        /// </summary>
        private SystemInfo systemInfo;
        NotifyIcon notifyIcon;

        //program selection

        private List<ProcessInfo> AutoProcessInfoList = new List<ProcessInfo>();
        /// <summary>
        /// One list per user-selectable mode, holding priorities the user set by hand. ProcessInfo
        /// is a struct, since its fields are assigned without new, so each entry is a copy.
        /// OpenFile appends to these lists, SaveGroupProcessInfo replaces one list at a time,
        /// Save2File writes them all, and ChangePriorityByUsrSelMode looks entries up by name.
        /// </summary>
        private List<ProcessInfo> GameProcessInfoList = new List<ProcessInfo>();
        private List<ProcessInfo> StreamProcessInfoList = new List<ProcessInfo>();
        private List<ProcessInfo> BrowserProcessInfoList = new List<ProcessInfo>();
        private List<ProcessInfo> UsrDefProcessInfoList = new List<ProcessInfo>();
        /// <summary>
        /// Used by GetActiveWindow to find the window that has focus.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern IntPtr GetForegroundWindow();
        /// <summary>
        /// The return value is the thread id; the process id comes back through the out parameter
        /// and is 0 when no owning process is found.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern IntPtr GetWindowThreadProcessId(IntPtr hWnd, out uint ProcessId);
        /// <summary>
        /// Native rule-table pointers are carried as ulong. GetTableRow and
        /// GetFirstRule/GetNextRule walk one row's rules as a chain that ends at 0.
        /// </summary>
        [DllImport("RtBWCtrlMid.dll", EntryPoint = "API_GetRuleTableMemAddr", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U8)]
        public static extern ulong API_GetRuleTableMemAddr();
        [DllImport("RtBWCtrlMid.dll", EntryPoint = "API_GetTableRow", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U8)]
        public static extern ulong API_GetTableRow(ulong pqRuleTable, uint nRow);
        [DllImport("RtBWCtrlMid.dll", EntryPoint = "API_GetFirstRule", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U8)]
        public static extern ulong API_GetFirstRule(ulong pqRuleRow);
        [DllImport("RtBWCtrlMid.dll", EntryPoint = "API_GetNextRule", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U8)]
        public static extern ulong API_GetNextRule(ulong psrRule);
        /// <summary>
        /// Fills the two caller-supplied buffers with the rule's process name and path.
        /// GetAllNetworkProcess ignores the bool result.
        /// </summary>
        [DllImport("RtBWCtrlMid.dll", EntryPoint = "API_GetProcessNameByRule", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool API_GetProcessNameByRule(ulong psrRule, [MarshalAs(UnmanagedType.LPWStr)] StringBuilder ProcessName, [MarshalAs(UnmanagedType.LPWStr)] StringBuilder ProcessPath);
        /// <summary>
        /// Reads six counters for one rule through ref parameters: download, upload, priority,
        /// block state, send limit and receive limit.
        /// </summary>
        [DllImport("RtBWCtrlMid.dll", EntryPoint = "API_DrawListMem", CallingConvention = CallingConvention.Cdecl)]
        public static extern void API_DrawListMem(ulong psrRule, ref ulong nDownload, ref ulong nUpload,
                ref ulong nPriority, ref ulong nBlock, ref ulong nSendLimit, ref ulong nRecvLimit);
        /// <summary>
        /// The same check decides both when a rule gets a row in GetAllNetworkProcess and when that
        /// row is dropped in RemoveCurItemData.
        /// </summary>
        [DllImport("RtBWCtrlMid.dll", EntryPoint = "API_IsPsrRuleConnExist", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool API_IsPsrRuleConnExist(ulong psrRule);
        [DllImport("RtBWCtrlMid.dll", EntryPoint = "API_IsShown", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool API_IsShown(ulong psrRule);
        /// <summary>
        /// Called for every rule that fails the connection-or-shown test while the table is walked.
        /// </summary>
        [DllImport("RtBWCtrlMid.dll", EntryPoint = "API_SetRulePosition2End", CallingConvention = CallingConvention.Cdecl)]
        public static extern void API_SetRulePosition2End(ulong psrRule);
        [DllImport("RtBWCtrlMid.dll", EntryPoint = "API_GetAvailableBW", CallingConvention = CallingConvention.Cdecl)]
        public static extern void API_GetAvailableBW(ref uint nBWMaxDN, ref uint nBWMaxUP);
        /// <summary>
        /// Maps a priority index to the adapter it is bound to, using the native library's adapter
        /// numbering. GetCFUIAdapterIdx turns that number into the UI numbering.
        /// </summary>
        [DllImport("RtBWCtrlMid.dll", EntryPoint = "API_GetCRPriorityBindAdapter", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I4)]
        public static extern int API_GetCRPriorityBindAdapter(int nPriorityIdx);
        /// <summary>
        /// Returns whether the query succeeded and passes the adapter type back through the ref
        /// parameter.
        /// </summary>
        [DllImport("RtBWCtrlMid.dll", EntryPoint = "API_GetSpeciAdapType", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool API_GetSpeciAdapType(int AdpIndex, ref int adapterType);


        /// <summary>
        /// Bandwidth is read before the first table walk because CreateProcessItem passes
        /// nBWMaxDN/nBWMaxUP into each new row. The refresh timer started last also polls the
        /// foreground window when auto priority is on.
        /// </summary>
        public ListNetworkProcess(SystemInfo _systemInfo, NotifyIcon _notifyIcon)
        {
            UIListProcessList = new ObservableCollection<ProcessItem>();            
            systemInfo = _systemInfo;
            notifyIcon = _notifyIcon;
            API_GetAvailableBW(ref nBWMaxDN, ref nBWMaxUP);

            OpenFile();
            GetAllNetworkProcess();
            StartUIRefresh();
        }

        /// <summary>
        /// Captures hand-set priorities for one mode. Only USR_SEL_AUTO, GAME, STREAM, BROWSER and
        /// DEFINED have a list; any other mode returns with nothing changed. The chosen list is
        /// emptied and then refilled from rows whose user-set flag is true. Example: mode
        /// USR_SEL_GAME with row a.exe (user-set, priority 2) and row b.exe (not user-set) leaves
        /// GameProcessInfoList holding only {USR_SEL_GAME, a.exe, 2, its rule}. Nothing is written
        /// to disk until Save2File is called.
        /// </summary>
        public void SaveGroupProcessInfo(ModeType _modeType)
        {
            List<ProcessInfo> targetList;
            switch (_modeType)
            {
                case ModeType.USR_SEL_AUTO:
                    targetList = AutoProcessInfoList;
                    break;
                case ModeType.USR_SEL_GAME:
                    targetList = GameProcessInfoList;
                    break;
                case ModeType.USR_SEL_STREAM:
                    targetList = StreamProcessInfoList;
                    break;
                case ModeType.USR_SEL_BROWSER:
                    targetList = BrowserProcessInfoList;
                    break;
                case ModeType.USR_SEL_DEFINED:
                    targetList = UsrDefProcessInfoList;
                    break;
                default:
                    targetList = null;
                    break;
            }
            if (targetList == null)
                return;
            if(targetList.Count != 0)
                targetList.Clear();
            foreach (ProcessItem _processItem in UIListProcessList)
            {


                if (_processItem.GetUserSetPriority())
                {
                    ProcessInfo _processInfo;
                    // The USR_SEL_* value is stored so that OpenFile can route the saved line back
                    // to this same list.
                    _processInfo.modeType = _modeType;
                    _processInfo.priority = (Priority)_processItem.GetPriority();
                    _processInfo.ProcessName = _processItem.GetProcessName();
                    // The rule handle is kept in memory only; Save2File does not write it, so
                    // entries loaded from the file carry 0.
                    _processInfo.psrRule = _processItem.GetPsrRule();
                    targetList.Add(_processInfo);
                }
            }
        }

        /// <summary>
        /// Reads UsrBasicInfo.bin relative to the current working directory, one
        /// "mode,name,priority" line per entry. Entries are appended to whatever the lists already
        /// hold. Returns true when the whole file is read. Any exception, such as a missing file or
        /// a non-numeric field, ends reading: entries read before the error stay in the lists, an
        /// empty UsrDef.dat is created, and the method returns false.
        /// </summary>
        public bool OpenFile()
        {
            bool isResume = false;
            try
            {
                using (StreamReader sr = new StreamReader("UsrBasicInfo.bin"))
                {
                    String line;
                    while ((line = sr.ReadLine()) != null)
                    {
                        ProcessInfo _processInfo;
                        // These defaults stay in place for fields a short line lacks. For example,
                        // a line holding only a mode number yields name "" and priority LOWEST.
                        // Fields past the third are ignored.
                        _processInfo.modeType = ModeType.UNKNOW_TYPE;
                        _processInfo.ProcessName = "";
                        _processInfo.priority = Priority.LOWEST;
                        _processInfo.psrRule = 0;
                        string[] splittedString = line.Split(',');
                        int index = 0;
                        int nModeTemp = 0;
                        int nPriorityTemp = 0;
                        foreach (var _str in splittedString)
                        {
                            if (index == 0)
                            {
                                // Convert.ToInt32 throws FormatException on text such as "x",
                                // which sends the whole read into the catch block.
                                nModeTemp = System.Convert.ToInt32(_str);
                                _processInfo.modeType = (ModeType)nModeTemp;
                            }
                            if (index == 1)
                            {
                                _processInfo.ProcessName = _str;
                            }
                            if (index == 2)
                            {
                                nPriorityTemp = System.Convert.ToInt32(_str);
                                _processInfo.priority = (Priority)nPriorityTemp;
                            }
                            index++;
                        }

                        // Lines whose mode is not one of the five USR_SEL_* values are read but
                        // not stored anywhere.
                        switch (_processInfo.modeType)
                        {
                            case ModeType.USR_SEL_AUTO:
                                AutoProcessInfoList.Add(_processInfo);
                                break;
                            case ModeType.USR_SEL_GAME:
                                GameProcessInfoList.Add(_processInfo);
                                break;
                            case ModeType.USR_SEL_STREAM:
                                StreamProcessInfoList.Add(_processInfo);
                                break;
                            case ModeType.USR_SEL_BROWSER:
                                BrowserProcessInfoList.Add(_processInfo);
                                break;
                            case ModeType.USR_SEL_DEFINED:
                                UsrDefProcessInfoList.Add(_processInfo);
                                break;
                            default:
                                break;
                        }



                    }
                    sr.Close();
                    isResume = true;
                };
            }
            catch (Exception)
            {
                using (StreamWriter sw = File.CreateText("UsrDef.dat"))
                {
                    sw.Close();
                };

                isResume = false;
            }
            return isResume;
        }

        /// <summary>
        /// Overwrites UsrBasicInfo.bin, because File.CreateText truncates it, with the Auto, Game,
        /// Stream, Browser and UsrDef lists in that order. Each line uses the same
        /// "mode,name,priority" form that OpenFile parses, with both enums written as integers. For
        /// example, a game entry for a.exe at priority 2 is written as its mode's integer, then
        /// ",a.exe,2". On any exception the error is printed to the console and the method returns
        /// false.
        /// </summary>
        public bool Save2File()
        {
            bool isResume = false;
            string strFile = "UsrBasicInfo.bin";
            try
            {
                using (StreamWriter sw = File.CreateText(strFile))
                {
                    String content;
                    foreach (ProcessInfo _processInfo in AutoProcessInfoList)
                    {

                        content = string.Format("{0},{1},{2}", (int)_processInfo.modeType, _processInfo.ProcessName, (int)_processInfo.priority);
                        sw.WriteLine(content);
                    }
                    foreach (ProcessInfo _processInfo in GameProcessInfoList)
                    {

                        content = string.Format("{0},{1},{2}", (int)_processInfo.modeType, _processInfo.ProcessName, (int)_processInfo.priority);
                        sw.WriteLine(content);
                    }
                    foreach (ProcessInfo _processInfo in StreamProcessInfoList)
                    {

                        content = string.Format("{0},{1},{2}", (int)_processInfo.modeType, _processInfo.ProcessName, (int)_processInfo.priority);
                        sw.WriteLine(content);
                    }
                    foreach (ProcessInfo _processInfo in BrowserProcessInfoList)
                    {

                        content = string.Format("{0},{1},{2}", (int)_processInfo.modeType, _processInfo.ProcessName, (int)_processInfo.priority);
                        sw.WriteLine(content);
                    }
                    foreach (ProcessInfo _processInfo in UsrDefProcessInfoList)
                    {

                        content = string.Format("{0},{1},{2}", (int)_processInfo.modeType, _processInfo.ProcessName, (int)_processInfo.priority);
                        sw.WriteLine(content);
                    }
                    sw.Close();
                    isResume = true;
                };

            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
                isResume = false;
            }
            return isResume;
        }

        /// <summary>
        /// Finds the first row whose name matches _FileName, ignoring case, and passes
        /// _isSetorRemove to that row's SetUsrDefModeType. Later rows with the same name are left
        /// untouched. The return value says whether any row matched.
        /// </summary>
        public bool isUsrDefProcessExistNetworkList(String _FileName, bool _isSetorRemove)
        {
            bool _isExist = false;
            foreach (ProcessItem _processItem in UIListProcessList)
            {
                if (String.Compare(_FileName, _processItem.GetProcessName(), true) == 0)
                {
                    _processItem.SetUsrDefModeType(_isSetorRemove);
                    _isExist = true;
                    break;
                }
            }
            return _isExist;
        }

        //Sort Process List
        public void ClearSorting()
        {
            // Only the recorded sort is reset; the row order stays as it is.
            currentSort = Sorting.None;
        }
        /// <summary>
        /// OrderBy is stable, so rows with equal keys keep their current relative order. Each sort
        /// is applied once: rows added on later ticks are inserted or appended without regard to
        /// it. UIListProcessList is a plain auto-property, so replacing it raises no change
        /// notification from this class, and a bound view has to be pointed at the new collection.
        /// </summary>
        public void SortByGroup()
        {
            var sortedList = UIListProcessList.OrderBy(i => i.GetProcessItemMode());
            UIListProcessList = new ObservableCollection<ProcessItem>(sortedList);
            currentSort = Sorting.Group;
        }


        public void SortByBlock()
        {
            // IsBWLock true gives a key of -1 and false gives 0, so ascending order puts blocked
            // rows first.
            var sortedList = UIListProcessList.OrderBy(i => -1 * Convert.ToInt16(i.IsBWLock));
            UIListProcessList = new ObservableCollection<ProcessItem>(sortedList);
            currentSort = Sorting.Block;
        }

        public void SortByPriority()
        {
            var sortedList = UIListProcessList.OrderBy(i => i.GetSortPriority());
            UIListProcessList = new ObservableCollection<ProcessItem>(sortedList);
            currentSort = Sorting.Priority;
        }
        public void SortByName()
        {
            // The default string comparer used by OrderBy is culture-sensitive.
            var sortedList = UIListProcessList.OrderBy(i => i.GetProcessName());
            UIListProcessList = new ObservableCollection<ProcessItem>(sortedList);
            currentSort = Sorting.Name;
        }

        public void RollBackGroupSetting()
        {

        }

        /// <summary>
        /// Re-applies the current systemInfo.UsrSelModeType to every existing row, so call it after
        /// changing the mode. Rows created later only get the group-match forcing done in
        /// CreateProcessItem.
        /// </summary>
        public void UserSelectModeChanged()
        {

            foreach (ProcessItem _processItem in UIListProcessList)
            {
                ChangePriorityByUsrSelMode(_processItem);
            }
        }
        //function

        void GetAllNetworkProcess()
        {

            // The two MAX_PATH buffers are reused for every rule in the walk.
            ulong pqRuleTable = API_GetRuleTableMemAddr();
            ulong psrRule;
            StringBuilder ProcessName = new StringBuilder(Constants.MAX_PATH);
            StringBuilder ProcessPath = new StringBuilder(Constants.MAX_PATH);
            // Walks table rows 0 through 31. Within each row, rules that have a live connection
            // and are shown get a row in the list, and all other rules are moved to the end.
            for (uint nRow = 0; nRow < 32; nRow++)
            {
                for (psrRule = API_GetFirstRule(API_GetTableRow(pqRuleTable, nRow));
                        psrRule != 0; psrRule = API_GetNextRule(psrRule))
                {
                    if (API_IsPsrRuleConnExist(psrRule) && API_IsShown(psrRule))
                    {
                        API_GetProcessNameByRule(psrRule, ProcessName, ProcessPath);
                        // The result is not used; known rules are filtered out inside
                        // CreateProcessItem by IsRuleExist.
                        CreateProcessItem(psrRule, ProcessName.ToString(), ProcessPath.ToString());
                    }
                    else
                    {
                        API_SetRulePosition2End(psrRule);
                    }
                }
            }


        }

        /// <summary>
        /// Scans every row by rule handle and does not stop at a match, because it also pushes the
        /// current bandwidth maxima into each row through CheckMaxBW. It is called once per listed
        /// rule per tick, so that work grows with rules times rows.
        /// </summary>
        private bool IsRuleExist(ulong _psrRule)
        {
            bool isExist = false;
            foreach (ProcessItem _processItem in UIListProcessList)
            {
                _processItem.CheckMaxBW(nBWMaxDN, nBWMaxUP);
                if (_psrRule == _processItem.GetPsrRule())
                {
                    isExist = true;
                }
            }
            return isExist;
        }

        /// <summary>
        /// Tells whether a process group matches the mode the user selected. GAME_TYPE and
        /// USRGAME_TYPE both match USR_SEL_GAME. For example, BROWSER_TYPE returns true only while
        /// UsrSelModeType is USR_SEL_BROWSER. Any other group, and the auto, silent and advanced
        /// selections, give false.
        /// </summary>
        private bool isEqual2UsrSelectMode(ModeType modeType)
        {
            bool isEqual = false;
            switch (modeType)
            {
                case ModeType.GAME_TYPE:
                case ModeType.USRGAME_TYPE:
                    if (systemInfo.UsrSelModeType == ModeType.USR_SEL_GAME)
                    {
                        isEqual = true;
                    }
                    break;
                case ModeType.BROWSER_TYPE:
                    if (systemInfo.UsrSelModeType == ModeType.USR_SEL_BROWSER)
                    {
                        isEqual = true;
                    }
                    break;
                case ModeType.STREAM_TYPE:
                    if (systemInfo.UsrSelModeType == ModeType.USR_SEL_STREAM)
                    {
                        isEqual = true;
                    }
                    break;
                case ModeType.USERDEF_TYPE:
                    if (systemInfo.UsrSelModeType == ModeType.USR_SEL_DEFINED)
                    {
                        isEqual = true;
                    }
                    break;
                default:
                    break;
            }
            return isEqual;
        }

        /// <summary>
        /// Builds a row for a rule that has none yet and returns false for a known rule. The group
        /// comes from CheckModeType(name, false). The verify mode is asked for again with true only
        /// when that group is USERDEF_TYPE; otherwise both values are the same. A row in the
        /// selected group is forced to priority 1, has its priority button disabled and goes to the
        /// top. Any other row is appended with the priority its constructor gives it.
        /// </summary>
        private bool CreateProcessItem(ulong _psrRule, String ProcessName, String ProcessPath)
        {
            bool isCreated = false;
            if (!IsRuleExist(_psrRule))
            {
                ModeType processItemGroup = systemInfo.CheckModeType(ProcessName, false);
                ModeType processItemModeVerify = processItemGroup;
                if (processItemGroup == ModeType.USERDEF_TYPE)
                {
                    processItemModeVerify = systemInfo.CheckModeType(ProcessName, true);
                }
                ProcessItem processItem = new ProcessItem(_psrRule, ProcessName, ProcessPath, nBWMaxDN, nBWMaxUP, processItemGroup, processItemModeVerify);

                if (isEqual2UsrSelectMode(processItemGroup))
                {
                    processItem.SetCurPriorityForce(1, true);
                    processItem.EnablePriorityButton(false);
                    UIListProcessList.Insert(0, processItem);
                }
                else
                {
                    UIListProcessList.Add(processItem);
                }
                isCreated = true;
            }
            return isCreated;
        }



        private void StartGetActiveWindow()
        {
            // Each call attaches another Tick handler, so starting this timer more than once would
            // run GetActiveWindow several times per second.
            TimerGetActiveWindow.Interval = TimeSpan.FromSeconds(1);
            TimerGetActiveWindow.Tick += TimerGetActiveWindowTick;
            TimerGetActiveWindow.Start();

        }
        private void TimerGetActiveWindowTick(object sender, EventArgs e)
        {
            // Polling only happens while systemInfo.IsAutoPriority is on.
            if (systemInfo.IsAutoPriority)
            {
                GetActiveWindow();
            }
        }
        private void StartUIRefresh()
        {
            // Like StartGetActiveWindow, each call adds a handler; the constructor calls this
            // once.
            TimerRefreshUI.Interval = TimeSpan.FromMilliseconds(500);
            TimerRefreshUI.Tick += TimerRefreshUITick;
            TimerRefreshUI.Start();
        }

        /// <summary>
        /// Set by GetActiveWindow when the foreground program changes, read by both priority
        /// methods, and cleared at the end of RefreshEachItemData, so a change drives priorities
        /// for one pass only.
        /// </summary>
        private bool isModeChange = false;
        /// <summary>
        /// Bandwidth comes first so CheckMaxBW and new rows use fresh maxima. The foreground check
        /// runs before the row refresh so isModeChange is seen in this same tick. New rows are
        /// added before the refresh so they get data at once, and removal comes last, so a row
        /// whose connection has just ended is refreshed one final time.
        /// </summary>
        private void TimerRefreshUITick(object sender, EventArgs e)
        {
            API_GetAvailableBW(ref nBWMaxDN, ref nBWMaxUP);

            if (systemInfo.IsAutoPriority)
            {
                GetActiveWindow();
            }
            GetAllNetworkProcess();
            RefreshEachItemData();
            RemoveCurItemData();

        }

        /// <summary>
        /// Only acts while the user mode is USR_SEL_AUTO, and re-enables the priority button on
        /// every pass. When the foreground program has changed and its group is known, rows in that
        /// group get 1 if they are the foreground program and 2 otherwise, and all other rows get
        /// 0; game and user-game count as one group. Example: a.exe in front as STREAM_TYPE makes
        /// a.exe 1, another STREAM_TYPE row 2 and a GAME_TYPE row 0. Without a change, only
        /// UNKNOW_TYPE rows are set to 0.
        /// </summary>
        private void ChangePriorityByAutoMode(ProcessItem _processItem)
        {
            if (systemInfo.UsrSelModeType == ModeType.USR_SEL_AUTO)
            {
                _processItem.EnablePriorityButton(true);

                if (isModeChange == true &&
                    currentMode != ModeType.UNKNOW_TYPE &&
                    currentMode != ModeType.ERR_TYPE)
                {
                    //In game mode, I should treat UsrDef as the same group
                    if (currentMode == ModeType.GAME_TYPE || currentMode == ModeType.USRGAME_TYPE)
                    {
                        if (_processItem.GetProcessItemMode() == ModeType.GAME_TYPE
                            || _processItem.GetProcessItemMode() == ModeType.USRGAME_TYPE)
                        {
                            // Row names are matched against the foreground name ignoring case.
                            if (String.Compare(_processItem.GetProcessName(), CurrentProcess, true) == 0)
                            {
                                _processItem.SetCurPriority(1);
                            }
                            else
                            {
                                _processItem.SetCurPriority(2);
                            }
                        }
                        else
                        {
                            _processItem.SetCurPriority(0);
                        }
                    }
                    else
                    {
                        if (_processItem.GetProcessItemMode() == currentMode)
                        {
                            if (String.Compare(_processItem.GetProcessName(), CurrentProcess, true) == 0)
                            {
                                _processItem.SetCurPriority(1);
                            }
                            else
                            {
                                _processItem.SetCurPriority(2);
                            }
                        }
                        else
                        {
                            _processItem.SetCurPriority(0);
                        }
                    }
                }
                else
                {//change back to silent
                    if (_processItem.GetProcessItemMode() == ModeType.UNKNOW_TYPE)
                        _processItem.SetCurPriority(0);
                }
            }
        }

        /// <summary>
        /// Applies the selected mode to one row. In GAME, BROWSER, STREAM and DEFINED, a row in the
        /// matching group is forced to 1 with its button disabled. Other rows take a saved priority
        /// from that mode's list when the name matches, and are otherwise forced to 0 with the
        /// user-set flag cleared. In SILENT, user-defined rows are forced to 1 and unblocked, while
        /// all other rows are blocked and forced to 0. ADVANCED leaves every row as it is.
        /// </summary>
        private void ChangePriorityByUsrSelMode(ProcessItem _processItem)
        {
            switch (systemInfo.UsrSelModeType)
            {
                case ModeType.USR_SEL_AUTO:
                    _processItem.EnablePriorityButton(true);
                    // The saved auto list is checked first, and a name found there skips the
                    // foreground-based logic below.
                    bool isUserSelectAuto = false;
                    foreach (ProcessInfo _processInfo in AutoProcessInfoList)
                    {
                        // This lookup compares names case-sensitively, unlike the foreground
                        // match. The loop does not stop at a match, so if a name appears twice in
                        // the list the last entry wins.
                        if (String.Compare(_processItem.GetProcessName(), _processInfo.ProcessName, false) == 0)
                        {
                            _processItem.SetCurPriorityForce((int)_processInfo.priority, false);
                            _processItem.SetUserSetPriority(true);
                            isUserSelectAuto = true;
                        }
                    }
                    if (!isUserSelectAuto)
                    {
                        // Same foreground rule as ChangePriorityByAutoMode; afterwards the row's
                        // user-set flag is cleared, so SaveGroupProcessInfo will not keep it.
                        if (isModeChange == true &&
                                currentMode != ModeType.UNKNOW_TYPE &&
                                currentMode != ModeType.ERR_TYPE)
                        {
                                    //In game mode, I should treat UsrDef as the same group
                            if (currentMode == ModeType.GAME_TYPE || currentMode == ModeType.USRGAME_TYPE)
                            {
                                if (_processItem.GetProcessItemMode() == ModeType.GAME_TYPE
                                    || _processItem.GetProcessItemMode() == ModeType.USRGAME_TYPE)
                                {
                                    if (String.Compare(_processItem.GetProcessName(), CurrentProcess, true) == 0)
                                    {
                                        _processItem.SetCurPriority(1);
                                    }
                                    else
                                    {
                                        _processItem.SetCurPriority(2);
                                    }
                                }
                                else
                                {
                                    _processItem.SetCurPriority(0);
                                }
                            }
                            else
                            {
                                if (_processItem.GetProcessItemMode() == currentMode)
                                {
                                    if (String.Compare(_processItem.GetProcessName(), CurrentProcess, true) == 0)
                                    {
                                        _processItem.SetCurPriority(1);
                                    }
                                    else
                                    {
                                        _processItem.SetCurPriority(2);
                                    }
                                }
                                else
                                {
                                    _processItem.SetCurPriority(0);
                                }
                            }
                        }
                        else
                        {//change back to silent
                            if (_processItem.GetProcessItemMode() == ModeType.UNKNOW_TYPE)
                                _processItem.SetCurPriority(0);
                        }
                        _processItem.SetUserSetPriority(false);
                    }

                    break;
                case ModeType.USR_SEL_GAME:
                    // User-added games count as game rows here, just as in the auto logic.
                    if ((_processItem.GetProcessItemMode() == ModeType.GAME_TYPE) ||
                        (_processItem.GetProcessItemMode() == ModeType.USRGAME_TYPE))
                    {
                        _processItem.SetCurPriorityForce(1, false);
                        _processItem.EnablePriorityButton(false);

                    }
                    else
                    {
                        bool isUserSelectGame = false;
                        // Matching is case-sensitive, and the last matching entry wins.
                        foreach (ProcessInfo _processInfo in GameProcessInfoList)
                        {
                            if (String.Compare(_processItem.GetProcessName(), _processInfo.ProcessName, false) == 0)
                            {
                                _processItem.SetCurPriorityForce((int)_processInfo.priority, false);
                                _processItem.SetUserSetPriority(true);
                                isUserSelectGame = true;
                            }
                        }
                        if (isUserSelectGame == false)
                        {
                            // Rows outside the group with no saved choice drop to 0 and lose the
                            // user-set flag.
                            _processItem.SetCurPriorityForce(0, false);
                            _processItem.SetUserSetPriority(false);
                        }
                        _processItem.EnablePriorityButton(true);
                    }
                    break;
                case ModeType.USR_SEL_BROWSER:
                    if (_processItem.GetProcessItemMode() == ModeType.BROWSER_TYPE)
                    {
                        _processItem.SetCurPriorityForce(1, false);
                        _processItem.EnablePriorityButton(false);

                    }
                    else
                    {
                        bool isUserSelectBrowser = false;
                        foreach (ProcessInfo _processInfo in BrowserProcessInfoList)
                        {
                            if (String.Compare(_processItem.GetProcessName(), _processInfo.ProcessName, false) == 0)
                            {
                                _processItem.SetCurPriorityForce((int)_processInfo.priority, false);
                                _processItem.SetUserSetPriority(true);
                                isUserSelectBrowser = true;
                            }
                        }
                        if (isUserSelectBrowser == false)
                        {
                            _processItem.SetCurPriorityForce(0, false);
                            _processItem.SetUserSetPriority(false);
                        }
                        _processItem.EnablePriorityButton(true);
                    }
                    break;
                case ModeType.USR_SEL_STREAM:
                    if (_processItem.GetProcessItemMode() == ModeType.STREAM_TYPE)
                    {
                        _processItem.SetCurPriorityForce(1, false);
                        _processItem.EnablePriorityButton(false);

                    }
                    else
                    {
                        bool isUserSelectStream = false;
                        foreach (ProcessInfo _processInfo in StreamProcessInfoList)
                        {
                            if (String.Compare(_processItem.GetProcessName(), _processInfo.ProcessName, false) == 0)
                            {
                                _processItem.SetCurPriorityForce((int)_processInfo.priority, false);
                                _processItem.SetUserSetPriority(true);
                                isUserSelectStream = true;
                            }
                        }
                        if (isUserSelectStream == false)
                        {
                            _processItem.SetCurPriorityForce(0, false);
                            _processItem.SetUserSetPriority(false);
                        }
                        _processItem.EnablePriorityButton(true);
                    }
                    break;
                case ModeType.USR_SEL_SILENT:
                    // Only user-defined rows keep traffic in silent mode: they are unblocked and
                    // forced to 1, and every other row is blocked.
                    if (_processItem.GetProcessItemMode() == ModeType.USERDEF_TYPE)
                    {
                        _processItem.SetCurPriorityForce(1, false);
                        if (_processItem.IsBWLock)
                        {
                            _processItem.IsBWLock = false;
                        }
                    }
                    else
                    {
                        if (!_processItem.IsBWLock)
                        {
                            _processItem.IsBWLock = true;
                        }
                        _processItem.SetCurPriorityForce(0, false);
                    }
                    break;
                case ModeType.USR_SEL_DEFINED:
                    if (_processItem.GetProcessItemMode() == ModeType.USERDEF_TYPE)
                    {
                        _processItem.SetCurPriorityForce(1, false);
                        _processItem.EnablePriorityButton(false);
                    }
                    else
                    {
                        bool isUserDefSelected = false;
                        foreach (ProcessInfo _processInfo in UsrDefProcessInfoList)
                        {
                            if (String.Compare(_processItem.GetProcessName(), _processInfo.ProcessName, false) == 0)
                            {
                                _processItem.SetCurPriorityForce((int)_processInfo.priority, false);
                                _processItem.SetUserSetPriority(true);
                                isUserDefSelected = true;
                            }
                        }
                        if (isUserDefSelected == false)
                        {
                            _processItem.SetCurPriorityForce(0, false);
                            _processItem.SetUserSetPriority(false);
                        }
                        // The priority button stays disabled in the user-defined mode whether or
                        // not the row is in the group.
                        _processItem.EnablePriorityButton(false);
                    }
                    break;
                // Rows keep their current priorities; RefreshEachItemData switches to this mode
                // when a user changes a row by hand.
                case ModeType.USR_SEL_ADVANCED:
                    break;

            }

        }

        private int GetCFUIAdapterIdx(int _nDLLAdapterIdx)
        {
            // Converts the native library's adapter index into the index the UI uses, through
            // systemInfo.
            return systemInfo.ReverseDLLAdapter2UI(_nDLLAdapterIdx);
        }

        /// <summary>
        /// Consumes a row's one-shot ADD or REMOVE request: the flag goes back to NOCHANGE before
        /// systemInfo's user game list is updated, so each request is forwarded only once.
        /// </summary>
        private void CheckUsrGroupChanged(ProcessItem _processItem)
        {
            if (_processItem.UsrGameGroupChanged == UsrGameGroupStatus.ADD)
            {
                _processItem.UsrGameGroupChanged = UsrGameGroupStatus.NOCHANGE;
                systemInfo.Add2UsrGameList(_processItem.GetProcessName());
            }
            else if (_processItem.UsrGameGroupChanged == UsrGameGroupStatus.REMOVE)
            {

                _processItem.UsrGameGroupChanged = UsrGameGroupStatus.NOCHANGE;
                systemInfo.Remove2UsrGameList(_processItem.GetProcessName());
            }
        }

        /// <summary>
        /// Runs once per tick over every row. A hand-made priority change switches the global mode
        /// to ADVANCED, then auto priorities are applied, group changes are forwarded, native
        /// values are copied in and the CrossFire adapter display is updated.
        /// </summary>
        private void RefreshEachItemData()
        {
            foreach (ProcessItem _processItem in UIListProcessList)
            {
                //check whether the prioirty is change by user to change to advance mode.
                if (_processItem.IsUserChanged)
                {
                    // From this row on, ChangePriorityByAutoMode stops changing rows, since the
                    // mode is no longer USR_SEL_AUTO; rows earlier in this pass have already been
                    // handled.
                    systemInfo.UsrSelModeType = ModeType.USR_SEL_ADVANCED;
                    _processItem.IsUserChanged = false;
                }

                //change the prioirty by mode : Auto
                ChangePriorityByAutoMode(_processItem);
                CheckUsrGroupChanged(_processItem);
                //Get value from DLL
                ulong nPriority = 0, nBlock = 0;
                ulong nDownload = 0;
                ulong nUpload = 0;
                ulong nSendLimit = 0;
                ulong nRecvLimit = 0;
                // Values are read into zeroed locals after the priority logic has run, so the row
                // shows what the native side now holds, not what was requested.
                API_DrawListMem(_processItem.GetPsrRule(), ref nDownload, ref nUpload, ref nPriority, ref nBlock, ref nSendLimit, ref nRecvLimit);
                _processItem.RefreshUIPriority(nPriority);
                _processItem.RefreshUIBWLock(nBlock);
                _processItem.RefreshUIBW(nDownload, nUpload);
                _processItem.RefreshUIBWLimit(nSendLimit, nRecvLimit);
                if (systemInfo.IsEnableCrossFire)
                {
                    // The adapter binding is looked up from the row's current priority. An adapter
                    // type of 1 sets the third argument to true; any other type, or a failed type
                    // query, passes false.
                    int nCRDLLAdapterIdx = API_GetCRPriorityBindAdapter(_processItem.GetPriority());
                    int nCRUIAdapterIdx = GetCFUIAdapterIdx(nCRDLLAdapterIdx);
                    int adapterType = 0;
                    if (API_GetSpeciAdapType(nCRDLLAdapterIdx, ref adapterType))
                    {
                        if (adapterType == 1)
                        {
                            _processItem.RefreshGroupUI(false, nCRUIAdapterIdx, true);

                        }
                        else
                        {
                            _processItem.RefreshGroupUI(false, nCRUIAdapterIdx, false);

                        }
                    }
                    else
                    {
                        _processItem.RefreshGroupUI(false, nCRUIAdapterIdx, false);

                    }

                }
                else
                {
                    // With CrossFire off, the group display gets UNDEFINED as its adapter index.
                    _processItem.RefreshGroupUI(true, UNDEFINED, false);
                }

            }
            // Cleared only after all rows are processed, so every row sees the same foreground
            // change in this pass.
            isModeChange = false;
        }
        /// <summary>
        /// An index loop with i-- after RemoveAt, because removing shifts later rows down and a
        /// foreach over an ObservableCollection throws when the collection changes. Example: rows
        /// [A,B,C] with A gone: A is removed at 0, i becomes -1 and then 0, and B is checked next.
        /// </summary>
        private void RemoveCurItemData()
        {
            for (int i = 0; i < UIListProcessList.Count; i++)
            {
                if (!API_IsPsrRuleConnExist(UIListProcessList[i].GetPsrRule()))
                {
                    UIListProcessList.RemoveAt(i);
                    i--;
                }

            }
        }
        private void GetActiveWindow()
        {
            IntPtr Handle = GetForegroundWindow();
            UInt32 ProcessId;
            GetWindowThreadProcessId(Handle, out ProcessId);
            // A process id of 0 leaves CurrentProcess and the mode unchanged.
            if (ProcessId != 0)
            {
                // Process.GetProcessById throws ArgumentException when no process with that id is
                // running, and that exception leaves this method.
                Process process = Process.GetProcessById((int)ProcessId);
                String CurProcess = process.ProcessName + ".exe";
                AppDomain currentDomain = AppDomain.CurrentDomain;
                // When this application is in front, CurrentProcess is updated but no mode change
                // is flagged, so row priorities stay as they are. Switching back to the earlier
                // program then counts as a change again.
                if (String.Compare(CurProcess, currentDomain.FriendlyName, true) == 0)
                {
                    CurrentProcess = CurProcess;
                    return;
                }
                else if (String.Compare(CurProcess, "ApplicationFrameHost.exe") == 0)
                {
                    //This may be Microsoft Edge
                    String key1 = ProcessId.ToString();
                    String key2 = process.MainModule.FileName.ToString();
                    String key3 = process.MainWindowTitle.ToString();
                    if (key3.Contains("Microsoft Edge"))
                    {
                        CurProcess = "MicrosoftEdgeCP.exe";
                    }
                }
                // A new mode is flagged only when the name differs from the last one, ignoring
                // case; the group is then classified with CheckModeType(name, false).
                if (String.Compare(CurProcess, CurrentProcess, true) != 0)
                {
                    CurrentProcess = CurProcess;
                    currentMode = systemInfo.CheckModeType(CurProcess, false);
                    isModeChange = true;
                }
            }
        }
    }
}

/*
 * Program-wide state handed to every page: the user-selected mode, the auto-priority and
 * CrossFire switches, and the one ListAllProcess that classifies process names. The mode and the
 * switches are read from Constants.InfoDat when built and written back, with the user lists, by
 * DragonClose.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace Dragon
{
    public class SystemInfo
    {
        /// <summary>
        /// Fills each radio-button position with the native adapter index it stands for, 0xFF
        /// where none; the same mapping CFPriSetting uses.
        /// </summary>
        [DllImport("RtBWCtrlMid.dll", EntryPoint = "API_DllMapping2EnableAdapter", CallingConvention = CallingConvention.Cdecl)]
        public static extern void API_DllMapping2EnableAdapter(int nMaxSize, int[] MappingArray);

        private const int MAXADAPTER = 4;
        private const int UNDEFINED = 0xFF;

        private readonly ListAllProcess listAllProcess = new ListAllProcess();

        public SystemInfo()
        {
            UsrSelModeType = ModeType.USR_SEL_AUTO;
            IsAutoPriority = true;
            IsEnableCrossFire = false;
            ReadInfoFile();
        }

        public ModeType UsrSelModeType { get; set; }

        public bool IsAutoPriority { get; private set; }

        public bool IsEnableCrossFire { get; set; }

        public ModeType CheckModeType(string _processName, bool _isRecheck)
        {
            return listAllProcess.CheckModeType(_processName, _isRecheck);
        }

        public void Add2UsrGameList(string _ProcessName)
        {
            listAllProcess.Add2UsrGameList(_ProcessName);
        }

        public void Remove2UsrGameList(string _ProcessName)
        {
            listAllProcess.Remove2UsrGameList(_ProcessName);
        }

        public bool IsUsrDefListEmpty()
        {
            return listAllProcess.GetUsrDefListCount() == 0;
        }

        public ListAllProcess GetListAllProcess()
        {
            return listAllProcess;
        }

        /// <summary>
        /// The UI position whose native adapter index is _nDLLAdapterIdx, or UNDEFINED when no
        /// position stands for it.
        /// </summary>
        public int ReverseDLLAdapter2UI(int _nDLLAdapterIdx)
        {
            int[] mapping = new int[MAXADAPTER];
            for (int i = 0; i < MAXADAPTER; i++)
            {
                mapping[i] = UNDEFINED;
            }
            API_DllMapping2EnableAdapter(MAXADAPTER, mapping);

            for (int i = 0; i < MAXADAPTER; i++)
            {
                if (mapping[i] == _nDLLAdapterIdx)
                {
                    return i;
                }
            }
            return UNDEFINED;
        }

        /// <summary>
        /// Writes the mode and switches to Constants.InfoDat and saves the user lists.
        /// </summary>
        public void DragonClose()
        {
            using (StreamWriter sw = File.CreateText(Constants.InfoDat))
            {
                sw.WriteLine("UsrSelModeType=" + (int)UsrSelModeType);
                sw.WriteLine("IsAutoPriority=" + IsAutoPriority);
                sw.WriteLine("IsEnableCrossFire=" + IsEnableCrossFire);
            }
            listAllProcess.Save2UsrGameFile();
            listAllProcess.Save2UsrDefDataBase();
        }

        /// <summary>
        /// A missing file keeps the defaults; a line that does not parse keeps that value's default.
        /// </summary>
        private void ReadInfoFile()
        {
            if (!File.Exists(Constants.InfoDat))
                return;

            foreach (string line in File.ReadAllLines(Constants.InfoDat))
            {
                string[] words = line.Split('=');
                if (words.Length != 2)
                    continue;

                int mode;
                bool flag;
                if (words[0] == "UsrSelModeType" && int.TryParse(words[1], out mode) && Enum.IsDefined(typeof(ModeType), mode))
                    UsrSelModeType = (ModeType)mode;
                else if (words[0] == "IsAutoPriority" && bool.TryParse(words[1], out flag))
                    IsAutoPriority = flag;
                else if (words[0] == "IsEnableCrossFire" && bool.TryParse(words[1], out flag))
                    IsEnableCrossFire = flag;
            }
        }
    }
}

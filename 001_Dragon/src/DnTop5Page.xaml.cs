/*
 * Fetches the top downloading processes from the native RtBWCtrlMid library as one delimited
 * string and parses it into maxProcess. It then draws six pie segments with matching name and
 * percentage labels. The constructor must call GetTop5DnData before DrawPieUI, because the drawing
 * reads only the array the parser fills.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Runtime.InteropServices;
using RtUICtrlLib;
using System.Windows.Media;
using System.Collections.ObjectModel;

namespace Dragon
{
    /// <summary>
    /// DnTop5Page.xaml 的交互逻辑
    /// </summary>
    public partial class DnTop5Page : UserControl
    {
       /// <summary>
       /// One parsed record: the file-name part of the process path and its downloaded size.
       /// </summary>
       struct DnTop5Process
        {
            public string strProcessName;
            public long nSize;
        };
       /// <summary>
       /// Writes its result as a wide string into the caller's StringBuilder, whose 1024-character
       /// capacity bounds what it can return.
       /// </summary>
       [DllImport("RtBWCtrlMid.dll", EntryPoint = "API_CalTop5Down", CallingConvention = CallingConvention.Cdecl)]
       public static extern bool API_CalTop5Down([MarshalAs(UnmanagedType.LPWStr)] System.Text.StringBuilder strMaxProcess, bool IsDownload);

        //消耗流量最大的5个进程//
        DnTop5Process[] maxProcess = new DnTop5Process[7];

        public DnTop5Page()
        {
            InitializeComponent();
            GetTop5DnData();
            DrawPieUI();
        }

        ///////////////////////////////////////////
        //////////// GetTop5Process////////////////
        //////////////////////////////////////////
        private void GetTop5DnData()
        {
            System.Text.StringBuilder strInfo = new System.Text.StringBuilder(1024);
            int nNum = 0;
            // Slots that no record fills show an empty name. A failed call leaves them all empty.
            for (int k = 0; k < maxProcess.Length; k++)
                maxProcess[k].strProcessName = String.Empty;
            if (!API_CalTop5Down(strInfo, true))
                return;

            // Records are split on ';' and fields on ','. Field 0 is a path reduced to the part
            // after the last backslash, field 1 is the size, and only the size field advances
            // nNum. For example "dir\b.exe,300;x.exe,100" fills entries 0 and 1 with b.exe/300 and
            // x.exe/100. A trailing empty record writes an empty name into the next slot without
            // advancing nNum.
            string[] strOut = strInfo.ToString().Split(';');
            foreach (string info in strOut)
            {
                string[] strInf = info.Split(',');
                int i = 0;
                foreach (string str in strInf)
                {

                    switch (i++)
                    {
                        case 0:
                            {
                                string[] strTemp = str.Split('\\');
                                maxProcess[nNum].strProcessName = strTemp[strTemp.Length - 1];
                                break;
                            }
                        case 1:
                            {
                                // A zero size on the first record is raised to 1, so an all-zero
                                // result still gives a nonzero total and the first label shows
                                // 100% instead of NaN.
                                if (nNum == 0 && Convert.ToInt64(str) == 0)
                                {
                                    maxProcess[nNum].nSize = 1;
                                }
                                else
                                {
                                    maxProcess[nNum].nSize = Convert.ToInt64(str);
                                }
                                nNum++;
                                break;
                            }
                    }
                }
            }
        }

        /// <summary>
        /// Uses exactly the first six entries for segments and labels, and the sixth goes to the
        /// Others row. Each rate is the entry's size divided by the six-entry total; with sizes
        /// 600, 200, 200 and three zeros the total is 1000 and the first label shows 0.6 formatted
        /// by P0 as 60%. Names longer than 12 characters get a 12-point font.
        /// </summary>
        private void DrawPieUI()
        {
            //为饼状图控件分配数据//
            ObservableCollection<PieSegment> Pie = new ObservableCollection<PieSegment>();
            Pie.Add(new PieSegment() { Color = Color.FromArgb(255, 65, 217, 134), Value = maxProcess[0].nSize ,Name=maxProcess[0].strProcessName});
            Pie.Add(new PieSegment() { Color = Color.FromArgb(255, 54, 179, 179), Value = maxProcess[1].nSize, Name = maxProcess[1].strProcessName });
            Pie.Add(new PieSegment() { Color = Color.FromArgb(255, 51, 142, 161), Value = maxProcess[2].nSize, Name = maxProcess[2].strProcessName });
            Pie.Add(new PieSegment() { Color = Color.FromArgb(255, 42, 116, 153), Value = maxProcess[3].nSize, Name = maxProcess[3].strProcessName });
            Pie.Add(new PieSegment() { Color = Color.FromArgb(255, 40, 99, 158), Value = maxProcess[4].nSize, Name = maxProcess[4].strProcessName });
            Pie.Add(new PieSegment() { Color = Color.FromArgb(255, 79, 76, 168), Value = maxProcess[5].nSize, Name = maxProcess[5].strProcessName });
            pieDown.Data = Pie;
            // Declared double so the divisions below give fractions instead of truncated integer
            // quotients.
            double total = maxProcess[0].nSize + maxProcess[1].nSize + maxProcess[2].nSize + maxProcess[3].nSize + maxProcess[4].nSize + maxProcess[5].nSize;

            txtDownFirst.Text = maxProcess[0].strProcessName;
            if(maxProcess[0].strProcessName.Length>12)
                txtDownFirst.FontSize =12;
            txtDownFirstRate.Text = (maxProcess[0].nSize / total).ToString("P0");
            txtDownSec.Text = maxProcess[1].strProcessName;
            if (maxProcess[1].strProcessName.Length > 12)
                txtDownSec.FontSize = 12;
            txtDownSecRate.Text = (maxProcess[1].nSize / total).ToString("P0");
            txtDownThird.Text = maxProcess[2].strProcessName;
            if (maxProcess[2].strProcessName.Length > 12)
                txtDownThird.FontSize = 12; 
            txtDownThirdRate.Text = (maxProcess[2].nSize / total).ToString("P0");
            txtDownFourth.Text = maxProcess[3].strProcessName;
            if (maxProcess[3].strProcessName.Length > 12)
                txtDownFourth.FontSize = 12; 
            txtDownFourthRate.Text = (maxProcess[3].nSize / total).ToString("P0");
            txtDownFifth.Text = maxProcess[4].strProcessName;
            if (maxProcess[4].strProcessName.Length > 12)
                txtDownFifth.FontSize = 12;
            txtDownFifthRate.Text = (maxProcess[4].nSize / total).ToString("P0");
            txtDownOthers.Text = maxProcess[5].strProcessName;
            if (maxProcess[5].strProcessName.Length > 12)
                txtDownOthers.FontSize = 12; 
            txtDownOthersRate.Text = (maxProcess[5].nSize / total).ToString("P0");

            // Hides the shadow image laid over the chart.
            PieChartShadow.Opacity = 0;
        }
    }
}

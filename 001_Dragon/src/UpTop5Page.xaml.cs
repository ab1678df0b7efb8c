/*
 * Fetches per-process upload totals from a native library as one delimited string and parses them
 * into the maxProcess array. It then draws them as a six-slice pie with a name and percentage
 * label for each slice. The constructor runs GetTop5UpData before DrawPieUI, because drawing reads
 * only what parsing left in the array. Each percentage is one slot's size divided by the sum of
 * slots 0 to 5.
 */
using System.Collections.ObjectModel;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using RtUICtrlLib;

namespace Dragon
{
    /// <summary>
    /// UpTop5Page.xaml 的交互逻辑
    /// </summary>
    public partial class UpTop5Page : UserControl
    {
        /// <summary>
        /// One parsed row: the process name after its last backslash, and the number from the row's
        /// second field.
        /// </summary>
        private struct UpTop5Process
        {
            public string strProcessName;
            public long nSize;
        }

        #region Dll Import
        /// <summary>
        /// 用DLL得到下载量Top5
        /// </summary>
        /// <param name="strMaxProcess">ProcessName,size, Total down bytes; ...</param>
        /// <returns></returns>
        [DllImport("RtBWCtrlMid.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool API_CalTop5Down([MarshalAs(UnmanagedType.LPWStr)] StringBuilder strMaxProcess, bool IsDownload);
        #endregion

        /// <summary>
        /// Seven slots, but DrawPieUI reads only indices 0 to 5. Slots the parser never reaches
        /// keep an empty name and a zero size.
        /// </summary>
        UpTop5Process[] maxProcess = new UpTop5Process[7];
        /// <summary>
        /// Get Top5 data of Upload
        /// </summary>
        private void GetTop5UpData()
        {
            // Buffer with a capacity of 1024 characters, filled by the native call. Rows in its
            // text are separated by ';' and fields within a row by ','.
            StringBuilder outData = new StringBuilder(1024);

            // i is the next slot to fill, and it advances only after a row's second field. A row
            // with only one field writes a name but takes no slot. An empty row after a trailing
            // ';' therefore just sets the next slot's name to empty.
            int i = 0;
            // Only names are reset here. Sizes start at zero because the array is created new with
            // each page.
            for (int k = 0; k < maxProcess.Length; k++)
            {
                maxProcess[k].strProcessName = string.Empty;
            }
            // false asks for upload figures. A failed call leaves the buffer unparsed and every
            // slot empty.
            bool bRes = API_CalTop5Down(outData, false);
            if (!bRes)
            {
                return;
            }
            char[] Row = { ';' };
            foreach (string rowData in outData.ToString().Split(Row))
            {
                char[] Col = { ',' };
                string[] arrCol = rowData.Split(Col);
                int j = 0;
                foreach (string sCol in arrCol)
                {
                    // j counts fields within the row, and fields after the second, such as a
                    // total, are ignored.
                    switch (j)
                    {
                        case 0:
                            // Keeps the text after the last backslash, so C:\Tools\app.exe becomes
                            // app.exe. A name with no backslash stays whole.
                            char[] ch = { '\\' };
                            string[] ncRow = sCol.Split(ch);
                            maxProcess[i].strProcessName = ncRow[ncRow.Length - 1];
                            break;
                        case 1:
                            // A zero first size is raised to 1 so that the divisor in DrawPieUI is
                            // not zero. If all six sizes are 0, slot 0 becomes 1 and shows 100%,
                            // and the others show 0%. Convert.ToInt64 throws on text that is not a
                            // whole number, and that exception leaves the constructor.
                            if (i == 0 && (System.Convert.ToInt64(sCol) == 0))
                            {
                                maxProcess[i].nSize = 1;
                            }
                            else
                            {
                                maxProcess[i].nSize = System.Convert.ToInt64(sCol);
                            }
                            i++;
                            break;
                        default:
                            break;
                    }
                    j++;
                }
            }
        }

        /// <summary>
        /// Draw PieChart
        /// </summary>
        private void DrawPieUI()
        {
            // Six segments with fixed colours, one for each slot from 0 to 5, added in slot order.
            ObservableCollection<PieSegment> segments = new ObservableCollection<PieSegment>();
            segments.Add(new PieSegment()
            {
                Color = Color.FromArgb(0xFF, 0x41, 0xD9, 0x86),
                Value = maxProcess[0].nSize,
                Name = maxProcess[0].strProcessName
            });
            segments.Add(new PieSegment()
            {
                Color = Color.FromArgb(0xFF, 0x36, 0xB3, 0xB3),
                Value = maxProcess[1].nSize,
                Name = maxProcess[1].strProcessName
            });
            segments.Add(new PieSegment()
            {
                Color = Color.FromArgb(0xFF, 0x33, 0x8E, 0xA1),
                Value = maxProcess[2].nSize,
                Name = maxProcess[2].strProcessName
            });
            segments.Add(new PieSegment()
            {
                Color = Color.FromArgb(0xFF, 0x2A, 0x74, 0x99),
                Value = maxProcess[3].nSize,
                Name = maxProcess[3].strProcessName
            });
            segments.Add(new PieSegment()
            {
                Color = Color.FromArgb(0xFF, 0x28, 0x63, 0x9E),
                Value = maxProcess[4].nSize,
                Name = maxProcess[4].strProcessName
            });
            segments.Add(new PieSegment()
            {
                Color = Color.FromArgb(0xFF, 0x4F, 0x4C, 0xA8),
                Value = maxProcess[5].nSize,
                Name = maxProcess[5].strProcessName
            });
            // The chart receives all six segments at once as a single collection.
            pieUp.Data = segments;

            // The sum is a double, so each nSize / mBase is a floating division rather than a long
            // division that would round to 0. Sizes 50, 30, 10, 5, 3 and 2 give mBase 100, and the
            // first rate is 0.5, which P0 shows as fifty percent with no decimals.
            double mBase = maxProcess[0].nSize + maxProcess[1].nSize + maxProcess[2].nSize
                         + maxProcess[3].nSize + maxProcess[4].nSize + maxProcess[5].nSize;
            //Top 5 UI
            txtUpFirst.Text = maxProcess[0].strProcessName;
            // Names over 12 characters get font size 12. Nothing sets the size back, which is fine
            // because this runs once for each page.
            if (maxProcess[0].strProcessName.Length > 12)
            {
                txtUpFirst.FontSize = 12;
            }
            txtUpFirstRate.Text = (maxProcess[0].nSize / mBase).ToString("P0");
            txtUpSec.Text = maxProcess[1].strProcessName;
            if (maxProcess[1].strProcessName.Length > 12)
            {
                txtUpSec.FontSize = 12;
            }
            txtUpSecRate.Text = (maxProcess[1].nSize / mBase).ToString("P0");
            txtUpThird.Text = maxProcess[2].strProcessName;
            if (maxProcess[2].strProcessName.Length > 12)
            {
                txtUpThird.FontSize = 12;
            }
            txtUpThirdRate.Text = (maxProcess[2].nSize / mBase).ToString("P0");
            txtUpFourth.Text = maxProcess[3].strProcessName;
            if (maxProcess[3].strProcessName.Length > 12)
            {
                txtUpFourth.FontSize = 12;
            }
            txtUpFourthRate.Text = (maxProcess[3].nSize / mBase).ToString("P0");
            txtUpFifth.Text = maxProcess[4].strProcessName;
            if (maxProcess[4].strProcessName.Length > 12)
            {
                txtUpFifth.FontSize = 12;
            }
            txtUpFifthRate.Text = (maxProcess[4].nSize / mBase).ToString("P0");
            // Slot 5 goes into the Others labels under whatever name the parser stored there.
            txtUpOthers.Text = maxProcess[5].strProcessName;
            if (maxProcess[5].strProcessName.Length > 12)
            {
                txtUpOthers.FontSize = 12;
            }
            txtUpOthersRate.Text = (maxProcess[5].nSize / mBase).ToString("P0");

            //Reset pieChart
            PieChartShadow.Opacity = 0;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public UpTop5Page()
        {
            InitializeComponent();
            // Parsing has to finish first, since DrawPieUI only reads the array it fills.
            GetTop5UpData();
            DrawPieUI();
        }
    }
}

/*
 * A WPF page that lists programs found in the registry's Uninstall keys, plus programs the user
 * added earlier, as selectable cells, so the user can mark which ones to pick. Collect reads three
 * registry keys and resolves each entry to an executable path and an icon. ListInstalledProgram
 * then places the cells in 200-px columns of seven, four columns to an 820-px page.
 * ParsingUsrClickFile adds entries read back from UsrClick.dat, and cells whose name matches a
 * ProcessName from listAllProcess start selected. The add button appends a chosen .exe both to the
 * layout and to UsrClick.dat, and the Prev/Next buttons slide the whole panel one page while
 * CurPage and AllPage track the position.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace Dragon
{
    /// <summary>
    /// UsrAddProgramPage.xaml 的交互逻辑
    /// </summary>
    public partial class UsrAddProgramPage : UserControl
    {
        /// <summary>
        /// Supplies GetUsrDefList(), whose ProcessName values decide which cells start out
        /// selected.
        /// </summary>
        ListAllProcess listAllProcess;
        /// <summary>
        /// ProcessRegistries fills DisplayName, FilePath and icon; the listing itself only reads
        /// DisplayName and FilePath.
        /// </summary>
        public struct InstalledProgram
        {
            public string DisplayName;     //Display Name: the name of the program
            public string FilePath;        //File Path: the path to the program executable
            public string Publisher;       //publisher: the company that published the program
            public string InstallDate;     //Install Date: the date the program was installed
            public string Version;         //Version: the version of the program
            public string UninstallString; //Uninstall String: path to uninstaller
            public string Size;            //Program Size
            public bool Installed;
            /// <summary>
            /// PNG bytes from GetIconToBytes, or null when no icon file could be resolved.
            /// </summary>
            public byte[] icon;
        }
        /// <summary>
        /// Every cell created, in creation order: registry entries first, then UsrClick.dat
        /// entries, then ones added through the dialog.
        /// </summary>
        private List<UsrAddProgram> usrAddProgramList = new List<UsrAddProgram>();
        /// <summary>
        /// 1-based index of the page now shown; the Prev/Next animation handlers change it once the
        /// slide completes.
        /// </summary>
        private int CurPage = 1;
        /// <summary>
        /// Total page count, set by ListInstalledProgram and raised by bnAddProgramPath_Click when
        /// a new column spills onto a new page.
        /// </summary>
        private int AllPage = 1;
        public UsrAddProgramPage(ListAllProcess _listAllProcess)
        {
            InitializeComponent();
            listAllProcess = _listAllProcess;
            // The registry scan runs before the layout is built, so the page is filled
            // synchronously during construction.
            List<InstalledProgram> programList = Collect();
            ListInstalledProgram(programList);
        }

        /// <summary>
        /// Builds the column layout. stkpnlAddPro is the column being filled; it is attached to
        /// stkpnlAddProgram only when the next item needs a fresh column, or at the very end. With
        /// no items at all, one empty column is still attached.
        /// </summary>
        private void ListInstalledProgram(List<InstalledProgram> installedPrograms)
        {
            int PageCnt = 0;
            StackPanel stkpnlAddPro = new StackPanel();
            InitAddProgramPool(ref stkpnlAddPro);
            // Preview handler on the outer panel, so a click on any child of a cell is seen. It
            // climbs the Parent chain from the clicked element to the first element whose exact
            // type is UsrAddProgram and flips that cell's selection and check image. Clicks
            // outside any cell reach null and change nothing.
            this.stkpnlAddProgram.PreviewMouseLeftButtonDown += (delegate (object Source, MouseButtonEventArgs ex)
            {
                FrameworkElement fe = ex.OriginalSource as FrameworkElement;
                while (fe != null && fe.GetType() != typeof(UsrAddProgram))
                {
                    fe = fe.Parent as FrameworkElement;
                }
                if (fe != null)
                {
                    UsrAddProgram userAddProgramCell = (UsrAddProgram)fe;
                    if (userAddProgramCell.IsSelected == true)
                    {
                        userAddProgramCell.IsSelected = false;
                        userAddProgramCell.imgChkBox.Visibility = Visibility.Hidden;
                    }
                    else
                    {
                        userAddProgramCell.IsSelected = true;
                        userAddProgramCell.imgChkBox.Visibility = Visibility.Visible;
                    }
                    return;
                }
                return;
            });
            // Integer division: 27 installed entries give 0 extra pages, while 28 give 1.
            PageCnt = installedPrograms.Count / 28;
            this.stkpnlAddProgram.Width = 820 + PageCnt * 820;
            this.grListProgram.Width = 830 + PageCnt * 820;
            foreach (InstalledProgram program in installedPrograms)
            {
                UsrAddProgram usrAddProgram = new UsrAddProgram(program.DisplayName, program.FilePath);
                usrAddProgram.IsSelected = false;
                usrAddProgram.imgChkBox.Visibility = Visibility.Hidden;
                // The two-argument string.Compare is culture-sensitive and case-sensitive, so
                // "App.exe" does not match "app.exe".
                foreach (UsrDefList usrDefLst in listAllProcess.GetUsrDefList())
                {
                    if (string.Compare(usrAddProgram._FileName, usrDefLst.ProcessName) == 0)
                    {
                        usrAddProgram.IsSelected = true;
                        usrAddProgram.imgChkBox.Visibility = Visibility.Visible;
                        break;
                    }
                }
                // Rolls over to a new column once the current one holds 7 cells. For example, the
                // 8th item finds a count of 7, so the first column is attached and the item starts
                // the second column. The != 0 test keeps the very first item from attaching an
                // empty column. Later columns get a 5-px left margin; the first gets none.
                if (stkpnlAddPro.Children.Count % 7 == 0 && stkpnlAddPro.Children.Count != 0)
                {//control maximum num = 7
                    this.stkpnlAddProgram.Children.Add(stkpnlAddPro);
                    stkpnlAddPro = new StackPanel();
                    stkpnlAddPro.Margin = new Thickness(5, 0, 0, 0);
                    InitAddProgramPool(ref stkpnlAddPro);
                    // Both branches fill and add the cell the same way; the branch only decides
                    // which column receives it.
                    usrAddProgram.AddProgram2Stackpanel(program.DisplayName, program.FilePath);
                    stkpnlAddPro.Children.Add(usrAddProgram);
                }
                else
                {
                    usrAddProgram.AddProgram2Stackpanel(program.DisplayName, program.FilePath);
                    stkpnlAddPro.Children.Add(usrAddProgram);
                }
                usrAddProgramList.Add(usrAddProgram);
            }

            //Add usr click add process to Add Program List
           
            List<UsrClickData> usrClickDataList = new List<UsrClickData>();
            // User-added entries continue filling the same open column, so they follow the
            // registry entries without a gap.
            ParsingUsrClickFile(usrClickDataList);
            // Recomputed with the user-added entries, replacing the widths set above. Every 28
            // items (4 columns of 7) past the first 28 add one 820-px page. For example, 50
            // installed plus 10 user-added is (60 - 1) / 28 = 2, so the width is 820 + 2 * 820 =
            // 2460 and AllPage is 3, while exactly 28 items stay on one page.
            PageCnt = (installedPrograms.Count + usrClickDataList.Count - 1) / 28;
            this.stkpnlAddProgram.Width = 820 + PageCnt * 820;
            this.grListProgram.Width = 830 + PageCnt * 820;
            AllPage = PageCnt + 1;
            // With a single page, the Next button is left in whatever state it already had.
            if (AllPage > 1)
            {
                bnNextPage.IsEnabled = true;
                bnNextPage.Visibility = Visibility.Visible;
            }
           

            // Same placement and preselection as the registry loop, keyed by the file name and
            // location read from UsrClick.dat.
            foreach (UsrClickData addPro in usrClickDataList)
            {
                UsrAddProgram usrAddProgram = new UsrAddProgram(addPro._FileName, addPro._FileLocation);
                usrAddProgram.IsSelected = false;
                usrAddProgram.imgChkBox.Visibility = Visibility.Hidden;
                foreach (UsrDefList usrDefLst in listAllProcess.GetUsrDefList())
                {
                    if (string.Compare(usrAddProgram._FileName, usrDefLst.ProcessName) == 0)
                    {
                        usrAddProgram.IsSelected = true;
                        usrAddProgram.imgChkBox.Visibility = Visibility.Visible;
                        break;
                    }
                }
                if (stkpnlAddPro.Children.Count % 7 == 0 && stkpnlAddPro.Children.Count != 0)
                {//control maximum num = 7
                    this.stkpnlAddProgram.Children.Add(stkpnlAddPro);
                    stkpnlAddPro = new StackPanel();
                    stkpnlAddPro.Margin = new Thickness(5, 0, 0, 0);
                    InitAddProgramPool(ref stkpnlAddPro);
                    usrAddProgram.AddProgram2Stackpanel(addPro._FileName, addPro._FileLocation);
                    stkpnlAddPro.Children.Add(usrAddProgram);
                }
                else
                {
                    usrAddProgram.AddProgram2Stackpanel(addPro._FileName, addPro._FileLocation);
                    stkpnlAddPro.Children.Add(usrAddProgram);
                }
                usrAddProgramList.Add(usrAddProgram);
            }
            // Attaches the last, possibly partly filled column, which the loops never attach
            // themselves.
            this.stkpnlAddProgram.Children.Add(stkpnlAddPro);
        }

        /// <summary>
        /// Reads UsrClick.dat relative to the current working directory. Any exception, including a
        /// missing file, is printed to the console. Entries read before the failure stay in the
        /// caller's list.
        /// </summary>
        private void ParsingUsrClickFile(List<UsrClickData> _usrClickDataList)
        {
            try
            {
                using (StreamReader sr = new StreamReader("UsrClick.dat"))
                {
                    string processLocation;
                    // UsrClickData is a struct, so each Add stores a copy and reusing one variable
                    // is harmless. A line is the file name, a comma and the location, which ends
                    // with that name; it is split at the comma after that name, so commas in the
                    // name or folder stay. Of any other line only the first two comma-separated
                    // fields are read. A line without a comma keeps the _FileLocation from the
                    // previous line.
                    UsrClickData usrClickData = new UsrClickData();
                    while ((processLocation = sr.ReadLine()) != null)
                    {
                        // For the line "app.exe,C:\Tools\app.exe", GetFileName yields "app.exe",
                        // and the split gives {"app.exe", "C:\Tools\app.exe"}.
                        string name = Path.GetFileName(processLocation);
                        string[] parsingData = processLocation.StartsWith(name + ",") ? new string[] { name, processLocation.Substring(name.Length + 1) } : processLocation.Split(',');
                        int cnt = 0;
                        foreach (string Data in parsingData)
                        {
                            if (cnt == 0)
                            {
                                usrClickData._FileName = Data;
                            }
                            else if (cnt == 1)
                            {
                                usrClickData._FileLocation = Data;
                            }
                            cnt++;
                        }
                        _usrClickDataList.Add(usrClickData);
                    }
                    sr.Close();
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }
        }

        /// <summary>
        /// Sizes a column at 200 × 420 px with its cells stacked top to bottom; four of them plus
        /// margins fill one 820-px page.
        /// </summary>
        private void InitAddProgramPool(ref StackPanel stackPanel)
        {
            stackPanel.Width = 200;
            stackPanel.Height = 420;
            stackPanel.Orientation = Orientation.Vertical;
        }

        /// <summary>
        /// Scans the current-user, local-machine and 32-bit local-machine Uninstall keys in that
        /// order. All three share one list, and a later duplicate display name is dropped, so
        /// earlier keys win. A missing key makes OpenSubKey return null, which using accepts and
        /// ProcessRegistries skips. Each key has its own try, so a failure in one still lets the
        /// next run; only the local-machine failure is printed.
        /// </summary>
        public static List<InstalledProgram> Collect()
        {
            try
            {
                const string uninstall = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall";
                const string wow6432Node = "SOFTWARE\\Wow6432Node\\Microsoft\\Windows\\CurrentVersion\\Uninstall";

                List<InstalledProgram> installedPrograms = new List<InstalledProgram>();

                try
                {
                    using (RegistryKey registryKey = Registry.CurrentUser.OpenSubKey(uninstall))
                    {
                        ProcessRegistries(registryKey, installedPrograms);
                    }
                }
                catch { }

                try
                {
                    using (RegistryKey registryKey = Registry.LocalMachine.OpenSubKey(uninstall))
                    {
                        ProcessRegistries(registryKey, installedPrograms);
                    }
                }
                catch (Exception e)
                {
                    System.Console.WriteLine(e);
                }

                try
                {
                    using (RegistryKey registryKey = Registry.LocalMachine.OpenSubKey(wow6432Node))
                    {
                        ProcessRegistries(registryKey, installedPrograms);                        
                    }
                }
                catch { }              
                return installedPrograms;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// For each subkey, reads DisplayName (empty if absent), then resolves a path and an icon.
        /// It keeps the entry only when the name and path are non-empty and the name is new. An
        /// exception on any subkey ends the walk of this key; entries already added stay, because
        /// the list is shared. The exception is rethrown carrying only its message, prefixed with
        /// "ProcessRegistries: ".
        /// </summary>
        private static void ProcessRegistries(RegistryKey registryKey, List<InstalledProgram> installedPrograms)
        {
            try
            {
                if (registryKey != null)
                {
                    foreach (string subkeyName in registryKey.GetSubKeyNames())
                    {
                        InstalledProgram installedProgram = new InstalledProgram();

                        using (RegistryKey subkey = registryKey.OpenSubKey(subkeyName))
                        {
                            installedProgram.DisplayName = subkey.GetValue("DisplayName") != null
                                            ? subkey.GetValue("DisplayName").ToString()
                                            : string.Empty;
                            installedProgram.FilePath = GetFilePath(subkey, installedProgram.DisplayName);
                            // The icon is extracted before the filter below, so this runs for
                            // every subkey, including ones then dropped.
                            installedProgram.icon = GetIconToBytes(subkey, installedProgram.DisplayName);
                                            
                        }
                        if (installedProgram.DisplayName != string.Empty && installedProgram.FilePath != string.Empty && !ProgramExists(installedPrograms, installedProgram))
                        {
                            installedPrograms.Add(installedProgram);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("ProcessRegistries: " + ex.Message);
            }
        }
        /// <summary>
        /// Linear scan with exact, case-sensitive comparison of DisplayName; the path plays no part
        /// in deciding duplicates.
        /// </summary>
        private static bool ProgramExists(IEnumerable<InstalledProgram> programs, InstalledProgram program)
        {
            return programs.Any(p => p.DisplayName == program.DisplayName);
        }
        /// <summary>
        /// Derives an executable path from DisplayIcon, falling back to InstallLocation plus
        /// DisplayName plus ".exe"; string.Empty means nothing usable was found. All double quotes
        /// are stripped first, so "\"C:\App\app.exe\",0" becomes C:\App\app.exe,0.
        /// </summary>
        private static string GetFilePath(RegistryKey subkey, string DisplayName)
        {
            string DisplayIcon = subkey.GetValue("DisplayIcon") != null
                                                    ? subkey.GetValue("DisplayIcon").ToString()
                                                    : string.Empty;
            if (!string.IsNullOrEmpty(DisplayIcon))
            {
                while (DisplayIcon.IndexOf('"') != -1)
                {
                    DisplayIcon = DisplayIcon.Remove(DisplayIcon.IndexOf('"'), 1);
                }
                // Text after the first comma is treated as an icon index and dropped. The part
                // before it is returned if it exists, whatever its extension, unless it fails the
                // Uninstall test.
                if (DisplayIcon.Contains(","))
                {
                    string[] splitArr = DisplayIcon.Split(',');
                    if (File.Exists(splitArr[0]))
                    {
                        StringBuilder str = new StringBuilder(splitArr[0]);
                        // Looks at the 9 characters that end 4 from the end, case-insensitively.
                        // "C:\App\Uninstall.exe" ends in "Uninstall.exe", so its 9-character slice
                        // is "Uninstall" and the entry is rejected.
                        if(str.Length >= 13 && string.Compare(str.ToString().Substring(str.ToString().Length-13, 9), "Uninstall", true) == 0)
                        {
                            return string.Empty;
                        }
                        return str.ToString();
                    }
                } 
                // Reached with no comma, or when the part before the comma does not exist; in the
                // latter case the whole text, comma and all, is tested as a path.
                if (File.Exists(DisplayIcon))
                {
                    // Rejects uninstallers by the same 9-character test, and any path whose last
                    // 11 characters are msiexec.exe in any case.
                    if ((DisplayIcon.Length >= 13 && string.Compare(DisplayIcon.Substring(DisplayIcon.Length - 13, 9), "Uninstall", true) == 0) ||
                        (DisplayIcon.Length >= 11 && string.Compare(DisplayIcon.Substring(DisplayIcon.Length - 11, 11), "msiexec.exe", true) == 0))
                    {
                        return string.Empty;
                    }
                    // The extension comparison is case-sensitive, so "APP.EXE" matches neither
                    // branch and ends at the final string.Empty.
                    if (Path.GetExtension(DisplayIcon) == ".exe")
                    {
                        return DisplayIcon;
                    }
                    else if (Path.GetExtension(DisplayIcon) == ".ico")
                    {
                        // Swaps ".ico" for ".exe" in place. For example, C:\App\app.ico becomes
                        // C:\App\app.exe, which is returned only if it exists.
                        string exeFile = DisplayIcon.Remove(DisplayIcon.Length - 4, 4) + ".exe";
                        if (File.Exists(exeFile))
                        {
                            return exeFile;
                        }
                        return string.Empty;
                    }
                }
                
            }
            else
            {
                // With no DisplayIcon, InstallLocation "C:\Tools\Foo" and DisplayName "Foo" give
                // "C:\Tools\Foo\" and then "C:\Tools\Foo\Foo.exe".
                string InstallLocation = subkey.GetValue("InstallLocation") != null
                                        ? subkey.GetValue("InstallLocation").ToString()
                                        : string.Empty;
                if (InstallLocation.Length == 0)
                {
                    return string.Empty;
                }
                else if (string.Compare(InstallLocation.Substring(InstallLocation.Length - 1, 1), "\\") != 0)
                {
                    InstallLocation += "\\";
                }
                if (!string.IsNullOrEmpty(InstallLocation))
                {
                    // DisplayName is a local copy of the argument, so the caller's name keeps no
                    // ".exe".
                    DisplayName += ".exe";
                    if (File.Exists(InstallLocation + DisplayName))
                    {
                        return InstallLocation + DisplayName;
                    }
                    return string.Empty;
                }
            }
            return string.Empty;
        }
        /// <summary>
        /// Encodes the image as PNG and releases it.
        /// </summary>
        private static byte[] ImageToByte(System.Drawing.Image img)
        {
            byte[] byteArray = new byte[0];
            using (img)
            using (MemoryStream stream = new MemoryStream())
            {
                img.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
                // MemoryStream.ToArray still returns the written bytes after Close.
                stream.Close();
                byteArray = stream.ToArray();
            }
            return byteArray;
        }
        /// <summary>
        /// Follows GetFilePath's branches but returns the icon as PNG bytes, or null. It has no
        /// msiexec test, and adds one extra try: InstallLocation joined directly to a relative
        /// DisplayIcon. An .exe yields its associated icon; an .ico is loaded as an icon file.
        /// </summary>
        private static byte[] GetIconToBytes(RegistryKey subkey, string DisplayName)
        {
            string DisplayIcon = subkey.GetValue("DisplayIcon") != null
                                                    ? subkey.GetValue("DisplayIcon").ToString()
                                                    : string.Empty;
            if (!string.IsNullOrEmpty(DisplayIcon))
            {
                while (DisplayIcon.IndexOf('"') != -1)
                {
                    DisplayIcon = DisplayIcon.Remove(DisplayIcon.IndexOf('"'), 1);
                }
                if (DisplayIcon.Contains(","))
                {
                    string[] splitArr = DisplayIcon.Split(',');
                    if (File.Exists(splitArr[0]))
                    {
                        StringBuilder str = new StringBuilder(splitArr[0]);
                        if (str.Length >= 13 && string.Compare(str.ToString().Substring(str.ToString().Length - 13, 9), "Uninstall", true) == 0)
                        {
                            return null;
                        }                      
                        // ExtractAssociatedIcon takes the file's own icon; the index after the
                        // comma is not used.
                        using (System.Drawing.Icon icon = System.Drawing.Icon.ExtractAssociatedIcon(str.ToString()))
                            return ImageToByte(icon.ToBitmap());
                    }
                }
                if (File.Exists(DisplayIcon))
                {
                    if (DisplayIcon.Length >= 13 && string.Compare(DisplayIcon.Substring(DisplayIcon.Length - 13, 9), "Uninstall", true) == 0)
                    {
                        return null;
                    }
                    if (Path.GetExtension(DisplayIcon) == ".exe")
                    {
                        using (System.Drawing.Icon icon = System.Drawing.Icon.ExtractAssociatedIcon(DisplayIcon))
                            return ImageToByte(icon.ToBitmap());
                    }
                    else if (Path.GetExtension(DisplayIcon) == ".ico")
                    {
                        using (System.Drawing.Icon icon = new System.Drawing.Icon(DisplayIcon))
                            return ImageToByte(icon.ToBitmap());
                    }
                }
                // Reached when the DisplayIcon text did not resolve on its own. No separator is
                // inserted, so InstallLocation "C:\App\" with "app.ico" gives C:\App\app.ico, but
                // "C:\App" gives C:\Appapp.ico.
                string InstallLocation = subkey.GetValue("InstallLocation") != null
                                        ? subkey.GetValue("InstallLocation").ToString()
                                        : string.Empty;
                if (!string.IsNullOrEmpty(InstallLocation) && File.Exists(InstallLocation + DisplayIcon))
                {
                    if (Path.GetExtension(InstallLocation + DisplayIcon) == ".exe")
                    {
                        using (System.Drawing.Icon icon = System.Drawing.Icon.ExtractAssociatedIcon(InstallLocation + DisplayIcon))
                            return ImageToByte(icon.ToBitmap());
                    }
                    else if (Path.GetExtension(InstallLocation + DisplayIcon) == ".ico")
                    {
                        using (System.Drawing.Icon icon = new System.Drawing.Icon(InstallLocation + DisplayIcon))
                            return ImageToByte(icon.ToBitmap());
                    }
                }
            }
            else
            {
                // Same fallback as GetFilePath, so a cell whose path came from InstallLocation
                // gets the icon of that same file.
                string InstallLocation = subkey.GetValue("InstallLocation") != null
                        ? subkey.GetValue("InstallLocation").ToString()
                        : string.Empty;
                if (InstallLocation.Length == 0)
                {
                    return null;
                }
                else if (string.Compare(InstallLocation.Substring(InstallLocation.Length - 1, 1), "\\") != 0)
                {
                    InstallLocation += "\\";
                }
                if (!string.IsNullOrEmpty(InstallLocation))
                {
                    DisplayName += ".exe";
                    if (File.Exists(InstallLocation + DisplayName))
                    {
                        using (System.Drawing.Icon icon = System.Drawing.Icon.ExtractAssociatedIcon(InstallLocation + DisplayName))
                            return ImageToByte(icon.ToBitmap());
                    }
                    return null;
                }
            }
            return null;
        }

        /// <summary>
        /// Adds one chosen .exe as an unselected cell, without checking listAllProcess or earlier
        /// entries, so picking the same file twice adds two cells and two file lines. The cell goes
        /// into the first column holding fewer than 7 cells, scanning from the first column; every
        /// child is cast to StackPanel.
        /// </summary>
        private void bnAddProgramPath_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog fileDlg = new OpenFileDialog();
            fileDlg.DefaultExt = ".exe";
            fileDlg.Filter = "EXE Files (*.exe)|*.exe";
            bool? result = fileDlg.ShowDialog();
            if (result == true)
            {
                string strName = Path.GetFileName(fileDlg.FileName);
                string strLocation = fileDlg.FileName;
                UsrAddProgram usrAddProgram = new UsrAddProgram(strName, strLocation);
                bool bFlag = false;

                foreach (UIElement ele in this.stkpnlAddProgram.Children)
                {
                    StackPanel stkpnl = (StackPanel)ele;
                    if (stkpnl.Children.Count < 7 && bFlag == false)
                    {
                        usrAddProgram.AddProgram2Stackpanel(strName, strLocation);
                        usrAddProgram.imgChkBox.Visibility = Visibility.Hidden;
                        usrAddProgram.IsSelected = false;
                        stkpnl.Children.Add(usrAddProgram);
                        bFlag = true;
                        break;
                    }
                }
                if (!bFlag)
                {
                    StackPanel stkpnlAddPro = new StackPanel();
                    stkpnlAddPro.Margin = new Thickness(5, 0, 0, 0);
                    InitAddProgramPool(ref stkpnlAddPro);
                    usrAddProgram.AddProgram2Stackpanel(strName, strLocation);
                    usrAddProgram.imgChkBox.Visibility = Visibility.Hidden;
                    stkpnlAddPro.Children.Add(usrAddProgram);
                    this.stkpnlAddProgram.Children.Add(stkpnlAddPro);
                    // A column past the last page widens the area by a page, as
                    // ListInstalledProgram does, and lets Next reach it.
                    int PageCnt = (this.stkpnlAddProgram.Children.Count - 1) / 4;
                    this.stkpnlAddProgram.Width = 820 + PageCnt * 820;
                    this.grListProgram.Width = 830 + PageCnt * 820;
                    AllPage = PageCnt + 1;
                    // Next only reappears when the current page is before the new last one.
                    if (CurPage < AllPage)
                    {
                        bnNextPage.IsEnabled = true;
                        bnNextPage.Visibility = Visibility.Visible;
                    }
                }

                usrAddProgramList.Add(usrAddProgram);
                // Written after the cell is shown, in the "name,location" form that
                // ParsingUsrClickFile reads back on the next construction.
                Store2UsrClickFile(strName, strLocation, "UsrClick.dat");
            }
        }

        /// <summary>
        /// AppendText creates the file if it is missing and appends one line per call. Exceptions
        /// are not caught here and leave the click handler with the cell already shown.
        /// </summary>
        private void Store2UsrClickFile(string strProcessName, string strProcessLocation, string strFileName)
        {
            using (StreamWriter sw = File.AppendText(strFileName))
            {
                sw.WriteLine(strProcessName + "," + strProcessLocation);
                sw.Close();
            }
        }

        private void bnPrevPage_Click(object sender, RoutedEventArgs e)
        {
            // Disabled for the 0.5 s slide so repeated clicks cannot start overlapping animations;
            // the Completed handler re-enables or hides it.
            bnPrevPage.IsEnabled = false;
            ThicknessAnimation thickAnimation = new ThicknessAnimation();
            // Reading Margin returns the held end value of the previous animation, so each slide
            // starts where the last one stopped.
            thickAnimation.From = this.stkpnlAddProgram.Margin;
            Thickness thickness = this.stkpnlAddProgram.Margin;
            thickness.Left += 820;
            // Only Left is carried over; the other sides are set to 0. Left 0 → -820 → -1640 shows
            // pages 1, 2 and 3 in turn.
            thickAnimation.To = new Thickness(thickness.Left, 0, 0, 0);
            thickAnimation.Duration = new Duration(TimeSpan.FromSeconds(0.5));
            thickAnimation.Completed += delegate (Object s, EventArgs ea)
            {
                // CurPage changes only after the slide finishes, so the button states follow the
                // page actually shown.
                CurPage--;
                if (CurPage > 1)
                {
                    bnPrevPage.IsEnabled = true;
                }
                else
                {
                    bnPrevPage.Visibility = Visibility.Hidden;
                }
                bnNextPage.IsEnabled = true;
                bnNextPage.Visibility = Visibility.Visible;

            };
            this.stkpnlAddProgram.BeginAnimation(StackPanel.MarginProperty, thickAnimation);
        }

        private void bnNextPage_Click(object sender, RoutedEventArgs e)
        {
            // Mirror of bnPrevPage_Click. Next is hidden, not disabled, on reaching AllPage, and
            // Prev is always shown afterwards.
            bnNextPage.IsEnabled = false;
            ThicknessAnimation thickAnimation = new ThicknessAnimation();
            thickAnimation.From = this.stkpnlAddProgram.Margin;
            Thickness thickness = this.stkpnlAddProgram.Margin;
            thickness.Left -= 820;
            thickAnimation.To = new Thickness(thickness.Left, 0, 0, 0);
            thickAnimation.Duration = new Duration(TimeSpan.FromSeconds(0.5));
            thickAnimation.Completed += delegate (Object s, EventArgs ea)
            {
                CurPage++;
                if (CurPage < AllPage)
                {
                    bnNextPage.IsEnabled = true;
                }
                else
                {
                    bnNextPage.Visibility = Visibility.Hidden;
                }
                bnPrevPage.IsEnabled = true;
                bnPrevPage.Visibility = Visibility.Visible;

            };
            this.stkpnlAddProgram.BeginAnimation(StackPanel.MarginProperty, thickAnimation);
        }

        /// <summary>
        /// One line of UsrClick.dat: the file name shown on the cell and the full path to it.
        /// </summary>
        public struct UsrClickData
        {
            public string _FileName;
            public string _FileLocation;
        }
    }
}

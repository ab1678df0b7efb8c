/*
 * Builds the program picker: the constructor collects installed programs from three uninstall
 * registry locations (Collect, then ProcessRegistries, which uses GetFilePath and GetIconToBytes
 * for each entry). ListInstalledProgram then lays these out three to a row as image check boxes,
 * followed by the executables saved earlier in UsrClick.dat. Each box starts checked when its file
 * name is in the user-defined list held by listAllProcess. Clicking a box adds it to or removes it
 * from that list and passes the new state to listNetworkProcess. The add button appends a chosen
 * .exe to the last row and to UsrClick.dat, so it is listed again the next time the page is built.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Interop;
using System.Data;

using Microsoft.Win32;

namespace Dragon
{
    /// <summary>
    /// UsrDefPage.xaml 的互動邏輯
    /// </summary>
    public partial class UsrDefPage : UserControl
    {
        /// <summary>
        /// Used only in the constructor, to obtain listAllProcess.
        /// </summary>
        SystemInfo systemInfo;
        /// <summary>
        /// Holds the user-defined list. IsUsrDefProcess reads it, and the click handlers from
        /// InitImageCheckBox change it.
        /// </summary>
        ListAllProcess listAllProcess;
        ListNetworkProcess listNetworkProcess;
        /// <summary>
        /// One uninstall registry entry. ProcessRegistries fills only DisplayName, FilePath and
        /// icon, so the other fields keep their default values.
        /// </summary>
        public struct InstalledProgram
        {
            public String DisplayName;
            public String FilePath;
            public String Publisher;
            public String InstallDate;
            public String Version;
            public String UninstallString;
            public String Size;
            public Boolean Installed;
            public Byte[] icon;
        }
        /// <summary>
        /// One line of UsrClick.dat: the text before the first comma, then the text after it.
        /// </summary>
        public struct UsrClickData
        {
            public string FileName;
            public string FileLocation;
        }        

        /// <summary>
        /// listAllProcess must be assigned before ListInstalledProgram runs, because
        /// IsUsrDefProcess and the click handlers read it.
        /// </summary>
        public UsrDefPage(SystemInfo _systemInfo, ListNetworkProcess _listNetworkProcess)
        {            
            InitializeComponent();
            systemInfo = _systemInfo;
            listNetworkProcess = _listNetworkProcess;
            listAllProcess = systemInfo.GetListAllProcess();
            // Collect returns a new list, or null if its outer try fails.
            List<InstalledProgram> installedPrograms = Collect();
            ListInstalledProgram(installedPrograms);
        }
        /// <summary>
        /// Picks the column from the current child count: 0 goes to column 0, 1 to column 2 and 2
        /// to column 4, skipping the 1-pixel spacer columns 1 and 3. A grid that already has three
        /// children gets nothing, so callers start a new grid first.
        /// </summary>
        private void PutIntoListviewGrid(ref Grid grid, ref RtUICtrlLib.ImageCheckBox imageCheckBox)
        {
            if (grid.Children.Count == 0)
            {
                Grid.SetColumn(imageCheckBox, 0);
                grid.Children.Add(imageCheckBox);
            }
            else if (grid.Children.Count == 1)
            {
                Grid.SetColumn(imageCheckBox, 2);
                grid.Children.Add(imageCheckBox);
            }
            else if (grid.Children.Count == 2)
            {
                Grid.SetColumn(imageCheckBox, 4);
                grid.Children.Add(imageCheckBox);
            }        
        }
        /// <summary>
        /// Matches on file name only, with a case-sensitive String.Compare. For example, two
        /// different folders that each contain app.exe are both shown as checked if app.exe is in
        /// the list.
        /// </summary>
        private bool IsUsrDefProcess(String FileName)
        {
            bool IsFound = false;
            List<UsrDefList> usrDefProcessList = listAllProcess.GetUsrDefList();
            foreach (UsrDefList usrDefProcess in usrDefProcessList)
            {                
                if(String.Compare(FileName, usrDefProcess.ProcessName, false) == 0)
                {
                    IsFound = true;
                    break;
                }
            }
            return IsFound;
        }
        /// <summary>
        /// Registry programs come first, then the user-added ones. A row is put into the list view
        /// only when a fourth box arrives or after the last item, so each row is added exactly
        /// once.
        /// </summary>
        private void ListInstalledProgram(List<InstalledProgram> installedPrograms)
        {
            Grid grid = new Grid();
            InitAddProgramPool(ref grid);

            foreach (InstalledProgram installedProgram in installedPrograms)
            {
                RtUICtrlLib.ImageCheckBox btnInstalledProgram = new RtUICtrlLib.ImageCheckBox();
                InitImageCheckBox(btnInstalledProgram);
                btnInstalledProgram.CheckBoxText = installedProgram.DisplayName;
                btnInstalledProgram.ImageIconSource = GetIcon(installedProgram.FilePath);
                btnInstalledProgram.ImageIconPath = installedProgram.FilePath;

                if(IsUsrDefProcess(Path.GetFileName(installedProgram.FilePath)))
                {
                    btnInstalledProgram.IsChecked = true;
                }

                // Example: for the fourth program the grid already holds three boxes, so that row
                // is added and the program goes into column 0 of a new grid.
                if (grid.Children.Count == 3)
                {
                    lvListProgram.Items.Add(grid);
                    grid = new Grid();
                    InitAddProgramPool(ref grid);
                }
                PutIntoListviewGrid(ref grid, ref btnInstalledProgram);
            }

            List<UsrClickData> _usrClickDataList = new List<UsrClickData>();

            // Read errors are caught inside, so a missing UsrClick.dat leaves this list empty and
            // only registry programs are shown.
            ParsingUsrClickFile(_usrClickDataList);
            foreach(UsrClickData _usrClickData in _usrClickDataList)
            {
                RtUICtrlLib.ImageCheckBox btnUsrClick = new RtUICtrlLib.ImageCheckBox();
                InitImageCheckBox(btnUsrClick);
                btnUsrClick.CheckBoxText = _usrClickData.FileName;
                btnUsrClick.ImageIconSource = GetIcon(_usrClickData.FileLocation);
                btnUsrClick.ImageIconPath = _usrClickData.FileLocation;                

                if (IsUsrDefProcess(Path.GetFileName(_usrClickData.FileLocation)))
                {
                    btnUsrClick.IsChecked = true;
                }
                if (grid.Children.Count == 3)
                {
                    lvListProgram.Items.Add(grid);
                    grid = new Grid();
                    InitAddProgramPool(ref grid);
                }
                PutIntoListviewGrid(ref grid, ref btnUsrClick);
            }

            // Adds the last, partly filled row. If there were no programs at all, nothing is added
            // and the list view stays empty.
            if (grid.Children.Count != 0)
            {
                lvListProgram.Items.Add(grid);
            }
        }
        /// <summary>
        /// All four check and focus states use the same image. The click handler is attached here,
        /// so every box created through this method updates the shared lists.
        /// </summary>
        private void InitImageCheckBox(RtUICtrlLib.ImageCheckBox _imageCheckBox)
        {
            BrushConverter bc = new System.Windows.Media.BrushConverter();
            _imageCheckBox.TextUnFocusColor = (Brush)bc.ConvertFrom("#FFAAAAAA");
            _imageCheckBox.Width = 202;
            _imageCheckBox.Height = 50;
            _imageCheckBox.RecBackground = Brushes.Black;
            _imageCheckBox.RecOpacity = 0.3;
            _imageCheckBox.ImageUnCheckUnFocusSource = new BitmapImage(new Uri(@"image/SP_UsrDefined_add_selected.png", UriKind.Relative));
            _imageCheckBox.ImageCheckUnFocusSource = new BitmapImage(new Uri(@"pack://application:,,,/image/SP_UsrDefined_add_selected.png"));
            _imageCheckBox.ImageUnCheckFocusSource = new BitmapImage(new Uri(@"image/SP_UsrDefined_add_selected.png", UriKind.Relative));
            _imageCheckBox.ImageCheckFocusSource = new BitmapImage(new Uri(@"pack://application:,,,/image/SP_UsrDefined_add_selected.png"));
            // The lambda captures the box and reads its path and IsChecked when the click happens.
            // Both lists are keyed by the file name, and the path is passed to listAllProcess as
            // well.
            _imageCheckBox.Click += (source, e) =>
            {
                String filepath = _imageCheckBox.ImageIconPath;
                String filename = Path.GetFileName(filepath);                    

                if (_imageCheckBox.IsChecked == true)
                {
                    listAllProcess.AddInstProgram2UsrDefList(filename, filepath);
                    listNetworkProcess.isUsrDefProcessExistNetworkList(filename, true);
                }
                else
                {
                    listAllProcess.DelInstProgramInUsrDefList(filename, filepath);
                    listNetworkProcess.isUsrDefProcessExistNetworkList(filename, false);
                }
            };
        }
        /// <summary>
        /// Builds six columns. Columns 0 and 5 are Auto, 1 and 3 are 1-pixel spacers, and 2 and 4
        /// are 205 pixels wide. With 202-pixel boxes a full row takes 202 + 1 + 205 + 1 + 205 = 614
        /// of the 635 pixels.
        /// </summary>
        private void InitAddProgramPool(ref Grid _grid)
        {
            _grid.Width = 635;
            _grid.Height = 52;            
            for (int i = 0; i < 6; i++)
            {
                ColumnDefinition col = new ColumnDefinition();
                if (i == 1 || i == 3)
                {
                    col.Width = new GridLength(1, GridUnitType.Pixel);
                }
                else if (i == 2 || i == 4)
                {
                    col.Width = new GridLength(205, GridUnitType.Pixel);
                }
                else
                {
                    col.Width = new GridLength(1, GridUnitType.Auto);
                }
                
                _grid.ColumnDefinitions.Add(col);
            }
        }
        /// <summary>
        /// Takes the shell icon associated with the file and copies it from its handle into a WPF
        /// bitmap at the icon's own size, then releases the icon. A file that no longer exists,
        /// such as one saved in UsrClick.dat and later deleted, gives null and the box no icon.
        /// </summary>
        public static System.Windows.Media.ImageSource GetIcon(string fileName)
        {
            if (!File.Exists(fileName))
                return null;
            var icon = System.Drawing.Icon.ExtractAssociatedIcon(fileName);
            System.Windows.Media.ImageSource imgsrc = System.Windows.Interop.
            Imaging.CreateBitmapSourceFromHIcon(
            icon.Handle,

            new System.Windows.Int32Rect(0, 0, icon.Width, icon.Height),

            System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
            icon.Dispose();
            return imgsrc;
        }
        /// <summary>
        /// Reads the current-user key, then the local-machine key, then the 32-bit view. Each read
        /// has its own try, so a failure in one does not stop the others. Because ProgramExists
        /// drops duplicate names, an entry seen first (for example under the current user) wins. A
        /// key that is absent opens as null, and ProcessRegistries skips it.
        /// </summary>
        public static List<InstalledProgram> Collect()
        {
            try
            {
                List<InstalledProgram> installedPrograms = new List<InstalledProgram>();

                string uninstall = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";
                string wow6432Node = @"SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\Uninstall";
                
                //HKEY_CURRENT_USER
                try
                {
                    using (RegistryKey registryKey = Registry.CurrentUser.OpenSubKey(uninstall))
                    {
                        ProcessRegistries(registryKey, installedPrograms);
                    }
                }
                catch { }
                //HKEY_LOCAL_MACHINE
                try
                {
                    using (RegistryKey registryKey = Registry.LocalMachine.OpenSubKey(uninstall))
                    {
                        ProcessRegistries(registryKey, installedPrograms);
                    }
                }
                catch (Exception e)
                {
                    // Only failures in the local-machine key are written to the console; failures
                    // in the other two keys are ignored.
                    Console.WriteLine(e);
                }
                //Wow64432Node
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
        /// Keeps a subkey only if it has a DisplayName, a resolvable FilePath, and a name not
        /// already listed. Any exception is rethrown with a prefix, and programs added before the
        /// failing subkey stay in the list the caller owns.
        /// </summary>
        static void ProcessRegistries(RegistryKey registryKey, List<InstalledProgram> installedPrograms)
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
                            //get all subkey via core registry directories
                            //construct and store into a custom var (component) 
                            //populate each var into list
                            installedProgram.DisplayName = subkey.GetValue("DisplayName") != null ? subkey.GetValue("DisplayName").ToString() : String.Empty;
                            installedProgram.FilePath = GetFilePath(subkey, installedProgram.DisplayName);
                            installedProgram.icon = GetIconToBytes(subkey, installedProgram.DisplayName);                            
                        }
                        // GetFilePath returns String.Empty rather than null when nothing is found,
                        // so these comparisons cover both lookups.
                        if(installedProgram.DisplayName != String.Empty && installedProgram.FilePath != String.Empty)
                            if(!ProgramExists(installedPrograms, installedProgram))
                                installedPrograms.Add(installedProgram);
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("ProcessRegistries: " + ex.Message);
            }
        }
        /// <summary>
        /// Exact, case-sensitive comparison of display names, scanning the whole list for every
        /// candidate.
        /// </summary>
        private static bool ProgramExists(IEnumerable<InstalledProgram> programs, InstalledProgram program)
        {
            return programs.Any(p => p.DisplayName == program.DisplayName);
        }
        /// <summary>
        /// Prefers the DisplayIcon value. When DisplayIcon is empty, it tries InstallLocation plus
        /// DisplayName plus ".exe". Each path that is not found returns String.Empty.
        /// </summary>
        static string GetFilePath(RegistryKey subkey, string DisplayName)
        {           
            string DisplayIcon = subkey.GetValue("DisplayIcon") != null ? subkey.GetValue("DisplayIcon").ToString() : String.Empty;

            if (!String.IsNullOrEmpty(DisplayIcon))
            {
                Int32 Pos;

                // Removes every double quote, so a value such as "C:\App\app.exe",0 becomes
                // C:\App\app.exe,0.
                while ((Pos = DisplayIcon.IndexOf('\"')) != -1) { DisplayIcon = DisplayIcon.Remove(Pos, 1); }

                // This is the path,index form. Only the text before the first comma is tested. If
                // that file does not exist, control falls through and the whole string is tested
                // as a path.
                if (DisplayIcon.Contains(","))
                {
                    string[] DisplayIconSplit = DisplayIcon.Split(',');

                    if (System.IO.File.Exists(DisplayIconSplit[0]))
                    {
                        StringBuilder strDisplayIcon = new StringBuilder(DisplayIconSplit[0]);

                        // The nine characters starting 13 from the end are "Uninstall" in a name
                        // ending in Uninstall.exe. For example, C:\App\Uninstall.exe is rejected,
                        // with case ignored.
                        if(strDisplayIcon.Length >= 13 && String.Compare(strDisplayIcon.ToString().Substring(strDisplayIcon.ToString().Length-13,9), "Uninstall", true) == 0)
                        {
                            return String.Empty;
                        }

                        // In this branch the extension is not checked, so any existing file before
                        // the comma is returned.
                        return strDisplayIcon.ToString();
                    }
                }
                if (System.IO.File.Exists(DisplayIcon))
                {
                    // Also rejects paths ending in msiexec.exe, checked on the last 11 characters
                    // with case ignored.
                    if ((DisplayIcon.Length >= 13 && String.Compare(DisplayIcon.Substring(DisplayIcon.Length - 13, 9), "Uninstall", true) == 0) ||
                        (DisplayIcon.Length >= 11 && String.Compare(DisplayIcon.Substring(DisplayIcon.Length - 11, 11), "msiexec.exe", true) == 0))
                    {
                        return String.Empty;
                    }
                    // GetExtension keeps the original case and this comparison is exact, so ".EXE"
                    // matches neither branch and the method returns String.Empty.
                    if (System.IO.Path.GetExtension(DisplayIcon) == ".exe")
                    {
                        return DisplayIcon;
                    }
                    else if (System.IO.Path.GetExtension(DisplayIcon) == ".ico")
                    {
                        // Swaps the extension, so C:\App\app.ico becomes C:\App\app.exe, which is
                        // returned only if that file exists.
                        string tmpPath = DisplayIcon.Remove(DisplayIcon.Length - 4, 4) + ".exe";
                        if (System.IO.File.Exists(tmpPath))
                        {
                            return tmpPath;
                        }
                        else
                        {
                            return String.Empty;
                        }
                    }
                }
            }
            else                                                                     
            {
                string tmpInstallLocation = subkey.GetValue("InstallLocation") != null ? subkey.GetValue("InstallLocation").ToString() : String.Empty;
                
                if (tmpInstallLocation.Length == 0)
                {
                    return String.Empty;
                }

                // Adds a trailing backslash, so C:\App becomes C:\App\ before the file name is
                // joined.
                if (String.Compare(tmpInstallLocation.Substring(tmpInstallLocation.Length - 1, 1), "\\") != 0)
                {
                    tmpInstallLocation += @"\";
                }

                if (!String.IsNullOrEmpty(tmpInstallLocation))
                {
                    // The display name is used as the executable name, so "App" gives
                    // C:\App\App.exe. Only the local parameter changes.
                    DisplayName += ".exe";
                    if (System.IO.File.Exists(tmpInstallLocation + DisplayName))
                    {
                        return tmpInstallLocation + DisplayName;
                    }
                    else
                    {
                        return String.Empty;
                    }
                }
            }

            return String.Empty;
        }
        /// <summary>
        /// Follows the same search as GetFilePath but returns the icon as PNG bytes, or null when
        /// nothing is found. Unlike GetFilePath, it does not reject msiexec.exe, opens .ico files
        /// directly, and also tries InstallLocation joined with DisplayIcon.
        /// </summary>
        static Byte[] GetIconToBytes(RegistryKey subkey, string DisplayName)
        {
            string DisplayIcon = subkey.GetValue("DisplayIcon") != null ? subkey.GetValue("DisplayIcon").ToString() : String.Empty;

            if (!String.IsNullOrEmpty(DisplayIcon))
            {
                Int32 Pos;

                while ((Pos = DisplayIcon.IndexOf('\"')) != -1) { DisplayIcon = DisplayIcon.Remove(Pos, 1); }
               

                if (DisplayIcon.Contains(","))
                {
                    string[] DisplayIconSplit = DisplayIcon.Split(',');

                    if (System.IO.File.Exists(DisplayIconSplit[0]))
                    {
                        StringBuilder strDisplayIcon = new StringBuilder(DisplayIconSplit[0]);
                        if (strDisplayIcon.Length >= 13 && String.Compare(strDisplayIcon.ToString().Substring(strDisplayIcon.ToString().Length - 13, 9), "Uninstall", true) == 0)
                        {
                            return null;
                        }

                        using (System.Drawing.Icon DisplayByteIcon = System.Drawing.Icon.ExtractAssociatedIcon(strDisplayIcon.ToString()))
                            return ImageToByte(DisplayByteIcon.ToBitmap());
                    }
                }
                if (System.IO.File.Exists(DisplayIcon))
                {
                    if (DisplayIcon.Length >= 13 && String.Compare(DisplayIcon.Substring(DisplayIcon.Length - 13, 9), "Uninstall", true) == 0)
                    {
                        return null;
                    }
                    if (System.IO.Path.GetExtension(DisplayIcon) == ".exe")
                    {
                        using (System.Drawing.Icon DisplayByteIcon = System.Drawing.Icon.ExtractAssociatedIcon(DisplayIcon))
                            return ImageToByte(DisplayByteIcon.ToBitmap());
                    }
                    else if (System.IO.Path.GetExtension(DisplayIcon) == ".ico")
                    {
                        using (System.Drawing.Icon DisplayByteIcon = new System.Drawing.Icon(DisplayIcon))
                            return ImageToByte(DisplayByteIcon.ToBitmap());
                    }
                }

                string tmpInstallLocation = subkey.GetValue("InstallLocation") != null ? subkey.GetValue("InstallLocation").ToString() : String.Empty;
                // The two strings are joined with no separator, so a file is found only if
                // InstallLocation ends with a backslash or DisplayIcon starts with one.
                if (!String.IsNullOrEmpty(tmpInstallLocation) && System.IO.File.Exists(tmpInstallLocation + DisplayIcon))
                {
                    if (System.IO.Path.GetExtension(tmpInstallLocation + DisplayIcon) == ".exe")
                    {
                        using (System.Drawing.Icon DisplayByteIcon = System.Drawing.Icon.ExtractAssociatedIcon(tmpInstallLocation + DisplayIcon))
                            return ImageToByte(DisplayByteIcon.ToBitmap());
                    }
                    else if (System.IO.Path.GetExtension(tmpInstallLocation + DisplayIcon) == ".ico")
                    {
                        using (System.Drawing.Icon DisplayByteIcon = new System.Drawing.Icon(tmpInstallLocation + DisplayIcon))
                            return ImageToByte(DisplayByteIcon.ToBitmap());
                    }
                }
            }
            else
            {
                string tmpInstallLocation = subkey.GetValue("InstallLocation") != null ? subkey.GetValue("InstallLocation").ToString() : String.Empty;

                if(tmpInstallLocation.Length == 0)
                {
                    return null;
                }

                if (String.Compare(tmpInstallLocation.Substring(tmpInstallLocation.Length - 1, 1), "\\") != 0)
                {
                    tmpInstallLocation += @"\";
                }

                if (!String.IsNullOrEmpty(tmpInstallLocation))
                {
                    DisplayName += ".exe";

                    if (System.IO.File.Exists(tmpInstallLocation + DisplayName))
                    {
                        using (System.Drawing.Icon DisplayByteIcon = System.Drawing.Icon.ExtractAssociatedIcon(tmpInstallLocation + DisplayName))
                            return ImageToByte(DisplayByteIcon.ToBitmap());
                    }
                    return null;
                }
            }

            return null;
        }
        /// <summary>
        /// Encodes the image as PNG into memory and returns the bytes; the initial empty array is
        /// always replaced. The image is released afterwards.
        /// </summary>
        private static Byte[] ImageToByte(System.Drawing.Image img)
        {
            Byte[] byteArray = new Byte[0];
            using (img)
            using (MemoryStream stream = new MemoryStream())
            {
                img.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
                // MemoryStream.ToArray still returns the written bytes after the stream is closed.
                stream.Close();

                byteArray = stream.ToArray();
            }
            return byteArray;
        }

        private void bnBack_Click(object sender, RoutedEventArgs e)
        {                        
        }
        /// <summary>
        /// Hidden keeps the control's layout space, unlike Collapsed.
        /// </summary>
        private void ta_Completed(object sender, EventArgs e)
        {
            this.Parent.ToString();
            this.Visibility = System.Windows.Visibility.Hidden;            
        }

        /// <summary>
        /// Adds the chosen executable in place: into the last row if it has room, otherwise into a
        /// new row that is then appended. UsrClick.dat is a relative path, so it is resolved
        /// against the current working directory.
        /// </summary>
        private void bnAddProgram_Click(object sender, RoutedEventArgs e)
        {            
            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();

            // Default file extension
            dlg.DefaultExt = ".exe";

            // Available file extension
            dlg.Filter = "EXE Files (*.exe)|*.exe";

            // Show open file dialog box
            Nullable<bool> result = dlg.ShowDialog();

            // Process open file dialog box results
            if (result == true)
            {
                String FileName = System.IO.Path.GetFileName(dlg.FileName);
                String strFileLocation = dlg.FileName;

                // The last item is a row already shown in the list view, so a box placed in it
                // appears without adding the row again. An empty list view starts a new row.
                Grid grid = lvListProgram.Items.Count > 0 ? (Grid)lvListProgram.Items.GetItemAt(lvListProgram.Items.Count - 1) : null;
                RtUICtrlLib.ImageCheckBox btnUsrClick = new RtUICtrlLib.ImageCheckBox();
                InitImageCheckBox(btnUsrClick);
                btnUsrClick.CheckBoxText = FileName;
                btnUsrClick.ImageIconSource = GetIcon(strFileLocation);
                btnUsrClick.ImageIconPath = strFileLocation;

                if (grid == null || grid.Children.Count == 3)
                {
                    grid = new Grid();
                    InitAddProgramPool(ref grid);                    
                }
                PutIntoListviewGrid(ref grid, ref btnUsrClick);
                // A count of 1 can only mean a new grid, because a row taken from the list view
                // already has at least one box. Example: the last row is full, so a new grid gets
                // this box in column 0 and is appended.
                if (grid.Children.Count == 1)
                {
                    lvListProgram.Items.Add(grid);
                }

                // Appended only after a file has been chosen, using the same file name that
                // ParsingUsrClickFile reads when the page is built.
                Store2UsrClickFile(FileName, strFileLocation, "UsrClick.dat");
            }
        }
        /// <summary>
        /// File.AppendText creates the file if it is missing. Each call adds one "name,path" line.
        /// </summary>
        private void Store2UsrClickFile(String strProcessName, String strProcessLocation, String strFileName)
        {
            using (StreamWriter sw = File.AppendText(strFileName))
            {
                sw.WriteLine(strProcessName + "," + strProcessLocation);
                sw.Close();
            }
        }
        /// <summary>
        /// A line is the file name, a comma and the location, which ends with that name; it is
        /// split at the comma after that name, so commas in the name or folder stay. Any other
        /// line is split on every comma: the first part becomes FileName, the second
        /// FileLocation, and any further parts are dropped. One struct is reused and copied on
        /// each Add, so a line with no comma keeps the previous line's FileLocation. On any
        /// exception, the lines read so far stay in the list and the error goes to the console.
        /// </summary>
        private void ParsingUsrClickFile(List<UsrClickData> _usrClickDataList)
        {
            try
            { 
                using (StreamReader sr = new StreamReader("UsrClick.dat"))
                {
                    String line;
                    UsrClickData usrClickData = new UsrClickData();

                    while ((line = sr.ReadLine()) != null)
                    {
                        string name = Path.GetFileName(line);
                        string[] words = line.StartsWith(name + ",") ? new string[] { name, line.Substring(name.Length + 1) } : line.Split(',');
                        int Index = 0;
                        foreach (string word in words)
                        {
                            if (Index == 0)
                            {
                                usrClickData.FileName = word;
                            }
                            else if (Index == 1)
                            {
                                usrClickData.FileLocation = word;
                            }
                            Index++;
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
    }
}

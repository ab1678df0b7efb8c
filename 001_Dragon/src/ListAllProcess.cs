/*
 * Sorts a process name into a mode by looking it up in several name lists that are loaded from
 * files when the object is built. The constructor fills the game, browser and stream lists from
 * the second comma-separated field of each line of their data files. It then loads a user-selected
 * game list from UsrSel.dat and a user-defined list of name and location pairs from UsrDef.dat.
 * CheckModeType matches a name case-insensitively against these lists and picks one mode by a
 * fixed priority. Callers edit the two user lists in memory and must call Save2UsrGameFile or
 * Save2UsrDefDataBase to keep the changes, with both files resolved against the working directory.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.IO;


namespace Dragon
{
    /// <summary>
    /// 遊戲程序列表
    /// </summary>
    public class ListAllProcess
    {
        List<string> GameProcessList = new List<string>();
        List<string> BrowserProcessList = new List<string>();
        List<string> StreamProcessList = new List<string>();
        /// <summary>
        /// Entries pair a process name with a location; filled from UsrDef.dat and by
        /// AddInstProgram2UsrDefList, and written back by Save2UsrDefDataBase.
        /// </summary>
        List<UsrDefList> UsrDefProcessList = new List<UsrDefList>();
        /// <summary>
        /// Plain process names, one per line of UsrSel.dat; may hold duplicates because
        /// Add2UsrGameList does not check for them.
        /// </summary>
        List<string> UsrGameProcessList = new List<string>();
        List<string> ExceptProcessList = new List<string>();

        private object thisLock = new Object();
        ModeType _nMode =  ModeType.GAME_TYPE;

        /// <summary>
        /// Each loader catches its own errors, so a missing file does not stop construction. A
        /// failure in the three fixed lists is shown in a message box and leaves that list empty or
        /// partly filled, while a missing user file is created empty instead.
        /// </summary>
        public ListAllProcess()
        {
            // 初始遊戲列表
            InitGameList();
            // 初始Browser列表
            InitBrowserList();
            // 初始影音名單
            InitStreamList();
            // 初始使用者選定的遊戲列表
            InitUsrGameProcess();
            // 初始化User定義
            InitUsrDefProcess();                       
        }

        ~ListAllProcess()
        {
            System.GC.Collect();
        }

        public int GetUsrDefListCount()
        {
            return UsrDefProcessList.Count;
        }

        public void Add2UsrGameList(string _ProcessName)
        {
            // Appends without checking for an existing entry, so adding the same name twice leaves
            // two copies.
            UsrGameProcessList.Add(_ProcessName);
        }

        public void Remove2UsrGameList(string _ProcessName)
        {
            // Removes only the first case-insensitive match and then stops, so a name added twice
            // needs two calls; nothing happens if the name is absent.
            for (int i = 0; i < UsrGameProcessList.Count; i++)
            {
                if (string.Compare(UsrGameProcessList[i], _ProcessName, true) == 0)
                {
                    UsrGameProcessList.RemoveAt(i);
                    break;
                }
            }
        }

        /// <summary>
        /// Every list is searched in full with a case-insensitive comparison before any choice is
        /// made; the result then follows the priority chain further down.
        /// </summary>
        public ModeType CheckModeType(string _processName, bool _isRecheck = false)
        {
            ModeType result = ModeType.ERR_TYPE;
            // 檢查是否為Game Type
            bool isGame = GameProcessList.Exists(delegate(string x) 
            {
                if (string.Compare(x, _processName, true) == 0)
                {
                    return true;
                }
                return false;
            });

            // 檢查是否為Browser Type
            bool isBrowser = BrowserProcessList.Exists(delegate(string x)
            {
                if (string.Compare(x, _processName, true) == 0)
                {
                    return true;
                }
                return false;
            });

            // 檢查是否為Stream Type
            bool isStream = StreamProcessList.Exists(delegate(string x)
            {
                if (string.Compare(x, _processName, true) == 0)
                {
                    return true;
                }
                return false;
            });

            // 檢查是否為使用定義Type
            bool isUserDef = UsrDefProcessList.Exists(delegate(UsrDefList x)
            {
                if (string.Compare(x.ProcessName, _processName, true) == 0)
                {
                    return true;
                }

                return false;
            });

            // 定義一組強制不要check在圖定義內
            if (true == _isRecheck)
            {
                // With _isRecheck set, the user-defined list is ignored, so a name found there
                // falls through to the other lists.
                isUserDef = false;
            }

            bool isUserGame = UsrGameProcessList.Exists(delegate (string x)
            {
                if (string.Compare(x, _processName, true) == 0)
                {
                    return true;
                }
                return false;
            });

            // 檢查類型
            if (true == isUserDef)
            {
                // Priority is user-defined, game, browser, stream, user-selected game, then
                // UNKNOW_TYPE. For example, "x.exe" listed in both UsrDef.dat and the game file
                // gives USERDEF_TYPE, or GAME_TYPE when _isRecheck is true. The ERR_TYPE set at
                // the start is always replaced.
                result = ModeType.USERDEF_TYPE;
            }
            else if (true == isGame)
            {
                result = ModeType.GAME_TYPE;
            }
            else if (true == isBrowser)
            {
                result = ModeType.BROWSER_TYPE;
            }
            else if (true == isStream)
            {
                result = ModeType.STREAM_TYPE;
            }
            else if (true == isUserGame)
            {
                result = ModeType.USRGAME_TYPE;
            }
            else
            {
                result = ModeType.UNKNOW_TYPE;
            }

            return result;
        }

        private void AddUsrDefProcessList(UsrDefList _tmpUsrDef)
        {
            // Skips a name already present under a case-insensitive match, so the first entry for
            // a name keeps its location.
            bool isUserDef = UsrDefProcessList.Exists(delegate(UsrDefList x)
            {
                if (string.Compare(x.ProcessName, _tmpUsrDef.ProcessName, true) == 0)
                {
                    return true;
                }

                return false;
            });

            if (false == isUserDef)
            {
                UsrDefProcessList.Add( _tmpUsrDef );
            }
        }

        public void AddInstProgram2UsrDefList(string _FileName, string _FileLocation)
        {
            // Null or empty arguments are ignored, so each entry added through this method has
            // both fields set.
            if (true == string.IsNullOrEmpty(_FileName) || true == string.IsNullOrEmpty(_FileLocation))
            {
                return;
            }

            UsrDefList _tmpUserDef = new UsrDefList();
            _tmpUserDef.ProcessName = _FileName;
            _tmpUserDef.Location    = _FileLocation;            

            AddUsrDefProcessList(_tmpUserDef);
        }

        public void DelInstProgramInUsrDefList(string _FileName, string _FileLocation)
        {
            if (true == string.IsNullOrEmpty(_FileName) || true == string.IsNullOrEmpty(_FileLocation))
            {
                return;
            }

            try
            {
                // SingleOrDefault matches with ==, so the case must match exactly, unlike the
                // case-insensitive lookups elsewhere. It throws when more than one entry has that
                // name, and the catch then removes every exact match one at a time. The location
                // argument is checked for emptiness but not used in matching.
                UsrDefList result = UsrDefProcessList.SingleOrDefault(r => r.ProcessName == _FileName);
                UsrDefProcessList.Remove(result);
            }
            catch (Exception)
            {
                while (UsrDefProcessList.Exists(itemToRemove => itemToRemove.ProcessName == _FileName))
                {
                    UsrDefProcessList.Remove(UsrDefProcessList.Find(itemToRemove => itemToRemove.ProcessName == _FileName));
                }
            }          
        }

        public List<UsrDefList> GetUsrDefList()
        {
            // Returns the live list, not a copy, so a caller that changes it changes this object's
            // state and what Save2UsrDefDataBase writes.
            return UsrDefProcessList;
        }

        public Boolean Save2UsrGameFile()
        {
            Boolean _success = false;
            // Same relative file that InitUsrGameProcess reads. File.CreateText replaces its
            // contents, so after a successful save the file holds exactly the current list, one
            // name per line.
            string _path = "UsrSel.dat";
            try
            {
                // Create a file to write to.
                using (StreamWriter sw = File.CreateText(_path))
                {                    
                    foreach (string items in UsrGameProcessList)
                    {
                        sw.WriteLine(items);
                    }

                    // Close the file
                    sw.Close();
                    _success = true;
                }       
            }
            catch (Exception e)
            {
                // Failure is only written to the console; the caller learns of it through the
                // false return.
                Console.WriteLine(e.ToString());
                _success = false;
            }

            return _success;        
        }

        private bool InitGameList()
        {
            try
            {
                using (StreamReader sr = new StreamReader(Constants.GameDat))
                {
                    string line;
                    // Read lines from the file until the end of 
                    // the file is reached. 

                    while ((line = sr.ReadLine()) != null)
                    {
                        // Only the second comma-separated field is kept: "Name,game.exe" adds
                        // "game.exe", "a,b,c" adds "b", and a line with no comma adds nothing.
                        // Fields are not trimmed, so a space after the comma becomes part of the
                        // name.
                        string[] words = line.Split(',');

                        int i = 0;
                        foreach (string word in words)
                        {
                            if (1 == i)
                            {
                                GameProcessList.Add(word);
                            }

                            i++;
                        }                    
                    }
                    sr.Close();
                    return true;
                }
            }
            catch (Exception e)
            {
                // Lines read before the error stay in the list, and the constructor ignores the
                // false return.
                MessageBox.Show("The file could not be read:" + e.Message, "ERROR", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
        }

        private bool InitExceptList()
        {
            try
            {
                using (StreamReader sr = new StreamReader(Constants.ExceptFileName))
                {
                    string line;
                    // Read lines from the file until the end of 
                    // the file is reached. 
                    while ((line = sr.ReadLine()) != null)
                    {
                        // Whole lines are stored without splitting, unlike the game, browser and
                        // stream files.
                        ExceptProcessList.Add(line);
                    }
                    sr.Close();

                    return true;
                }
            }
            catch (Exception e)
            {
                MessageBox.Show("The file could not be read:" + e.Message, "ERROR", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
        }

        private bool InitBrowserList()
        {
            try
            {
                using (StreamReader sr = new StreamReader(Constants.BrowserDat))
                {
                    string line;
                    // Read lines from the file until the end of 
                    // the file is reached. 

                    while ((line = sr.ReadLine()) != null)
                    {
                        // Same format as the game file: only field index 1 of each line is kept.
                        string[] words = line.Split(',');
                        int i = 0;
                        foreach (string word in words)
                        {
                            if( 1 == i )
                            {
                                BrowserProcessList.Add( word );
                            }

                            i++;
                        }             
                    }
                    sr.Close();

                    return true;
                }
            }
            catch (Exception e)
            {
                MessageBox.Show("The file could not be read:" + e.Message, "ERROR", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
        }

        private bool InitStreamList()
        {
            try
            {
                using (StreamReader sr = new StreamReader(Constants.StreamDat))
                {
                    string line;
                    // Read lines from the file until the end of 
                    // the file is reached. 

                    while ((line = sr.ReadLine()) != null)
                    {
                        // Same format as the game and browser files: only field index 1 is kept.
                        string[] words = line.Split(',');
                        int i = 0;
                        foreach (string word in words)
                        {
                            if (1 == i)
                            {
                                StreamProcessList.Add(word);
                            }

                            i++;
                        }               
                    }
                    sr.Close();

                    return true;
                }
            }
            catch (Exception e)
            {
                MessageBox.Show("The file could not be read:" + e.Message, "ERROR", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
        }

        // 讀取使用者選定的Game list
        private bool InitUsrGameProcess()
        {
            try
            {
                using (StreamReader sr = new StreamReader("UsrSel.dat"))
                {
                    string line;                   

                    while ((line = sr.ReadLine()) != null)
                    {
                        // Whole lines are kept, matching the one-name-per-line format that
                        // Save2UsrGameFile writes.
                        UsrGameProcessList.Add( line );
                    }
                    sr.Close();

                    return true;
                }        
            }
            catch (Exception)
            {
                // Any read failure, such as a missing file, leaves an empty UsrSel.dat behind.
                // CreateText also truncates a file that exists but failed partway through reading.
                // If creating the file fails too, that exception leaves the constructor.
                using (StreamWriter sw = File.CreateText("UsrSel.dat"))
                {
                    // Close the file
                    sw.Close();
                }
                return false;                
            }
        }

        /// <summary>
        /// Save updates to userdef data base
        /// </summary>
        public void Save2UsrDefDataBase()
        {
            // There is no try block here, unlike Save2UsrGameFile, so a write failure reaches the
            // caller. Each entry becomes "name,location", and the loader keeps only the first two
            // fields, so a location containing a comma loses everything after it on reload.
            using (StreamWriter sw = File.CreateText("UsrDef.dat"))
            {
                foreach (UsrDefList items in UsrDefProcessList)
                {
                    sw.WriteLine(items.ProcessName + "," + items.Location );
                }

                // Close the file
                sw.Close();
            }
        }

        // 初始UsrDef程序列表
        private bool InitUsrDefProcess()
        {
            try
            {
                using (StreamReader sr = new StreamReader("UsrDef.dat"))
                {
                    string line;
                    UsrDefList _tmpUsrDef = new UsrDefList();
                    // Read lines from the file until the end of 
                    // the file is reached. 

                    while ((line = sr.ReadLine()) != null)
                    {
                        // Field 0 becomes ProcessName and field 1 becomes Location; extra fields
                        // are ignored. Entries are added directly, without the duplicate check
                        // that AddUsrDefProcessList applies.
                        string[] words = line.Split(',');
                        int i = 0;

                        foreach (string word in words)
                        {
                            if (0 == i)
                            {
                                _tmpUsrDef.ProcessName = word;                                
                            }

                            if (1 == i)
                            {
                                _tmpUsrDef.Location = word;
                            }

                            i++;
                        }
                        UsrDefProcessList.Add(_tmpUsrDef);                       
                    }
                    sr.Close();

                    return true;
                }
            }
            catch (Exception)
            {
                // As with UsrSel.dat, a failed read leaves an empty UsrDef.dat behind for later
                // saves and loads.
                using (StreamWriter sw = File.CreateText("UsrDef.dat"))
                {
                    // Close the file
                    sw.Close();
                }
                return false;
            } 
        }
    }
}

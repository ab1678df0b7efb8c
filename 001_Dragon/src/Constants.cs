/*
 * Holds the values shared across the program: ping test settings, names and extensions for
 * error-message files, data file names, and FTP credentials and locations for fetching a database
 * archive into the temp folder.
 */
using System;
using System.IO;

namespace Dragon
{
    internal static class Constants
    {
        /// <summary>
        /// Matches the Windows MAX_PATH limit of 260 characters.
        /// </summary>
        public const UInt16 MAX_PATH = 260;
        /// <summary>
        /// Equals the COM success HRESULT, which is zero.
        /// </summary>
        public const int S_OK = 0;
        public const string PingData = @"aaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaa";
        public const string PingServer = @"www.baidu.com";
        public const UInt16 unPingThreshold = 30;

        public const string ErrMsgIndexExtension = ".Dindex";
        /// <summary>
        /// Follows the file-dialog Filter format, with the description and the pattern separated by
        /// a vertical bar.
        /// </summary>
        public const string ErrMsgIndexFilterDesc = "Dragon Message Files (*.Dindex)|*.Dindex";
        public const string ErrMsgWarnningFile = "_warnning";
        public const string ErrMsgNormalFile = "_normal";
        public const string ErrMsgExtension = ".msg";
        /// <summary>
        /// Verbatim string, so the backslashes are literal path separators.
        /// </summary>
        public const string InitLogErrFolder = @"C:\Program Files (x86)\Daltazo\Dragon\ErrMsg";
        public const string ErrMsg_NoPingLost = "There is no drop packet and exceed threshold round trip in this testing.";
        public const string ErrMsg_DropAllPacket = "All packet was drop in this testing";


        public const string AdvAlarmFileName = "AdvAlarm.bin";

        public const string GameDat = "Dragon.dat";
        public const string BrowserDat = "Internet.dat";
        public const string StreamDat = "Entertainment.dat";
        public const string ExceptFileName = "except.dat";
        public const string InfoDat = "info.dat";

        public const string FtpUser = "<FTP_USER>";
        public const string FtpPW = "<FTP_PASSWORD>";
        public const string FtpDBVersion = "ftp://ftp.update.example/DragonDB/DBVersion.dat";
        public const string FtpDBPath = "ftp://ftp.update.example/DragonDB/DragonDB.zip";
        /// <summary>
        /// GetTempPath already ends with a directory separator, so plain concatenation forms the
        /// path.
        /// </summary>
        public static readonly string DBdownloadedPath = Path.GetTempPath() + "DragonDB";
        /// <summary>
        /// Static readonly rather than const because GetTempPath is known only at run time, so this
        /// value is computed once when the class is first initialized.
        /// </summary>
        public static readonly string DBdownloadedFile = Path.GetTempPath() + "DragonDB.zip"; //Set the file saving location for Download
    }
}

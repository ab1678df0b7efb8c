/*
 * Holds the constants, enums and small data structs shared across the namespace. None of it has
 * any behaviour of its own.
 */
namespace Dragon
{
    /// <summary>
    /// Bit fields packed into one status integer: bit 28 means supported, bit 29 means enabled, and
    /// the low four bits carry an error code. For example, 0x30000004 has both flags set, and
    /// (value &amp; CF_MASK_ERRMSG) gives 4.
    /// </summary>
    internal static class CFSTATUS
    {
        public const int CF_MASK_SUPPORTED = 0x10000000;
        public const int CF_MASK_ENABLED = 0x20000000;
        public const int CF_MASK_ERRMSG = 0x0F;
        public const int CF_ERR_SUCCESS = 0;
        public const int CF_ERR_NONIC = 1;
        public const int CF_ERR_NO_SEC_ADAPTER = 2;
        public const int CF_ERR_ENV_NIC_noLINK = 4;
        public const int CF_ERR_ENV_SEC_noLINK = 8;
        public const int CF_ERR_ENV_PPPoE = 16;
    }

    public enum ModeType
    {
        GAME_TYPE = 1,
        USRGAME_TYPE = 2,
        STREAM_TYPE = 3,
        BROWSER_TYPE = 4,
        USERDEF_TYPE = 5,
        /// <summary>
        /// The values from 160 up form a block separate from the group codes 1 to 5.
        /// </summary>
        USR_SEL_AUTO = 160,
        USR_SEL_GAME = 161,
        USR_SEL_STREAM = 162,
        USR_SEL_BROWSER = 163,
        USR_SEL_SILENT = 164,
        USR_SEL_ADVANCED = 165,
        USR_SEL_ROWSTORM = 166,
        USR_SEL_DEFINED = 167,
        UNKNOW_TYPE = 254,
        ERR_TYPE = 255
    }

    public enum Priority
    {
        LOWEST = 0,
        FIRST = 1,
        SECOND = 2,
        THIRD = 3,
        FOURTH = 4,
        FIFTH = 5
    }

    /// <summary>
    /// Describes one process: its mode group, its priority level from 0 to 5, a 64-bit rule value
    /// and the executable name.
    /// </summary>
    public struct ProcessInfo
    {
        public ModeType modeType;
        public Priority priority;
        public ulong psrRule;
        public string ProcessName;
    }

    public enum Sorting
    {
        Group = 1,
        Name = 2,
        BWMaxDN = 3,
        BWMaxUP = 4,
        Priority = 5,
        Block = 6,
        None = 255
    }

    public struct UsrDefList
    {
        public string ProcessName;
        public string Location;
    }

    public enum UsrGameGroupStatus
    {
        NOCHANGE = 0,
        ADD = 1,
        REMOVE = 2
    }
}

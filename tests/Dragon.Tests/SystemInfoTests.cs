/*
 * Tests that SystemInfo starts from its defaults and that DragonClose writes the mode, the
 * switches and the user lists to the working directory, where the next SystemInfo reads them back.
 * They also check that settings lines which do not parse fall back to defaults, and how native
 * adapter indexes map back to UI positions.
 */
using System.IO;
using Xunit;

namespace Dragon.Tests
{
    public class SystemInfoTests : DataDirectory
    {
        [Fact]
        public void SettingsAndUserListsWrittenOnCloseAreReadByTheNextStart()
        {
            SystemInfo systemInfo = new SystemInfo();
            Assert.Equal(ModeType.USR_SEL_AUTO, systemInfo.UsrSelModeType);
            Assert.True(systemInfo.IsUsrDefListEmpty());

            systemInfo.UsrSelModeType = ModeType.USR_SEL_STREAM;
            systemInfo.IsEnableCrossFire = true;
            systemInfo.Add2UsrGameList("mygame.exe");
            systemInfo.GetListAllProcess().AddInstProgram2UsrDefList("tool.exe", "/opt/tool.exe");
            systemInfo.DragonClose();

            SystemInfo next = new SystemInfo();
            Assert.Equal(ModeType.USR_SEL_STREAM, next.UsrSelModeType);
            Assert.True(next.IsEnableCrossFire);
            // IsAutoPriority has no public setter, so it comes back as the default true that was
            // written.
            Assert.True(next.IsAutoPriority);
            Assert.False(next.IsUsrDefListEmpty());
            Assert.Equal(ModeType.USRGAME_TYPE, next.CheckModeType("mygame.exe", false));
            Assert.Equal(ModeType.USERDEF_TYPE, next.CheckModeType("tool.exe", false));
        }

        [Fact]
        public void UnreadableSettingsKeepTheDefaults()
        {
            // 12345 is not a defined ModeType, "maybe" is not a bool, and "garbage" has no '=', so
            // each line is skipped.
            File.WriteAllLines("info.dat", new[] { "UsrSelModeType=12345", "IsEnableCrossFire=maybe", "garbage" });

            SystemInfo systemInfo = new SystemInfo();

            Assert.Equal(ModeType.USR_SEL_AUTO, systemInfo.UsrSelModeType);
            Assert.False(systemInfo.IsEnableCrossFire);
        }

        [Fact]
        public void NativeAdapterIndexMapsBackToTheUIIndex()
        {
            SystemInfo systemInfo = new SystemInfo();

            // Expects the native mapping to place adapter index 0 at position 0. 999 matches no
            // position, so the result is UNDEFINED.
            Assert.Equal(0, systemInfo.ReverseDLLAdapter2UI(0));
            Assert.Equal(0xFF, systemInfo.ReverseDLLAdapter2UI(999));
        }
    }
}

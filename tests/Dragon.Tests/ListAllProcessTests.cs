/*
 * Tests ListAllProcess against the data files that DataDirectory copies into a fresh working
 * directory for each test. They cover how process names are classified and that a user-defined
 * entry overrides the shipped lists unless a recheck is asked for. They also check that the user
 * game list survives a save and a new instance, and how the user-defined list handles empty,
 * duplicate and repeated names.
 */
using System.IO;
using Xunit;

namespace Dragon.Tests
{
    public class ListAllProcessTests : DataDirectory
    {
        [Fact]
        public void ClassifiesProcessNamesByTheShippedDataFiles()
        {
            ListAllProcess list = new ListAllProcess();

            Assert.Equal(ModeType.GAME_TYPE, list.CheckModeType("csgo.exe", false));
            // The uppercase name still matches, so classification ignores case.
            Assert.Equal(ModeType.BROWSER_TYPE, list.CheckModeType("CHROME.EXE", false));
            Assert.Equal(ModeType.STREAM_TYPE, list.CheckModeType("vlc.exe", false));
            Assert.Equal(ModeType.UNKNOW_TYPE, list.CheckModeType("notepad.exe", false));
        }

        [Fact]
        public void UserDefinedEntryWinsUnlessRechecked()
        {
            ListAllProcess list = new ListAllProcess();
            list.AddInstProgram2UsrDefList("csgo.exe", @"C:\Games\csgo.exe");

            Assert.Equal(ModeType.USERDEF_TYPE, list.CheckModeType("csgo.exe", false));
            // Passing true looks past the user-defined entry to the shipped game classification.
            Assert.Equal(ModeType.GAME_TYPE, list.CheckModeType("csgo.exe", true));
        }

        [Fact]
        public void UserGameListIsSavedAndReadBack()
        {
            ListAllProcess list = new ListAllProcess();
            list.Add2UsrGameList("mygame.exe");
            list.Add2UsrGameList("other.exe");
            // Removing by a differently cased name still drops "other.exe", as the reload below
            // shows.
            list.Remove2UsrGameList("OTHER.EXE");
            Assert.True(list.Save2UsrGameFile());

            // A second instance knows only what Save2UsrGameFile wrote, so this checks the file
            // round trip.
            ListAllProcess reloaded = new ListAllProcess();
            Assert.Equal(ModeType.USRGAME_TYPE, reloaded.CheckModeType("mygame.exe", false));
            Assert.Equal(ModeType.UNKNOW_TYPE, reloaded.CheckModeType("other.exe", false));
        }

        [Fact]
        public void MissingDataFilesLeaveEmptyListsAndCreateTheUserFiles()
        {
            // Empties the working directory so the constructor finds none of its data files.
            foreach (string file in Directory.GetFiles(directory))
                File.Delete(file);

            ListAllProcess list = new ListAllProcess();

            Assert.Equal(ModeType.UNKNOW_TYPE, list.CheckModeType("csgo.exe", false));
            // Construction alone creates both user files when they are missing.
            Assert.True(File.Exists("UsrSel.dat"));
            Assert.True(File.Exists("UsrDef.dat"));
        }

        [Fact]
        public void UserDefinedListKeepsFirstOfSameNameAndDeletesByExactName()
        {
            ListAllProcess list = new ListAllProcess();
            list.AddInstProgram2UsrDefList("app.exe", "/a/app.exe");
            // The same name in another case is not added, and neither is an empty name, so the
            // first entry and its location remain.
            list.AddInstProgram2UsrDefList("APP.EXE", "/b/APP.EXE");
            list.AddInstProgram2UsrDefList("", "/c/none.exe");
            Assert.Equal(1, list.GetUsrDefListCount());
            Assert.Equal("/a/app.exe", list.GetUsrDefList()[0].Location);

            // A delete whose name and location differ from the stored entry, here in case and
            // path, removes nothing.
            list.DelInstProgramInUsrDefList("APP.EXE", "/b/APP.EXE");
            Assert.Equal(1, list.GetUsrDefListCount());
            list.DelInstProgramInUsrDefList("app.exe", "/a/app.exe");
            Assert.Equal(0, list.GetUsrDefListCount());
        }

        [Fact]
        public void DeletingANameStoredTwiceRemovesEveryCopy()
        {
            // The user-defined file may hold one name twice; the loader keeps both lines.
            File.WriteAllLines("UsrDef.dat", new[] { "app.exe,/a/app.exe", "app.exe,/b/app.exe", "tool.exe,/t/tool.exe" });
            ListAllProcess list = new ListAllProcess();
            Assert.Equal(3, list.GetUsrDefListCount());

            // One call removes both stored "app.exe" lines, including the one at /b, leaving only
            // tool.exe.
            list.DelInstProgramInUsrDefList("app.exe", "/a/app.exe");

            Assert.Equal(1, list.GetUsrDefListCount());
            Assert.Equal("tool.exe", list.GetUsrDefList()[0].ProcessName);
        }
    }
}

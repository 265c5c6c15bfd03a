/*
 * Checks the program's start and its save scan. The first test runs the host's Main twice, each in
 * a fresh load context, so a world saved in one run must be found and continued in the next. The
 * other tests call SaveManager's private startup scan through reflection around saves they create,
 * then check which worlds it lists and which folders stay on disk. ProgramRun sets GAME_DATA_PATH
 * and captures console output only for the length of its call. Static flags are set at the start
 * of each scan test because static state persists between tests in one process.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.Loader;
using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests.StartJobs
{
    /// <summary>The program's start: a new world quit from the pause menu and continued on the next start; the save scan.</summary>
    public class StartTests : EngineTest
    {
        /// <summary>Loads the host, the game and the stand-ins afresh, so each run starts with the static state of a new process.</summary>
        private sealed class ProgramRun : AssemblyLoadContext
        {
            /// <summary>
            /// Assemblies are loaded from the folder that holds the test's own copy of Program.
            /// </summary>
            private readonly string dir = Path.GetDirectoryName(typeof(Program).Assembly.Location);

            protected override Assembly Load(AssemblyName name)
            {
                // Only these four names load fresh from that folder. Returning null hands every
                // other assembly to the default context, so framework and test types stay shared.
                return name.Name == "Host" || name.Name == "Game" || name.Name == "Stubs" || name.Name == "System.Runtime.Serialization.Formatters"
                    ? LoadFromAssemblyPath(Path.Combine(dir, name.Name + ".dll")) : null;
            }

            public string Main(string data, params string[] args)
            {
                TextWriter console = Console.Out;
                StringWriter output = new StringWriter();
                // The host reads its data folder from this variable, which is cleared again in the
                // finally block.
                Environment.SetEnvironmentVariable("GAME_DATA_PATH", data);
                Console.SetOut(output);
                try
                {
                    // Makes reflection-driven loads during Main resolve through this context
                    // rather than the default one.
                    using (EnterContextualReflection())
                    {
                        MethodInfo main = LoadFromAssemblyName(new AssemblyName("Host")).GetType("Program").GetMethod("Main");
                        // Main must return 0. On failure, the captured console text becomes the
                        // assertion message.
                        Assert.True(0.Equals(main.Invoke(null, new object[] { args })), output.ToString());
                    }
                }
                finally
                {
                    Console.SetOut(console);
                    Environment.SetEnvironmentVariable("GAME_DATA_PATH", null);
                }
                return output.ToString();
            }
        }

        private static string After(string output, string prefix)
        {
            // Multiline makes ^ and $ match at each line, so "Saved Isle: abc " yields "abc". With
            // no match, Groups[1].Value is an empty string.
            return Regex.Match(output, "^" + Regex.Escape(prefix) + "(.+)$", RegexOptions.Multiline).Groups[1].Value.Trim();
        }

        [Fact]
        public void NewWorldQuitFromPauseMenuIsContinuedOnNextStart()
        {
            // Separate contexts give each run new static state, so only the data folder links the
            // two runs.
            string first = new ProgramRun().Main(DataPath, "play", "Isle");
            string second = new ProgramRun().Main(DataPath, "play", "Isle");

            Assert.Contains("Saving from New Game MainMenu", first);
            Assert.NotEmpty(After(first, "Saved Isle: "));
            Assert.Contains("Save slot 0: Isle, ", second);
            Assert.DoesNotContain("Saving from New Game", second);
            // The value printed on saving must match the one printed on entering the island, which
            // proves the same save was loaded.
            Assert.Equal(After(first, "Saved Isle: "), After(second, "Entered IslandScene: "));
            Assert.DoesNotContain("Exception", first + second);
        }

        private static void ScanSaveFolders()
        {
            // LoadAllFiles is private and static, so it is invoked through reflection to rerun the
            // scan.
            typeof(SaveManager).GetMethod("LoadAllFiles", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, null);
        }

        [Fact]
        public void SaveSurvivesTheStartUpScanWithoutSteamFolder()
        {
            SteamManager.Initialized = false;
            SaveManager.saveLock = false;
            ScanSaveFolders();
            SaveManager.CreateNewSave(0, "Keep");
            SaveManager.Save(SaveLoadMask.NEW_GAME_SAVE, true, true, false, "test");

            ScanSaveFolders();

            Assert.Equal(new[] { "Keep" }, SaveManager.saveFiles.ConvertAll(f => f.worldName));
        }

        [Fact]
        public void ACorruptSaveInTheOriginalFolderIsLeftAsItIsByTheStartUpScan()
        {
            SteamManager.Initialized = true;
            SaveManager.saveLock = false;
            ScanSaveFolders();
            SaveManager.CreateNewSave(0, "Keep");
            SaveManager.Save(SaveLoadMask.NEW_GAME_SAVE, true, true, false, "test");
            // A file shaped like a main save inside a Save_ folder holds text that is not a save,
            // so the scan must skip it without deleting it.
            string broken = Path.Combine(Directory.CreateDirectory(Path.Combine(DataPath, "Save_Broken")).FullName, "Broken_MAIN.len");
            File.WriteAllText(broken, "not a save");

            ScanSaveFolders();

            Assert.Equal(new[] { "Keep" }, SaveManager.saveFiles.ConvertAll(f => f.worldName));
            Assert.True(File.Exists(broken));
        }

        [Fact]
        public void DeletingASlotCreatedThisSessionDeletesItsOwnFolder()
        {
            SaveManager.saveLock = false;
            ScanSaveFolders();
            SaveManager.CreateNewSave(0, "First");
            SaveManager.Save(SaveLoadMask.NEW_GAME_SAVE, true, true, false, "test");
            SaveManager.CreateNewSave(1, "Second");
            SaveManager.Save(SaveLoadMask.NEW_GAME_SAVE, true, true, false, "test");

            SaveManager.DeleteSave(1);

            // The recursive search finds the folder wherever under DataPath it was made.
            Assert.Empty(Directory.GetDirectories(DataPath, "Save_Second", SearchOption.AllDirectories));
            Assert.Single(Directory.GetDirectories(DataPath, "Save_First", SearchOption.AllDirectories));
            Assert.Equal(new[] { "First" }, SaveManager.saveFiles.ConvertAll(f => f.worldName));
        }
    }
}

/*
 * Drives AGS3Service.Invoke with JSON requests shaped the way a client sends them, then checks the
 * parsed answers. xUnit creates this class once per test, so each test gets its own temp folder
 * and service, and Dispose deletes the folder. Games are shell scripts in that folder, and the
 * offline package is a JSON file that lists them, so detection depends on which scripts exist.
 * Later requests often omit OfflineInfo and rely on a package that an earlier request on the same
 * service loaded.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using AGS;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using OneApp.IGCCNext.CoreLibrary.CLI.AutoGameScan;
using Xunit;

namespace OneApp.IGCCNext.CoreLibrary.CLI.Tests
{
    /// <summary>
    /// Each bridge type, through Invoke as the client calls it, with an offline package and games made in a temp folder
    /// </summary>
    public class AGS3ServiceTests : IDisposable
    {
        private readonly string dir_ = Directory.CreateTempSubdirectory().FullName;
        private readonly AGS3Service service_ = new AGS3Service();

        public void Dispose()
        {
            // The recursive delete also removes the package file and any ".started" marker files.
            Directory.Delete(dir_, true);
        }

        /// <summary>
        /// A game on disk: a script that leaves a ".started" file beside itself when it runs
        /// </summary>
        private string Executable(string name)
        {
            string path = Path.Combine(dir_, name);
            // "$0" is the script's own path, so running it creates path + ".started", which
            // AssertStarted polls for. The shebang means a Unix-like shell must be available.
            File.WriteAllText(path, "#!/bin/sh\ntouch \"$0.started\"\n");
            // Without the execute bit the script could not be started as a process.
            // SetUnixFileMode is Unix-only.
            File.SetUnixFileMode(path, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
            return path;
        }

        private string Package(params object[] games)
        {
            // The file name is always package.json, so a later Package call overwrites the earlier
            // file. The CheckForUpdate test depends on this.
            string path = Path.Combine(dir_, "package.json");
            File.WriteAllText(path, JsonConvert.SerializeObject(games));
            return path;
        }

        private static object Game(int titleId, string exePath = null)
        {
            // Leaving out exePath serializes EXEPath as null, which is how requests name a game by
            // title id alone.
            return new { TitleId = titleId, EXEPath = exePath };
        }

        private JObject Invoke(string bridgeType, object[] games, string package = null)
        {
            // A null package leaves OfflineInfo null, so that request loads no package.
            var request = new
            {
                BridgeType = "AGS_IGLOO_BridgeType_" + bridgeType,
                CallFromApp = "tests",
                Games = games,
                OfflineInfo = package == null ? null : new { IsOffline = true, OfflinePackagePath = package },
            };
            return JObject.Parse(service_.Invoke(JsonConvert.SerializeObject(request)));
        }

        private static int[] TitleIds(JObject answer)
        {
            // This throws if the answer has no "Games" property. The property is omitted when it
            // is null, so use this only on successful detect answers.
            return answer["Games"].Select(game => (int)game["TitleId"]).ToArray();
        }

        private static void AssertStarted(string exePath)
        {
            // The game starts as a separate process, so the marker file appears later. The wait
            // polls for up to 10 seconds.
            Assert.True(SpinWait.SpinUntil(() => File.Exists(exePath + ".started"), 10000));
        }

        [Fact]
        public void Detect_ListsThePackagesGamesFoundOnDisk()
        {
            // This service has not loaded a package yet, so detection fails.
            Assert.False((bool)Invoke("Detect", new object[0])["Success"]);

            string exe = Executable("game1");
            // Title 2 points at a file that does not exist, so only title 1 should be reported.
            JObject answer = Invoke("Detect", new object[0], Package(Game(1, exe), Game(2, Path.Combine(dir_, "missing"))));

            Assert.True((bool)answer["Success"]);
            Assert.Equal(0, (int)answer["ErrorCode"]);
            Assert.Equal(new[] { 1 }, TitleIds(answer));
            Assert.Equal(exe, (string)answer["Games"][0]["EXEPath"]);
        }

        [Fact]
        public void CheckForUpdate_RescansThePackageBeforeListing()
        {
            string exe1 = Executable("game1");
            string exe2 = Executable("game2");
            // This loads a package holding game 1 only. The next line then rewrites the same file
            // to list both games.
            Invoke("Detect", new object[0], Package(Game(1, exe1)));
            Package(Game(1, exe1), Game(2, exe2));

            // A plain Detect does not reread the package, so it still reports only title 1.
            Assert.Equal(new[] { 1 }, TitleIds(Invoke("Detect", new object[0])));
            // CheckForUpdate rescans, so it reads the rewritten file and reports titles 1 and 2.
            Assert.Equal(new[] { 1, 2 }, TitleIds(Invoke("CheckForUpdate", new object[0])));
        }

        [Fact]
        public void ApplyActiveRestore_TrackTheOptimizedProfile()
        {
            string package = Package(Game(1, Executable("game1")));
            object[] game1 = { Game(1) };

            // Title 9 is not in the package, so applying fails. The package is loaded on this call
            // through its OfflineInfo.
            Assert.False((bool)Invoke("ApplyOptimization", new[] { Game(9) }, package)["Success"]);
            Assert.True((bool)Invoke("ApplyOptimization", game1, package)["Success"]);
            JObject active = Invoke("IsOptimizationActive", game1);
            Assert.True((bool)active["Success"]);
            // GameOptimized is keyed by title id, which appears as the JSON property name "1".
            Assert.True((bool)active["GameOptimized"]["1"]["Status"]);

            JObject restored = Invoke("RestoreOptimization", game1);
            Assert.True((bool)restored["Success"]);
            Assert.Equal(0, (int)restored["ErrorCode"]);
            JObject inactive = Invoke("IsOptimizationActive", game1);
            Assert.False((bool)inactive["Success"]);
            // Once the profile is restored, IsOptimizationActive reports Success false as well as
            // Status false.
            Assert.False((bool)inactive["GameOptimized"]["1"]["Status"]);

            JObject again = Invoke("RestoreOptimization", game1);
            Assert.True((bool)again["Success"]);
            // Restoring a second time still counts as success, but the nonzero ErrorCode reports
            // that there was nothing to restore.
            Assert.NotEqual(0, (int)again["ErrorCode"]);
        }

        /// <summary>
        /// An AGS library that fails to hand out its native object
        /// </summary>
        private class FailingInstanceManager : IAGSInstanceManager
        {
            public IAGS GetAgsObject(string callFromApp)
            {
                // Throwing when the object is requested sends Invoke down its exception path
                // before any AGS call is made.
                throw new InvalidOperationException("AGS is not available");
            }

            public bool IsError(IntPtr code)
            {
                // Negative codes are treated as errors, the same rule as the stub manager.
                return code < 0;
            }
        }

        [Fact]
        public void IsOptimizationActive_FailsWhenAGSThrows()
        {
            // Raw JSON with no CallFromApp and no OfflineInfo, so only the failing manager's throw
            // matters.
            string request = "{\"BridgeType\":\"AGS_IGLOO_BridgeType_IsOptimizationActive\",\"Games\":[{\"TitleId\":1}]}";
            // This constructor takes the instance manager, which lets the failing one replace the
            // default.
            JObject answer = JObject.Parse(new AGS3Service(new FailingInstanceManager()).Invoke(request));

            Assert.False((bool)answer["Success"]);
            Assert.Equal("AGS is not available", (string)answer["ErrorMessage"]);
        }

        [Fact]
        public void StartGame_RunsTheDetectedGamesExecutable()
        {
            string exe = Executable("game1");
            Invoke("Detect", new object[0], Package(Game(1, exe)));

            Assert.True((bool)Invoke("StartGame", new[] { Game(1) })["Success"]);
            AssertStarted(exe);

            JObject undetected = Invoke("StartGame", new[] { Game(2) });
            Assert.False((bool)undetected["Success"]);
            // 3030 is AGSInstance.GameNotDetected; title 2 was never in the package.
            Assert.Equal(3030, (int)undetected["ErrorCode"]);
        }

        [Fact]
        public void StartExe_RunsTheGivenExecutable()
        {
            string exe = Executable("tool");

            // StartExe runs the EXEPath of the first game given, whether or not that game was
            // detected.
            Assert.True((bool)Invoke("StartExe", new[] { Game(1, exe) })["Success"]);
            AssertStarted(exe);

            JObject missing = Invoke("StartExe", new[] { Game(1, Path.Combine(dir_, "missing")) });
            Assert.False((bool)missing["Success"]);
            // 2031 is AGSInstance.ExecutableNotFound.
            Assert.Equal(2031, (int)missing["ErrorCode"]);
        }

        [Fact]
        public void UpdateAllAssets_NeedsALoadedPackage()
        {
            // A fresh service has no package loaded, so updating all assets fails.
            Assert.False((bool)Invoke("UpdateAllAssets", new object[0])["Success"]);

            Invoke("Detect", new object[0], Package(Game(1, Executable("game1"))));
            JObject answer = Invoke("UpdateAllAssets", new object[0]);
            Assert.True((bool)answer["Success"]);
            Assert.Equal(0, (int)answer["ErrorCode"]);
        }

        [Fact]
        public void EnableDisableGenericIGT_SetAndClearTheFlagOfADetectedGame()
        {
            Invoke("Detect", new object[0], Package(Game(1, Executable("game1"))));
            object[] game1 = { Game(1) };

            // Title 2 was never detected, so enabling it fails.
            Assert.False((bool)Invoke("EnableGenericIGT", new[] { Game(2) })["Success"]);
            Assert.Equal(0, (int)Invoke("EnableGenericIGT", game1)["ErrorCode"]);
            JObject twice = Invoke("EnableGenericIGT", game1);
            Assert.True((bool)twice["Success"]);
            // Enabling an already enabled title succeeds, but returns a nonzero status code.
            Assert.NotEqual(0, (int)twice["ErrorCode"]);
            JObject disabled = Invoke("DisableGenericIGT", game1);
            Assert.True((bool)disabled["Success"]);
            Assert.Equal(0, (int)disabled["ErrorCode"]);
            // Disabling a title that is already disabled likewise returns a nonzero status.
            Assert.NotEqual(0, (int)Invoke("DisableGenericIGT", game1)["ErrorCode"]);
        }

        /// <summary>
        /// The three bad inputs are malformed JSON, an apply request for title 0, and a StartGame
        /// request with an empty game list. Each must come back as a failed answer with a message,
        /// not as an exception.
        /// </summary>
        [Theory]
        [InlineData("{ not json")]
        [InlineData("{\"BridgeType\":\"AGS_IGLOO_BridgeType_ApplyOptimization\",\"Games\":[{\"TitleId\":0}]}")]
        [InlineData("{\"BridgeType\":\"AGS_IGLOO_BridgeType_StartGame\",\"Games\":[]}")]
        public void Invoke_RefusesABadRequest(string request)
        {
            JObject answer = JObject.Parse(service_.Invoke(request));

            Assert.False((bool)answer["Success"]);
            Assert.False(string.IsNullOrEmpty((string)answer["ErrorMessage"]));
        }
    }
}

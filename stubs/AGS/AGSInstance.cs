// Stand-in for the AGS library, the outside DLL that talks to the graphics driver.
// Its games come from an offline package: a JSON file holding an array of {TitleId, EXEPath};
// a game is detected when its EXEPath is a file on disk. Errors are negative, status codes positive.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace AGS
{
    class AGSInstance : IAGS
    {
        public const int Ok = 0;
        public const int NothingToRestore = 1;
        public const int GenericIGTUnchanged = 2;
        public const int ExecutableNotFound = 2031;
        public const int GameNotDetected = 3030;
        public const int NoAssetList = -1;
        public const int PackageUnreadable = -2;
        public const int UnknownTitle = -3;
        public const int ProfileNotActive = -4;

        private class Asset
        {
            public int TitleId { get; set; }
            public string EXEPath { get; set; }
        }

        private string packagePath_;
        private List<Asset> assets_;
        private readonly Dictionary<int, int> profiles_ = new Dictionary<int, int>();
        private readonly HashSet<int> genericIGT_ = new HashSet<int>();

        public IntPtr InitializeOfflinePackage(string packagePath)
        {
            try
            {
                assets_ = JsonConvert.DeserializeObject<List<Asset>>(File.ReadAllText(packagePath));
                packagePath_ = packagePath;
                return Ok;
            }
            catch (Exception)
            {
                return PackageUnreadable;
            }
        }

        public IntPtr UpdateAllAssets()
        {
            return assets_ == null ? NoAssetList : InitializeOfflinePackage(packagePath_);
        }

        public IntPtr Detect(bool rescan, out string detectedGames)
        {
            IntPtr code = rescan ? UpdateAllAssets() : assets_ == null ? NoAssetList : Ok;
            detectedGames = code == Ok ? JsonConvert.SerializeObject(DetectedAssets()) : null;
            return code;
        }

        public IntPtr ApplySettings(int titleId, int profile)
        {
            if (DetectedAsset(titleId) == null)
                return UnknownTitle;
            profiles_[titleId] = profile;
            return Ok;
        }

        public IntPtr RestoreSettings(int titleId)
        {
            return profiles_.Remove(titleId) ? Ok : NothingToRestore;
        }

        public IntPtr IsProfileActive(int titleId, int profile)
        {
            return profiles_.TryGetValue(titleId, out int applied) && applied == profile ? Ok : ProfileNotActive;
        }

        public IntPtr StartGame(int titleId)
        {
            Asset asset = DetectedAsset(titleId);
            return asset == null ? GameNotDetected : RunExternalExecutable(asset.EXEPath, null);
        }

        public IntPtr RunExternalExecutable(string path, string arguments)
        {
            if (!File.Exists(path))
                return ExecutableNotFound;
            Process.Start(path, arguments ?? "").Dispose();
            return Ok;
        }

        public IntPtr EnableGenericIGT(int titleId)
        {
            if (DetectedAsset(titleId) == null)
                return UnknownTitle;
            return genericIGT_.Add(titleId) ? Ok : GenericIGTUnchanged;
        }

        public IntPtr DisableGenericIGT(int titleId)
        {
            if (DetectedAsset(titleId) == null)
                return UnknownTitle;
            return genericIGT_.Remove(titleId) ? Ok : GenericIGTUnchanged;
        }

        public void Dispose()
        {
        }

        private IEnumerable<Asset> DetectedAssets()
        {
            return (assets_ ?? new List<Asset>()).Where(asset => File.Exists(asset.EXEPath));
        }

        private Asset DetectedAsset(int titleId)
        {
            return DetectedAssets().FirstOrDefault(asset => asset.TitleId == titleId);
        }
    }
}

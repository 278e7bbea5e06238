/*
 * Describes the JSON request: which operation to run, the calling app, the games it concerns, and
 * whether to load an offline package first.
 */
using System.Collections.Generic;

namespace OneApp.IGCCNext.CoreLibrary.CLI.AutoGameScan
{
    /// <summary>
    /// The request that the client hands to AGS3Service.Invoke as JSON
    /// </summary>
    class IGLOORequestPayload
    {
        public AGS_IGLOO_BridgeType BridgeType { get; set; }
        public string CallFromApp { get; set; }
        /// <summary>
        /// In the tests, games are named by TitleId, and StartExe takes its executable from
        /// EXEPath.
        /// </summary>
        public List<IGLOOGame> Games { get; set; }
        /// <summary>
        /// When IsOffline is true, detection loads OfflinePackagePath into the AGS object before
        /// acting.
        /// </summary>
        public IGLOOOfflineInfo OfflineInfo { get; set; }
    }

    class IGLOOGame
    {
        public int TitleId { get; set; }
        public string EXEPath { get; set; }
    }

    class IGLOOOfflineInfo
    {
        public bool IsOffline { get; set; }
        public string OfflinePackagePath { get; set; }
    }
}

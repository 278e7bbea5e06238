using System.Collections.Generic;
using Newtonsoft.Json;

namespace OneApp.IGCCNext.CoreLibrary.CLI.AutoGameScan
{
    /// <summary>
    /// The answer that AGS3Service.Invoke hands back to the client as JSON
    /// </summary>
    class IGLOOBridgeReturnPayload
    {
        public bool Success { get; set; }
        public int ErrorCode { get; set; }
        public string ErrorMessage { get; set; }
    }

    class IGLOOReturnStatus : IGLOOBridgeReturnPayload
    {
        /// <summary>
        /// The detected games, for Detect and CheckForUpdate
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public List<IGLOOGame> Games { get; set; }

        public IGLOOBridgeReturnPayload ToPayload()
        {
            return this;
        }
    }

    class IGLOOBridgeIsOptimizedReturnPayload : IGLOOBridgeReturnPayload
    {
        public Dictionary<int, IGLOOOptimizedReturnStatus> GameOptimized { get; set; }

        public IGLOOBridgeReturnPayload ToPayload()
        {
            return this;
        }
    }

    class IGLOOOptimizedReturnStatus
    {
        public bool Status { get; set; }
        public int ErrorCode { get; set; }
    }
}

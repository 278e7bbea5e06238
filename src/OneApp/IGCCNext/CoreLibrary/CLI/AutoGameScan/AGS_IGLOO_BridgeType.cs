/*
 * Lists the operations a client can request. The JSON request carries the member name as its
 * BridgeType string, for example "AGS_IGLOO_BridgeType_Detect", and Json.NET maps that string to
 * the member.
 */
namespace OneApp.IGCCNext.CoreLibrary.CLI.AutoGameScan
{
    /// <summary>
    /// What the client asks of the AGS bridge
    /// </summary>
    enum AGS_IGLOO_BridgeType
    {
        AGS_IGLOO_BridgeType_Detect,
        AGS_IGLOO_BridgeType_Recan,
        AGS_IGLOO_BridgeType_ApplyOptimization,
        AGS_IGLOO_BridgeType_RestoreOptimization,
        AGS_IGLOO_BridgeType_IsOptimizationActive,
        AGS_IGLOO_BridgeType_StartGame,
        AGS_IGLOO_BridgeType_StartExe,
        AGS_IGLOO_BridgeType_CheckForUpdate,
        AGS_IGLOO_BridgeType_UpdateAllAssets,
        AGS_IGLOO_BridgeType_EnableGenericIGT,
        AGS_IGLOO_BridgeType_DisableGenericIGT
    }
}

/*
 * Bridges JSON requests to the AGS library: Invoke deserializes an IGLOORequestPayload, picks a
 * handler by BridgeType, and serializes that handler's status, converted with ToPayload, back to
 * JSON. Each handler asks agsInstanceManager_ for a fresh IAGS object for the calling app, makes
 * one or more native calls that return IntPtr error codes, and disposes that object on its exit
 * paths, including early returns and the catch block. Exceptions inside handlers are logged and
 * turned into an ErrorMessage instead of being propagated.
 */
using System;
using AGS;
using Newtonsoft.Json;
using System.Linq;
using OneApp.IGCCNext.CoreLibrary.CLI.Logging;

namespace OneApp.IGCCNext.CoreLibrary.CLI.AutoGameScan
{
    /// <summary>
    /// This class actually makes the call to the AGS DLL to get the info from GFX
    /// </summary>
    partial class AGS3Service
    {
        /// <summary>
        /// Supplies the IAGS objects and decides, through IsError, which returned codes count as
        /// failures; shared by every handler.
        /// </summary>
        private IAGSInstanceManager agsInstanceManager_;

        /// <summary>
        /// Uses the supplied manager for all AGS calls.
        /// </summary>
        public AGS3Service(IAGSInstanceManager instanceManager)
        {
            this.agsInstanceManager_ = instanceManager;
        }

        /// <summary>
        /// Creates its own AGSInstanceManager.
        /// </summary>
        public AGS3Service()
        {
            this.agsInstanceManager_ = new AGSInstanceManager();
        }

        public string Invoke(string strRequestPayload)
        {
            // A null payload string skips parsing and this default object is serialized unchanged.
            IGLOOBridgeReturnPayload returnData = new IGLOOBridgeReturnPayload();
            if (strRequestPayload != null)
            {
                try
                {
                    // Malformed JSON throws here and reaches the catch below; JSON that yields
                    // null, such as the literal null, skips dispatch and returns the default
                    // object.
                    IGLOORequestPayload requestPayload = JsonConvert.DeserializeObject<IGLOORequestPayload>(strRequestPayload);

                    if (requestPayload != null)
                    {
                        // Detect and CheckForUpdate share DetectRescanAGS3, differing only in its
                        // flag; the Apply/Restore, StartGame/StartExe and Enable/Disable IGT pairs
                        // likewise share one handler each. A type with no matching case, and the
                        // Recan case, leave returnData at its default.
                        switch (requestPayload.BridgeType)
                        {
                            case AGS_IGLOO_BridgeType.AGS_IGLOO_BridgeType_Detect:
                                returnData = DetectRescanAGS3(requestPayload, false).ToPayload();
                                break;
                            case AGS_IGLOO_BridgeType.AGS_IGLOO_BridgeType_Recan:
                                break;
                            case AGS_IGLOO_BridgeType.AGS_IGLOO_BridgeType_ApplyOptimization:
                                returnData = ApplyRestoreSettingAGS3(requestPayload, true).ToPayload();
                                break;
                            case AGS_IGLOO_BridgeType.AGS_IGLOO_BridgeType_RestoreOptimization:
                                returnData = ApplyRestoreSettingAGS3(requestPayload, false).ToPayload();
                                break;
                            case AGS_IGLOO_BridgeType.AGS_IGLOO_BridgeType_IsOptimizationActive:
                                returnData = IsOptimizationActiveAGS3(requestPayload).ToPayload();
                                break;
                            case AGS_IGLOO_BridgeType.AGS_IGLOO_BridgeType_StartGame:
                                returnData = StartGameRunExeAGS3(requestPayload, true).ToPayload();
                                break;
                            case AGS_IGLOO_BridgeType.AGS_IGLOO_BridgeType_StartExe:
                                returnData = StartGameRunExeAGS3(requestPayload, false).ToPayload();
                                break;
                            case AGS_IGLOO_BridgeType.AGS_IGLOO_BridgeType_CheckForUpdate:
                                returnData = DetectRescanAGS3(requestPayload, true).ToPayload();
                                break;
                            case AGS_IGLOO_BridgeType.AGS_IGLOO_BridgeType_UpdateAllAssets:
                                returnData = AutoUpdateAssetsAGS3(requestPayload).ToPayload();
                                break;
                            case AGS_IGLOO_BridgeType.AGS_IGLOO_BridgeType_EnableGenericIGT:
                                returnData = EnableDisableGenericIGTAGS3(requestPayload, true).ToPayload();
                                break;
                            case AGS_IGLOO_BridgeType.AGS_IGLOO_BridgeType_DisableGenericIGT:
                                returnData = EnableDisableGenericIGTAGS3(requestPayload, false).ToPayload();
                                break;
                        }
                    }
                }
                catch (Exception ex)
                {
                    LoggingService.Instance.Log("Invoke", LogLevel.Error, ex);
                    returnData.Success = false;
                    // The inner exception, if any, is appended as its ToString text directly after
                    // the message with no separator; a null inner exception adds nothing.
                    returnData.ErrorMessage = ex.Message + ex.InnerException;
                }
            }
            var json = JsonConvert.SerializeObject(returnData);
            // Keeps the service reachable until the response has been built, so it cannot be
            // collected before this point while handler work is in progress.
            GC.KeepAlive(this);
            return json;
        }

        /// <summary>
        /// When the GxCU wants to apply the optimization(/Apply default) or restore the game settings
        /// </summary>
        private IGLOOReturnStatus ApplyRestoreSettingAGS3(IGLOORequestPayload requestPayload, bool bApply)
        {
            IGLOOReturnStatus returnData = new IGLOOReturnStatus();
            IAGS agsObj = null;
            try
            {
                if (requestPayload != null && requestPayload.Games != null)
                {
                    // Only the first game in the list is applied or restored; a TitleId of 0 is
                    // rejected by throwing, which the catch below turns into Success false with
                    // the exception message.
                    var currGame = requestPayload.Games.FirstOrDefault();
                    if (currGame.TitleId == 0)
                        throw new ArgumentNullException("IGLOORequestPayload instance is not valid.");

                    agsObj = agsInstanceManager_.GetAgsObject(requestPayload.CallFromApp);

                    // Offline requests load the offline package into this same AGS object before
                    // the settings call; a failure there is only logged and the apply or restore
                    // still runs.
                    if (requestPayload.OfflineInfo?.IsOffline == true)
                        InitOfflinePackage(requestPayload, agsObj);

                    IntPtr errorCode;
                    if (bApply)
                    {
                        errorCode = agsObj.ApplySettings(currGame.TitleId, 1);
                    }
                    else
                    {
                        errorCode = agsObj.RestoreSettings(currGame.TitleId);
                    }

                    returnData.ErrorCode = (int)errorCode;
                    returnData.Success = true;

                    // Non-zero codes split two ways: those IsError flags fail the request and
                    // return early after disposing the AGS object; the rest stay in ErrorCode with
                    // Success still true and are only logged at Debug.
                    if (returnData.ErrorCode != 0)
                    {
                        if (agsInstanceManager_.IsError(errorCode))
                        {
                            var message = "ApplyRestoreSettingAGS3Async. Errorcode: " + (int)errorCode;
                            LoggingService.Instance.Log(message, LogLevel.Error);
                            returnData.Success = false;
                            agsObj?.Dispose();
                            return returnData;
                        }
                        else
                        {
                            var message = "ApplyRestoreSettingAGS3Async. Errorcode: " + (int)errorCode;
                            LoggingService.Instance.Log(message, LogLevel.Debug);
                        }
                    }


                    agsObj?.Dispose();
                    // Cleared after disposal so the catch block does not dispose the same object
                    // again if anything later throws.
                    agsObj = null;
                }
                else 
                {
                    throw new ArgumentNullException("IGLOORequestPayload instance is not valid.");
                }
            }
            catch (Exception ex)
            {
                agsObj?.Dispose();
                returnData.Success = false;
                returnData.ErrorMessage = ex.Message;
                LoggingService.Instance.Log("ApplyRestoreSettingAGS3Async", LogLevel.Error, ex);
            }
            
            GC.KeepAlive(this);
            return returnData;
        }

        /// <summary>
        /// Start Game or run EXE passed
        /// </summary>
        private IGLOOReturnStatus StartGameRunExeAGS3(IGLOORequestPayload requestPayload, bool startGame)
        {
            IGLOOReturnStatus returnData = new IGLOOReturnStatus();
            IAGS agsObj = null;
            try
            {
                if (requestPayload != null && requestPayload.Games != null)
                {
                    var currGame = requestPayload.Games.FirstOrDefault();
                    if (currGame.TitleId == 0)
                        throw new ArgumentNullException("IGLOORequestPayload instance is not valid.");

                    // StartGame needs a positive TitleId and StartExe a non-empty EXEPath; a
                    // request meeting neither, such as a negative TitleId with startGame set,
                    // makes no native call and returns the default status.
                    if (startGame && currGame.TitleId > 0 || !startGame && !string.IsNullOrEmpty(currGame.EXEPath))
                    {
                        agsObj = agsInstanceManager_.GetAgsObject(requestPayload.CallFromApp);
                        var errorCode = startGame ? agsObj.StartGame(currGame.TitleId) : agsObj.RunExternalExecutable(currGame.EXEPath, null);
                        // Besides codes IsError flags, the codes 3030 and 2031 are also treated as
                        // failures here; any other result counts as success and is reported with
                        // ErrorCode 0 rather than the raw value.
                        if (!agsInstanceManager_.IsError(errorCode) && (int)errorCode != 3030 && (int)errorCode != 2031)
                        {
                            returnData.Success = true;
                            returnData.ErrorCode = 0; 

                            agsObj?.Dispose();
                            agsObj = null;
                        }
                        else
                        {
                            returnData.ErrorCode = (int)errorCode;
                            returnData.Success = false;
                            var message = "StartGameRunExeAGS3Async. Errorcode: " + (int)errorCode;
                            LoggingService.Instance.Log(message, LogLevel.Error);
                            agsObj?.Dispose();
                            return returnData;
                        }

                    }
                }
                else 
                {
                    throw new ArgumentNullException("IGLOORequestPayload instance is not valid.");
                }

            }
            catch (Exception ex)
            {
                agsObj?.Dispose();
                returnData.ErrorMessage = ex.Message;
                LoggingService.Instance.Log("StartGameRunExeAGS3Async", LogLevel.Error, ex);
            }

            GC.KeepAlive(this);
            return returnData;
        }

        /// <summary>
        /// Get details of whether a specific game title or titles is optimized for locally installed game assets at once
        /// </summary>
        private IGLOOBridgeIsOptimizedReturnPayload IsOptimizationActiveAGS3(IGLOORequestPayload requestPayload)
        {
            var returnData = new IGLOOBridgeIsOptimizedReturnPayload();
            returnData.GameOptimized = new System.Collections.Generic.Dictionary<int, IGLOOOptimizedReturnStatus>();
            returnData.Success = true;
            // An empty game list returns Success true with an empty GameOptimized map and creates
            // no AGS object.
            if (!requestPayload.Games.Any())
            {
                GC.KeepAlive(this);
                return returnData;
            }
            IAGS agsObj = null;
            try
            {
                agsObj = agsInstanceManager_.GetAgsObject(requestPayload.CallFromApp);
                foreach (var currGame in requestPayload.Games)
                {
                    // Null entries and titles with TitleId 0 are skipped, so they get no entry in
                    // GameOptimized.
                    if (currGame != null && currGame.TitleId != 0)
                    {
                        var profileInfo = new IGLOOOptimizedReturnStatus();
                        profileInfo.Status = false;

                        // The entry is stored with Status false before the native call, so a title
                        // whose check fails or throws still appears as not optimized; a repeated
                        // TitleId overwrites the earlier entry.
                        returnData.GameOptimized[currGame.TitleId] = profileInfo;
                        IntPtr errorCode = agsObj.IsProfileActive(currGame.TitleId, 1);

                        // A failure for one title does not stop the loop: overall Success becomes
                        // false and ErrorCode keeps the code of the last failing title, so codes A
                        // then B for two failing titles leave ErrorCode B.
                        if (agsInstanceManager_.IsError(errorCode))
                        {
                            profileInfo.ErrorCode = (int)errorCode;
                            returnData.ErrorCode = (int)errorCode;
                            returnData.Success = false;
                            var message = "IsOptimizationActiveAGS3Async. Errorcode: " + (int)errorCode;
                            LoggingService.Instance.LogMessage(message, LogLevel.Error);
                        }

                        else
                        {
                            // Status true means only that IsProfileActive returned a code IsError
                            // does not flag.
                            profileInfo.Status = true;
                            returnData.GameOptimized[currGame.TitleId] = profileInfo;
                        }
                    }
                }
                agsObj?.Dispose();
                agsObj = null;
            }
            catch (Exception ex)
            {
                agsObj?.Dispose();
                returnData.Success = false;
                returnData.ErrorMessage = ex.Message;
                LoggingService.Instance.Log("IsOptimizationActiveAGS3Async", LogLevel.Error, ex);
            }

            GC.KeepAlive(this);
            return returnData;
        }


        /// <summary>
        /// Helper function to auto update Assets from the server
        /// </summary>
        private IGLOOReturnStatus AutoUpdateAssetsAGS3(IGLOORequestPayload requestPayload)
        {
            IGLOOReturnStatus returnData = new IGLOOReturnStatus();
            IAGS agsObj = null;
            try
            {
                // The update covers all assets at once, so no game from the payload is read; only
                // CallFromApp is used.
                agsObj = agsInstanceManager_.GetAgsObject(requestPayload.CallFromApp);
                var errorCode = agsObj.UpdateAllAssets();

                returnData.ErrorCode = (int)errorCode;
                returnData.Success = true;
                // Same non-zero split as in ApplyRestoreSettingAGS3: flagged codes fail and return
                // early, others stay in ErrorCode with Success true.
                if (returnData.ErrorCode != 0)
                {
                    if (agsInstanceManager_.IsError(errorCode))
                    {
                        var message = "AutoUpdateAssetsAGS3Async. Errorcode: " + (int)errorCode;
                        LoggingService.Instance.Log(message, LogLevel.Error);
                        returnData.Success = false;
                        agsObj?.Dispose();
                        return returnData;
                    }
                    else
                    {
                        var message = "AutoUpdateAssetsAGS3Async. Errorcode: " + (int)errorCode;
                        LoggingService.Instance.Log(message, LogLevel.Debug);
                    }
                }


                agsObj?.Dispose();
                agsObj = null;
            }
            catch (Exception ex)
            {
                agsObj?.Dispose();
                returnData.ErrorMessage = ex.Message;
                LoggingService.Instance.Log("AutoUpdateAssetsAGS3Async", LogLevel.Error, ex);
            }

            GC.KeepAlive(this);
            return returnData;
        }

        /// <summary>
        /// Helper function for enabling or disabling Generic IGT for a game title
        /// </summary>
        private IGLOOReturnStatus EnableDisableGenericIGTAGS3(IGLOORequestPayload requestPayload, bool bEnable)
        {
            IGLOOReturnStatus returnData = new IGLOOReturnStatus();
            IAGS agsObj = null;

            try
            {
                var currGame = requestPayload.Games.FirstOrDefault();
                // A missing first game or a TitleId of 0 or less makes no native call and returns
                // the default status.
                if (currGame != null && currGame.TitleId > 0)
                {
                    agsObj = agsInstanceManager_.GetAgsObject(requestPayload.CallFromApp);

                    var errorCode = bEnable ? agsObj.EnableGenericIGT(currGame.TitleId) : agsObj.DisableGenericIGT(currGame.TitleId);

                    returnData.ErrorCode = (int)errorCode;
                    returnData.Success = true;
                    // Same non-zero split as in ApplyRestoreSettingAGS3.
                    if (returnData.ErrorCode != 0)
                    {
                        if (agsInstanceManager_.IsError(errorCode))
                        {
                            var message = "EnableDisableGenericIGTAGS3Async. Errorcode: " + (int)errorCode;
                            LoggingService.Instance.Log(message, LogLevel.Error);
                            returnData.Success = false;
                            agsObj?.Dispose();
                            return returnData;
                        }
                        else
                        {
                            var message = "EnableDisableGenericIGTAGS3Async. Errorcode: " + (int)errorCode;
                            LoggingService.Instance.Log(message, LogLevel.Debug);
                        }
                    }


                    agsObj?.Dispose();
                    agsObj = null;
                }
            }
            catch (Exception ex)
            {
                agsObj?.Dispose();
                returnData.ErrorMessage = ex.Message;
                LoggingService.Instance.Log("EnableDisableIGTGenericAGS3Async", LogLevel.Error, ex);
            }

            GC.KeepAlive(this);
            return returnData;
        }


        /// <summary>
        /// Helper function for initializing offline package passed by the client
        /// </summary>
        private void InitOfflinePackage(IGLOORequestPayload requestPayload, IAGS agsObj)
        {
            // Does nothing unless an offline package path is given, so a null OfflineInfo or empty
            // path leaves the AGS object untouched.
            if (requestPayload != null && requestPayload.OfflineInfo != null && !string.IsNullOrEmpty(requestPayload.OfflineInfo.OfflinePackagePath))
            {
                var errorCode = agsObj.InitializeOfflinePackage(requestPayload.OfflineInfo.OfflinePackagePath);

                // A failing code is only logged; the caller continues with the same AGS object
                // regardless.
                if (agsInstanceManager_.IsError(errorCode))
                {
                    string errorMessage = "DetectAGS3Async. InitializeOfflinePackage returned: " + errorCode.ToString();
                    LoggingService.Instance.Log(errorMessage, LogLevel.Error);
                }
            }
            GC.KeepAlive(this);
        }

    }
}

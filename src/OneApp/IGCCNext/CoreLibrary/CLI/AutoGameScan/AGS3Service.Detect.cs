/*
 * Runs a plain detect, or a rescan followed by a detect, through the AGS object that the instance
 * manager hands out for the calling app, and packs the outcome into an IGLOOReturnStatus. When the
 * request is marked offline, the offline package is loaded into that object first. A nonzero code
 * that the manager classes as an error ends the call with Success false and no games. Any other
 * nonzero code is only logged at Debug level, and the games are still parsed. Any exception,
 * including the one thrown for a null payload, becomes Success false carrying the exception's
 * message.
 */
using System;
using System.Collections.Generic;
using AGS;
using Newtonsoft.Json;
using OneApp.IGCCNext.CoreLibrary.CLI.Logging;

namespace OneApp.IGCCNext.CoreLibrary.CLI.AutoGameScan
{
    partial class AGS3Service
    {
        /// <summary>
        /// Detect the installed games; on a check for update, rescan the assets first
        /// </summary>
        private IGLOOReturnStatus DetectRescanAGS3(IGLOORequestPayload requestPayload, bool bRescan)
        {
            IGLOOReturnStatus returnData = new IGLOOReturnStatus();
            IAGS agsObj = null;
            try
            {
                if (requestPayload != null)
                {
                    agsObj = agsInstanceManager_.GetAgsObject(requestPayload.CallFromApp);

                    // The null-conditional check treats a missing OfflineInfo the same as
                    // IsOffline false, so no package is loaded.
                    if (requestPayload.OfflineInfo?.IsOffline == true)
                        InitOfflinePackage(requestPayload, agsObj);

                    var errorCode = agsObj.Detect(bRescan, out string detectedGames);

                    returnData.ErrorCode = (int)errorCode;
                    // Success is set true even for a nonzero code, and only codes that IsError
                    // accepts turn it false, so a caller must also read ErrorCode to see non-error
                    // statuses.
                    returnData.Success = true;
                    if (returnData.ErrorCode != 0)
                    {
                        var message = "DetectRescanAGS3Async. Errorcode: " + (int)errorCode;
                        if (agsInstanceManager_.IsError(errorCode))
                        {
                            LoggingService.Instance.Log(message, LogLevel.Error);
                            returnData.Success = false;
                            agsObj?.Dispose();
                            return returnData;
                        }
                        else
                        {
                            LoggingService.Instance.Log(message, LogLevel.Debug);
                        }
                    }
                    returnData.Games = JsonConvert.DeserializeObject<List<IGLOOGame>>(detectedGames);

                    agsObj?.Dispose();
                    // Clearing the reference means the catch block's dispose sees null rather than
                    // disposing the same object twice.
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
                LoggingService.Instance.Log("DetectRescanAGS3Async", LogLevel.Error, ex);
            }

            // GC.KeepAlive keeps this service reachable, and so not eligible for collection, until
            // the method has finished with the AGS object.
            GC.KeepAlive(this);
            return returnData;
        }
    }
}

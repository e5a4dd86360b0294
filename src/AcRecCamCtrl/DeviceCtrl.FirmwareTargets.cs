/*
 * Runs firmware selection and the bulk camera-settings send for the admin console. The static
 * helpers work out which firmware a camera may receive: GetFirmVerUpType demotes absolute-maximum
 * upload types when state transitions are not allowed, and GetCameraMaxFirmVerUpInfo may swap in
 * an intermediate build and then caps it at a rework limit. ConvertIntoFirmVerUpTargetInfo and
 * ListOrderByCount build and score candidate lists. ThreadNormalCgiSend is a worker-thread entry
 * that handles one device. It optionally pings the device, reads its identity, rejects unsupported
 * or mismatched models, sends the settings and checks them for differences. It reports each state
 * change through the supplied callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using Lorvolin.Bus.AdminConsole.AcCommon;
using Lorvolin.Bus.AdminConsole.AcFileIO;
using Lorvolin.Bus.AdminConsole.AcProtocol;
using Lorvolin.Bus.AdminConsole.AcSettingCtrl;
using Lorvolin.Bus.AdminConsole.AcRecCtrl;
using Lorvolin.Bus.AdminConsole.AcForms;
using SystemAdmin = Lorvolin.Bus.AdminConsole.AcCommon.SystemAdmin;

namespace Lorvolin.Bus.AdminConsole.AcRecCamCtrl
{
    public partial class DeviceCtrl
    {
		/// <summary>
		/// Caps a firmware candidate at the version limit of the rework search type. A null
		/// candidate is returned as null. Search types other than the two rework types leave the
		/// limit at double.MaxValue, so the candidate always comes back unchanged. For example,
		/// with a limit of 2.0, a candidate at 2.5 is replaced by whatever the file manager finds
		/// for the same firmware name at or below 2.0, while a candidate at exactly 2.0 is kept.
		/// </summary>
		public static FirmVerUpInfo GetCameraMaxFirmVerUpInfo(FirmVerUpInfo firmVerUpInfo,FirmUpFileManager firmUpFileManager,eFimwareSearchType fimwareSearchType)
		{
			if (firmVerUpInfo != null)
			{
				double limitMaxVersion = double.MaxValue;

				if (fimwareSearchType == eFimwareSearchType.ReworkIndiaFor1stNormal)
				{
					limitMaxVersion = DeviceCtrl.REWORK_INDIA_1ST_NORMAL_LIMIT_MAX_VERSION;
				}
				else if (fimwareSearchType == eFimwareSearchType.ReworkIndiaFor2ndNormal)
				{
					limitMaxVersion = DeviceCtrl.REWORK_INDIA_2ND_NORMAL_LIMIT_MAX_VERSION;
				}

				// The comparison is strict, so a version equal to the limit is still accepted.
				if (firmVerUpInfo.m_dVersion > limitMaxVersion)
				{
					// The replacement comes from the file manager and can differ from the input in
					// every field, not only the version.
					return firmUpFileManager.GetMaxFirmVerUpInfoByLimitVersion(firmVerUpInfo.m_FirewareName, limitMaxVersion);
				}
			}

			return firmVerUpInfo;
		}

		/// <summary>
		/// Chooses between the given firmware and an intermediate build of the same firmware, then
		/// applies the rework cap through the first overload. A null input is returned as null
		/// without consulting the file manager.
		/// </summary>
		public static FirmVerUpInfo GetCameraMaxFirmVerUpInfo(DevSettingData.eFirmUploadType nUploadType, FirmVerUpInfo firmVerUpInfo, FirmUpFileManager firmUpFileManager,eFimwareSearchType fimwareSearchType)
		{
			// Holds the value that IsCamTypeMaxVersion must return for the intermediate build to
			// be used.
			bool isExecuteOldCode = true;

			if (firmVerUpInfo != null)
			{
				// Absolute-maximum upload types never look for an intermediate build; they go
				// straight to capping the given firmware.
				switch (nUploadType)
				{
					case DevSettingData.eFirmUploadType.UpdateVersionAbsMaxmumAndOSVersionsUp:	// 指定最大バージョンでアップデート（OSバージョンアップ有：ファームウエア転送モードのみ）
					case DevSettingData.eFirmUploadType.AllVersionAbsMaximumsAndOsUp:			// 指定最大バージョン（全バージョンで最大を転送：ファームウエア転送モードのみ）
					case DevSettingData.eFirmUploadType.AllVersionAbsMaximums:					// 最大バージョンのみ（対象カメラ全てに最大を転送：ファームウエア転送モードのみ）
						break;
					default:
						FirmVerUpInfo intermediateFirmVerUpInfo = firmUpFileManager.GetMaybeIntermediateFirmVerUpInfo(firmVerUpInfo.m_FirewareName);
						// The intermediate build replaces the given one only when it exists and
						// the manager's IsCamTypeMaxVersion check returns true for the pair.
						// Otherwise the code falls through to cap the original.
						if (intermediateFirmVerUpInfo != null && firmUpFileManager.IsCamTypeMaxVersion(firmVerUpInfo, intermediateFirmVerUpInfo) == isExecuteOldCode)
						{
							// The rework cap is applied to the intermediate build, so a capped
							// intermediate can still be replaced by a lower version.
							return GetCameraMaxFirmVerUpInfo(intermediateFirmVerUpInfo, firmUpFileManager, fimwareSearchType);
						}
						else
						{
							break;
						}
				}

				return GetCameraMaxFirmVerUpInfo(firmVerUpInfo, firmUpFileManager, fimwareSearchType);
			}

			return firmVerUpInfo;
		}


        /// <summary>
        /// Returns the upload type to use. When firmwareStateTransitionLimit is false, the three
        /// absolute-maximum types become DoNotVersionUp. Every other type, and every type when the
        /// flag is true, is returned unchanged.
        /// </summary>
        public static DevSettingData.eFirmUploadType GetFirmVerUpType(bool firmwareStateTransitionLimit, DevSettingData.eFirmUploadType firmVerUpType)
        {
			if (firmwareStateTransitionLimit == false)
            {
                switch (firmVerUpType)
                {
                    case DevSettingData.eFirmUploadType.UpdateVersionAbsMaxmumAndOSVersionsUp:   // 指定最大バージョンでアップデート（OSバージョンアップ有：ファームウエア転送モードのみ）
                    case DevSettingData.eFirmUploadType.AllVersionAbsMaximumsAndOsUp:            // 指定最大バージョン（全バージョンで最大を転送：ファームウエア転送モードのみ）
                    case DevSettingData.eFirmUploadType.AllVersionAbsMaximums:                   // 最大バージョンのみ（対象カメラ全てに最大を転送：ファームウエア転送モードのみ）
                        firmVerUpType = DevSettingData.eFirmUploadType.DoNotVersionUp;           // ファームウエアバージョンアップしない
                        break;
                }
            }

			return firmVerUpType;
        }

		
		/// <summary>
		/// Builds one candidate entry from version data. Only FirmwareType OsFile marks the entry
		/// as an OS update; every other type is treated as an application update.
		/// </summary>
		public static FirmVerUpTargetInfo ConvertIntoFirmVerUpTargetInfo(FwVersionData data, string fileName, bool isExists, int displayTime)
		{
			FirmVerUpTargetInfo info = new FirmVerUpTargetInfo();

			info.IsExists = isExists;

			byte osFg = (data.FirmwareType == eFirmwareType.OsFile) ? (byte)1 : (byte)0;	/* ファームウエア種別（1=OS ver up, 0=AP ver up  /  ファイル情報設定時は固定でAP）*/
			info.IsOsVerUp = ((osFg != 0) ? true : false);

			info.FirmwarePath = fileName;

			info.MaxVersion = data.Max;
			info.MinVersion = data.Min;

			// The estimated time scales displayTime by the data's TimeFactor and rounds halves
			// away from zero. For example, TimeFactor 1.5 with displayTime 5 gives 7.5, which
			// becomes 8 rather than the banker's 8. With 2.5 × 1 the result is 3 rather than 2.
			info.FirmVerUpTime = (int)Math.Round(data.TimeFactor * displayTime, MidpointRounding.AwayFromZero);

			return info;
		}


        /// <summary>
        /// Scores a candidate list so lists can be ordered against each other. A null list scores
        /// int.MaxValue, the highest possible value. An empty list scores 0.
        /// </summary>
        public static int ListOrderByCount(List<FirmVerUpTargetInfo> list)
        {
        	if (list == null)
            {
                return int.MaxValue;
            }

			FirmVerUpTargetInfo temp;

			int nNoExistsCount = 0;
	        int nMinMaxCheck = 0;

			foreach (var item in list)
			{
				temp = item;

				// Each entry whose file is missing adds 100.
				if (temp.IsExists == false)
				{
					nNoExistsCount += 1;
				}

				// Each entry whose minimum and maximum version are equal adds 10. For example, two
				// missing files and three fixed-range entries give 2×100 + 3×10 = 230.
				if (temp.MinVersion == temp.MaxVersion)
				{
					nMinMaxCheck += 10;
				}
			}

			return (nNoExistsCount * 100 + nMinMaxCheck);				//ファイル無し情報件数を100倍、バージョン範囲を10倍として降順に検索。（ファイル無しの方を優先）
        }

        /// <summary>
        /// Worker-thread entry for one target device. threadParm must be an object array laid out
        /// as the casts below expect, with the CancellationTokenSource at index 5, the save path at
        /// 6 and the conversion and CGI builders at 9 and 10. Every exit path sets the device's
        /// state and Result and hands the device to the callback, except the final report in the
        /// finally block, which is skipped while admin registration still has queued sends.
        /// </summary>
        public static void ThreadNormalCgiSend(Object threadParm)
        {
            TargetDeviceInfo TmpTargetDevice;
            StGetInfo TmpStGetInfo = null;
            int res;
            DelegateCallbackChangedExecuteState DelegateFunc;
            DevSettingData DevSType = null;
            DeviceCtrl TmpDevAccess = null;
            TargetDeviceInfo TmpTargetDeviceInfo = null;
            SetdataConversion TmpSetdataConversion = null;
            CgiCreate TmpCgiCreate = null;
            StringBuilder TmpMessage = null;
            AdminConsoleException TmpAdminExp = null;
            uint TmpuResultInfo;
            int iModelNo_New;
            int iDevType_New;
            Exception TmpExp = null;
            bool isFirmVerUp;

            Object[] ParmArray = (Object[])threadParm;
            TmpTargetDevice = (TargetDeviceInfo)ParmArray[0];
            TmpStGetInfo = (StGetInfo)ParmArray[1];
            DevSType = (DevSettingData)ParmArray[2];
            isFirmVerUp = (bool)ParmArray[3];
            DelegateFunc = (DelegateCallbackChangedExecuteState)ParmArray[4];
            var cts = (System.Threading.CancellationTokenSource)ParmArray[5];
            string sSaveFilePath = (string)ParmArray[6];

            TmpSetdataConversion = (SetdataConversion)ParmArray[9];
            TmpCgiCreate = (CgiCreate)ParmArray[10];

            // The capture-mode flag is copied before the first callback, so the busy report
            // already carries it.
            TmpTargetDevice.ImageCaptureModeChanged = DevSType.ImageCaptureModeChangeFlag;
            TmpTargetDevice.DeviceState = SystemAdmin.eProgressDeviceStates.Processing;
            DelegateFunc(TmpTargetDevice);

            // Reachability is tested only for firmware updates. A failed ping ends the thread with
            // ExistPingErr set and leaves the Result set by PingDevices.
            if (isFirmVerUp == true)
            {
                // The PingControl is created on first use and kept in the static field, so later
                // threads reuse the same instance.
                if (s_DevCtrl == null)
                {
                    s_DevCtrl = new PingControl();
                }
                s_DevCtrl.PingDevices(TmpTargetDevice);
                if (PingControl.IsSuccess(TmpTargetDevice.Result) == false)
                {
                    TmpTargetDevice.DeviceState = SystemAdmin.eProgressDeviceStates.Finished;
                    TmpTargetDevice.ExistPingErr = true;
                    DelegateFunc(TmpTargetDevice);
                    return;
                }
            }

            // A cancellation before the device is queried is reported as a completed device with
            // RES_ERR_FTP_CHECK, and no device access is made.
            if (IsCanceled(cts, TmpTargetDevice))
            {
                TmpTargetDevice.DeviceState = SystemAdmin.eProgressDeviceStates.Finished;
                TmpTargetDevice.Result = (int)eNetworkManagement.RES_ERR_FTP_CHECK;
                DelegateFunc(TmpTargetDevice);
            }
            else
            {
                iDevType_New = -1;
                iModelNo_New = -1;
                // Results are packed as a return-code category in the upper 16 bits and a detail
                // in the lower 16 bits. For example, a value of 5000 << 16 shifts back down to
                // 5000 and matches DLL_OK below. Any other category goes to the default branch.
                TmpTargetDevice.Result = GetInfo(TmpTargetDevice, ref TmpStGetInfo);
                TmpTargetDevice.Result1 = true;
                // A break inside any nested block below leaves this switch, and that ends the
                // thread because nothing follows the switch.
                switch (TmpTargetDevice.Result >> 16)
                {
                    case (int)eDLLReturnCode.DLL_OK:                // 5000
                    case (int)eDLLReturnCode.DLL_NM_ERR_OK:         // 200
                    case (int)eDLLReturnCode.DLL_CAC_ERR_OK:        // 3000
                    case (int)eDLLReturnCode.DLL_CM_ERR_OK:         // 13000
                    case (int)eDLLReturnCode.DLL_LS_ERR_OK:         // 18000
                    case (int)eDLLReturnCode.DLL_NETLIB_OK:         // 19000
                    case (int)eDLLReturnCode.DLL_AMB_ERR_OK:        // 25000
                    case (int)eDLLReturnCode.DLL_CW_ERR_OK:         // 28000
                        if (TmpStGetInfo != null)
                        {
                            bool IsNoPciveApp = true;

                            // When the reported names map to no known model, a non-BB model is
                            // handled as a generic camera (DevType 1, MODEL_CAMERA_132). A BB model ends
                            // the thread with ERROR_ERR_ABORT_THIS_THREAD.
                            if (false == DeviceInfoBasic.ChangeModelNo(TmpStGetInfo.name, TmpStGetInfo.altname, ref iDevType_New, ref iModelNo_New))
                            {
                                if (false == DeviceInfoBasic.IsModelCameraBB((SystemAdmin.ModelCamera)iModelNo_New))
                                {
                                    TmpTargetDevice.DevType = 1;
                                    TmpTargetDevice.ModelNo = (int)SystemAdmin.ModelCamera.MODEL_CAMERA_132;
                                }
                                else
                                {
                                    TmpTargetDevice.DeviceState = SystemAdmin.eProgressDeviceStates.Finished;
                                    TmpTargetDevice.Result = (int)eNetworkManagement.ERROR_ERR_ABORT_THIS_THREAD;
                                    DelegateFunc(TmpTargetDevice);
                                    break;
                                }
                            }
                            else
                            {
                                // The second lookup joins the model name stored before this query
                                // with the newly reported suffix. The device counts as consistent
                                // if either the plain or the suffixed model number matches.
                                string newModelNameL2 = TmpTargetDevice.ModelName + TmpStGetInfo.suffix;
                                int newDevTypeL2 = -1;
                                int newModelNoL2 = -1;
                                DeviceInfoBasic.ChangeModelNo(newModelNameL2, ref newDevTypeL2, ref newModelNoL2);

                                // The device is flagged as inconsistent when the device type
                                // changed, or when neither lookup reproduces the new model number.
                                // The new values are still written over the old ones.
                                if (TmpTargetDevice.DevType != iDevType_New || (TmpTargetDevice.ModelNo != iModelNo_New && newModelNoL2 != iModelNo_New) )
                                {
                                    IsNoPciveApp = false;
                                }

                                TmpTargetDevice.DevType = iDevType_New;
                                TmpTargetDevice.ModelNo = iModelNo_New;
                            }

                            // The identity fields are refreshed from the query even for an
                            // inconsistent device, so the error report below shows what the device
                            // actually returned.
                            TmpTargetDevice.Version = TmpStGetInfo.ver;
                            TmpTargetDevice.ModelName = TmpStGetInfo.name;
                            TmpTargetDevice.AltName = TmpStGetInfo.altname;
                            TmpTargetDevice.MacAddr = ConvertMAC.ToByteArry(TmpStGetInfo.mac);
                            TmpTargetDevice.SerialNo = TmpStGetInfo.serialNo;
                            TmpTargetDevice.Suffix = TmpStGetInfo.suffix;
                            TmpTargetDevice.CertExpiratDate = TmpStGetInfo.certExpiratDate;
                            TmpTargetDevice.Firmware = TmpStGetInfo.firmware;
                            TmpTargetDevice.IsDbRegCamera = TmpStGetInfo.isDbRegCamera;
                            TmpTargetDevice.IsSaveLoadFlag = TmpStGetInfo.isSaveLoadFlag;

                            if (IsNoPciveApp == true)
                            {
                                DelegateFunc(TmpTargetDevice);
                                // Only NX recorders (DevType 0) have their fail-over state
                                // fetched. If the call leaves the value untouched, the state stays
                                // at -1.
                                if (0 == TmpTargetDevice.DevType &&
                                      DeviceInfoBasic.IsModelRecorderNx((SystemAdmin.ModelRecorder)TmpTargetDevice.ModelNo) == true)
                                {
                                    //  推奨、代替の情報を取得
                                    var recCtrl = new RecCtrl();
                                    int failOverState = -1;
                                    recCtrl.FailOverStateGet(TmpTargetDevice.IpAddress, TmpTargetDevice.HttpPort, TmpTargetDevice.UserName, TmpTargetDevice.Password, TmpTargetDevice.Https, ref failOverState);

                                    TmpTargetDevice.FailOverState = failOverState;
                                }
                            }
                            else
                            {
                                /* アプリ不正 */
                                TmpTargetDevice.DeviceState = SystemAdmin.eProgressDeviceStates.Finished;
                                // An inconsistent device is reported as completed with
                                // ERR_CGI_MODEL_NO, and nothing is sent to it.
                                TmpTargetDevice.Result = (int)eNetworkManagement.ERR_CGI_MODEL_NO;
                                DelegateFunc(TmpTargetDevice);
                                break;
                            }
                        }
                        // Only device types 1, 0 and -1 may continue. Any other value aborts the
                        // thread before the settings object is changed.
                        if (TmpTargetDevice.DevType != 1 &&
                            TmpTargetDevice.DevType != -1 &&
                            TmpTargetDevice.DevType != 0)
                        {
                            /* アプリ不正 */
                            TmpTargetDevice.Result = (int)eNetworkManagement.ERROR_ERR_ABORT_THIS_THREAD;
                            TmpTargetDevice.DeviceState = SystemAdmin.eProgressDeviceStates.Finished;
                            DelegateFunc(TmpTargetDevice);
                            break;
                        }

                        // The settings object is marked Ready for a POST send, and the save path
                        // is attached, before any send method reads it.
                        DevSType.ExecuteInfo = (int)DevSettingData.eExecuteInfo.Ready;
                        DevSType.HttpMethodsType = (int)HttpMethods.Post;
						DevSType.SaveFilePath = sSaveFilePath;
                        try
                        {
                            TmpDevAccess = new DeviceCtrl();
                            TmpTargetDeviceInfo = new TargetDeviceInfo();

                            // Cancellation is checked again inside the try. Its break still runs
                            // the finally block, which sends the completion report.
                            if (IsCanceled(cts, TmpTargetDevice))
                            {
                                TmpTargetDevice.DeviceState = SystemAdmin.eProgressDeviceStates.Finished;
                                TmpTargetDevice.Result = (int)eNetworkManagement.RES_ERR_FTP_CHECK;
                                DelegateFunc(TmpTargetDevice);
                                break;
                            }
                            if (1 == TmpTargetDevice.DevType)
                            {
                                TmpDevAccess = null;
                                // Picks a device-control instance that matches the kind, model and
                                // firmware version, accepting that version or a later one. Failure
                                // is logged and raised as an AdminConsoleException carrying the
                                // category DLL_COMMON_ERR_ANY_ERR, which the catch below turns
                                // into the Result.
                                res = CreateInstance((SystemAdmin.eSaDeviceKinds)TmpTargetDevice.DevType, TmpTargetDevice.ModelNo, FindVersion.IsMatchOrLater, TmpStGetInfo.ver, ref TmpDevAccess);
                                switch (res >> 16)
                                {
                                    case (int)eDLLReturnCode.DLL_OK:                // 5000
                                    case (int)eDLLReturnCode.DLL_NM_ERR_OK:         // 200
                                    case (int)eDLLReturnCode.DLL_CAC_ERR_OK:        // 3000
                                    case (int)eDLLReturnCode.DLL_CM_ERR_OK:         // 13000
                                    case (int)eDLLReturnCode.DLL_LS_ERR_OK:         // 18000
                                    case (int)eDLLReturnCode.DLL_NETLIB_OK:         // 19000
                                    case (int)eDLLReturnCode.DLL_AMB_ERR_OK:        // 25000
                                    case (int)eDLLReturnCode.DLL_CW_ERR_OK:         // 28000
                                        break;
                                    default:
                                        {
                                            SharedInstance.AppLog.Write(AppLogCtrl.LogLevel.Error, TmpTargetDevice.ModelName, ConvertIp.ToString(TmpTargetDevice.IpAddress.GetAddressBytes()),
                                            "カメラ一括設定", "ThreadNormalCgiSend", "制御クラス生成失敗", "エラーコード:" + res, "");
                                            throw new AdminConsoleException(MakeDllRetCode((int)eDLLReturnCode.DLL_COMMON_ERR_ANY_ERR, GetDllErrDetail(res)));
                                        }
                                }

                                // The serial number is written straight into the StGetInfo, and
                                // the finally block later copies it to the device. Only two
                                // failure details stop the send: an unsupported device and an
                                // authentication error. Any other failure is ignored, and
                                // processing continues.
                                res = GetSerialNo((SystemAdmin.eSaDeviceKinds)TmpTargetDevice.DevType, TmpTargetDevice.ModelNo, TmpStGetInfo.ver,
                                                   TmpTargetDevice.IpAddress, TmpTargetDevice.HttpPort, TmpTargetDevice.UserName, TmpTargetDevice.Password, ref TmpStGetInfo.serialNo, TmpTargetDevice.Https);
                                // The result is shifted as unsigned so that a negative result
                                // still yields its full upper 16 bits as the category.
                                TmpuResultInfo = (uint)res >> 16;
                                switch ((int)TmpuResultInfo)
                                {
                                    case (int)eDLLReturnCode.DLL_OK:                // 5000
                                    case (int)eDLLReturnCode.DLL_NM_ERR_OK:         // 200
                                    case (int)eDLLReturnCode.DLL_CAC_ERR_OK:        // 3000
                                    case (int)eDLLReturnCode.DLL_CM_ERR_OK:         // 13000
                                    case (int)eDLLReturnCode.DLL_LS_ERR_OK:         // 18000
                                    case (int)eDLLReturnCode.DLL_NETLIB_OK:         // 19000
                                    case (int)eDLLReturnCode.DLL_AMB_ERR_OK:        // 25000
                                    case (int)eDLLReturnCode.DLL_CW_ERR_OK:         // 28000
                                        break;
                                    default:
                                        {
                                            // First pass over the serial-number result: only the
                                            // device-not-matched detail aborts here.
                                            if ((res & 0xFFFF) == (int)eNetworkManagement.ERROR_ERR_DEVICE_NOT_MACHED_ERR)
                                            {
                                                SharedInstance.AppLog.Write(AppLogCtrl.LogLevel.Error, TmpTargetDevice.ModelName, ConvertIp.ToString(TmpTargetDevice.IpAddress.GetAddressBytes()),
                                                "カメラ一括設定", "ThreadNormalCgiSend", "シリアルNoを取得に失敗(未対応機器)", "エラーコード:" + res, "");
                                                throw new AdminConsoleException(MakeDllRetCode((int)eDLLReturnCode.DLL_COMMON_ERR_ANY_ERR, GetDllErrDetail(res)));
                                            }
                                            break;
                                        }
                                }

                                switch ((int)TmpuResultInfo)
                                {
                                    case (int)eDLLReturnCode.DLL_OK:                // 5000
                                    case (int)eDLLReturnCode.DLL_NM_ERR_OK:         // 200
                                    case (int)eDLLReturnCode.DLL_CAC_ERR_OK:        // 3000
                                    case (int)eDLLReturnCode.DLL_CM_ERR_OK:         // 13000
                                    case (int)eDLLReturnCode.DLL_LS_ERR_OK:         // 18000
                                    case (int)eDLLReturnCode.DLL_NETLIB_OK:         // 19000
                                    case (int)eDLLReturnCode.DLL_AMB_ERR_OK:        // 25000
                                    case (int)eDLLReturnCode.DLL_CW_ERR_OK:         // 28000
                                        break;
                                    default:
                                        {
                                            // Second pass over the same result: only the
                                            // no-authentication detail aborts here.
                                            if ((res & 0xFFFF) == (int)eNetworkManagement.ERROR_ERR_NO_AUTH)
                                            {
                                                SharedInstance.AppLog.Write(AppLogCtrl.LogLevel.Error, TmpTargetDevice.ModelName,
                                                ConvertIp.ToString(TmpTargetDevice.IpAddress.GetAddressBytes()), 
                                                "カメラ一括設定", "ThreadNormalCgiSend", "シリアルNoを取得に失敗(認証エラー)", "エラーコード:" + res, "");
                                                throw new AdminConsoleException(MakeDllRetCode((int)eDLLReturnCode.DLL_COMMON_ERR_ANY_ERR, GetDllErrDetail(res)));
                                            }
                                            break;
                                        }
                                }


								// BB cameras are refused after the serial query, with
								// RES_ERR_MODEL_BB_CAMERA as the detail of the exception.
								if (DeviceInfoBasic.IsModelCameraBB((SystemAdmin.ModelCamera)TmpTargetDevice.ModelNo) == true)
                                {
                                    var message = "";
									SharedInstance.AppLog.Write(AppLogCtrl.LogLevel.Error, TmpTargetDevice.ModelName,
										ConvertIp.ToString(TmpTargetDevice.IpAddress.GetAddressBytes()),
										"カメラ一括設定", "ThreadNormalCgiSend", "旧BBカメラだった", message, message);
                                    throw new AdminConsoleException(MakeDllRetCode((int)eDLLReturnCode.DLL_COMMON_ERR_ANY_ERR, (int)eNetworkManagement.RES_ERR_MODEL_BB_CAMERA));
                                }

                                // Sends the bulk settings CGI. The StGetInfo is passed by
                                // reference and may be updated by the send. Any category outside
                                // the OK list is logged and raised as an exception.
                                res = TmpDevAccess.UploadPropertySendCameraCGI(TmpTargetDevice.IpAddress, TmpTargetDevice.HttpPort, TmpTargetDevice.FtpPort, DevSType, TmpCgiCreate, ref TmpStGetInfo, TmpTargetDevice.Https);

                                switch (res >> 16)
                                {
                                    case (int)eDLLReturnCode.DLL_OK:                // 5000
                                    case (int)eDLLReturnCode.DLL_NM_ERR_OK:         // 200
                                    case (int)eDLLReturnCode.DLL_CAC_ERR_OK:        // 3000
                                    case (int)eDLLReturnCode.DLL_CM_ERR_OK:         // 13000
                                    case (int)eDLLReturnCode.DLL_LS_ERR_OK:         // 18000
                                    case (int)eDLLReturnCode.DLL_NETLIB_OK:         // 19000
                                    case (int)eDLLReturnCode.DLL_AMB_ERR_OK:        // 25000
                                    case (int)eDLLReturnCode.DLL_CW_ERR_OK:         // 28000
                                        break;
                                    default:
                                        {
                                            SharedInstance.AppLog.Write(AppLogCtrl.LogLevel.Error, TmpTargetDevice.ModelName,
                                                ConvertIp.ToString(TmpTargetDevice.IpAddress.GetAddressBytes()),
                                                "カメラ一括設定", "ThreadNormalCgiSend",
                                                "一括設定CGI送信処理", "エラーコード:" + res, "");
                                            throw new AdminConsoleException(MakeDllRetCode((int)eDLLReturnCode.DLL_COMMON_ERR_ANY_ERR, GetDllErrDetail(res)));
                                        }
                                }
                                // Runs the difference check on the object returned by Clone, not
                                // on the instance passed in, and gets back the properties whose
                                // values differ.
                                TmpSetdataConversion = TmpSetdataConversion.Clone();
                                TmpSetdataConversion.SetdataDiffCheck(ref DevSType);
                                // Any differing property makes the outcome RES_ERR_SETDATA_DIFF
                                // instead of RES_OK_CGI_SEND. The property names are logged joined
                                // by "/", for example "A/B/" for two properties.
                                if (DevSType.DiffErrorDeviceProperty.Count > 0)
                                {
                                    TmpTargetDevice.Result = (int)eNetworkManagement.RES_ERR_SETDATA_DIFF;

                                    TmpMessage = new StringBuilder();
                                    foreach (var DevProp in DevSType.DiffErrorDeviceProperty)
                                    {
                                        TmpMessage.Append(DevProp.ToString());
                                        TmpMessage.Append("/");
                                    }

                                    SharedInstance.AppLog.Write(AppLogCtrl.LogLevel.Error, TmpTargetDevice.ModelName,
                                                                        ConvertIp.ToString(TmpTargetDevice.IpAddress.GetAddressBytes()),
                                                                        "カメラ一括設定", "ThreadNormalCgiSend", "設定値差分あり", TmpMessage.ToString(), "");
                                }
                                else
                                {
                                    TmpTargetDevice.Result = (int)eNetworkManagement.RES_OK_CGI_SEND;
                                }
                            }
                            else if (0 == TmpTargetDevice.DevType)
                            {
                                TmpTargetDevice.DeviceState = SystemAdmin.eProgressDeviceStates.Finished;
                                TmpTargetDevice.Result = (int)eNetworkManagement.RES_WRN_OSD_STAMP_INSET_PRE_STATION;
                                DelegateFunc(TmpTargetDevice);
                            }

                            // Waits 500 ms after the send before the finally block reports
                            // completion.
                            Thread.Sleep((int)500);
                        }
                        catch (AdminConsoleException excpt)
                        {
                            // A raised AdminConsoleException supplies the final Result through its
                            // ErrorCode, which already holds the packed category and detail.
                            TmpAdminExp = excpt;
                            SharedInstance.AppLog.Write(AppLogCtrl.LogLevel.Error, TmpTargetDevice.ModelName,
                                                ConvertIp.ToString(TmpTargetDevice.IpAddress.GetAddressBytes()),
                                                "カメラ一括設定", "ThreadNormalCgiSend", "AdminConsoleException", TmpAdminExp.ToString(), "");

                            if (null != TmpTargetDevice)
                            {
                                TmpTargetDevice.Result = TmpAdminExp.ErrorCode;
                            }
                        }
                        catch (Exception TmpE)
                        {
                            // Any other exception is logged in full, and the Result is set to
                            // ERROR_EXCPTION.
                            TmpExp = TmpE;
                            SharedInstance.AppLog.Write(AppLogCtrl.LogLevel.Error, TmpTargetDevice.ModelName,
                                                ConvertIp.ToString(TmpTargetDevice.IpAddress.GetAddressBytes()),
                                                "カメラ一括設定", "ThreadNormalCgiSend", "Exception", TmpExp.ToString(), "");

                            if (null != TmpTargetDevice)
                            {
                                TmpTargetDevice.Result = (int)eNetworkManagement.ERROR_EXCPTION;
                            }
                        }
                        finally
                        {
                            // Every path through the try ends here as completed, and the latest
                            // serial number is copied onto the device.
                            TmpTargetDevice.DeviceState = SystemAdmin.eProgressDeviceStates.Finished;
                            if (null != TmpStGetInfo)
                            {
                                TmpTargetDevice.SerialNo = TmpStGetInfo.serialNo;
                            }

                           	// Without admin registration the completion is always reported. With
                           	// registration it is reported only when CgiSendTable_Next is empty, so
                           	// the device is not reported as finished while more sends are queued.
                           	if (DevSType.AdminRegistFlag == false)
							{
								DelegateFunc(TmpTargetDevice);
							}
							else
							{
								if (DevSType.CgiSendTable_Next.Count == 0)
								{
									DelegateFunc(TmpTargetDevice);
								}
							}
                        }
                        break;
                    default:
                        // A failed identity query keeps its lower 16-bit detail and gets
                        // DLL_COMMON_ERR_ANY_ERR as its category. For example, detail d becomes
                        // (ANY_ERR << 16) | d, whatever category the query returned.
                        if ((TmpTargetDevice.Result & 0xFFFF) == (int)eNetworkManagement.ERROR_ERR_NO_AUTH)
                        {
                            TmpTargetDevice.Result = ((int)eDLLReturnCode.DLL_COMMON_ERR_ANY_ERR << 16) | (int)eNetworkManagement.ERROR_ERR_NO_AUTH;
                            TmpTargetDevice.DeviceState = SystemAdmin.eProgressDeviceStates.Finished;
                            DelegateFunc(TmpTargetDevice);
                        }
                        else if ((TmpTargetDevice.Result & 0xFFFF) == 403)
                        {
                            TmpTargetDevice.Result = ((int)eDLLReturnCode.DLL_COMMON_ERR_ANY_ERR << 16) | 403;
                            TmpTargetDevice.DeviceState = SystemAdmin.eProgressDeviceStates.Finished;
                            DelegateFunc(TmpTargetDevice);
                        }
                        else
                        {
                            int errDetail = TmpTargetDevice.Result & 0xFFFF;
                            TmpTargetDevice.Result = ((int)eDLLReturnCode.DLL_COMMON_ERR_ANY_ERR << 16) | errDetail;
                            TmpTargetDevice.DeviceState = SystemAdmin.eProgressDeviceStates.Finished;
                            // For these two detail codes only, the certificate expiry date is also
                            // copied from the query result before the report.
                            if (errDetail == 28057 || errDetail == 28058)
                            {
                                TmpTargetDevice.CertExpiratDate = TmpStGetInfo.certExpiratDate;
                            }
                            DelegateFunc(TmpTargetDevice);
                        }
                        break;
                }
            }
        }

    }
}

/*
 * Runs two worker-thread routines that each take one boxed object array, change a TargetDeviceInfo
 * in place and report each change through a callback. ThreadExtensionApiInfo can ping the camera
 * first and checks for cancellation. It then calls GetInfo, checks the reported model against what
 * is already stored and copies the new identity into the device. Models that IsModelKMS refuses
 * are rejected; the rest have their extension app details loaded. ThreadExtensionApiKeyGet builds
 * a form-style request from the credentials, the MprId setting and each app still lacking a
 * registered key, posts it over HTTPS with a fallback address, and stores the parsed result in the
 * settings.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Security.Cryptography;
using System.Web.Script.Serialization;
using Lorvolin.Bus.AdminConsole.AcCommon;
using Lorvolin.Bus.AdminConsole.AcSettingCtrl;
using Lorvolin.Bus.AdminConsole.AcProtocol;
using static Lorvolin.Bus.AdminConsole.AcCommon.AppLogCtrl;
using static Lorvolin.Bus.AdminConsole.AcCommon.SystemAdmin;
using Lorvolin.Bus.AdminConsole.AcFileIO;
using System.Diagnostics.CodeAnalysis;
using System.Security.Cryptography.X509Certificates;
using Lorvolin.Bus.AdminConsole.AcForms;

#pragma warning disable 1587 // xml comment fixup
namespace Lorvolin.Bus.AdminConsole.AcRecCamCtrl
{
	public partial class DeviceCtrl
	{
		/// <summary>
		/// カメラ情報取得スレッド
		/// </summary>
		/// <param name="threadParm">TargetDeviceInfo,DevSettingData,コールバック,Ping有無,CancellationTokenSource (object[])</param>
#pragma warning disable IDE1006 // 命名スタイル
		public static void ThreadExtensionApiInfo(object threadParm) {
			bool bAnalyze;
			int iRet;
			int iErrCode;
			int iModelNo;
			int iSlaveModelNo;
			StGetInfo stGetInfo = null;
			AdminConsoleException ex = null;
			Exception CatchEx = null;
			TargetDeviceInfo t;
			// The array must hold, in order, the device, its settings, the callback, the ping flag
			// and the cancellation source; a wrong count or type throws here, before any callback
			// is made.
			object[] aTmp = (object[])threadParm;
			t = (TargetDeviceInfo)aTmp[0];
			DevSettingData devSetting = (DevSettingData)aTmp[1];
			DelegateCallbackChangedExecuteState updateDevInfo = (DelegateCallbackChangedExecuteState)aTmp[2];
			bool bPing = (bool)aTmp[3];
			CancellationTokenSource cts = (CancellationTokenSource)aTmp[4];

			//装置更新開始
			t.DeviceState = (SystemAdmin.eProgressDeviceStates.Processing);
			// The same TargetDeviceInfo instance is passed on every call, so the callback sees it
			// change between calls.
			updateDevInfo(t);

			// Ping response check
			if (bPing)
			{
				// s_DevCtrl is a static PingControl created on first use and reused by later
				// calls.
				if (null == s_DevCtrl)
				{
					s_DevCtrl = new PingControl();
				}
				// PingDevices writes its outcome into t.Result, which IsSuccess then inspects; a
				// reply's result is overwritten further down.
				s_DevCtrl.PingDevices(t);
				if (PingControl.IsSuccess(t.Result))
				{
					t.ExistPingErr = false;
				}
				else
				{
					//PING応答なしの場合

					//装置更新終了
					t.DeviceState = SystemAdmin.eProgressDeviceStates.Finished;
					t.ExistPingErr = true;
					// With no ping reply the thread ends here with a fixed code and ExistPingErr
					// set, and GetInfo is never called.
					t.Result = 0x07D34654;
					t.FirmUpdate = false;
					updateDevInfo(t);
					return;
				}
			}

			#region 更新中止チェック
			// Cancellation is checked only once in this method, after the ping and before any
			// request to the camera.
			if (IsCanceled(cts, t) == true)
			{
				t.DeviceState = SystemAdmin.eProgressDeviceStates.Finished;
				t.Result = 0x465113C4;
				updateDevInfo(t);
				return;
			}
			#endregion 更新中止チェック

			//装置更新中
			t.Result = 0x00C86D7C;
			updateDevInfo(t);

			//Cgiパラメータ取得
			stGetInfo = null;
			iModelNo = -1;
			iSlaveModelNo = -1;

			//getInfoCgi呼び出し
			t.Result = GetInfo(t, ref stGetInfo);
			t.Result1 = true;

			// The cast to uint makes the shift logical, so even a negative Result gives 0..65535;
			// e.g. a Result of (200 << 16) | 0 gives iRet 200, which is in the accepted list.
			iRet = (int)((uint)t.Result >> 16);

			// Only these eight upper-half values let the thread go on; any other value ends it,
			// and the lower 16 bits choose the error: 401 and 403 get their own fixed codes.
			if ((5000 != iRet) && (200 != iRet) && (3000 != iRet) && (13000 != iRet) && (18000 != iRet) && (19000 != iRet) && (25000 != iRet) && (28000 != iRet))
			{
				//カメラ情報チェック
				//正常に実行したが情報取得に失敗した場合
				if ((t.Result & 0xffff) == 401)
				{
					//認証エラー
					t.Result = 0x138D0191;
					//装置更新終了
					t.DeviceState = SystemAdmin.eProgressDeviceStates.Finished;
					updateDevInfo(t);
					return;
				}
				else if ((t.Result & 0xffff) == 403)
				{
					//認可失敗
					t.Result = 0x138D0193;
					//装置更新終了
					t.DeviceState = SystemAdmin.eProgressDeviceStates.Finished;
					updateDevInfo(t);
					return;
				}
				// Other failures keep the detail in the lower 16 bits and OR a fixed upper half
				// onto it, so the caller can still read the original detail.
				iErrCode = (t.Result) & 0xffff;
				// These two details take the same path as other errors but also copy the
				// certificate expiry date, so the caller can show it.
				if ((28057 == iErrCode) || (28058 == iErrCode))
				{
					//資産ライセンスの期限切れ
					t.Result = 0x138D0000 | ((t.Result) & 0xffff);
					//装置更新終了
					t.DeviceState = SystemAdmin.eProgressDeviceStates.Finished;
					t.CertExpiratDate = stGetInfo.certExpiratDate;
					updateDevInfo(t);
					return;
				}
				else
				{
					//getInfoCgi実行時エラー
					//機器から正常値不返却エラー
					t.Result = 0x138D0000 | ((t.Result) & 0xffff);
					//装置更新終了
					t.DeviceState = SystemAdmin.eProgressDeviceStates.Finished;
					updateDevInfo(t);
					return;
				}
			}
			else
			{
				//モデルNo名桁変更
				if (null != stGetInfo)
				{
					// bAnalyze records whether the reported model matches what was stored; t is
					// updated from stGetInfo either way.
					bAnalyze = true;
					// ChangeModelNo derives the slave and master model numbers from the reported
					// name and alternate name; if it fails, the camera is rejected before any
					// field of t changes.
					if (DeviceInfoBasic.ChangeModelNo(stGetInfo.name, stGetInfo.altname, ref iSlaveModelNo, ref iModelNo) == false)
					{
						//装置更新終了
						t.DeviceState = SystemAdmin.eProgressDeviceStates.Finished;
						t.Result = 0x6D700BC7;
						updateDevInfo(t);
						return;
					}

					// A second lookup uses the stored model name plus the reported suffix, giving
					// another candidate for the model number check below.
					string str = t.ModelName + stGetInfo.suffix;
					int tmpMasterModelNo = -1;
					int tmpSlaveModelNo = -1;
					DeviceInfoBasic.ChangeModelNo(str, ref tmpMasterModelNo, ref tmpSlaveModelNo);

					// DevType must equal the derived slave number, and either ModelNo or the
					// suffix-based number must equal the derived model number; e.g. stored DevType
					// 3 and ModelNo 10 against derived 3 and 10 pass.
					if ((t.DevType != iSlaveModelNo) ||
						(t.ModelNo != iModelNo && tmpSlaveModelNo != iModelNo))
					{
						//カメラの機種名に不整合した場合
						bAnalyze = false;
					}
					//機種名変更
					t.DevType = iSlaveModelNo;
					// Fields are overwritten before a mismatch is reported, so after a mismatch t
					// already holds the camera's reported identity.
					t.ModelNo = iModelNo;
					t.Version = stGetInfo.ver;
					t.ModelName = stGetInfo.name;
					t.AltName = stGetInfo.altname;
					t.MacAddr = ConvertMAC.ToByteArry(stGetInfo.mac);
					t.SerialNo = stGetInfo.serialNo;
					t.Suffix = stGetInfo.suffix;
					t.CertExpiratDate = stGetInfo.certExpiratDate;
					t.Firmware = stGetInfo.firmware;
					t.IsDbRegCamera = stGetInfo.isDbRegCamera;
					t.IsSaveLoadFlag = stGetInfo.isSaveLoadFlag;


					// On a match the refreshed identity is published while DeviceState is not yet
					// Done; on a mismatch the thread ends with a fixed code.
					if (bAnalyze == true)
					{
						updateDevInfo(t);
					}
					else
					{
						//装置更新終了
						t.DeviceState = SystemAdmin.eProgressDeviceStates.Finished;
						t.Result = 0x138D138F;
						updateDevInfo(t);
						return;
					}
				}
				//KMSでない装置か?
				if (false == DeviceInfoBasic.IsModelKMS((SystemAdmin.ModelCamera)iModelNo))
				{
					//カメラ応答不正
					//装置更新終了
					t.DeviceState = SystemAdmin.eProgressDeviceStates.Finished;
					t.Result = 0x138D0BC7;
					updateDevInfo(t);
					return;
				}

				//Cgiパラメータ取得
				try
				{
					Dictionary<string, List<string>> dic = null;
					// GetExtensionApiInfo returns a code packed like GetInfo's, and its upper half
					// is checked against the same eight values.
					iRet = GetExtensionApiInfo(t, devSetting, out dic);

					iErrCode = (int)((uint)iRet >> 16);
					if ((5000 != iErrCode) && (200 != iErrCode) && (3000 != iErrCode) && (13000 != iErrCode) && (18000 != iErrCode) && (19000 != iErrCode) && (25000 != iErrCode) && (28000 != iErrCode))
					{
						// A rejected category becomes an AdminConsoleException built from
						// MakeDllRetCode(28016, detail), so its code reaches t.Result through the
						// catch block below.
						throw new AdminConsoleException(MakeDllRetCode(28016, GetDllErrDetail(iRet)));
					}
					// The success code is set only when the category is accepted.
					t.Result = 0x13881388;
				}
				catch (AdminConsoleException e)
				{
					ex = e;
					SharedInstance.AppLog.WriteOld(ex.ToString());
					if (null != t)
					{
						t.Result = ex.ErrorCode;
					}
					// The static flag m_bOnDownUploadError is raised only for
					// AdminConsoleException; other exceptions leave it as it was.
					DeviceCtrl.m_bOnDownUploadError = true;
				}
				catch (Exception ce)
				{
					CatchEx = ce;
					SharedInstance.AppLog.WriteOld(CatchEx.ToString());
					// Any other exception gets a fixed generic code instead of its own.
					if (null != t)
					{
						//例外処理
						t.Result = 0x6D70138A;
					}
				}
				finally
				{
					// finally sets Done and reports it whether the load succeeded or threw, so the
					// caller always gets a final state from this branch.
					if (null != t)
					{
						//装置更新終了
						t.DeviceState = SystemAdmin.eProgressDeviceStates.Finished;
						if (null != updateDevInfo)
						{
							updateDevInfo(t);
						}
					}
				}
			}
		}

		/// <summary>
		/// Reads index 0 as the device, 1 the settings, 2 the callback, 5 the cancellation source,
		/// 6 the primary server address and 7 the fallback address.
		/// </summary>
		public static void ThreadExtensionApiKeyGet(object threadParm) {
			TargetDeviceInfo t;
			string cgiTmp;
			int iDllRet;
			ProtocolHttp http = null;
			string strRetHttp = null;
			object[] aTmp = (object[])threadParm;
			t = (TargetDeviceInfo)aTmp[0];
			DevSettingData devSetting = (DevSettingData)aTmp[1];
			DelegateCallbackChangedExecuteState updateDevInfo = (DelegateCallbackChangedExecuteState)aTmp[2];
			AdminConsoleException ex = null;
			Exception CatchEx = null;
			string strTargetUri;
			string url = (string)aTmp[6];

			CancellationTokenSource cts = (CancellationTokenSource)aTmp[5];
			string consoleUrl = (string)aTmp[7];

			string strApiName;
			string funcName;

			string userID;
			string userPass;
#pragma warning disable IDE1006 // 命名スタイル
			string mprID;
			object tmpObj;

			//装置更新開始
			t.DeviceState = (SystemAdmin.eProgressDeviceStates.Processing);
			updateDevInfo(t);

			strApiName = "解除キーの発行";
			funcName = "ThreadExtensionApiKeyGet";

			userID = t.UserName;
			userPass = t.Password;
			//(ﾌﾟﾛﾊﾟﾃｨ)MprIDから取得
			tmpObj = new object();
			// GetItemValue fills tmpObj by reference, and the cast expects the MprId property to
			// hold a string or null.
			devSetting.GetItemValue(DevSettingData.DeviceProperty.MprId, ref tmpObj);
			mprID = (string)tmpObj;
#pragma warning restore IDE1006 // 命名スタイル
			// MprId, user name and password must all be non-empty; otherwise the final else
			// reports a fixed code and logs it without any network call.
			if ((false == string.IsNullOrEmpty(mprID)) &&
				(false == string.IsNullOrEmpty(userID)) &&
				(false == string.IsNullOrEmpty(userPass)))
			{
				//Cgiパラメータ
				cgiTmp = "user_id" + "=" + userID + "&";
				cgiTmp = cgiTmp + "user_password" + "=" + userPass + "&";
				// The request so far holds the credentials and request_code 0001; per-app fields
				// follow with numbered suffixes.
				cgiTmp = cgiTmp + "request_code" + "=" + "0001";

				// iRc counts apps added and strIdx is its three-digit form, while strSeq stays
				// 001; the first app gets suffix 001_001, the next 001_002.
				int iRc = 1;              // 0001ごとに+1する識別子
				string strSeq = string.Format("{0:D3}", 1);            // アプリ側の解除Key発行要求順序
				string strIdx = string.Format("{0:D3}", 1);            // デバイス情報の順序（応答を検索するため）

				cgiTmp += "&";  // コード “&”

				// A single mpr_id field is sent, under sequence 001, ahead of all app fields.
				cgiTmp += "mpr_id" + "_" + strSeq + "=" + mprID;  //最初に入れておく。

				ExtensionAppInfo[] pExtAppInfos = null;
				tmpObj = new object();
				devSetting.GetItemValue(DevSettingData.DeviceProperty.ExtensionAppInfo, ref tmpObj);
				// If the setting is null no app fields are added, the request carries only
				// credentials and mpr_id, and pExtAppInfos stays null when handed to
				// AnalyzeKmsRes.
				if (null != tmpObj)
				{
					pExtAppInfos = (ExtensionAppInfo[])tmpObj;

					int iAppCount = pExtAppInfos.Length;
					if (0 != iAppCount)
					{
						for (int i = 0; i < pExtAppInfos.Length; i++)
						{
							if (false == string.IsNullOrEmpty(pExtAppInfos[i].AkNo) &&
								false == string.IsNullOrEmpty(pExtAppInfos[i].CryptNo))
							{
								string strAppAkNo = pExtAppInfos[i].AkNo;
								string strAppCryptNo = pExtAppInfos[i].CryptNo;

								// An app is added only when it has both AkNo and CryptNo and
								// RegKeyState or PartnerRegKeyState is 0; an app with both states
								// non-zero is skipped.
								if ((0 == pExtAppInfos[i].RegKeyState) || (0 == pExtAppInfos[i].PartnerRegKeyState))
								{
									//ｱﾌﾟﾘｸｼｮﾝ情報設定確認
									if ((false == string.IsNullOrEmpty(strAppAkNo)) &&
										(false == string.IsNullOrEmpty(strAppCryptNo)))
									{
										string strRequestSeqNo = strSeq + "_" + strIdx;
										cgiTmp += "&";  // コード “&”
										cgiTmp += "activation_key" + "_" + strRequestSeqNo + "=" + strAppAkNo;
										cgiTmp += "&";  // コード “&”
										cgiTmp += "regist_id" + "_" + strRequestSeqNo + "=" + strAppCryptNo;

										// The index advances only after an app is written, so
										// skipped apps leave no gap; apps A added, B skipped, C
										// added give 001_001 and 001_002.
										iRc++;
										strIdx = string.Format("{0:D3}", iRc);
									}
								}
							}
						}
					}
				}

				//中断（更新中止）の検索
				if (IsCanceled(cts, t) == true)
				{
					//装置更新終了
					t.DeviceState = SystemAdmin.eProgressDeviceStates.Finished;
					// This is the last cancellation check; once posting starts, a cancel is no
					// longer seen.
					t.Result = 0x465113C4;
					updateDevInfo(t);
					return;
				}
#pragma warning disable IDE1006 // 命名スタイル
				strTargetUri = url;
#pragma warning restore IDE1006 // 命名スタイル
				string strMachineUri = consoleUrl;
				// cgiLog is the request with the password value replaced by asterisks and appears
				// only in log lines; cgiTmp is what gets posted.
				string cgiLog = cgiTmp.Replace("user_password" + "=" + userPass, "user_password" + "=" + "****");

				try
				{
					strRetHttp = null;
					int httpState = -1;

					http = new ProtocolHttp();
					// Send and receive timeouts are 60000 ms each; ProtocolHttp is also given
					// RetryCnt 1 and a 60000 ms RetryInterval.
					http.TimeoutSend = 60000;
					http.TimeoutRecv = 60000;
					http.RetryCnt = 1;
					http.RetryInterval = 60000;

					// The first attempt goes to the index 6 address; the body comes back in
					// strRetHttp and the transport status in httpState.
					iDllRet = http.HttpsPost(strTargetUri, string.Empty, cgiTmp, ref httpState, ref strRetHttp);

					if (false == http.IsSuccess(iDllRet))
					{
						// HTTP_API通信に失敗した場合はリトライ
						object[] objs = new object[6] { strTargetUri, "", cgiLog, httpState, strRetHttp, http.LastOsError };
						SharedInstance.AppLog.WriteOld(string.Format(null, "CGI Err: Uri:{0:s} cgi:{1:s} cgiParm:{2:s} httpState:{3:d} httpRes:{4:s} .NetErrText{5:s}", objs));

						// カメラ設定ファイルの通信先と管理ｺﾝｿｰﾙの通信先を入れ替え、リトライ
						iDllRet = http.HttpsPost(strMachineUri, string.Empty, cgiTmp, ref httpState, ref strRetHttp);

						// If the fallback also fails, iDllRet / 100 picks the code: 404 / 100 is 4
						// and 503 / 100 is 5, giving one fixed code, while any other value gives
						// another.
						if (false == http.IsSuccess(iDllRet))
						{
							object[] objs2 = new object[6] { strMachineUri, "", cgiLog, httpState, strRetHttp, http.LastOsError };
							SharedInstance.AppLog.WriteOld(string.Format(null, "CGI Err: Uri:{0:s} cgi:{1:s} cgiParm:{2:s} httpState:{3:d} httpRes:{4:s} .NetErrText{5:s}", objs2));

							// http通信が成功したが失敗応答の場合
							if ((4 == (iDllRet / 100)) || (5 == (iDllRet / 100)))
							{
								// 装置更新終了
								t.DeviceState = SystemAdmin.eProgressDeviceStates.Finished;
								t.Result = 0x6D636D67;

								// 装置更新終了
								updateDevInfo(t);

								int iemsg = iDllRet;
								// The warning log carries model, IP, API name and method name,
								// with the raw iDllRet as its error code.
								SharedInstance.AppLog.Write(AppLogCtrl.LogLevel.Warning, t.ModelName, ConvertIp.ToString(t.IpAddress.GetAddressBytes()), strApiName, funcName, "サーバーへの接続に失敗", "エラーコード:" + iemsg.ToString(), "");
								return;
							}
							else
							{
								// 装置更新終了
								t.DeviceState = SystemAdmin.eProgressDeviceStates.Finished;
								t.Result = 0x6D626D67;
								// 装置更新終了
								updateDevInfo(t);

								int iemsg = iDllRet;
								SharedInstance.AppLog.Write(AppLogCtrl.LogLevel.Warning, t.ModelName, ConvertIp.ToString(t.IpAddress.GetAddressBytes()), strApiName, funcName, "サーバーへの接続に失敗", "エラーコード:" + iemsg.ToString(), "");

								return;
							}
						}
					}

					// AnalyzeKmsRes is given the body and the app array and returns a packed code
					// checked like the camera codes.
					iDllRet = AnalyzeKmsRes(strRetHttp, pExtAppInfos);
					int iErrCode = (int)((uint)iDllRet >> 16);

					// API単位のエラーコード
					if ((5000 != iErrCode) && (200 != iErrCode) && (3000 != iErrCode) && (13000 != iErrCode) && (18000 != iErrCode) && (19000 != iErrCode) && (25000 != iErrCode) && (28000 != iErrCode))
					{
						// カメラ設定ファイルの通信先と管理ｺﾝｿｰﾙの通信先を入れ替え、リトライ
						iDllRet = http.HttpsPost(strMachineUri, string.Empty, cgiTmp, ref httpState, ref strRetHttp);
						if (false == http.IsSuccess(iDllRet))
						{
							object[] objs2 = new object[6] { strMachineUri, "", cgiLog, httpState, strRetHttp, http.LastOsError };
							SharedInstance.AppLog.WriteOld(string.Format(null, "CGI Err: Uri:{0:s} cgi:{1:s} cgiParm:{2:s} httpState:{3:d} httpRes:{4:s} .NetErrText{5:s}", objs2));

							// http通信が成功したが失敗応答の場合
							if ((4 == (iDllRet / 100)) || (5 == (iDllRet / 100)))
							{
								// 装置更新終了
								t.DeviceState = SystemAdmin.eProgressDeviceStates.Finished;
								t.Result = 0x6D636D67;
								// 装置更新終了
								updateDevInfo(t);

								int iemsg = iDllRet;
								SharedInstance.AppLog.Write(AppLogCtrl.LogLevel.Warning, t.ModelName, ConvertIp.ToString(t.IpAddress.GetAddressBytes()), strApiName, funcName, "サーバーへの接続に失敗", "エラーコード:" + iemsg.ToString(), "");

								return;
							}
							else
							{
								// 装置更新終了
								t.DeviceState = SystemAdmin.eProgressDeviceStates.Finished;
								t.Result = 0x6D626D67;
								// 装置更新終了
								updateDevInfo(t);

								int iemsg = iDllRet;
								SharedInstance.AppLog.Write(AppLogCtrl.LogLevel.Warning, t.ModelName, ConvertIp.ToString(t.IpAddress.GetAddressBytes()), strApiName, funcName, "サーバーへの接続に失敗", "エラーコード:" + iemsg.ToString(), "");

								return;
							}
						}

						iDllRet = AnalyzeKmsRes(strRetHttp, pExtAppInfos);
						iErrCode = (int)((uint)iDllRet >> 16);
						// API単位のエラーコード
						if ((5000 != iErrCode) && (200 != iErrCode) && (3000 != iErrCode) && (13000 != iErrCode) && (18000 != iErrCode) && (19000 != iErrCode) && (25000 != iErrCode) && (28000 != iErrCode))
						{
							// Only when this second analysis is also rejected does the lower 16
							// bits go into ResultExt, beside a fixed Result.
							int iApiErrCode = (iDllRet & 0xffff);

							// 装置更新終了
							t.DeviceState = SystemAdmin.eProgressDeviceStates.Finished;
							t.Result = 0x6D636D68;
							t.ResultExt = iApiErrCode;

							// 装置更新終了
							updateDevInfo(t);

							int iemsg = iApiErrCode;
							SharedInstance.AppLog.Write(AppLogCtrl.LogLevel.Warning, t.ModelName, ConvertIp.ToString(t.IpAddress.GetAddressBytes()), strApiName, funcName, "サーバーからエラー応答あり", "エラーコード:" + iemsg.ToString(), "");
							return;
						}
					}

					// The app array is written back only on this path; every failure path returns
					// or throws before it.
					devSetting.SetItemValue(DevSettingData.DeviceProperty.ExtensionAppInfo, (object)pExtAppInfos);

					// The same success code as the extension info load is used.
					t.Result = 0x13881388;

				}
				catch (AdminConsoleException e)
				{
					ex = e;
					string strModel = string.Empty;
					string strIp = string.Empty;
					if (null != t)
					{
						t.Result = ex.ErrorCode;
						strModel = t.ModelName;
						strIp = ConvertIp.ToString(t.IpAddress.GetAddressBytes());
					}
					// As in the info thread, the static error flag is raised only for
					// AdminConsoleException.
					DeviceCtrl.m_bOnDownUploadError = true;
					SharedInstance.AppLog.Write(AppLogCtrl.LogLevel.Warning, strModel, strIp, strApiName, funcName, "AdminConsoleException", ex.ToString(), "");
				}
				catch (Exception ce)
				{
					CatchEx = ce;
					string strModel = string.Empty;
					string strIp = string.Empty;
					if (null != t)
					{
						t.Result = 0x6D70138A;
						strModel = t.ModelName;
						strIp = ConvertIp.ToString(t.IpAddress.GetAddressBytes());
					}
					SharedInstance.AppLog.Write(AppLogCtrl.LogLevel.Warning, strModel, strIp, strApiName, funcName, "Exception", CatchEx.ToString(), "");
				}
				finally
				{
					// The early returns inside the try also pass through here, so those paths give
					// the callback a second Done call with the same Result.
					if (null != t)
					{
						//装置更新終了
						t.DeviceState = SystemAdmin.eProgressDeviceStates.Finished;
						if (null != updateDevInfo)
						{
							updateDevInfo(t);
						}
					}
				}
			}
			else
			{
				// 装置更新終了
				t.DeviceState = SystemAdmin.eProgressDeviceStates.Finished;
				// Missing credentials end the thread with a fixed code, and the log names the
				// three values without their contents.
				t.Result = 0x6D706D6A;
				// 装置更新終了
				updateDevInfo(t);

				string temp = "";
				SharedInstance.AppLog.Write(AppLogCtrl.LogLevel.Warning, t.ModelName, ConvertIp.ToString(t.IpAddress.GetAddressBytes()), strApiName, funcName, "MPR ID・User ID・Passwordのいずれかがありません", temp, temp);
			}
		}
#pragma warning restore IDE1006 // 命名スタイル
	}
}

/*
 * Queries and sets a camera's user-authentication state by posting one CGI request over HTTP or
 * HTTPS. The four posting methods follow the same pattern: build a ProtocolHttp with the caller's
 * credentials and the upload-CGI timeouts, post once, map the result code to a state value and a
 * DLL return code from MakeDllRetCode, and log failures. Exceptions are caught and turned into
 * return codes. A finally block prints the elapsed time with OK or NG. The state goes into the
 * passed DevSettingData, or through an int pointer in the OutSeg variant. KmsCameraRestart only
 * waits and then delegates to WaitForEndofUpdateFirmware.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Ionic.Zip;
using Lorvolin.Bus.AdminConsole;
using Lorvolin.Bus.AdminConsole.AcCommon;
using Lorvolin.Bus.AdminConsole.AcProtocol;
using Lorvolin.Bus.AdminConsole.AcSettingCtrl;
using Lorvolin.Bus.AdminConsole.AcRecCamCtrl;
using System.Threading;
using System.Net;

namespace Lorvolin.Bus.AdminConsole.AcCamCtrl
{
    public partial class CamCtrl : DeviceCtrl
    {
		/// <summary>
		/// Posts an empty body to /cgi-bin/reg_admin and sets camera.UserAuthState to 2 on 503, to
		/// 0 on 404 and to 1 on HTTP success, returning the Success code for all three. On
		/// timeouts, 403 or any other failure, UserAuthState is left untouched and a
		/// CstmApiExecFailD1 code is returned instead.
		/// </summary>
		public int ResolveUserAuthConfiguration(IPAddress iPAddr, int nHttpPortNo, string strUserName,
			string strPassword, DevSettingData camera, [MarshalAs(UnmanagedType.U1)]bool bHttps)
		{
			// Every path through the try and catch blocks assigns this before the finally block
			// reads it.
			int iReturnCode = 0;
			// HttpPost fills this and response through ref, and both are copied into the failure
			// log lines.
			int iResponceCode = 0;
			// Each of these two holds a caught exception only so it can be passed to WriteAppLog.
			AdminConsoleException ex = null;
			Exception netEx = null;
			string deviceAuth = null;
			string response = null;

			// Start time for the elapsed-time line written in finally.
			DateTime nowStart = DateTime.Now;

			try	//一括用
			{
				// A fresh protocol object is built per call, so no connection state carries over
				// between methods.
				ProtocolHttp httpProtocol = new ProtocolHttp(iPAddr, nHttpPortNo, strUserName, strPassword);
				httpProtocol.TimeoutSend = GetTimeoutUploadCgi(eCommTyps.Send);
				httpProtocol.TimeoutRecv = GetTimeoutUploadCgi(eCommTyps.Recv);

				if (bHttps == true)
				{
					// With HTTPS, the host address is also set in dotted text form taken from the
					// address bytes; plain HTTP keeps what the constructor set.
					httpProtocol.HostAddressHttps = ConvertIp.ToString(iPAddr.GetAddressBytes());
				}

				int iCgiResultCode;

				// The reg_admin query carries no parameters.
				deviceAuth = string.Empty;
				
				//重登録確認CGI(POST)送信
				iCgiResultCode = httpProtocol.HttpPost("/cgi-bin/reg_admin", "application/x-www-form-urlencoded", deviceAuth, ref iResponceCode, ref response, bHttps);

				// The switch mixes transport results (timeouts) with HTTP statuses (503, 404), and
				// checks 403 as a literal in the default branch.
				if (false == httpProtocol.IsSuccess(iCgiResultCode))
				{
					switch (iCgiResultCode)
					{
						#region 失敗時
						case ProtocolCommon.oo503_ServiceUnavailable:
							camera.UserAuthState = 2;
							iReturnCode = MakeDllRetCode((int)CamCtrl.eDllApiErrCode.Success, (int)CamCtrl.ecResultCode.Success);
							break;
						case ProtocolCommon.oo404_NotFound:
							camera.UserAuthState = 0;
							iReturnCode = MakeDllRetCode((int)CamCtrl.eDllApiErrCode.Success, (int)CamCtrl.ecResultCode.Success);
							break;
						// Both timeout kinds share one log line and the HttpTimeout result, and
						// leave UserAuthState unchanged.
						case ProtocolCommon.oo2_Timeout:
						case ProtocolCommon.oo14_DataRecvTimeout:
							SharedInstance.AppLog.WriteOld(string.Format("CGI TimeOut Err: Uri:{0:s} cgi:{1:s} cgiParm:{2:s} httpState:{3:d} httpRes:{4:s} .NetErrText{5:s}", httpProtocol.UriText, "/cgi-bin/reg_admin", "", iResponceCode, response, httpProtocol.LastOsError));
							iReturnCode = MakeDllRetCode((int)CamCtrl.eDllApiErrCode.CstmApiExecFailD1, (int)CamCtrl.ecResultCode.HttpTimeout);
							break;
						default:
							// 403 gets its own HttpForbidden result; any other failure falls
							// through to the HttpResult code.
							if (iCgiResultCode == 403)
							{
								SharedInstance.AppLog.WriteOld(string.Format("CGI Forbidden Err: Uri:{0:s} cgi:{1:s} cgiParm:{2:s} httpState:{3:d} httpRes:{4:s} .NetErrText{5:s}", httpProtocol.UriText, "/cgi-bin/reg_admin", "", iResponceCode, response, httpProtocol.LastOsError));
								iReturnCode = MakeDllRetCode((int)CamCtrl.eDllApiErrCode.CstmApiExecFailD1, (int)CamCtrl.ecResultCode.HttpForbidden);
							}
							else
							{
								SharedInstance.AppLog.WriteOld(string.Format("CGI Err: Uri:{0:s} cgi:{1:s} cgiParm:{2:s} httpState:{3:d} httpRes:{4:s} .NetErrText{5:s}", httpProtocol.UriText, "/cgi-bin/reg_admin", "", iResponceCode, response, httpProtocol.LastOsError));
								iReturnCode = MakeDllRetCode((int)CamCtrl.eDllApiErrCode.CstmApiExecFailD1, (int)CamCtrl.ecResultCode.HttpResult);
							}
							break;
							#endregion
					}
				}
				else
				{
					// A parse result other than 3 only adds a log line; the state is still set to
					// 1 and Success is returned either way.
					if (AnalyzeUserAuth(response) != 3)
					{
						SharedInstance.AppLog.WriteOld(string.Format("CGI Err(HttpRes) No NotRegistered: Uri:{0:s} cgi:{1:s} cgiParm:{2:s} httpState:{3:d} httpRes:{4:s} .NetErrText{5:s}", httpProtocol.UriText, "/cgi-bin/reg_admin", "", iResponceCode, response, httpProtocol.LastOsError));
					}
					camera.UserAuthState = 1;
					iReturnCode = MakeDllRetCode((int)CamCtrl.eDllApiErrCode.Success, (int)CamCtrl.ecResultCode.Success);
				}
			}
			catch (AdminConsoleException acEx)
			{
				// An AdminConsoleException already carries a DLL return code, which is returned as
				// it is.
				ex = acEx;
				WriteAppLog(ex);
				iReturnCode = ex.ErrorCode;
			}
			catch (Exception internalEx)
			{
				// Any other exception is reduced to the generic CstmApiExecFailD1 / Others code.
				netEx = internalEx;
				WriteAppLog(netEx);
				iReturnCode = MakeDllRetCode((int)CamCtrl.eDllApiErrCode.CstmApiExecFailD1, (int)CamCtrl.ecResultCode.Others);
			}
			finally
			{
				string result;

				// The class-level IsSuccess judges the final return code here, not the
				// protocol-level one used on the CGI result.
				if (true == IsSuccess(iReturnCode))
				{
					result = "OK";
				}
				else
				{
					result = "NG";
				}

				// Debug.WriteLine is compiled only into DEBUG builds, so release builds drop this
				// timing output.
				TimeSpan inTs = DateTime.Now - nowStart;
				Debug.WriteLine(string.Format("【所要時間】ユーザ認証状態取得: {0}秒 IPv4Address:{1} 結果:{2}", inTs.TotalSeconds, ConvertIp.ToString(iPAddr.GetAddressBytes()), result));
			}

			return iReturnCode;
		}

		/// <summary>
		/// Sends the ID and password held in camera to the "Set" CGI with
		/// Func=Admin&amp;Kind=1&amp;Mode=3. On HTTP success it sets UserAuthState to 2 and copies
		/// both values into the eProp_UserId and eProp_Password properties. A 401 also sets state 2
		/// but skips the copy. Both cases return AssumeSuccessE5000. A 403 or any other failure
		/// returns a CstmApiExecFailD1 code.
		/// </summary>
		public int UserAuthConfiguration_BB(IPAddress iPAddr, int nHttpPortNo, string strUserName,
			string strPassword, DevSettingData camera, [MarshalAs(UnmanagedType.U1)]bool bHttps)
		{
			int iReturnCode = 0;
			int iResponceCode = 0;
			AdminConsoleException ex = null;
			Exception netEx = null;
			string userAuthUser = null;
			string userAuthPass = null;
			string response = null;

			DateTime nowStart = DateTime.Now;

			try //ユーザ認証一括 or フォーム
			{
				ProtocolHttp httpProtocol = new ProtocolHttp(iPAddr, nHttpPortNo, strUserName, strPassword);
				httpProtocol.TimeoutSend = GetTimeoutUploadCgi(eCommTyps.Send);
				httpProtocol.TimeoutRecv = GetTimeoutUploadCgi(eCommTyps.Recv);

				if (bHttps == true)
				{
					httpProtocol.HostAddressHttps = ConvertIp.ToString(iPAddr.GetAddressBytes());
				}

				int iCgiResultCode;

				userAuthUser = string.Empty;
				userAuthPass = string.Empty;

				// Both values go through UrlEncode so reserved characters cannot split the form
				// body. For example, user "a b" and password "x&y" become ID=a+b&Pass=x%26y.
				userAuthUser = camera.UserAuth_User;
				userAuthPass = camera.UserAuth_Password;

				// The ID and password are read from the DevSettingData object and
				// form-encoded into the body.
				var cmdString = $"Func=Admin&Kind=1&Mode=3&ID={WebUtility.UrlEncode(userAuthUser)}&Pass={WebUtility.UrlEncode(userAuthPass)}";

				//認証情報設定CGI(POST)送信
				iCgiResultCode = httpProtocol.HttpPost("Set", "application/x-www-form-urlencoded", cmdString, ref iResponceCode, ref response, bHttps);

				// Unlike the query methods, there is no timeout case, so timeouts land in the
				// default branch as HttpResult.
				if (false == httpProtocol.IsSuccess(iCgiResultCode))
				{
					switch (iCgiResultCode)
					{
						#region 失敗時
						// A 401 is treated like the success path for state and return code, but
						// the device properties are not updated.
						case ProtocolCommon.oo401_Unauthorized:
							camera.UserAuthState = 2;
							iReturnCode = MakeDllRetCode((int)CamCtrl.eDllApiErrCode.AssumeSuccessE5000, (int)CamCtrl.ecResultCode.AssumeSuccessE5000);
							break;
						case ProtocolCommon.oo403_Forbidden:
							SharedInstance.AppLog.WriteOld(string.Format("CGI Forbidden Err: Uri:{0:s} cgi:{1:s} cgiParm:{2:s} httpState:{3:d} httpRes:{4:s} .NetErrText{5:s}", httpProtocol.UriText, "/cgi-bin/reg_admin", "", iResponceCode, response, httpProtocol.LastOsError));
							iReturnCode = MakeDllRetCode((int)CamCtrl.eDllApiErrCode.CstmApiExecFailD1, (int)CamCtrl.ecResultCode.HttpForbidden);
							break;
						default:
							// The logged parameter text has an empty ID and Pass, so the
							// credentials that were sent are not written to the log.
							SharedInstance.AppLog.WriteOld(string.Format("CGI Err: Uri:{0:s} cgi:{1:s} cgiParm:{2:s} httpState:{3:d} httpRes:{4:s} .NetErrText{5:s}", httpProtocol.UriText, "Set", "Func=Admin&Kind=1&Mode=3&ID=&Pass=", iResponceCode, response, httpProtocol.LastOsError));
							iReturnCode = MakeDllRetCode((int)CamCtrl.eDllApiErrCode.CstmApiExecFailD1, (int)CamCtrl.ecResultCode.HttpResult);
							break;
							#endregion
					}
				}
				else
				{
					// A successful set records state 2, the same value the 401 branch uses.
					camera.UserAuthState = 2;
					////////入力した変数に変える
					userAuthUser = camera.UserAuth_User;
					// The stored properties are updated only after the device has accepted the
					// post, so a failed set leaves them as they were.
					camera.SetItemValue(DevSettingData.DeviceProperty.eProp_UserId, userAuthUser);
					userAuthPass = camera.UserAuth_Password;
					camera.SetItemValue(DevSettingData.DeviceProperty.eProp_Password, userAuthPass);

					iReturnCode = MakeDllRetCode((int)CamCtrl.eDllApiErrCode.AssumeSuccessE5000, (int)CamCtrl.ecResultCode.AssumeSuccessE5000);
				}
			}
			catch (AdminConsoleException acEx)
			{
				ex = acEx;
				WriteAppLog(ex);
				iReturnCode = ex.ErrorCode;
			}
			catch (Exception internalEx)
			{
				netEx = internalEx;
				WriteAppLog(netEx);

				iReturnCode = MakeDllRetCode((int)CamCtrl.eDllApiErrCode.CstmApiExecFailD1, (int)CamCtrl.ecResultCode.Others);
			}
			finally
			{
				string result;
				if (true == IsSuccess(iReturnCode))
				{
					result = "OK";
				}
				else
				{
					result = "NG";
				}

				TimeSpan inTs = DateTime.Now - nowStart;
				Debug.WriteLine(string.Format("【所要時間】ユーザ認証設定: {0}秒 IPv4Address:{1} 結果:{2}", inTs.TotalSeconds, ConvertIp.ToString(iPAddr.GetAddressBytes()), result));
			}
			return iReturnCode;
		}
		/// <summary>
		/// Posts only "Func=Admin" to "Set" to probe the authentication state. It sets
		/// UserAuthState to 2 on 401 and to 1 on success, returning the Success code in both cases.
		/// Timeouts, 403 and all other failures, including 404 and 503, leave the state untouched
		/// and return a failure code.
		/// </summary>
		public int ResolveUserAuthConfiguration_BB(IPAddress iPAddr, int nHttpPortNo, string strUserName,
			string strPassword, DevSettingData camera, [MarshalAs(UnmanagedType.U1)]bool bHttps)
		{
			int iReturnCode = 0;
			int iResponceCode = 0;
			AdminConsoleException ex = null;
			Exception netEx = null;
			string deviceAuth = null;
			string response = null;

			DateTime nowStart = DateTime.Now;

			try	//一括用
			{
				ProtocolHttp httpProtocol = new ProtocolHttp(iPAddr, nHttpPortNo, strUserName, strPassword);
				httpProtocol.TimeoutSend = GetTimeoutUploadCgi(eCommTyps.Send);
				httpProtocol.TimeoutRecv = GetTimeoutUploadCgi(eCommTyps.Recv);

				if (bHttps == true)
				{
					httpProtocol.HostAddressHttps = ConvertIp.ToString(iPAddr.GetAddressBytes());
				}

				int iCgiResultCode;

				//認証情報取得CGI(POST)送信

				deviceAuth = "Func=Admin";
				// The body carries no Kind, Mode, ID or Pass fields, so this request reads state
				// and does not change the device's credentials.
				iCgiResultCode = httpProtocol.HttpPost("Set", "application/x-www-form-urlencoded", deviceAuth, ref iResponceCode, ref response, bHttps);

				if (false == httpProtocol.IsSuccess(iCgiResultCode))
				{
					switch (iCgiResultCode)
					{
						#region 失敗時
						// A 401 here counts as a valid answer, not an error.
						case ProtocolCommon.oo401_Unauthorized:
							camera.UserAuthState = 2;
							iReturnCode = MakeDllRetCode((int)CamCtrl.eDllApiErrCode.Success, (int)CamCtrl.ecResultCode.Success);
							break;
						case ProtocolCommon.oo2_Timeout:
						case ProtocolCommon.oo14_DataRecvTimeout:
							SharedInstance.AppLog.WriteOld(string.Format("CGI TimeOut Err: Uri:{0:s} cgi:{1:s} cgiParm:{2:s} httpState:{3:d} httpRes:{4:s} .NetErrText{5:s}", httpProtocol.UriText, "/cgi-bin/reg_admin", "", iResponceCode, response, httpProtocol.LastOsError));
							iReturnCode = MakeDllRetCode((int)CamCtrl.eDllApiErrCode.CstmApiExecFailD1, (int)CamCtrl.ecResultCode.HttpTimeout);
							break;
						default:
							// 403 is matched as a literal in the default branch, like in
							// ResolveUserAuthConfiguration.
							if (iCgiResultCode == 403)
							{
								SharedInstance.AppLog.WriteOld(string.Format("CGI Forbidden Err: Uri:{0:s} cgi:{1:s} cgiParm:{2:s} httpState:{3:d} httpRes:{4:s} .NetErrText{5:s}", httpProtocol.UriText, "/cgi-bin/reg_admin", "", iResponceCode, response, httpProtocol.LastOsError));
								iReturnCode = MakeDllRetCode((int)CamCtrl.eDllApiErrCode.CstmApiExecFailD1, (int)CamCtrl.ecResultCode.HttpForbidden);
							}
							else
							{
								SharedInstance.AppLog.WriteOld(string.Format("CGI Err(HttpRes): Uri:{0:s} cgi:{1:s} cgiParm:{2:s} httpState:{3:d} httpRes:{4:s} .NetErrText{5:s}", httpProtocol.UriText, "Set", "", iResponceCode, response, httpProtocol.LastOsError));
								iReturnCode = MakeDllRetCode((int)CamCtrl.eDllApiErrCode.CstmApiExecFailD1, (int)CamCtrl.ecResultCode.HttpResult);
							}
							break;
							#endregion
					}
				}
				else
				{
					// Any HTTP success, whatever its body, maps to state 1; the response is not
					// parsed.
					camera.UserAuthState = 1;
					iReturnCode = MakeDllRetCode((int)CamCtrl.eDllApiErrCode.Success, (int)CamCtrl.ecResultCode.Success);
				}
			}
			catch (AdminConsoleException acEx)
			{
				ex = acEx;
				WriteAppLog(ex);
				iReturnCode = ex.ErrorCode;
			}
			catch (Exception internalEx)
			{
				netEx = internalEx;
				WriteAppLog(netEx);
				iReturnCode = MakeDllRetCode((int)CamCtrl.eDllApiErrCode.CstmApiExecFailD1, (int)CamCtrl.ecResultCode.Others);
			}
			finally
			{
				string result;

				if (true == IsSuccess(iReturnCode))
				{
					result = "OK";
				}
				else
				{
					result = "NG";
				}

				TimeSpan inTs = DateTime.Now - nowStart;
				Debug.WriteLine(string.Format("【所要時間】ユーザ認証状態取得: {0}秒 IPv4Address:{1} 結果:{2}", inTs.TotalSeconds, ConvertIp.ToString(iPAddr.GetAddressBytes()), result));
			}

			return iReturnCode;
		}
		/// <summary>
		/// Runs the same reg_admin query as ResolveUserAuthConfiguration but writes a code through
		/// the caller's pointer: 6 on 503, 7 on 404, 8 on HTTP success, and 2 on timeouts or any
		/// other failure. The caller must pass a writable int. If an exception is caught, nothing
		/// is written to it, so it keeps the caller's value.
		/// </summary>
		public unsafe int ResolveUserAuthConfigOutSeg(IPAddress iPAddr, int nHttpPortNo, string strUserName,
			string strPassword, int* deviceState, [MarshalAs(UnmanagedType.U1)]bool bHttps)
		{
			int iReturnCode = 0;
			int iResponceCode = 0;
			AdminConsoleException ex = null;
			Exception netEx = null;
			string deviceAuth = null;
			string response = null;

			DateTime nowStart = DateTime.Now;

			try	//一括用
			{
				ProtocolHttp httpProtocol = new ProtocolHttp(iPAddr, nHttpPortNo, strUserName, strPassword);
				httpProtocol.TimeoutSend = GetTimeoutUploadCgi(eCommTyps.Send);
				httpProtocol.TimeoutRecv = GetTimeoutUploadCgi(eCommTyps.Recv);

				if (bHttps == true)
				{
					httpProtocol.HostAddressHttps = ConvertIp.ToString(iPAddr.GetAddressBytes());
				}

				int iCgiResultCode;

				deviceAuth = string.Empty;
				
				//重登録確認CGI(POST)送信
				iCgiResultCode = httpProtocol.HttpPost("/cgi-bin/reg_admin", "application/x-www-form-urlencoded", deviceAuth, ref iResponceCode, ref response, bHttps);

				// There is no separate 403 case here, so a forbidden reply is handled by the
				// default branch.
				if (false == httpProtocol.IsSuccess(iCgiResultCode))
				{
					switch (iCgiResultCode)
					{
						#region 失敗時
						case ProtocolCommon.oo503_ServiceUnavailable:
							*deviceState = 6;
							// The mapped outcomes 503, 404 and success return AssumeSuccessE5000
							// rather than the plain Success code used by the DevSettingData
							// variant.
							iReturnCode = MakeDllRetCode((int)CamCtrl.eDllApiErrCode.AssumeSuccessE5000, (int)CamCtrl.ecResultCode.AssumeSuccessE5000);
							break;
						case ProtocolCommon.oo404_NotFound:
							*deviceState = 7;
							iReturnCode = MakeDllRetCode((int)CamCtrl.eDllApiErrCode.AssumeSuccessE5000, (int)CamCtrl.ecResultCode.AssumeSuccessE5000);
							break;
						case ProtocolCommon.oo2_Timeout:
						case ProtocolCommon.oo14_DataRecvTimeout:
							*deviceState = 2;
							SharedInstance.AppLog.WriteOld(string.Format("CGI TimeOut Err: Uri:{0:s} cgi:{1:s} cgiParm:{2:s} httpState:{3:d} httpRes:{4:s} .NetErrText{5:s}", httpProtocol.UriText, "/cgi-bin/reg_admin", "", iResponceCode, response, httpProtocol.LastOsError));
							iReturnCode = MakeDllRetCode((int)CamCtrl.eDllApiErrCode.CstmApiExecFailD1, (int)CamCtrl.ecResultCode.HttpTimeout);
							break;
						default:
							*deviceState = 2;
							SharedInstance.AppLog.WriteOld(string.Format("CGI Err: Uri:{0:s} cgi:{1:s} cgiParm:{2:s} httpState:{3:d} httpRes:{4:s} .NetErrText{5:s}", httpProtocol.UriText, "/cgi-bin/reg_admin", "", iResponceCode, response, httpProtocol.LastOsError));
							iReturnCode = MakeDllRetCode((int)CamCtrl.eDllApiErrCode.CstmApiExecFailD1, (int)CamCtrl.ecResultCode.HttpResult);
							break;
							#endregion
					}
				}
				else
				{
					// As in the DevSettingData variant, a parse result other than 3 is only
					// logged, and the state is still set to 8.
					if (AnalyzeUserAuth(response) != 3)
					{
						SharedInstance.AppLog.WriteOld(string.Format("CGI Err(HttpRes) No NotRegistered: Uri:{0:s} cgi:{1:s} cgiParm:{2:s} httpState:{3:d} httpRes:{4:s} .NetErrText{5:s}", httpProtocol.UriText, "/cgi-bin/reg_admin", "", iResponceCode, response, httpProtocol.LastOsError));
					}
					*deviceState = 8;
					iReturnCode = MakeDllRetCode((int)CamCtrl.eDllApiErrCode.AssumeSuccessE5000, (int)CamCtrl.ecResultCode.AssumeSuccessE5000);
				}
			}
			catch (AdminConsoleException acEx)
			{
				ex = acEx;
				WriteAppLog(ex);
				iReturnCode = ex.ErrorCode;
			}
			catch (Exception internalEx)
			{
				netEx = internalEx;
				WriteAppLog(netEx);
				iReturnCode = MakeDllRetCode((int)CamCtrl.eDllApiErrCode.CstmApiExecFailD1, (int)CamCtrl.ecResultCode.Others);
			}
			finally
			{
				string result;

				if (true == IsSuccess(iReturnCode))
				{
					result = "OK";
				}
				else
				{
					result = "NG";
				}

				TimeSpan inTs = DateTime.Now - nowStart;
				Debug.WriteLine(string.Format("【所要時間】ユーザ認証状態取得: {0}秒 IPv4Address:{1} 結果:{2}", inTs.TotalSeconds, ConvertIp.ToString(iPAddr.GetAddressBytes()), result));
			}

			return iReturnCode;
		}


		/// <summary>
		/// Blocks the calling thread for 60000 ms (one minute) unconditionally, then waits through
		/// WaitForEndofUpdateFirmware with the same connection arguments.
		/// </summary>
		public int KmsCameraRestart(IPAddress iPAddr, int nHttpPortNo, string strUserName, string strPassword, [MarshalAs(UnmanagedType.U1)]bool bHttps)
		{
			System.Threading.Thread.Sleep(60000);

			int iReturnCode = WaitForEndofUpdateFirmware(iPAddr, nHttpPortNo, strUserName, strPassword, bHttps);

			// A failure code from the wait is passed back unchanged. Any success code is replaced
			// by AssumeSuccessE5000.
			if (!IsSuccess(iReturnCode))
			{
				return iReturnCode;
			}

			return MakeDllRetCode((int)CamCtrl.eDllApiErrCode.AssumeSuccessE5000, (int)CamCtrl.ecResultCode.AssumeSuccessE5000);
		}
    }
}

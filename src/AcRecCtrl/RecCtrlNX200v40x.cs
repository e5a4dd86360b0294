/*
 * Extends the NX200 recorder control class with an HTTP/HTTPS CGI path for uploading and
 * downloading setup binaries, and adds device-specific entries to the CGI log collection list.
 * UploadProperty hands everything to the base class unless the caller's info asks for CGI transfer
 * and the file ends in .GRP or .BIN. In that case it logs in, posts the file as multipart form
 * data, reloads setup files when needed, and then logs out. DownloadSetupFile logs in, fetches the
 * face, settings and group binaries one after another into a local folder, and logs out on both
 * success and failure. Both flows try HTTPS first when an HTTPS port is given and fall back to
 * plain HTTP if that login fails. They share m_IPAddress and m_nHttpPortNo with the rest of the
 * class.
 */
using Lorvolin.Bus.AdminConsole.AcCommon;
using Lorvolin.Bus.AdminConsole.AcFileIO;
using Lorvolin.Bus.AdminConsole.AcProtocol;
using Lorvolin.Bus.AdminConsole.AcRecCamCtrl;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Net;
using System.Net.Sockets;

/// <summary>
/// nx200 v4.00 temp
/// </summary>
/// <remarks>
/// 2020/07/01 4.00対応項目<para />
///   共有メソッド：
///     DownloadSetupFile_Https バイナリ取得方式IF:https対応<para />
///   独自メソッド：
///     UploadProperty          バイナリアップ対応<para />
/// <para />
/// 2021/04/20 V400対応<para />
///   メソッド：<para />
///     CreateCGILogInformation 独自ファイル取得定義<para />
/// </remarks>
namespace Lorvolin.Bus.AdminConsole.AcRecCtrl
{
	///<summary>
	///NX200v40x操作制御クラス
	///</summary>
	public class RecCtrlNX200v40x : RecCtrlNX200v23x
	{
		#region コンストラクタ・デストラクタ
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public RecCtrlNX200v40x() :base()
		{
			// The flag becomes true only after every setup step has run. If an exception escapes
			// the try block, the finally block still sees false, disposes the half-built object,
			// and lets the exception reach the caller.
			bool bCreateInstanceFinish = false;
			try
			{
				// The base constructor has already run by this point, so this assignment replaces
				// any setup file name it set.
				this.m_CurSetupFileName = "nx200set.bin";
				bCreateInstanceFinish = true;

			}
			finally
			{
				if (bCreateInstanceFinish == false)
				{
					//例外をスローさせて終了処理を呼び出し元にさせる
					this.Dispose(true);
				}
			}
		}

		#endregion

		#region メソッド

		#region オーバーライド

		/// <summary>
		/// 設定バイナリファイル取得(CGI方式/https対応)
		/// </summary>
		/// <remarks>
		/// https対応でメソッドオーバーライド
		/// </remarks>
		/// <param name="ipAddr">機器ＩＰ</param>
		/// <param name="strWinSavePath">保存するフォルダ（例：Fileフォルダ指定）</param>
		/// <param name="winSaveFileName">取得想定ファイル名（例：Fileフォルダ指定）</param>
		/// <param name="bHttps">https通信処理の実施／実施しない</param>
		/// <param name="bCGIDownload">CGIでのダウンロードを実施する／しない</param>
		/// <param name="httpsPortNo">https通信 ポート番号(指定時以外は「0」)</param>
		/// <returns>DLLのエラーコード</returns>
		public override Int32 DownloadSetupFile_Https(System.Net.IPAddress ipAddr, string strWinSavePath,
			string[] winSaveFileName, bool bHttps, bool bCGIDownload, int httpsPortNo)
		{

			// The login UID from the inner call is discarded here, and the FTP connection is never
			// kept open on this path.
			string strUID = null;
			return this.DownloadSetupFile(ipAddr, strWinSavePath, winSaveFileName, false, ref strUID, bHttps, bCGIDownload, httpsPortNo);

		}

		/// <summary>
		/// メーカー固有情報をアップロード
		/// </summary>
		/// <remarks>
		/// v4.00 バイナリアップ（cgi-bin/fileupload.cgi）対応
		/// </remarks>
		/// <param name="iPAddr">対象機器のIPアドレス</param>
		/// <param name="httpPortNo">Httpポート番号</param>
		/// <param name="ftpPortNo">FTPポート番号</param>
		/// <param name="userName">ユーザー名</param>
		/// <param name="password">パスワード</param>
		/// <param name="uploadFileName">ファイル名(フルパス)</param>
		/// <param name="modelName">機種名</param>
		/// <param name="getInfo">バイナリファイルバージョン情報</param>
		/// <param name="bHttps">true/false</param>
		/// <param name="httpsPortNo">https時のポート番号</param>
		/// <returns>DLLのエラーコード</returns>
		public override Int32 UploadProperty(IPAddress iPAddr, Int32 httpPortNo, Int32 ftpPortNo, string userName, string password, string uploadFileName, string modelName, ref DeviceCtrl.StGetInfo getInfo, bool bHttps, int httpsPortNo)
		{
			Int32 ret;
			// Compared against IsSetupBinFile below to decide whether the device must reload its
			// setup after the upload.
			const bool IS_NSB = true;

			//CGIダウンロード(https可)
			if (!getInfo.cgiLogDownload)
			{
				// When CGI transfer is not requested, the base class does the whole upload,
				// including its own argument checks.
				ret = base.UploadProperty(iPAddr, httpPortNo, ftpPortNo, userName, password, uploadFileName, modelName,
				  ref getInfo, bHttps, httpsPortNo);
			}
			else
			{

				// The null address check exists only on the CGI branch, and it throws rather than
				// returning an error code.
				if (null == iPAddr)
				{
					throw new ArgumentNullException("ipAddr");
				}

				WebResult objReturn;
				string sExt = Path.GetExtension(uploadFileName);
				// ToUpper makes the extension match case-insensitive, so "a.bin" and "A.BIN" both
				// qualify. Any other extension, including none at all, falls through to the base
				// upload.
				if (!((".GRP" == sExt.ToUpper()) || (".BIN" == sExt.ToUpper())))
				{
					ret = base.UploadProperty(iPAddr, httpPortNo, ftpPortNo, userName, password, uploadFileName, modelName,
					  ref getInfo, bHttps, httpsPortNo);
				}
				else
				{
					int nRecCtrlNX200v40xVersionUpCommandSendTimeout;

					// Stores the device address on the instance, where other members of the class
					// read it.
					m_IPAddress = iPAddr;

					//ログイン
					int nCgiPort = httpPortNo;
					// A nonzero HTTPS port forces HTTPS whatever bHttps was, and nCgiPort follows
					// the port actually used. For example, httpPortNo 80 and httpsPortNo 443 mean
					// a login on 443 first, and then on 80 over HTTP if that fails.
					if (0 != httpsPortNo)
					{
						bHttps = true;
						nCgiPort = httpsPortNo;
					}
					string strUID = null;
					// On success DLogin fills strUID, which the reload and logout calls below both
					// need.
					ret = DLogin(iPAddr, nCgiPort, userName, password, ref strUID, bHttps);
					if (!DeviceCtrl.IsSuccess(ret))
					{
						//httpで再ログイン
						bHttps = false;
						// After this fallback bHttps is false, so every later branch uses
						// httpPortNo and plain HTTP.
						ret = DLogin(iPAddr, httpPortNo, userName, password, ref strUID, false);
						if (!DeviceCtrl.IsSuccess(ret))
						{
							//ログインエラー
							throw new AdminConsoleException(ret);
						}
					}

					//HTTP通信のインスタンスを確保
					ProtocolHttp objProtHttp;
					// If bHttps came in true but httpsPortNo is 0, nCgiPort still equals
					// httpPortNo, so HTTPS is spoken on the HTTP port number.
					if (bHttps)
					{
						objProtHttp = new ProtocolHttp(iPAddr, nCgiPort, userName, password);
						//ホスト名につきIPアドレスをセット
						objProtHttp.HostAddressHttps = ConvertIp.ToString(iPAddr.GetAddressBytes());
					}
					else
					{
						objProtHttp = new ProtocolHttp(iPAddr, httpPortNo, userName, password);
					}

					//バージョンアップ時、送信タイムアウト長い時をチェック
					nRecCtrlNX200v40xVersionUpCommandSendTimeout = CalculateVersionUpSendTimeout(uploadFileName);
					objProtHttp.TimeoutSend = nRecCtrlNX200v40xVersionUpCommandSendTimeout;
					objProtHttp.TimeoutRecv = objProtHttp.TimeoutSend;

					//グループファイル情報設定
					string strPostName;
					string strFileName;
					// The device-side part name and file name depend only on the extension, not on
					// the local file's name. A .BIN file is posted as NX200SAVE_BIN/nx200save.bin,
					// and a .GRP file as RECGROUP_BIN/recgroup.bin.
					if (".BIN" == sExt.ToUpper())
					{
						strPostName = "NX200SAVE_BIN";
						strFileName = "nx200save.bin";
					}
					else
					{
						strPostName = "RECGROUP_BIN";
						strFileName = "recgroup.bin";
					}

					// The request carries a single unencrypted FILE part, which the multipart POST
					// fills from uploadFileName.
					List<HttpContent> lctHttpCont = new List<HttpContent>();
					lctHttpCont.Add(new HttpContent(ProtocolHttp.ContentType.FILE, strPostName, strFileName,
					  ProtocolHttp.EncryptType.NONE));

					ReadOnlyCollection<HttpContent> roctHeader = new ReadOnlyCollection<HttpContent>(lctHttpCont);

					objReturn = objProtHttp.HttpPostOld("/cgi-bin/fileupload.cgi", roctHeader, uploadFileName, StdProtocolCommon.ResponseTypes.ByteArray, false, ProtocolHttp.PostType.MULTIPART_FORMDATA, 0);

					// A failed status is logged with the file name, device IP and HTTP status
					// before the session is closed.
					if (!objProtHttp.IsSuccess(objReturn.StatusCode))
					{
						SharedInstance.AppLog.WriteOld(string.Format("Error : Upload {0:s}. ip:{1:s} HttpState:{2:d}",
						  Path.GetFileName(uploadFileName), ConvertIp.ToString(iPAddr.GetAddressBytes()), objReturn.StatusCode));
						// An HTTP failure throws with the upload class 6019 and the HTTP status as
						// the detail, after the device session from the login above is logged out.
						this.Logout(iPAddr, bHttps ? nCgiPort : httpPortNo, strUID, bHttps);
						throw new AdminConsoleException(DeviceCtrl.MakeDllRetCode(6019, objReturn.StatusCode));
					}

					//bin系の場合、再読み込みを行う
					if (IS_NSB == IsSetupBinFile(uploadFileName))
					{
						object[] sParam;
						// Index 2 of DeviceCtrl.UploadCam is read here as a bool, and also later
						// when deciding how a logout failure is reported.
						sParam = new object[] { strUID, DeviceCtrl.UploadCam[2] ? true : false }; //@param[2] true:nsb設定なので再起動しない
						// ReloadSetupFile takes the address as an integer. It reuses the same port
						// and transport as the successful login, so the UID stays valid.
						int iIpAddr = ConvertIp.ToInt(iPAddr);
						if (!(bHttps))
						{
							ret = this.ReloadSetupFile(iIpAddr, httpPortNo, userName, password, sParam, false);
						}
						else
						{
							ret = this.ReloadSetupFile(iIpAddr, nCgiPort, userName, password, sParam, bHttps);
						}
					}
					//ログアウト
					int nLogoutRet;
					// Logout runs even if the reload failed. Its result is kept separately, so a
					// reload error is not overwritten by the logout result.
					if (!(bHttps))
					{
						nLogoutRet = this.Logout(iPAddr, httpPortNo, strUID, false);
					}
					else
					{
						nLogoutRet = this.Logout(iPAddr, nCgiPort, strUID, bHttps);
					}

					// When no reload was needed, ret still holds the successful login result, so
					// this check passes.
					if (!DeviceCtrl.IsSuccess(ret))
					{
						SharedInstance.AppLog.WriteOld(string.Format("Err: Reload request for setup file. IP:{0:s} ret:={1:d}",
						  ConvertIp.ToString(iPAddr.GetAddressBytes()), ret));
						return ret;
					}

					// When UploadCam[2] is set, a failed logout returns the same 5000/5000 code as
					// full success, so it does not count as an error. Otherwise the logout failure
					// code is returned.
					if (DeviceCtrl.UploadCam[2])
					{
						if (!(DeviceCtrl.IsSuccess(nLogoutRet)))
						{
							return DeviceCtrl.MakeDllRetCode(5000, 5000);
						}
					}
					else
					{
						if (!(DeviceCtrl.IsSuccess(nLogoutRet)))
						{
							return nLogoutRet;
						}
					}

					//Wavelinkでは例外がスローされるが、NXでは最後まで行くのでOKを返す
					ret = DeviceCtrl.MakeDllRetCode(5000, 5000);
				} //上げるファイル拡張子
			} //CGIダウンロード

			return ret;
		}

		#endregion

		#region 独自

		/// <summary>
		/// 設定バイナリファイル取得
		/// </summary>
		/// <param name="ipAddr">機器IPアドレス</param>
		/// <param name="strWinSavePath">保存するフォルダ（例：Fileフォルダ指定）</param>
		/// <param name="winSaveFileName">取得想定ファイル名（例：Fileフォルダ指定）</param>
		/// <param name="bKeepOpenFtpPort">通信確保の有無</param>
		/// <returns>DLLのエラーコード</returns>
		protected Int32 DownloadSetupFile(System.Net.IPAddress ipAddr, string strWinSavePath,
			string[] winSaveFileName, bool bKeepOpenFtpPort, bool bHttps, bool bCGIDownload, int httpsPortNo)
		{
			// Same forwarding as the HTTPS entry point, but the caller decides whether the FTP
			// connection stays open, and the UID is again dropped.
			string strUID = null;
			return this.DownloadSetupFile(ipAddr, strWinSavePath, winSaveFileName, bKeepOpenFtpPort, ref strUID, bHttps, bCGIDownload, httpsPortNo);

		}

		/// <summary>
		/// 設定バイナリファイル取得(iPv6対応)
		/// </summary>
		/// <param name="ipAddr">機器IPアドレス</param>
		/// <param name="strWinSavePath">保存するフォルダ（例：Fileフォルダ指定）</param>
		/// <param name="winSaveFileName">取得想定ファイル名（例：Fileフォルダ指定）</param>
		/// <param name="bKeepOpenFtpPort">通信確保の有無</param>
		/// <param name="bHttps">https通信処理の実施／実施しない</param>
		/// <param name="strUID">ログインUID</param>
		/// <param name="bCGIDownload">CGIでのダウンロードを実施する／しない</param>
		/// <param name="httpsPortNo">https通信 ポート番号(指定時以外は「0」)</param>
		/// <returns>DLLのエラーコード</returns>
		protected Int32 DownloadSetupFile(System.Net.IPAddress ipAddr, string strWinSavePath,
			string[] winSaveFileName, bool bKeepOpenFtpPort,
			ref string strUID, bool bHttps, bool bCGIDownload, int httpsPortNo)
		{
			Int32 ret = 0;

			//CGIダウンロード
			if (!(bCGIDownload))
			{
				// Without CGI download, the six-parameter overload handles the transfer with the
				// same arguments.
				ret = this.DownloadSetupFile(ipAddr, strWinSavePath, winSaveFileName, bKeepOpenFtpPort, ref strUID, bHttps);
			}
			else
			{
				WebResult objResult = null;
				ProtocolHttp objHttp = null;
				string strDownLoadFile;
				string strSearchFile;
				FileCtrl objFileCtrl = null;
				Int32 nFileErr;
				// Holds the face file suffix chosen below.
				String strTmp = string.Empty;
				string strLoginUID = string.Empty;

				// The current port is saved so that m_nHttpPortNo can be restored if the HTTPS
				// login fails and HTTP is retried.
				int nPortHttp = m_nHttpPortNo;
				try
				{
					// All three argument failures throw the same code, and the catch block below
					// turns it into the return value.
					if (string.IsNullOrEmpty(strWinSavePath))
					{
						throw new AdminConsoleException(DeviceCtrl.MakeDllRetCode(5006, 5001));
					}
					if (!(Directory.Exists(strWinSavePath)))
					{
						throw new AdminConsoleException(DeviceCtrl.MakeDllRetCode(5006, 5001));
					}
					if (null == ipAddr)
					{
						throw new AdminConsoleException(DeviceCtrl.MakeDllRetCode(5006, 5001));
					}

					//IPアドレスバージョンチェック
					if (AddressFamily.InterNetwork == ipAddr.AddressFamily)
					{
						//v4
						if (0 != CheckParam.IpValid((int)ipAddr.Address, 0, 0, 1))
						{
							throw new AdminConsoleException(DeviceCtrl.MakeDllRetCode(5006, 5001));
						}
					}
					else if (AddressFamily.InterNetworkV6 != ipAddr.AddressFamily)
					{
						//IPアドレス異常検知
						throw new AdminConsoleException(DeviceCtrl.MakeDllRetCode(5006, -996));
					}

					m_IPAddress = ipAddr;
					// The finally block sends this UID to Logout. It is null from here until
					// DLogin fills it.
					strLoginUID = null;

					//ログイン
					if (0 != httpsPortNo)
					{
						bHttps = true;
						m_nHttpPortNo = httpsPortNo;
					}
					ret = DLogin(ipAddr, m_nHttpPortNo, m_strAdminUserName, m_strAdminPassword, ref strLoginUID, bHttps);
					if (!DeviceCtrl.IsSuccess(ret))
					{
						bHttps = false;
						m_nHttpPortNo = nPortHttp;
						ret = DLogin(ipAddr, nPortHttp, m_strAdminUserName, m_strAdminPassword, ref strLoginUID, false);
						if (!DeviceCtrl.IsSuccess(ret))
						{
							//ログインエラー
							throw new AdminConsoleException(ret);
						}
					}

					// The HTTP object comes from CreateHttpCtrl, and then its timeouts are taken
					// from the shared DeviceCtrl defaults.
					objHttp = this.CreateHttpCtrl();
					if (bHttps)
					{
						//httpsの場合、IPアドレスをホスト名に設定する
						objHttp.HostAddressHttps = ConvertIp.ToString(ipAddr.GetAddressBytes());
					}
					objHttp.TimeoutSend = DeviceCtrl.HttpSendTimeout;
					objHttp.TimeoutRecv = DeviceCtrl.HttpRecvTimeout;

					//face情報ダウンロード
					objFileCtrl = new FileCtrl();
					// The downloads run in a fixed order: face export, settings, then the optional
					// group file. Only the face request carries the UID in its query.
					objResult = objHttp.HttpGet(string.Format("/cgi-bin/facebinexport.cgi?UID={0:s}", strLoginUID), StdProtocolCommon.ResponseTypes.ByteArray);
					if (!objHttp.IsSuccess(objResult.StatusCode))
					{
						throw new AdminConsoleException(DeviceCtrl.MakeDllRetCode(6016, objResult.StatusCode));
					}
					//face設定保存
					strDownLoadFile = Path.GetFileNameWithoutExtension(winSaveFileName[0]);
					//保存先ファイル名の調整
					if ((null != objResult.ResponseByteArray) && (objResult.ContentType == "application/octet-stream"))
					{
						strTmp = string.Empty;
						//v2.80：nxfailover対応
						if (DeviceCtrl.DeviceCtrlFailOverState == 0)
						{
							strTmp = "_face.nsb";
						}
						else
						{
							strTmp = "_face.bin";
						}
						// A save failure is reported under the same 6016 class as HTTP failures,
						// with the file error detail in place of the status code.
						nFileErr = objFileCtrl.Save(objResult.ResponseByteArray, Path.Combine(strWinSavePath, strDownLoadFile + strTmp));
						if (!FileCtrl.IsSuccess(nFileErr))
						{
							throw new AdminConsoleException(DeviceCtrl.MakeDllRetCode(6016, FileCtrl.GetDllErrDetail(nFileErr)));
						}
					}

					//設定情報ダウンロード
					objFileCtrl = new FileCtrl();
					// The settings binary is requested without a UID parameter in the URL.
					objResult = objHttp.HttpGet("/cgi-bin/setbindl.cgi", StdProtocolCommon.ResponseTypes.ByteArray);
					if (!objHttp.IsSuccess(objResult.StatusCode))
					{
						throw new AdminConsoleException(DeviceCtrl.MakeDllRetCode(6016, objResult.StatusCode));
					}
					//設定情報保存
					strSearchFile = Path.GetFileName(winSaveFileName[0]);
					//保存先ファイル名の調整
					if ((null != objResult.ResponseByteArray) && (objResult.ContentType == "application/octet-stream"))
					{
						// It is saved under the file name part of winSaveFileName[0], in the
						// target folder.
						nFileErr = objFileCtrl.Save(objResult.ResponseByteArray, Path.Combine(strWinSavePath, strSearchFile));
						if (!FileCtrl.IsSuccess(nFileErr))
						{
							throw new AdminConsoleException(DeviceCtrl.MakeDllRetCode(6016, FileCtrl.GetDllErrDetail(nFileErr)));
						}
					}

					//グループファイルダウンロード
					if (!string.IsNullOrEmpty(winSaveFileName[1]))
					{
						objFileCtrl = new FileCtrl();
						objResult = objHttp.HttpGet("/cgi-bin/recgpdl.cgi", StdProtocolCommon.ResponseTypes.ByteArray);
						if (!objHttp.IsSuccess(objResult.StatusCode))
						{
							throw new AdminConsoleException(DeviceCtrl.MakeDllRetCode(6016, objResult.StatusCode));
						}
						//グループファイル保存
						strSearchFile = Path.GetFileName(winSaveFileName[1]);
						//保存先ファイル名の調整
						if ((null != objResult.ResponseByteArray) && (objResult.ContentType == "application/octet-stream"))
						{
							nFileErr = objFileCtrl.Save(objResult.ResponseByteArray, Path.Combine(strWinSavePath, strSearchFile));
							if (!FileCtrl.IsSuccess(nFileErr))
							{
								throw new AdminConsoleException(DeviceCtrl.MakeDllRetCode(6016, FileCtrl.GetDllErrDetail(nFileErr)));
							}
						}

					}
					// 正常終了
					//ログアウト
					this.Logout(m_IPAddress, m_nHttpPortNo, strLoginUID, bHttps);
					ret = DeviceCtrl.MakeDllRetCode(5000, 5000);

				}
				catch (AdminConsoleException objAdEx)
				{
					SharedInstance.AppLog.WriteOld(objAdEx.ToString());
					// Errors raised deliberately above keep their own code. Every other exception
					// collapses to 5006/5002.
					ret = objAdEx.ErrorCode;
				}
				catch (Exception objEx)
				{
					SharedInstance.AppLog.WriteOld(objEx.ToString());
					ret = DeviceCtrl.MakeDllRetCode(5006, 5002);
				}
				finally
				{
					//異常終了
					if (!DeviceCtrl.IsSuccess(ret))
					{
						// Any non-success result logs out again using whatever port and UID were
						// in place when the failure happened, even if the failure came before
						// login.
						this.Logout(m_IPAddress, m_nHttpPortNo, strLoginUID, bHttps);
					}
				}
			}
			return ret;
		}

		/// <summary>
		/// ログ情報作成
		/// </summary>
		protected override void CreateCGILogInformation()
		{
			//NSBログ対応機器の共通ログを定義する
			base.CreateLogInformation();

			//nx200独自仕様のログ情報の追加
			//認証エラーログ(cgidl→property)
			m_LogInfoList.Add(new LogInfoHttp(LogInfoHttp.CGITypes.Fixed,
												"/cgi-bin/cv.cgi?CMD=killallcv",
												StdProtocolCommon.ResponseTypes.ByteArray,
												"Response.txt",
												RetValErr.eErrClasses.ERROR_CAMCONTROL_CGILOG));
			//kmsg
			m_LogInfoList.Add(new LogInfoHttp(LogInfoHttp.CGITypes.Fixed,
												"/cgi-bin/cv.cgi?CMD=dmesg",
												StdProtocolCommon.ResponseTypes.ByteArray,
												"Response.txt",
												RetValErr.eErrClasses.ERROR_CAMCONTROL_CGILOG));
			//ps -
			m_LogInfoList.Add(new LogInfoHttp(LogInfoHttp.CGITypes.Fixed,
												"/cgi-bin/cv.cgi?CMD=ps_al",
												StdProtocolCommon.ResponseTypes.ByteArray,
												"Response.txt",
												RetValErr.eErrClasses.ERROR_CAMCONTROL_CGILOG));
			//HDDバーンインテスト障害ログ
			m_LogInfoList.Add(new LogInfoHttp(LogInfoHttp.CGITypes.Fixed,
												"/cgi-bin/cv.cgi?CMD=dump",
												StdProtocolCommon.ResponseTypes.ByteArray,
												"Response.txt",
												RetValErr.eErrClasses.ERROR_CAMCONTROL_CGILOG));
			//mntPatchEtc_files
			m_LogInfoList.Add(new LogInfoHttp(LogInfoHttp.CGITypes.Fixed,
												"/cgi-bin/filesdl.cgi?PATH=mntPatchEtc_files",
												StdProtocolCommon.ResponseTypes.ByteArray,
												"mntPatchEtc_files.bin",
												RetValErr.eErrClasses.ERROR_CAMCONTROL_CGILOG));
			//mntPatchEtc_files/Maincore
			m_LogInfoList.Add(new LogInfoHttp(LogInfoHttp.CGITypes.Fixed,
												"/cgi-bin/filesdl.cgi?PATH=mntPatchEtc_filesMaincore",
												StdProtocolCommon.ResponseTypes.ByteArray,
												"mntPatchEtc_filesMaincore.bin",
												RetValErr.eErrClasses.ERROR_CAMCONTROL_CGILOG));
			//mntPatchEtc_files/shmto
			m_LogInfoList.Add(new LogInfoHttp(LogInfoHttp.CGITypes.Fixed,
												"/cgi-bin/filesdl.cgi?PATH=mntPatchEtc_filesShmto",
												StdProtocolCommon.ResponseTypes.ByteArray,
												"mntPatchEtc_filesShmto.bin",
												RetValErr.eErrClasses.ERROR_CAMCONTROL_CGILOG));
			//mntPatchEtc_files/shmtoLog
			m_LogInfoList.Add(new LogInfoHttp(LogInfoHttp.CGITypes.Fixed,
												"/cgi-bin/filesdl.cgi?PATH=mntPatchEtc_filesShmtoLog",
												StdProtocolCommon.ResponseTypes.ByteArray,
												"mntPatchEtc_filesShmtoLog.bin",
												RetValErr.eErrClasses.ERROR_CAMCONTROL_CGILOG));
			//mntSetup
			m_LogInfoList.Add(new LogInfoHttp(LogInfoHttp.CGITypes.Fixed,
												"/cgi-bin/filesdl.cgi?PATH=mntSetup",
												StdProtocolCommon.ResponseTypes.ByteArray,
												"mntSetup.bin",
												RetValErr.eErrClasses.ERROR_CAMCONTROL_CGILOG));
			//var-log
			m_LogInfoList.Add(new LogInfoHttp(LogInfoHttp.CGITypes.Fixed,
												"/cgi-bin/filesdl.cgi?PATH=varLog",
												StdProtocolCommon.ResponseTypes.ByteArray,
												"varLog.bin",
												RetValErr.eErrClasses.ERROR_CAMCONTROL_CGILOG));
			//tmpDecdata
			m_LogInfoList.Add(new LogInfoHttp(LogInfoHttp.CGITypes.Fixed,
												"/cgi-bin/filesdl.cgi?PATH=tmpDecdata",
												StdProtocolCommon.ResponseTypes.ByteArray,
												"tmpDecdata.bin",
												RetValErr.eErrClasses.ERROR_CAMCONTROL_CGILOG));
			//tmp
			m_LogInfoList.Add(new LogInfoHttp(LogInfoHttp.CGITypes.Fixed,
												"/cgi-bin/filesdl.cgi?PATH=tmp",
												StdProtocolCommon.ResponseTypes.ByteArray,
												"tmp.bin",
												RetValErr.eErrClasses.ERROR_CAMCONTROL_CGILOG));
			//tmpResults
			m_LogInfoList.Add(new LogInfoHttp(LogInfoHttp.CGITypes.Fixed,
												"/cgi-bin/filesdl.cgi?PATH=tmpResults",
												StdProtocolCommon.ResponseTypes.ByteArray,
												"tmpResults.bin",
												RetValErr.eErrClasses.ERROR_CAMCONTROL_CGILOG));
			//顔検知音声ログ
			//2015/11 v1.60
			m_LogInfoList.Add(new LogInfoHttp(LogInfoHttp.CGITypes.Fixed,
												"/cgi-bin/facealarmlogdl.cgi",
												StdProtocolCommon.ResponseTypes.ByteArray,
												"facealarmlog.csv",
												RetValErr.eErrClasses.ERROR_DET_CGI_FACEALARMLOG_DL));
			//2016/01 v1.61
			//録画画像統計情報
			DateTime objNoe;
			// The statistics time window starts at the moment this list is built, not when the
			// download runs. It is formatted as yyMMddHHmmss, and the end is exactly 10 seconds
			// later.
			string strStarttime;
			string strEndtime;
			objNoe = DateTime.Now;
			strStarttime = objNoe.ToString("yyMMddHHmmss");
			var after10Sec = objNoe.AddSeconds(10.0);
			strEndtime = after10Sec.ToString("yyMMddHHmmss");

			// The URL keeps a literal "{0:s}" after "UID=", because string.Concat substitutes
			// nothing. The saved file name starts with the start timestamp, so collections made at
			// different times produce different names.
			m_LogInfoList.Add(new LogInfoHttp(LogInfoHttp.CGITypes.Fixed,
												string.Concat("/cgi-bin/statistics_csvdl.cgi?UID={0:s}&BASECH=0&STARTTIME=", strStarttime, "&ENDTIME=", strEndtime),
												StdProtocolCommon.ResponseTypes.ByteArray,
												strStarttime + "_statistics.csv",
												RetValErr.eErrClasses.ERROR_CAMCONTROL_STATISTICS_DOWNLOAD));

			//v2.80：録画特例対応
			//v2.80：面検知音声情報
			m_LogInfoList.Add(new LogInfoHttp(LogInfoHttp.CGITypes.Fixed,
												"/cgi-bin/as_getinfo.cgi?FILE=2",
												StdProtocolCommon.ResponseTypes.ByteArray,
												"as_getinfo.html",
												RetValErr.eErrClasses.ERROR_CAMCONTROL_ASGETINFO_DOWNLOAD));
			//v2.80：録画情報
			m_LogInfoList.Add(new LogInfoHttp(LogInfoHttp.CGITypes.Fixed,
												"/cgi-bin/recordedtime.cgi",
												StdProtocolCommon.ResponseTypes.ByteArray,
												"recordedtime.html",
												RetValErr.eErrClasses.ERROR_CAMCONTROL_RECORDEDTIME_DOWNLOAD));
			//v2.80：FirmWareVersionInfo
			string strHtmlName;
			string strDumy;
			// A random six-character value goes into the TEMP parameter, so the version page URL
			// differs each time the list is built. Like the statistics URL, it keeps the literal
			// "{0:s}" UID placeholder.
			strDumy = StdProtocolCommon.CreateRandString(6);
			strHtmlName = string.Concat("/cgi-bin/hdrctl.cgi?UID={0:s}&HTML=version.html&TEMP=", strDumy);
			m_LogInfoList.Add(new LogInfoHttp(LogInfoHttp.CGITypes.Fixed,
												strHtmlName,
												StdProtocolCommon.ResponseTypes.ByteArray,
												"version.html",
												RetValErr.eErrClasses.ERROR_CAMCONTROL_VERSIONHTML_DOWNLOAD));
		}

		#endregion

		#endregion
	}
}

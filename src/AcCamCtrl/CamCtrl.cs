/*
 * Installs and updates add-on applications on a camera by uploading package files over HTTP
 * multipart posts, and routes setup-file and scene-file downloads to overridable hooks. Each
 * install or update call first takes the ExecutiveParallel lock. It then builds a ProtocolHttp,
 * stores it in the shared HttpCtrl field, posts the package, and turns the HTTP result into a
 * combined code from MakeDllRetCode. The lock is released before a fixed ten-second wait for the
 * camera to restart itself, and a finally block releases it if it is still held. The download
 * methods save the admin credentials and ports in instance fields, then call DownloadSetupFile or
 * DownloadSceneFile, which by default return a not-supported code.
 */
using System;
using System.Web;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.IO;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Lorvolin.Bus.AdminConsole.AcCommon;
using Lorvolin.Bus.AdminConsole.AcProtocol;
using Lorvolin.Bus.AdminConsole.AcRecCamCtrl;
using static Lorvolin.Bus.AdminConsole.AcRecCamCtrl.DeviceCtrl;


namespace Lorvolin.Bus.AdminConsole.AcCamCtrl
{
    public partial class CamCtrl : DeviceCtrl
    {
		/// <summary>
		/// Uploads an add-on package and asks the camera to install it for one channel, always
		/// reporting the outcome as a return code. Success gives the NormalCode pair. A 409
		/// response whose faultCode is 37 gives AddonSamePackage. Other HTTP failures give
		/// InstallApplicationS2Erro with the HTTP status. Exceptions that are not
		/// AdminConsoleException give InstallApplicationS2Erro with 28002.
		/// </summary>
		public virtual int InstallKmsApplicationS2
			( System.Net.IPAddress iPAddr
			, int nHttpPortNo
			, string strUserName
			, string strPassword
			, string strExtentionFile
			, [MarshalAs(UnmanagedType.U1)] bool bHttps
			, int nChNum
			)
		{
			int   nRes;

			AdminConsoleException objAcEx    = null;
			List<HttpContent>     listParams = null;
			string  strHttpBody    = null;
			string  strCh          = null;
			
			ProtocolHttp  p  = null;
			// Computed before the try so the catch blocks can log the address; a null iPAddr
			// therefore throws NullReferenceException to the caller instead of becoming a return
			// code.
			string strIp = ConvertIp.ToString( iPAddr.GetAddressBytes() );
			
			try
			{
				
				// The lock is taken before any network work; the finally block checks
				// m_LockExecutiveParallel to decide whether it still has to release it.
				Lock(LockKids.ExecutiveParallel, true);
				
				DateTime dtStart = DateTime.Now;
				p = new ProtocolHttp(iPAddr, nHttpPortNo, strUserName, strPassword);
				// HttpCtrl is an instance field, so other members reading it afterwards see this
				// connection and its UriText and LastOsError.
				HttpCtrl = p;
				// For HTTPS only the host address is set on HostAddressHttps; the port passed to
				// the constructor is still nHttpPortNo.
				if( bHttps==true ) p.HostAddressHttps= ConvertIp.ToString( iPAddr.GetAddressBytes() );
				
				int nHttpStatus  = -1;
				strHttpBody      = string.Empty;
				int timeout = CalculateVersionUpSendTimeout(strExtentionFile);
				p.TimeoutSend = timeout;
				p.TimeoutRecv = p.TimeoutSend;
				
				listParams = new List<HttpContent>();

				System.Diagnostics.Debug.WriteLine( String.Format("IP:{0} Now Sending... new Application file! Send timeout:{1}", strIp , timeout ) );

				// Form fields are sent in this order: methodName, applicationPackage, channel.
				// applicationPackage carries only the file name without its directory, while the
				// file bytes are read from the full strExtentionFile path by the post call.
				listParams.Add(new HttpContent(bContentType : ProtocolHttp.ContentType.STRING,bKey : "methodName", body : "installApplication", bEncryption : ProtocolHttp.EncryptType.NONE));
       			listParams.Add(new HttpContent(bContentType : ProtocolHttp.ContentType.FILE, bKey : "applicationPackage", body : Path.GetFileName(strExtentionFile), bEncryption : ProtocolHttp.EncryptType.NONE));
				//アプリケーションの追加パラメータ(channel = n)の追加
				int nChannel = nChNum;
				// The channel goes out as decimal text; nChNum 2 becomes the field channel=2.
				listParams.Add(new HttpContent(bContentType : ProtocolHttp.ContentType.STRING,bKey : "channel", body : nChannel.ToString(), bEncryption : ProtocolHttp.EncryptType.NONE));
					

				strIp = ConvertIp.ToString( iPAddr.GetAddressBytes() );
				SharedInstance.AppLog.WriteOldDebug( String.Format("IP:{0} before /cgi-bin/adam.cgi?methodName=installApplication&applicationPackage=" ,strIp ));
				// The return value is the code tested below, while nHttpStatus and strHttpBody are
				// filled through ref for logging and for parsing the fault code.
				int nHttpRetCode = p.HttpPostFileDirect("/cgi-bin/adam_install.cgi" , new ReadOnlyCollection<HttpContent>(listParams), strExtentionFile , ref nHttpStatus,  ref strHttpBody,false, ProtocolHttp.PostType.MULTIPART_FORMDATA);

				// A return code of 500 is left out of the failure branch, so a 500 response
				// continues as a success, including the reboot wait.
				if( !p.IsSuccess(nHttpRetCode) && nHttpRetCode != 500 )
				{
					SharedInstance.AppLog.WriteOld(string.Format(null, "CGI Err: Uri:{0:s} cgi:{1:s} httpState:{2:d} httpRes:{3:s} .NetErrText{4:s}"
					                                             , p.UriText, "adam_install", nHttpStatus, strHttpBody, p.LastOsError ));
					
					/*
					 * Httpが409場合、カメラは検証通りましたが、同じパッケージバージョンがすでにカメラに存在するので、カメラがインストールすることを拒絶する。
					 * （カメラ装着アドオンのバージョンを上げる必要がある）
					 */
					if( nHttpRetCode == (int)DeviceCtrl.HttpState.HttpConflict ){
						// The fault code is first looked for as a quoted string value; if nothing
						// is found, the bare key is tried so that an unquoted numeric value is
						// also picked up.
						strCh = DeviceCtrl.get_Item( strHttpBody , "\"faultCode\":\"" );
						if( String.IsNullOrEmpty(strCh) ) strCh = DeviceCtrl.get_Item( strHttpBody , "\"faultCode\":" );
						
						// Only the exact text 37 maps to AddonSamePackage; any other 409 fault
						// code falls through to the generic error below.
						if( !String.IsNullOrEmpty(strCh) && strCh == "37" ){
							throw new AdminConsoleException(MakeDllRetCode( (Int32)BusProtocolErro.InstallApplicationS2Erro, (Int32)BusProtocolErro.AddonSamePackage ));
						}
					}
					
					// The HTTP status, not the return code, becomes the detail part of the error
					// code.
					throw new AdminConsoleException(MakeDllRetCode( (Int32)BusProtocolErro.InstallApplicationS2Erro, nHttpStatus ));
				}
				SharedInstance.AppLog.WriteOldDebug( String.Format("IP:{0} after /cgi-bin/adam.cgi?methodName=installApplication&applicationPackage=" ,strIp ));
				
				DateTime dtEnd = DateTime.Now;
				TimeSpan dtCost = dtEnd - dtStart ;
				System.Diagnostics.Debug.WriteLine( String.Format("{0} IP:{1} アプリケーションファイル送信所要時間:{2}", DateTime.Now.ToString() ,strIp, dtCost.ToString() ) +
				                                   "   Now waiting for reboot..." );
				
				// The lock is released before the sleep so other parallel operations are not held
				// up during the reboot wait.
				Lock(LockKids.ExecutiveParallel, false);
				DateTime dtStartBootwait = DateTime.Now;
				// The wait is a fixed 10 seconds with no polling, so the method returns success
				// without confirming that the camera came back.
				System.Threading.Thread.Sleep(10000);
				TimeSpan dtCostBorr = DateTime.Now - dtStartBootwait ;
				System.Diagnostics.Debug.WriteLine( String.Format("{0} IP:{1} アプリケーション追加に伴う、カメラの自発的再起動待ち所要時間:{2}", DateTime.Now.ToString() ,strIp, dtCostBorr.ToString() ));

				// Both halves of the combined code are NormalCode on success.
				nRes = MakeDllRetCode( (Int32)DeviceCtrl.NormalCode, (Int32)DeviceCtrl.NormalCode );
			}
			catch (AdminConsoleException exc)
			{
				objAcEx = exc;
				// Errors thrown inside the try, including the HTTP failures above, are returned
				// with the code they were built with.
				nRes    = objAcEx.ErrorCode;
				System.Diagnostics.Debug.WriteLine( String.Format("IP:{0} UpdateKmsApplicationError:{1}", strIp , objAcEx.ToString()) );
				SharedInstance.AppLog.WriteOld(objAcEx.ToString());
			}
			catch (Exception exc)
			{
				// Any other exception, such as a file or network failure, maps to
				// InstallApplicationS2Erro with the fixed detail 28002.
				nRes    = MakeDllRetCode( (Int32)BusProtocolErro.InstallApplicationS2Erro, 28002 );
				System.Diagnostics.Debug.WriteLine( String.Format("IP:{0} UpdateKmsApplicationError:{1}", strIp , exc.ToString()) );
				SharedInstance.AppLog.WriteOld(exc.ToString());
			}
			finally
			{
				if( m_LockExecutiveParallel == true ) Lock(LockKids.ExecutiveParallel, false);
			}
			return nRes;
		}

		/// <summary>
		/// Same install flow without the channel field. It uses the shorter HttpPostFileDirect
		/// overload, so the post type is not chosen here, and failures are logged with the cgi
		/// label "upload". The return codes match the channel overload.
		/// </summary>
		public virtual int InstallKmsApplicationS2
			( System.Net.IPAddress iPAddr
			, int nHttpPortNo
			, string strUserName
			, string strPassword
			, string strExtentionFile
			, [MarshalAs(UnmanagedType.U1)] bool bHttps
			)
		{
			int nRes;

			AdminConsoleException objAcEx    = null;
			List<HttpContent>     listParams = null;
			string  strHttpBody    = null;
			string  strCh          = null;
			
			ProtocolHttp  p  = null;
			string strIp = ConvertIp.ToString( iPAddr.GetAddressBytes() );
			
			try
			{
				
				Lock(LockKids.ExecutiveParallel, true);
				
				DateTime dtStart = DateTime.Now;
				p = new ProtocolHttp(iPAddr, nHttpPortNo, strUserName, strPassword);
				HttpCtrl = p;
				if( bHttps==true ) p.HostAddressHttps= ConvertIp.ToString( iPAddr.GetAddressBytes() );
				
				int nHttpStatus  = -1;
				strHttpBody      = string.Empty;
				int timeout = CalculateVersionUpSendTimeout(strExtentionFile);
				p.TimeoutSend = timeout;
				p.TimeoutRecv = p.TimeoutSend;
				
				listParams = new List<HttpContent>();

				System.Diagnostics.Debug.WriteLine( String.Format("IP:{0} Now Sending... new Application file! Send timeout:{1}", strIp , timeout ) );

				listParams.Add(new HttpContent(bContentType : ProtocolHttp.ContentType.STRING,bKey : "methodName", body : "installApplication", bEncryption : ProtocolHttp.EncryptType.NONE));
       			// Only two form fields are sent here: methodName and the package file name.
       			listParams.Add(new HttpContent(bContentType : ProtocolHttp.ContentType.FILE, bKey : "applicationPackage", body : Path.GetFileName(strExtentionFile), bEncryption : ProtocolHttp.EncryptType.NONE));
					

				strIp = ConvertIp.ToString( iPAddr.GetAddressBytes() );
				SharedInstance.AppLog.WriteOldDebug( String.Format("IP:{0} before /cgi-bin/adam.cgi?methodName=installApplication&applicationPackage=" ,strIp ));
				// Unlike the channel overload, no post type argument is given, so the default of
				// this HttpPostFileDirect overload applies.
				int nHttpRetCode = p.HttpPostFileDirect("/cgi-bin/adam_install.cgi" , new ReadOnlyCollection<HttpContent>(listParams), strExtentionFile , ref nHttpStatus,  ref strHttpBody);

				// A return code of 500 is treated as success here as well.
				if( !p.IsSuccess(nHttpRetCode) && nHttpRetCode != 500 )
				{
					SharedInstance.AppLog.WriteOld(string.Format(null, "CGI Err: Uri:{0:s} cgi:{1:s} httpState:{2:d} httpRes:{3:s} .NetErrText{4:s}"
					                                             , p.UriText, "upload", nHttpStatus, strHttpBody, p.LastOsError ));
					
					/*
					 * Httpが409場合、カメラは検証通りましたが、同じパッケージバージョンがすでにカメラに存在するので、カメラがインストールすることを拒絶する。
					 * （カメラ装着アドオンのバージョンを上げる必要がある）
					 */
					if( nHttpRetCode == (int)DeviceCtrl.HttpState.HttpConflict ){
						strCh = DeviceCtrl.get_Item( strHttpBody , "\"faultCode\":\"" );
						if( String.IsNullOrEmpty(strCh) ) strCh = DeviceCtrl.get_Item( strHttpBody , "\"faultCode\":" );
						
						if( !String.IsNullOrEmpty(strCh) && strCh == "37" ){
							throw new AdminConsoleException(MakeDllRetCode( (Int32)BusProtocolErro.InstallApplicationS2Erro, (Int32)BusProtocolErro.AddonSamePackage ));
						}
					}
					
					throw new AdminConsoleException(MakeDllRetCode( (Int32)BusProtocolErro.InstallApplicationS2Erro, nHttpStatus ));
				}
				SharedInstance.AppLog.WriteOldDebug( String.Format("IP:{0} after /cgi-bin/adam.cgi?methodName=installApplication&applicationPackage=" ,strIp ));
				
				DateTime dtEnd = DateTime.Now;
				TimeSpan dtCost = dtEnd - dtStart ;
				System.Diagnostics.Debug.WriteLine( String.Format("{0} IP:{1} アプリケーションファイル送信所要時間:{2}", DateTime.Now.ToString() ,strIp, dtCost.ToString() ) +
				                                   "   Now waiting for reboot..." );
				
				// The lock is released before the fixed 10-second reboot wait, so the finally
				// block does not release it a second time.
				Lock(LockKids.ExecutiveParallel, false);
				DateTime dtStartBootwait = DateTime.Now;
				System.Threading.Thread.Sleep(10000);
				TimeSpan dtCostBorr = DateTime.Now - dtStartBootwait ;
				System.Diagnostics.Debug.WriteLine( String.Format("{0} IP:{1} アプリケーション追加に伴う、カメラの自発的再起動待ち所要時間:{2}", DateTime.Now.ToString() ,strIp, dtCostBorr.ToString() ));

				nRes = MakeDllRetCode( (Int32)DeviceCtrl.NormalCode, (Int32)DeviceCtrl.NormalCode );
			}
			catch (AdminConsoleException exc)
			{
				objAcEx = exc;
				nRes = objAcEx.ErrorCode;
				System.Diagnostics.Debug.WriteLine( String.Format("IP:{0} UpdateKmsApplicationError:{1}", strIp , objAcEx.ToString()) );
				SharedInstance.AppLog.WriteOld(objAcEx.ToString());
			}
			catch (Exception exc)
			{
				// Non-AdminConsoleException failures use the same InstallApplicationS2Erro and
				// 28002 pair as the install methods.
				nRes = MakeDllRetCode( (Int32)BusProtocolErro.InstallApplicationS2Erro, 28002 );
				System.Diagnostics.Debug.WriteLine( String.Format("IP:{0} UpdateKmsApplicationError:{1}", strIp , exc.ToString()) );
				SharedInstance.AppLog.WriteOld(exc.ToString());
			}
			finally
			{
				if( m_LockExecutiveParallel == true ) Lock(LockKids.ExecutiveParallel, false);
			}
			return nRes;
		}

		/// <summary>
		/// Uploads a package to /cgi-bin/addon_update to update an add-on that is already
		/// installed, identified by strInstallID. Unlike install, no methodName field is sent and
		/// 409 responses get no special fault-code handling. Success returns the
		/// BusProtocolErro.Success pair instead of NormalCode.
		/// </summary>
		public virtual int UpdateKmsApplicationS2
			( System.Net.IPAddress iPAddr
			, int nHttpPortNo	// プロトコルで有効となっているHTTPポート番号
			, string strUserName
			, string strPassword
			, string strExtentionFile	// アドオンファイル名（フルパス名）
			, [MarshalAs(UnmanagedType.U1)] bool bHttps
			, string strInstallID
			)
		{
			int nHttpRetCode;
			
			AdminConsoleException	objAcEx		= null;
			List<HttpContent>		listParams	= null;
			string  strHttpBody    = null;
			
			ProtocolHttp  p  = null;
			string strIp = ConvertIp.ToString( iPAddr.GetAddressBytes() );
			
			try
			{
				Lock(LockKids.ExecutiveParallel, true);
				
				DateTime dtStart = DateTime.Now;
				p = new ProtocolHttp(iPAddr, nHttpPortNo, strUserName, strPassword);
				HttpCtrl = p;
				if( bHttps==true ) p.HostAddressHttps= ConvertIp.ToString( iPAddr.GetAddressBytes() );
				
				int nHttpStatus  = -1;
				strHttpBody      = string.Empty;
				int timeout = CalculateVersionUpSendTimeout(strExtentionFile);
				p.TimeoutSend = timeout;
				p.TimeoutRecv = p.TimeoutSend;
				listParams = new List<HttpContent>();

				System.Diagnostics.Debug.WriteLine( String.Format("IP:{0} Now Sending... new Application file! Send timeout:{1}", strIp , timeout ) );
       			// The package field comes first and the InstallID text field second; a null
       			// strInstallID is passed to HttpContent as it is.
       			listParams.Add(new HttpContent(bContentType : ProtocolHttp.ContentType.FILE, bKey : "applicationPackage", body : Path.GetFileName(strExtentionFile), bEncryption : ProtocolHttp.EncryptType.NONE));
				listParams.Add(new HttpContent	(bContentType	: ProtocolHttp.ContentType.STRING
				                                ,bKey			: "InstallID"
				                                ,body			: strInstallID
				                                ,bEncryption	: ProtocolHttp.EncryptType.NONE));			

				strIp = ConvertIp.ToString( iPAddr.GetAddressBytes() );
				// The install ID is passed as a format argument, so braces in it are logged as given.
				SharedInstance.AppLog.WriteOldDebug(String.Format("IP:{0} after /cgi-bin/addon_update?InstallID={1}" ,strIp, strInstallID ));
				nHttpRetCode = p.HttpPostFileDirect("/cgi-bin/addon_update" , new ReadOnlyCollection<HttpContent>(listParams), strExtentionFile , 
				                                        ref nHttpStatus,  ref strHttpBody, false, ProtocolHttp.PostType.MULTIPART_FORMDATA);

				// As with install, 500 skips the failure branch, and every other failing code uses
				// the HTTP status as the error detail.
				if( !p.IsSuccess(nHttpRetCode) && nHttpRetCode != 500 )
				{
					SharedInstance.AppLog.WriteOld(string.Format(null, "CGI Err: Uri:{0:s} cgi:{1:s} httpState:{2:d} httpRes:{3:s} .NetErrText{4:s}"
					                                             , HttpCtrl.UriText, "upload", nHttpStatus, strHttpBody, HttpCtrl.LastOsError ));

					throw new AdminConsoleException(MakeDllRetCode( (Int32)BusProtocolErro.InstallApplicationS2Erro, nHttpStatus ));
				}
				
				DateTime dtEnd = DateTime.Now;
				TimeSpan dtCost = dtEnd - dtStart ;
				System.Diagnostics.Debug.WriteLine( String.Format("{0} IP:{1} アプリケーションファイル送信所要時間:{2}", DateTime.Now.ToString() ,strIp, dtCost.ToString() ) +
				                                   "   Now waiting for reboot..." );

				// The lock is released before the fixed 10-second wait for the camera to restart.
				Lock(LockKids.ExecutiveParallel, false);
				DateTime dtStartBootwait = DateTime.Now;
				System.Threading.Thread.Sleep(10000);
				TimeSpan dtCostBorr = DateTime.Now - dtStartBootwait ;
				System.Diagnostics.Debug.WriteLine( String.Format("{0} IP:{1} アプリケーション更新に伴う、カメラの自発的再起動待ち所要時間:{2}", DateTime.Now.ToString() ,strIp, dtCostBorr.ToString() ));

				// nHttpRetCode is reused to hold the method's return code rather than the HTTP
				// result.
				nHttpRetCode = MakeDllRetCode( (Int32)BusProtocolErro.Success,(Int32)BusProtocolErro.Success );
			}
			catch (AdminConsoleException exc)
			{
				objAcEx = exc;
				nHttpRetCode = objAcEx.ErrorCode;
					System.Diagnostics.Debug.WriteLine( String.Format("IP:{0} UpdateKmsApplicationError:{1}", strIp , objAcEx.ToString()) );
					SharedInstance.AppLog.WriteOld(objAcEx.ToString());
			}
			catch (Exception exc)
			{
				nHttpRetCode = MakeDllRetCode( (Int32)BusProtocolErro.InstallApplicationS2Erro, 28002 );
					System.Diagnostics.Debug.WriteLine( String.Format("IP:{0} UpdateKmsApplicationError:{1}", strIp , exc.ToString()) );
					SharedInstance.AppLog.WriteOld(exc.ToString());
			}
			finally
			{
				if( m_LockExecutiveParallel == true ) Lock(LockKids.ExecutiveParallel, false);
			}
			return nHttpRetCode;
		}

		/// <summary>
		/// Saves the admin credentials and ports in instance fields for later calls, builds a file
		/// name from the device info, and calls DownloadSetupFile. A failure code from that call is
		/// returned unchanged; other exceptions give SetupFileDownloadError with
		/// OtherExceptionError.
		/// </summary>
		public override int DownloadProperty(     System.Net.IPAddress iPAddr
										, int httpPortNo
										, int ftpPortNo
										, string userName
										, string password
										, string rootSavePath
										, string modelName
										, ref string fileName
										, ref DeviceCtrl.StGetInfo getInfo
										, [MarshalAs(UnmanagedType.U1)] bool bHttps
				                            ,Int32      httpsPortNo
										)
		{
			int nRetCode;
			try
			{
				// ADMIN USER
				m_strAdminUserName = userName;
				m_strAdminPassword = password;
				m_nFtpPortNo       = ftpPortNo;
				m_nHttpPortNo      = httpPortNo;
				
				// The name is built as name_ip_vversion; for getInfo.name "CAM" and getInfo.ver
				// "2" it becomes CAM_<address text>_v2.
				string fn = String.Format(null, "{0:s}_{1:s}_v{2:s}", getInfo.name, ConvertIp.ToString(iPAddr.GetAddressBytes()), getInfo.ver);
				
				// The DownloadSetupFile in this class always returns NotSupportCameraCgi, so this
				// call can only succeed when a subclass overrides it.
				nRetCode = DownloadSetupFile(iPAddr, rootSavePath, fn, bHttps);
				
				if( !IsSuccess(nRetCode) )
				{
					// Wrapping the code in an exception sends it to the first catch, which returns
					// it unchanged.
					throw new AdminConsoleException( nRetCode );
				}
				nRetCode = MakeDllRetCode((Int32)BusProtocolErro.Success, (Int32)BusProtocolErro.Success);
			}
			catch (AdminConsoleException e1)
			{
				System.Diagnostics.Debug.WriteLine(e1.ToString());
				nRetCode = e1.ErrorCode;
			}
			catch (Exception e2)
			{
				System.Diagnostics.Debug.WriteLine(e2.ToString());
				nRetCode = MakeDllRetCode((Int32)BusProtocolErro.SetupFileDownloadError, (Int32)BusProtocolErro.OtherExceptionError);
			}
			return nRetCode;
		}


		/// <summary>
		/// Default hook for downloading setup files; it returns SetupFileDownloadError with
		/// NotSupportCameraCgi without contacting the device.
		/// </summary>
		public virtual int DownloadSetupFile(System.Net.IPAddress ipAddr, 
									       string strWinSavePath, //ルートPATH
										   string strWinSaveFileName, 
									       [MarshalAs(UnmanagedType.U1)] bool bHttps
										   )
		{
			return MakeDllRetCode( (Int32)BusProtocolErro.SetupFileDownloadError, (Int32)BusProtocolErro.NotSupportCameraCgi );
		}

		/// <summary>
		/// Saves the admin credentials and ports in instance fields, works out a model name, and
		/// passes it to DownloadSceneFile. Error codes are handled the same way as in
		/// DownloadProperty.
		/// </summary>
		public override int DownloadSceneProperty(     System.Net.IPAddress iPAddr
										, int httpPortNo
										, int ftpPortNo
										, string userName
										, string password
										, string rootSavePath
										, string modelName
										, ref string fileName
										, ref DeviceCtrl.StGetInfo getInfo
										, [MarshalAs(UnmanagedType.U1)] bool bHttps
				                        	,Int32      httpsPortNo
										)
		{
			int nRetCode;
			string useModelName = null;
			
			try
			{
				// ADMIN USER
				m_strAdminUserName = userName;
				m_strAdminPassword = password;
				m_nFtpPortNo       = ftpPortNo;
				m_nHttpPortNo      = httpPortNo;
				
				int modelNo = -1;
				useModelName = modelName;
					// When ChangeModelNoName maps getInfo.altname and returns true, its model name
					// is lower-cased with the current culture; otherwise the caller's modelName is
					// used unchanged.
					if( DeviceInfoBasic.ChangeModelNoName(SystemAdmin.eSaDeviceKinds.Camera, rootSavePath, getInfo.altname, ref modelNo, ref useModelName) == true ){
						useModelName = useModelName.ToLower(System.Globalization.CultureInfo.CurrentCulture);
					}
				// The model name is passed as the save file name parameter, so scene files are
				// named after the model.
				nRetCode = DownloadSceneFile(iPAddr, rootSavePath, useModelName, bHttps);
				
				if( !IsSuccess(nRetCode) )
				{
					throw new AdminConsoleException( nRetCode );
				}
				nRetCode = MakeDllRetCode((Int32)BusProtocolErro.Success, (Int32)BusProtocolErro.Success);
			}
			catch (AdminConsoleException e1)
			{
				System.Diagnostics.Debug.WriteLine(e1.ToString());
				nRetCode = e1.ErrorCode;
			}
			catch (Exception e2)
			{
				System.Diagnostics.Debug.WriteLine(e2.ToString());
				nRetCode = MakeDllRetCode((Int32)BusProtocolErro.SetupFileDownloadError, (Int32)BusProtocolErro.OtherExceptionError);
			}
			return nRetCode;
		}

		/// <summary>
		/// Default hook for downloading scene files; like DownloadSetupFile, it always returns
		/// SetupFileDownloadError with NotSupportCameraCgi.
		/// </summary>
		public virtual int DownloadSceneFile(System.Net.IPAddress ipAddr, 
									       string strWinSavePath, //ルートPATH
										   string strWinSaveFileName, 
									       [MarshalAs(UnmanagedType.U1)] bool bHttps
										   )
		{
			return MakeDllRetCode( (Int32)BusProtocolErro.SetupFileDownloadError, (Int32)BusProtocolErro.NotSupportCameraCgi );
		}
    }
}

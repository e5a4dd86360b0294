/*
 * Uploads saved settings to a camera. UploadProperty finds a .pcs initialization file, either
 * given directly or located inside a folder, and checks its header. It splits the file into
 * system.conf bytes, setting text and camera event tables, then sends them to the camera through
 * HTTP(S) requests and FTP in a fixed order. UploadPropertyLanguage checks a .dat language file
 * against the camera's model class and firmware version, then sends it over FTP, opening FTP on
 * the camera only for that upload. Both methods store the credentials and ports on the instance
 * first, raise every failure as an AdminConsoleException carrying a DLL return code, and return
 * that code instead of throwing.
 */
#define DEBUG

using Lorvolin.Bus.AdminConsole.AcCommon;
using static Lorvolin.Bus.AdminConsole.AcCommon.SystemAdmin;
using Lorvolin.Bus.AdminConsole.AcProtocol;
using Lorvolin.Bus.AdminConsole.AcRecCamCtrl;
using Lorvolin.Bus.AdminConsole.AcSettingCtrl;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace Lorvolin.Bus.AdminConsole.AcCamCtrl
{
	public partial class CamCtrl : DeviceCtrl
    {
		public static bool		m_IsAbort;
		public static List<byte[]>	m_ResultArrayByteList;
		public static List<string>	m_ResultArrayNameList;
		public List<LprResultInfo>	m_listResultInfo;
		public byte[]			m_SettingAreaJpeg;
		public Thread			lprResultArrayAnalysisThread;
		public static bool		m_LprIsCancel;
		public static int		m_ResultArrayByteListIndex;
		public static string	startTime;
		public static string	endTime;
		public static Enum		m_CameraMode;
		public static ValueType	m_MissCount;
		public static string	m_CurArea1Status;
		public static string	m_CurArea1RecogareaLpoint;
		public static string	m_CurArea1RecogareaRpoint;
		public static string	m_CurArea2Status;
		public static string	m_CurArea2RecogareaLpoint;
		public static string	m_CurArea2RecogareaRpoint;
		protected static string[]	SET_H264_MULTI_ADDR_ST1_TBL;
		protected static string[]	SET_H264_MULTI_ADDR_ST2_TBL;
		protected static string[]	CGI_MULTI_ADDR_TBL;
		protected static string[]	SET_FOG_TBL;
		protected static string[]	SET_FOG_PARAM_TBL;
		protected static string[]	SET_FOG_316L_TBL;
		protected static string[]	SET_FOG_PARAM_316L_TBL;
		protected static string[]	SET_FOCUSDISTANCE_TBL;
		protected static string[]	SET_PARAM_FOCUSDISTANCE_TBL;
		protected static string[]	SET_HLC_TBL;
		protected static string[]	SET_HLC_PARAM_TBL;
		private static string	m_strCgiParmFormStr;
		private static string	m_strCgiStdForm;
		private static string	m_strCgiAddParmForm;
		private static string	SETBASIC_LANGUAGE;
		private static string	SETBASIC_LANGUAGE_2;
		private static string	SETBASIC_LANGUAGE_S2;
		private static string	SETBASIC_LANGUAGE_S2_2;
		private static string	SETBASIC_IMG_MODE;
		private static string	SETBASIC_IMG_MODE_2;
		private static string	REGADDR_ALARM;
		private static string	REGADDR_ALARM_2;
		private static string	IMAGEADJUST_GAIN;
		private static string	IMAGEADJUST_DNR;
		private static string	IMAGEADJUST_IRLEDINT;
		private static string	AUTH_TYPE;
		private static string	AUTH_METHOD;
		private static string	REGUSER_AUTH_TYPE;
		private static string	REGUSER_AUTH_METHOD;
		private static string	IEEE802_1x_CA_SIGNED;
		private bool			m_IsExecOpenFtpPort;
		protected static Dictionary<int, CGIEncoderCommon>	m_EncoderCommonCGIs;
		protected Dictionary<eCamParamKinds, object>		m_UploadCgiParmNameTable;
		protected Dictionary<int, object>					m_PropCam2DevValOnOffTbl;
		protected int			m_GetCamEvrProcCnt;
		protected bool			m_GetCamEvrProcFlg;
		protected string		m_CurSetupFileName;
		protected string		m_SetupFolerName;
		protected string		m_NewSetupFileName;
		private static BootpCamera	s_bootpCamera;

		#region GetCgiParam
		///	<summary>
		/// デバイスモデル番号
		///	</summary>
		public override int	ModelNo
		{
			// Fixed at -1 at this level of the class hierarchy.
			get{ return		-1; }
		}
        #endregion

		public static string CgiStdForm
		{
			get{ return m_strCgiStdForm; }
		}

		public static string CgiAddParmForm
		{
			get{ return m_strCgiAddParmForm; }
		}

		protected virtual bool IsExistFtpLog
		{
			// Virtual and true by default, so a derived camera class can answer differently.
			get{ return true; }
		}

		protected string SetupFolerName
		{
			get{ return m_SetupFolerName; }
			set{ m_SetupFolerName = value; }
		}

		protected string NewSetupFileName
		{
			get{ return m_NewSetupFileName; }
			set{ m_NewSetupFileName = value; }
		}

		public CamCtrl()
		{
			// The event-processing counter and flag start cleared for each new instance.
			m_GetCamEvrProcCnt = 0;
			m_GetCamEvrProcFlg = false;
		}

		public static bool IsFriendFirmwareType( int nModelNo1, int nModelNo2 )
		{
			// Delegates to the shared device check with the device kind fixed to Camera.
			return DeviceCtrl.IsFriendFirmwareType( eSaDeviceKinds.Camera, nModelNo1, nModelNo2 );
		}

		public static bool IsModelCameraBB( ModelCamera modelNo )
		{
			return DeviceInfoBasic.IsModelCameraBB( modelNo );
		}

        #region UploadProperty
        //==========================================================================
        /// <summary>
		/// 初期化データのアップロード
		/// <para>不具合学習したデータを初期化データにアップロードする</para>
        /// </summary>
		/// <param name="ipAddr">対象IPアドレス</param>
        /// <param name="httpPortNo">CGI変更用ポート番号</param>
        /// <param name="ftpPortNo">FTPポート番号</param>
        /// <param name="userName">PWD認証用ログイン名</param>
        /// <param name="password">PWD認証用パスワード</param>
        /// <param name="uploadFileName">初期化データのフルパスのデータファイル名</param>
        /// <param name="modelName">モデル名</param>
		/// <param name="getInfo">モデル情報</param>
		/// <param name="bHttps">HTTPS通信フラグ</param>
		/// <returns>ERRORCODE</returns>
		public	override int	UploadProperty( IPAddress ipAddr,
												int httpPortNo,
												int ftpPortNo,
												string	userName,
												string	password,
												string	uploadFileName,
												string	modelName,
												ref StGetInfo getInfo,
												bool	bHttps
											)
		{
			// bRet stays true throughout and serves only as the comparand in the File.Exists,
			// IsNullOrEmpty and TryParse tests below.
			bool	bRet					= true;
			int		nRet;
			int		nCnt;
			// Stays null unless a folder was given and it holds at least one .conf file.
			string[]		sTmpFlist			= null;			// .confファイルの一覧
			byte[]			btUploadSc			= null;			// system.conf のデータを格納
			string			strSetdata			= string.Empty;	// 設定データ格納
			int				nFlag;

            string	strData				= null;
            string	strRetCode			= null;
			byte[]	byteData			= null;
			byte[]	buffer				= null;

			int			nCamEvrCnt		= 0;
            string[]	tmpSchedule		= null;
            string[]	tmpEvent		= null;
            string[]	tmpReaction		= null;

			bool			bFindPcs	= false;
			CamNetworkInfo	param		= null;

            Encoding	enc		= Encoding.UTF8;

			List<string>		outIfFileList	= new List<string>();

			try
			{
				//引数　チェック  null はだめ
				if( null == ipAddr ){
				// Thrown inside the try, so a null address reaches the caller as CODE_NG_SYSTEM,
				// not as an exception.
				throw new ArgumentNullException( "ipAddr" );
				}

				// Credentials and ports are stored on the instance before the first camera
				// request, so every request below uses the values passed to this call.
				m_strAdminUserName = userName;
				m_strAdminPassword = password;
				m_nFtpPortNo       = ftpPortNo;
				m_nHttpPortNo      = httpPortNo;

				string strVer                      = getInfo.ver;                            // "B2.20" iVer

				// 拡張子が .pcs 以外の場合
				string strExt = Path.GetExtension(uploadFileName);

				// Any name whose extension is not .pcs (compared case-insensitively) is treated as
				// a folder. Directory.GetFiles throws if it is not one, and that ends as
				// CODE_NG_SYSTEM.
				if (0 != string.Compare(strExt, ".pcs", true, CultureInfo.CurrentCulture))
				{
					// 指定したフォルダ以下の全てのファイルリスト取得
					string[] strFileList = Directory.GetFiles(uploadFileName, "*", SearchOption.AllDirectories);
					// Every file under the folder is scanned. When several .pcs files exist, the
					// last one listed is used, and every .conf file is collected for the later FTP
					// upload.
					for (nCnt = 0; nCnt < strFileList.Length; nCnt++)
					{
						string strNewExt = Path.GetExtension(strFileList[nCnt]);

						if (0 == string.Compare(strNewExt, ".pcs", true, CultureInfo.CurrentCulture))
						{
							bFindPcs = true;
							uploadFileName = strFileList[nCnt];
						}
						else if (0 == string.Compare(strNewExt, ".conf", true, CultureInfo.CurrentCulture))
						{
							outIfFileList.Add(strFileList[nCnt]);
						}
					}

					// A folder without any .pcs file is rejected before the camera is contacted.
					if (!bFindPcs)
					{
						nRet = MakeDllRetCode(ERRCODE_UPLOADPROPERTY.CODE_NODEVICE_ALL, ERRCODE_UPLOADPROPERTY.STEP_MATCHINGINITFILE);
						throw new AdminConsoleException(nRet);
					}

					if (outIfFileList.Count != 0)
					{
						sTmpFlist = outIfFileList.ToArray();
					}
				}

				// A missing .pcs file is reported as CODE_MODELNO_MISMATCH rather than as a
				// separate not-found code.
				if( File.Exists( uploadFileName ) == bRet ){
					//
					// 初期化データ（PCS）ファイル内データ取得
					//
					buffer = File.ReadAllBytes( uploadFileName );

					if( null == buffer ){
						//初期化データファイルの解析に失敗しました
						nRet = MakeDllRetCode( ERRCODE_UPLOADPROPERTY.CODE_NODEVICE_ALL, ERRCODE_UPLOADPROPERTY.STEP_MATCHINGINITFILE );
						throw new AdminConsoleException( nRet );
					}

					//改変防止コード部を確認
					strRetCode = enc.GetString( buffer, 0, 2 );

					// The first two bytes, decoded as UTF-8, must read "CS". A file shorter than
					// two bytes makes GetString throw, which ends as CODE_NG_SYSTEM.
					if( bRet == string.IsNullOrEmpty( strRetCode ) ){
						//改変防止コード以外の場合は、不正ファイルの可能性があるのでエラー
						nRet = MakeDllRetCode( ERRCODE_UPLOADPROPERTY.CODE_INITIALIZE_FORMAT_MISMATCH, ERRCODE_UPLOADPROPERTY.STEP_MATCHINGINITFILE );
						throw new AdminConsoleException( nRet );
					}

					if( strRetCode != "CS" ){
						nRet = MakeDllRetCode( ERRCODE_UPLOADPROPERTY.CODE_INITIALIZE_FORMAT_MISMATCH, ERRCODE_UPLOADPROPERTY.STEP_MATCHINGINITFILE );
						throw new AdminConsoleException( nRet );
					}

					int nstrRetCode	= 0;
					int nstrnamecode	= 0;
					byte strRetCode_buffer = 0;
					byte strnamecode_buffer = 0;

					// Bytes 2 and 3 are each taken by their decimal value, which always parses as
					// an int, and are combined as byte2 * 16 + byte3 into the format kind.
					strRetCode_buffer = buffer[2];
					if( !int.TryParse( strRetCode_buffer.ToString(), out nstrRetCode ) ){
						nRet = MakeDllRetCode( ERRCODE_UPLOADPROPERTY.CODE_INITIALIZE_FORMAT_MISMATCH, ERRCODE_UPLOADPROPERTY.STEP_MATCHINGINITFILE );
						throw new AdminConsoleException( nRet );
					}

					strnamecode_buffer = buffer[3];
					if( !int.TryParse( strnamecode_buffer.ToString(), out nstrnamecode ) ){
						nRet = MakeDllRetCode( ERRCODE_UPLOADPROPERTY.CODE_INITIALIZE_FORMAT_MISMATCH, ERRCODE_UPLOADPROPERTY.STEP_MATCHINGINITFILE );
						throw new AdminConsoleException( nRet );
					}

					// ファイル形式の種別
					nFlag = nstrRetCode * 16 + nstrnamecode;

					// Only kinds 1 to 3 are accepted. Bytes 0x00 and 0x02 give 0 * 16 + 2 = 2 and
					// proceed, while 0x01 and 0x00 give 16 and are rejected as a format mismatch.
					// The kind is passed to each of the three extractors.
					if( 1 <= nFlag && nFlag <= 3 ){

						//system.confのデータを取得
						nRet = GetSystemcfgFromPCSFile( ref buffer, ref btUploadSc, nFlag );
						if( !(IsSuccess( nRet )) )
						{
							throw	new AdminConsoleException( nRet );
						}

						//設定データを取得
						nRet = GetSetdataFromPCSFile( ref buffer, ref strSetdata, nFlag );
						if( !(IsSuccess( nRet )) )
						{
							throw	new AdminConsoleException( nRet );
						}

						//CamEvrのデータを取得
						nRet = GetCamEvrFromPCSFile( ref buffer, ref nCamEvrCnt, ref tmpSchedule, ref tmpEvent, ref tmpReaction, nFlag );
						if( !(IsSuccess( nRet )) )
						{
							throw	new AdminConsoleException( nRet );
						}

						byteData	= null;
						// The camera's current setting data is fetched before anything is written;
						// UploadSetdata3 sends it back at the end. A failure here returns its code
						// directly instead of going through the catch.
						nRet = GetSetdata( ipAddr, ref byteData, bHttps );
						if( false == IsSuccess( nRet )){
							return nRet;
						}

						// FTP情報取得
						nRet	= CheckedFTPpermission( ipAddr, ref param, bHttps );
						if( !(IsSuccess( nRet )) )
						{
							throw	new AdminConsoleException( nRet );
						}

						// FPT強制変更するか判定
						if( false == param.CanAccessFtp )
						{
							nRet = SetFTPserver( ipAddr, 1, bHttps );
							if( !(IsSuccess( nRet )) )
							{
								throw	new AdminConsoleException( nRet );
							}
						}

						// UploadCamEvr2 runs before the setting text is uploaded and UploadCamEvr
						// runs after it, both with the same event tables. Any failure stops the
						// sequence at that step, and the steps already done stay applied on the
						// camera.
						nRet = UploadCamEvr2( ipAddr, ref nCamEvrCnt, ref tmpSchedule, ref tmpEvent, ref tmpReaction, bHttps );
						if( !(IsSuccess( nRet )) )
						{
							throw	new AdminConsoleException( nRet );
						}

						nRet = UploadSetdata1( ipAddr, strSetdata, bHttps );
						if( !(IsSuccess( nRet )) )
						{
							throw	new AdminConsoleException( nRet );
						}

						//CamEvrをUploadする
						nRet = UploadCamEvr( ipAddr, ref nCamEvrCnt, ref tmpSchedule, ref tmpEvent, ref tmpReaction, bHttps );
						if( !(IsSuccess( nRet )) )
						{
							throw	new AdminConsoleException( nRet );
						}

						// SetFTPInfo runs directly before the FTP upload, after all the HTTP-side
						// settings have been sent.
						SetFTPInfo();

						// FTP情報をアップロードする
						nRet = UploadFTPInfo( ipAddr, btUploadSc, sTmpFlist, param, bHttps );
						if( !(IsSuccess( nRet )) )
						{
							throw	new AdminConsoleException( nRet );
						}

						// 設定データ内のFTPS設定を反映する
						int nFtpsPos = strSetdata.IndexOf( "FTPS,", 0 );
						if( nFtpsPos >= 0 )
						{
							int nStartPos = nFtpsPos + 6;
							int nLength = strSetdata.IndexOf( "\n", nStartPos ) - 2 - nStartPos;
							string strFtps = strSetdata.Substring( nStartPos, nLength );
							int nFtps = -1;
							if( bRet == int.TryParse( strFtps, out nFtps ) )
							{
								nRet = SetFTPserver( ipAddr, nFtps, bHttps );
								if( !(IsSuccess( nRet )) )
								{
									throw	new AdminConsoleException( nRet );
								}
							}
						}

						strData = string.Empty;
						// The setting data read from the camera at the start is decoded and
						// written back last, with option 1L.
						strData = Encoding.UTF8.GetString(byteData);

						nRet = UploadSetdata3( ipAddr, strData, param, 1L, bHttps );
						if( !(IsSuccess( nRet )) )
						{
							throw	new AdminConsoleException( nRet );
						}

						nRet = MakeDllRetCode( ERRCODE_MAIN.CODE_SUCCESS, ERRCODE_MAIN.STEP_NON );
					}else{
						nRet = MakeDllRetCode( ERRCODE_UPLOADPROPERTY.CODE_INITIALIZE_FORMAT_MISMATCH, ERRCODE_UPLOADPROPERTY.STEP_MATCHINGINITFILE );
						throw new AdminConsoleException( nRet );
					}
				}else{
					nRet = MakeDllRetCode( ERRCODE_UPLOADPROPERTY.CODE_MODELNO_MISMATCH, ERRCODE_UPLOADPROPERTY.STEP_MATCHINGINITFILE );
					throw new AdminConsoleException( nRet );
				}
			}
			catch( AdminConsoleException exc )
			{
				Debug.WriteLine(exc.ToString());
				// Expected failures keep the exact code that was built where they were raised.
				nRet = exc.ErrorCode;
			}
			catch( Exception exc )
			{
				Debug.WriteLine( exc.ToString() );
				// Anything else, such as a null address, a non-folder path or a parsing exception,
				// maps to CODE_NG_SYSTEM.
				nRet = DeviceCtrl.MakeDllRetCode( ERRCODE_UPLOADPROPERTY.CODE_NG_SYSTEM, ERRCODE_UPLOADPROPERTY.STEP_MATCHINGINITFILE );
			}

            return nRet;
        }
		//==========================================================================
		#endregion
		
		#region UploadPropertyLanguage
		//==========================================================================
		/// <summary>
		///  言語データのアップロード
		/// </summary>
		/// <param name="ipAddr">IPアドレス</param>
		/// <param name="httpPortNo">ポート番号</param>
		/// <param name="ftpPortNo">FTPポート番号</param>
		/// <param name="userName">ログイン名</param>
		/// <param name="password">Basic認証</param>
		/// <param name="uploadFileName">初期化データ格納ファイル名</param>
		/// <param name="modelName">機種名</param>
		/// <param name="getInfo">モデル情報</param>
		/// <param name="bHttps">HTTPS通信フラグ</param>
		/// <returns>ERRORCODE</returns>
		public	override int	UploadPropertyLanguage( IPAddress ipAddr,
                                                        int httpPortNo,
                                                        int ftpPortNo,
														string	userName,
														string	password,
														string	uploadFileName,
			                                            string	modelName,
														ref StGetInfo getInfo,
														bool	bHttps )
        {
			// bRet is set to true and is used only as the comparand for File.Exists.
			bool		bRet					= true;
			int			nRet;
			System.IO.StreamReader	stReader	= null;
			Encoding	enc		= Encoding.UTF8;

			string strData = "";
			CamNetworkInfo param = null;

			try{

				//引数　チェック  null はだめ
				if( null == ipAddr ){
					// Like the other method, a null address ends as CODE_NG_SYSTEM through the
					// generic catch.
					throw new ArgumentNullException( "ipAddr" );
				}

				m_strAdminUserName = userName;
				m_strAdminPassword = password;
				m_nFtpPortNo       = ftpPortNo;
				m_nHttpPortNo      = httpPortNo;

				string strVer			= getInfo.ver;

				//拡張子がdatの場合
				string strExt =  Path.GetExtension(uploadFileName);

				// Only a .dat name goes on. Any other extension, like a missing file, is reported
				// as CODE_MODELNO_MISMATCH.
				if( 0 == string.Compare(strExt, ".dat", true, CultureInfo.CurrentCulture))
				{
					bRet = true;
					// 指定したファイルの存在確認
					if( File.Exists( uploadFileName ) == bRet )
					{
						// ファイル内容をテキスト形式で読込
						stReader = new StreamReader(uploadFileName, Encoding.UTF8);

						if( null == stReader ){
							//初期化データファイルの解析に失敗しました
							nRet = MakeDllRetCode( ERRCODE_UPLOADPROPERTY.CODE_NODEVICE_ALL, ERRCODE_UPLOADPROPERTY.STEP_MATCHINGINITFILE );
							throw new AdminConsoleException( nRet );
						}

						int	nCamModelNo = -1;

						// The camera model number is derived from the reported name and alternate
						// name, and IsModelUniphierS classifies it. Only classes 1 and 2 can pass
						// the language match further down.
						nCamModelNo = DeviceInfoBasic.ChangeModelNo( eSaDeviceKinds.Camera, getInfo.name, getInfo.altname );

						int	nRelPlayerLang = -1;
						int nModelUniphierS;

						nModelUniphierS = (int)DeviceInfoBasic.IsModelUniphierS((ModelCamera)nCamModelNo);

						// The firmware floor depends on the class: class 1 needs "1.61" or later
						// and class 2 needs "1.30" or later, compared as strings. For example,
						// "1.52" on a class-1 camera is rejected with CODE_NG_CAM_VERLOW. A null
						// version throws and ends as CODE_NG_SYSTEM.
						if( strVer.CompareTo( "1.61" ) < 0 && nModelUniphierS == 1 ){
							nRet = MakeDllRetCode( ERRCODE_UPLOADPROPERTY.CODE_NG_CAM_VERLOW, ERRCODE_UPLOADPROPERTY.STEP_DISCONNECT );
							throw new AdminConsoleException( nRet );
						}
						
						if( strVer.CompareTo( "1.30" ) < 0 && nModelUniphierS == 2 ){
							nRet = MakeDllRetCode( ERRCODE_UPLOADPROPERTY.CODE_NG_CAM_VERLOW, ERRCODE_UPLOADPROPERTY.STEP_DISCONNECT );
							throw new AdminConsoleException( nRet );
						}
												
						// 言語ファイルから言語の情報を取得
						while( stReader.Peek() >= 0 ){
							strData = stReader.ReadLine();
							if( strData.Contains( "lang_format" ) || strData.Contains( "layout_format" ) ){
								if( strData.Contains( "0x31" ) ){
									nRelPlayerLang = 1;
									break;
								}
								else if( strData.Contains( "0x32" ) ){
									nRelPlayerLang = 2;
									break;
								}
							}
						}

						// The file kind must equal the camera class. A kind-2 file on a class-1
						// camera, or a file with no kind, is reported as a model mismatch.
						if( ( 1 == nRelPlayerLang && 1 == nModelUniphierS ) ||
							( 2 == nRelPlayerLang && 2 == nModelUniphierS ) )
						{
							// FTP情報取得
							nRet	= CheckedFTPpermission( ipAddr, ref param, bHttps );
							if( !(IsSuccess( nRet )) )
							{
								throw	new AdminConsoleException( nRet );
							}

							// FPT強制変更するか判定
							if( false == param.CanAccessFtp )
							{
								nRet = SetFTPserver( ipAddr, 1, bHttps );
								if( !(IsSuccess( nRet )) )
								{
									throw	new AdminConsoleException( nRet );
								}
							}

							//FTP情報をアップロードする
							nRet = UploadFTPInfoLanguage( ipAddr, uploadFileName, param, bHttps );
							if( false == IsSuccess( nRet ))
							{
								throw new AdminConsoleException( nRet );
							}
							// FPT強制変更した場合はもとに戻す
							if( false == param.CanAccessFtp )
							{
								nRet = SetFTPserver( ipAddr, 0, bHttps );
								if( !(IsSuccess( nRet )) )
								{
									throw	new AdminConsoleException( nRet );
								}
							}

							nRet = MakeDllRetCode( ERRCODE_MAIN.CODE_SUCCESS, ERRCODE_MAIN.STEP_NON );
						}
						else
						{
							nRet = MakeDllRetCode( ERRCODE_UPLOADPROPERTY.CODE_MODELNO_MISMATCH, ERRCODE_UPLOADPROPERTY.STEP_MATCHINGINITFILE );
							throw new AdminConsoleException( nRet );
						}
					}else{
						//指定ファイルが存在しないエラー
						nRet = MakeDllRetCode( ERRCODE_UPLOADPROPERTY.CODE_MODELNO_MISMATCH, ERRCODE_UPLOADPROPERTY.STEP_MATCHINGINITFILE );
						throw new AdminConsoleException( nRet );
					}

				}else{
					// デバイスモデルNoが一致しない
					nRet = MakeDllRetCode( ERRCODE_UPLOADPROPERTY.CODE_MODELNO_MISMATCH, ERRCODE_UPLOADPROPERTY.STEP_MATCHINGINITFILE );
					throw new AdminConsoleException( nRet );
				}
			}
			catch( AdminConsoleException exc )
			{
				Debug.WriteLine(exc.ToString());
				nRet = exc.ErrorCode;
			}
			catch( Exception exc )
			{
				Debug.WriteLine( exc.ToString() );
				nRet = DeviceCtrl.MakeDllRetCode( ERRCODE_UPLOADPROPERTY.CODE_NG_SYSTEM, ERRCODE_UPLOADPROPERTY.STEP_MATCHINGINITFILE );
			}finally{
				// The reader is closed on every path, including the throws raised after it was
				// opened.
				if( null != stReader ){
					stReader.Close();
				}
			}
			return	nRet;
		}
		#endregion
	}
}

/*
 * Drives one camera model's settings traffic over HTTP and FTP. Setdata1ParamToUpload cuts values
 * out of a text block of key lines, using the parallel key and parameter tables filled by the
 * static constructor, and builds an ordered list of CGI requests. UploadSetdata1 sends that list
 * in order and stops at the first failed request. GetSetdata_Mask appends a
 * CGI_IMAGE_ADJUST_MASKAREA line that the parser later reads back as a mask value. GetFTPInfo
 * fetches a configuration file over FTP, opening and closing the FTP port when it has to.
 */
using System;
using System.IO;
using System.Net;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Security.Cryptography;
using Lorvolin.Bus.AdminConsole.AcCommon;
using Lorvolin.Bus.AdminConsole.AcProtocol;
using Lorvolin.Bus.AdminConsole.AcRecCamCtrl;
using Lorvolin.Bus.AdminConsole.AcSettingCtrl;

namespace Lorvolin.Bus.AdminConsole.AcCamCtrl
{
	/// <summary>
	/// Admin credentials, HTTP and FTP port numbers, port opening and closing, and exception
	/// logging all come from inherited members used through this.
	/// </summary>
	public class CamCtrlSF346 : CamCtrlSetdata3
	{
		/// <summary>
		/// Entry k of a key table is the text searched for in the setdata block, and entry k of its
		/// PARAM table is the CGI parameter name it is sent as. Each pair must therefore keep the
		/// same length and order.
		/// </summary>
		protected static string[] IMAGE_ADJUST_346_TBL;
		protected static string[] IMAGE_ADJUST_PARAM_346_TBL;

		/// <summary>
		/// The single key here is the one GetSetdata_Mask writes. Its parameter name already
		/// carries the mask=set prefix, so the posted pair reads mask=set&amp;maskarea=&lt;hex&gt;.
		/// </summary>
		protected static string[] IMAGE_ADJUST_346_TBL2;
		protected static string[] IMAGE_ADJUST_PARAM_346_TBL2;

		/// <summary>
		/// Keys for two privacy areas and their zone settings, posted together to
		/// /cgi-bin/privacymode.
		/// </summary>
		protected static string[] PRIVACYMODE_346_TBL;
		protected static string[] PRIVACYMODE_PARAM_346_TBL;

		/// <summary>
		/// Keys for four motion areas plus sensitivity and one more setting, posted together to
		/// /cgi-bin/set_vmdarea.
		/// </summary>
		protected static string[] VMDAREA_346_TBL;
		protected static string[] VMDAREA_PARAM_346_TBL;
		/// <summary>
		/// Runs once for the type; the position inside each pair of arrays is the only link between
		/// a key and its parameter.
		/// </summary>
		static CamCtrlSF346()
		{
			// BW, keeps its trailing comma because Setdata1ParamToUpload has a special branch for
			// exactly this text.
			IMAGE_ADJUST_346_TBL = new string[] {
            "WHITEBAL",
            "APERTURE",
            "SENSITIVITY",
            "BLC",
            "ALCELC",
            "WDR",
            "SHUTTER",
            "AGC",
            "DNR",
            "CHROMA",
            "PEDESTAL",
            "BW,",
            "BWLEVEL",
            "BWTIME",
            "DARKCOMP",
            "RVOL",
            "BVOL",
            "FACESD"
			};

			IMAGE_ADJUST_PARAM_346_TBL = new string[] {
            "whitebalance",
            "sharpness",
            "slowshutter",
            "blc",
            "alc_elc",
            "sd",
            "shutter",
            "agc",
            "dnr",
            "chroma",
            "pedestal",
            "black_white",
            "black_white_level",
            "black_white_time",
            "dark_revise",
            "rvol",
            "bvol",
            "sd_face"
			};

			IMAGE_ADJUST_346_TBL2 = new string[] {
            "CGI_IMAGE_ADJUST_MASKAREA"
			};

			IMAGE_ADJUST_PARAM_346_TBL2 = new string[] {
            "mask=set&maskarea"
			};

			PRIVACYMODE_346_TBL = new string[] {
            "PRVULX1",
            "PRVULY1",
            "PRVBRX1",
            "PRVBRY1",
            "PRVULX2",
            "PRVULY2",
            "PRVBRX2",
            "PRVBRY2",
            "PRVMODE1",
            "PRVMODE2"
			};

			PRIVACYMODE_PARAM_346_TBL = new string[] {
            "area1_ulx",
            "area1_uly",
            "area1_brx",
            "area1_bry",
            "area2_ulx",
            "area2_uly",
            "area2_brx",
            "area2_bry",
            "zone1_display",
            "zone2_display"
			};

			VMDAREA_346_TBL = new string[] {
            "VMDULX1",
			"VMDULY1",
			"VMDBRX1",
			"VMDBRY1",
			"VMDULX2",
			"VMDULY2",
			"VMDBRX2",
			"VMDBRY2",
			"VMDULX3",
			"VMDULY3",
			"VMDBRX3",
			"VMDBRY3",
			"VMDULX4",
			"VMDULY4",
			"VMDBRX4",
			"VMDBRY4",
			"VMDAREA",
			"VMDAREA2",
			"VMDAREA3",
			"VMDAREA4",
			"VMDSTATUS1",
			"VMDSTATUS2",
			"VMDSTATUS3",
			"VMDSTATUS4",
			"VMDSENSE",
			"VMDSENSE2",
			"VMDSENSE3",
			"VMDSENSE4",
			"VMDLIGHTC"
			};

			VMDAREA_PARAM_346_TBL = new string[] {
			"area1_ulx",
			"area1_uly",
			"area1_brx",
			"area1_bry",
			"area2_ulx",
			"area2_uly",
			"area2_brx",
			"area2_bry",
			"area3_ulx",
			"area3_uly",
			"area3_brx",
			"area3_bry",
			"area4_ulx",
			"area4_uly",
			"area4_brx",
			"area4_bry",
			"area1_th",
			"area2_th",
			"area3_th",
			"area4_th",
			"area1_state",
			"area2_state",
			"area3_state",
			"area4_state",
			"area_sens",
			"area_sens2",
			"area_sens3",
			"area_sens4",
			"suspend_ld"
			};
		}

		/// <summary>
		/// Fixed model number for this controller class.
		/// </summary>
		public override int ModelNo { get { return 60; } }

		public CamCtrlSF346()
			: base()
		{ }

		/// <summary>
		/// Setup file download is handed to the base FTP-port routine, with false passed as its
		/// fourth argument.
		/// </summary>
		public override int DownloadSetupFile(IPAddress ipAddr, string strWinSavePath, string strWinSaveFileName, [MarshalAs(UnmanagedType.U1)]bool bHttps)
		{
			return DownloadSetupFile_FtpPort(ipAddr, strWinSavePath, strWinSaveFileName, false, bHttps);
		}

		/// <summary>
		/// No scene file is fetched; a fixed result code is returned without contacting the camera.
		/// </summary>
		public override int DownloadSceneFile(IPAddress ipAddr, string strWinSavePath, string strWinSaveFileName, [MarshalAs(UnmanagedType.U1)]bool bHttps)
		{
			return DeviceCtrl.MakeDllRetCode(5006, 3015);
		}
#region "public"

		/// <summary>
		/// Parses strSetData into requests, then sends them one by one over HTTP or HTTPS. The
		/// first failed request is logged with its URI, status, response and OS error text, and
		/// returns at once, so later requests are never sent. Returning from inside try still runs
		/// finally, so the timing line is written on every path.
		/// </summary>
		public override int UploadSetdata1(IPAddress ipAddr, string strSetData, [MarshalAs(UnmanagedType.U1)]bool bHttps)
		{
			int rtn = 0;
			bool ret = true;
			string result = null;
			WebResult oWebRes = null;
			AdminConsoleException expAc = null;
			Exception expNet = null;
			string[] strCGIName = null;
			string[] strCGIParm = null;
			string cgiName = null;
			string httpResultString = null;
			DateTime dt = DateTime.Now;
			int[] iCGIMethod = null;

			try
			{
				// A parse failure is thrown as AdminConsoleException so the first catch hands its
				// code back unchanged.
				rtn = Setdata1ParamToUpload(strSetData, ref iCGIMethod, ref strCGIName, ref strCGIParm);

				if (false == DeviceCtrl.IsSuccess(rtn))
				{
					throw new AdminConsoleException(rtn);
				}

				string passwd = this.m_strAdminPassword;
				string userId = this.m_strAdminUserName;
				int nHttpPortNo = this.m_nHttpPortNo;
				// One client serves every request in the loop; for HTTPS its host is set to the
				// dotted address text.
				ProtocolHttp stdH = new ProtocolHttp(ipAddr, nHttpPortNo, userId, passwd);
				if (bHttps == true)
				{
					stdH.HostAddressHttps = ConvertIp.ToString(ipAddr.GetAddressBytes());
				}
				int cgiCount = strCGIName.Length;
				for (int i = 0; i < cgiCount; i++)
				{
					// Method 1 posts the parameter string as the body. Any other value sends it as
					// a query string on a GET.
					if (iCGIMethod[i] == 1)
					{
						int resultCode = -1;
						httpResultString = string.Empty;
						rtn = stdH.HttpPost(strCGIName[i], string.Empty, strCGIParm[i], ref resultCode, ref httpResultString, bHttps);

						if (false == stdH.IsSuccess(rtn))
						{
							SharedInstance.AppLog.WriteOld(String.Format("CGI Err: Uri:{0:s} cgi:{1:s} cgiParm:{2:s} httpState:{3:d} httpRes:{4:s} .NetErrText{5:s}",
								stdH.UriText, strCGIName[i], strCGIParm[i], resultCode, httpResultString, stdH.LastOsError));
							return DeviceCtrl.MakeDllRetCode(7026, rtn);
						}
						else
						{
							continue;
						}
					}
					else
					{
						// For a GET the parameters follow a question mark, e.g. /cgi-bin/x with
						// a=1 becomes /cgi-bin/x?a=1.
						cgiName = string.Format("{0}?{1}", strCGIName[i], strCGIParm[i]);
						oWebRes = stdH.HttpGet(cgiName, ProtocolHttp.ResponseTypes.String, bHttps);

						if (false == stdH.IsSuccess(oWebRes.StatusCode))
						{
							SharedInstance.AppLog.WriteOld(String.Format("CGI Err: Uri:{0:s} cgi:{1:s} cgiParm:{2:s} httpState:{3:d} httpRes:{4:s} .NetErrText{5:s}",
								stdH.UriText, strCGIName[i], strCGIParm[i], oWebRes.StatusCode, oWebRes.ResponseString, stdH.LastOsError));
							return DeviceCtrl.MakeDllRetCode(7026, oWebRes.StatusCode);
						}
					}
				}
				// Reached only when every request in the list succeeded.
				rtn = DeviceCtrl.MakeDllRetCode(5000, 5000);
			}
			catch (AdminConsoleException expAc2)
			{
				expAc = expAc2;
				this.WriteAppLog(expAc);
				rtn = expAc.ErrorCode;
			}
			catch (Exception expNet2)
			{
				expNet = expNet2;
				this.WriteAppLog(expNet);
				rtn = DeviceCtrl.MakeDllRetCode(7026, 5002);
			}
			finally
			{
				// ret is never changed from true, so this reads OK exactly when rtn is a success
				// code.
				if (ret == DeviceCtrl.IsSuccess(rtn))
				{
					result = "OK";
				}
				else
				{
					result = "NG";
				}
				TimeSpan ts = DateTime.Now - dt;
				Debug.WriteLine(String.Format("【所要時間】付加情報設定1アップロード: {0}秒 IPv4Address:{1} 結果:{2}", ts.TotalSeconds,
					ConvertIp.ToString(ipAddr.GetAddressBytes()), result));
			}
			return rtn;
		}
#endregion

#region "local virtual"
		/// <summary>
		/// Downloads one configuration file from the camera over FTP into strWinSavePath. When
		/// camNwInfo is null, the method reads the network info itself, opens the FTP port if the
		/// camera does not already allow FTP, and lets finally close it again. When info is passed
		/// in, port handling is left to the caller. A 550 reply on the directory change or the
		/// download is tolerated rather than reported.
		/// </summary>
		protected override int GetFTPInfo(IPAddress ipAddr, string strWinSavePath, string strWinSaveFileName, CamNetworkInfo camNwInfo, [MarshalAs(UnmanagedType.U1)]bool bHttps)
		{
			int rtn = 0;
			bool ret = true;
			ProtocolFtpExt stdF = null;
			LogInfoFtp unitInfo = null;
			ProtocolHttp httpCtrl = null;
			int[] retFtpErr = null;
			string savePath = null;
			AdminConsoleException expAc = null;
			Exception expNet = null;
			string passwd = null;
			string userId = null;
			int portNo = 0;
			string fileName = null;
			string saveFile = null;
			string result = null;
			bool bClosePort = false;
			DateTime dt = DateTime.Now;
			string passwd3 = this.m_strAdminPassword;
			string userId3 = this.m_strAdminUserName;
			int nHttpPortNo = this.m_nHttpPortNo;
			// Built before try so that finally can still use it to close the port.
			httpCtrl = new ProtocolHttp(ipAddr, nHttpPortNo, userId3, passwd3);
			if (bHttps == true)
			{
				httpCtrl.HostAddressHttps = ConvertIp.ToString(ipAddr.GetAddressBytes());
			}
			try
			{
				// Describes the remote item to fetch; its unit type picks the folder or file
				// branch below.
				unitInfo = new LogInfoFtp(LogInfoFtp.UnitTypes.File, @"C:\", ".", "system.cfg", "C_Drive");

				savePath = strWinSavePath;
				// The save folder is created when missing so the download has a target.
				if (!Directory.Exists(strWinSavePath))
				{
					Directory.CreateDirectory(strWinSavePath);
				}

				if (camNwInfo == null)
				{
					// Set before any network call, so finally still considers closing the port
					// when a later step throws.
					bClosePort = true;
					camNwInfo = new CamNetworkInfo();
					// The network info says whether FTP is already reachable. Failing to read it
					// ends the method with a 7011-class code before any port change.
					rtn = camNwInfo.DownloadNetworkInfo(httpCtrl, bHttps);
					if (!DeviceCtrl.IsSuccess(rtn))
					{
						throw new AdminConsoleException(DeviceCtrl.MakeDllRetCode(7011, rtn));
					}

					if (!camNwInfo.CanAccessFtp)
					{
						rtn = this.OpenPort(DeviceCtrl.UriSchemes.Ftp, httpCtrl, string.Empty, bHttps);
						if (!DeviceCtrl.IsSuccess(rtn))
						{
							throw new AdminConsoleException(DeviceCtrl.MakeDllRetCode(5010, rtn));
						}
					}
				}

				passwd = this.m_strAdminPassword;
				userId = this.m_strAdminUserName;
				portNo = this.m_nFtpPortNo;
				// FTP uses the same admin credentials as HTTP, but with the FTP port number.
				stdF = new ProtocolFtpExt(ipAddr, portNo, userId, passwd);
				rtn = stdF.Connect();
				if (!stdF.IsSuccess(rtn))
				{
					throw new AdminConsoleException(DeviceCtrl.MakeDllRetCode(5008, rtn));
				}
				// Reply codes passed to the folder download as acceptable.
				retFtpErr = new int[] { 550 };
				if (!string.IsNullOrEmpty(unitInfo.DriveName))
				{
					// A drive name of . means staying in the login directory.
					if (unitInfo.DriveName != ".")
					{
						rtn = stdF.ChangeDirectory(unitInfo.DriveName);
						if (!stdF.IsSuccess(rtn))
						{
							// A 550 reply disconnects instead of failing; any other error ends the
							// method with a 5012-class code.
							if (550 != rtn)
							{
								throw new AdminConsoleException(DeviceCtrl.MakeDllRetCode(5012, rtn));
							}
							else
							{
								stdF.Disconnect();
							}
						}
					}
				}

				if (LogInfoFtp.UnitTypes.Folder == unitInfo.UnitType)
				{
					rtn = DownloadFtpFolder(stdF, unitInfo.FolderName, Path.Combine(strWinSavePath, unitInfo.SaveFolderName), retFtpErr);
					if (!DeviceCtrl.IsSuccess(rtn) && 550 != DeviceCtrl.GetDllErrDetail(rtn))
					{
						throw new AdminConsoleException(DeviceCtrl.MakeDllRetCode(5009, rtn));
					}
				}
				else
				{
					fileName = string.Format("{0}", unitInfo.FileName);
					// The local name is strWinSaveFileName plus .dat, e.g. cam01 is saved as
					// cam01.dat in the save folder.
					saveFile = string.Format("{0}.dat", strWinSaveFileName);
					rtn = stdF.DownloadFile(fileName, Path.Combine(strWinSavePath, saveFile));

					// A 550 detail is let through, so the method still ends with the success code.
					if (!stdF.IsSuccess(rtn) && 550 != DeviceCtrl.GetDllErrDetail(rtn))
					{
						throw new AdminConsoleException(rtn);
					}
				}

				stdF.Disconnect();
				rtn = DeviceCtrl.MakeDllRetCode(5000, 5000);
			}
			catch (AdminConsoleException expAc2)
			{
				expAc = expAc2;
				this.WriteAppLog(expAc);
				rtn = expAc.ErrorCode;
			}
			catch (Exception expNet2)
			{
				expNet = expNet2;
				this.WriteAppLog(expNet);
				rtn = DeviceCtrl.MakeDllRetCode(5006, 5002);
			}
			finally
			{
				// Disconnects on every exit, including error paths thrown while the connection was
				// open.
				if (null != stdF && true == stdF.IsConnected)
				{
					stdF.Disconnect();
				}

				// Closes the port only when this call read the network info itself, the camera did
				// not allow FTP, and the port is recorded as open. A failed close replaces rtn,
				// even after a successful download.
				if (bClosePort == true && null != camNwInfo && !camNwInfo.CanAccessFtp
					&& true == this.IsOpenedPort(DeviceCtrl.UriSchemes.Ftp))
				{
					int tempRet2 = this.ClosePort(DeviceCtrl.UriSchemes.Ftp, httpCtrl, string.Empty, bHttps);
					if (!DeviceCtrl.IsSuccess(tempRet2))
					{
						rtn = DeviceCtrl.MakeDllRetCode(5011, tempRet2);
					}
				}

				if (ret == DeviceCtrl.IsSuccess(rtn))
				{
					result = "OK";
				}
				else
				{
					result = "NG";
				}
				TimeSpan ts = DateTime.Now - dt;
				Debug.WriteLine(String.Format("【所要時間】FTPサーバー設定情報取得: {0}秒 IPv4Address:{1} 結果:{2}", ts.TotalSeconds,
					ConvertIp.ToString(ipAddr.GetAddressBytes()), result));
			}
			return rtn;
		}

		/// <summary>
		/// Reads the mask value from the camera's image adjustment page and appends it to resData
		/// as the UTF-8 text CGI_IMAGE_ADJUST_MASKAREA,&lt;value&gt;. Setdata1ParamToUpload later
		/// finds it under the same key. resData must already hold an array, and nothing is placed
		/// between its old bytes and the new text.
		/// </summary>
		protected override int GetSetdata_Mask(IPAddress ipAddr, ref byte[] resData, [MarshalAs(UnmanagedType.U1)]bool bHttps)
		{
			int rtn = 0;
			bool ret = true;
			string result = null;
			WebResult oWebRes = null;
			AdminConsoleException expAc = null;
			Exception expNet = null;
			byte[] tempAddData = null;
			int i = 0;
			int num = 0;
			string temp = null;
			int index = 0;
			int length = 0;
			byte[] writeData = null;
			string writeString = null;
			string MaskBit = null;
			DateTime dt = DateTime.Now;
			try
			{
				string passwd = this.m_strAdminPassword;
				string userId = this.m_strAdminUserName;
				int nHttpPortNo = this.m_nHttpPortNo;
				ProtocolHttp stdH = new ProtocolHttp(ipAddr, nHttpPortNo, userId, passwd);
				if (bHttps == true)
				{
					stdH.HostAddressHttps = ConvertIp.ToString(ipAddr.GetAddressBytes());
				}
				oWebRes = stdH.HttpGet("/cgi-bin/image_adjust?mask=start",
					ProtocolHttp.ResponseTypes.String, bHttps);
				if (!stdH.IsSuccess(oWebRes.StatusCode))
				{
					throw new AdminConsoleException(DeviceCtrl.MakeDllRetCode(5006, oWebRes.StatusCode));
				}

				temp = String.Copy(oWebRes.ResponseString);
				index = 0;

				Encoding enc = System.Text.Encoding.UTF8;
				// The value lies between the 14-character marker var sMaskArea= and the next
				// semicolon. For a marker at index 100 and a semicolon at 150, num is 114 and
				// length is 36.
				index = temp.IndexOf("var sMaskArea=");

				num = index + 14;
				length = temp.IndexOf(";", num) - num;
				MaskBit = temp.Substring(num, length);

				writeString = null;

				writeString = "CGI_IMAGE_ADJUST_MASKAREA," + MaskBit;

				// GetBytes below returns its own array, replacing this one.
				tempAddData = new byte[enc.GetByteCount(writeString)];

				tempAddData = enc.GetBytes(writeString);

				// Builds a new array holding the old bytes followed by the new text, then makes
				// resData refer to it.
				writeData = new byte[(resData.Length + tempAddData.Length)];
				for (i = 0; i < resData.Length; i++)
				{
					writeData[i] = resData[i];
				}
				for (i = 0; i < tempAddData.Length; i++)
				{
					writeData[(resData.Length + i)] = tempAddData[i];
				}

				resData = writeData;

				rtn = DeviceCtrl.MakeDllRetCode(5000, 5000);
			}
			catch (AdminConsoleException expAc2)
			{
				expAc = expAc2;
				this.WriteAppLog(expAc);
				rtn = expAc.ErrorCode;
			}
			catch (Exception expNet2)
			{
				expNet = expNet2;
				this.WriteAppLog(expNet);
				rtn = DeviceCtrl.MakeDllRetCode(5006, 5002);
			}
			finally
			{
				if (ret == DeviceCtrl.IsSuccess(rtn))
				{
					result = "OK";
				}
				else
				{
					result = "NG";
				}
				TimeSpan ts = DateTime.Now - dt;
				Debug.WriteLine(String.Format("【所要時間】付加情報設定2のマスク値データ取得: {0}秒 IPv4Address:{1} 結果:{2}", ts.TotalSeconds,
					ConvertIp.ToString(ipAddr.GetAddressBytes()), result));
			}
			return rtn;
		}


		/// <summary>
		/// Makes no camera request. All four output arrays are set to null and the success code is
		/// returned, so callers receive no camera data from this class.
		/// </summary>
		protected override int GetCamEvr(IPAddress ipAddr, ref byte[] numData, ref byte[] addData, ref byte[] sizeData,
			ref byte[] resData, [MarshalAs(UnmanagedType.U1)]bool bHttps)
		{
			int rtn = 0;
			bool ret = true;
			string result = null;
			AdminConsoleException expAc = null;
			Exception expNet = null;
			DateTime dt = DateTime.Now;
			try
			{
				addData = null;
				sizeData = null;
				resData = null;
				numData = null;
				rtn = DeviceCtrl.MakeDllRetCode(5000, 5000);
			}
			catch (AdminConsoleException expAc2)
			{
				expAc = expAc2;
				this.WriteAppLog(expAc);
				rtn = expAc.ErrorCode;
			}
			catch (Exception expNet2)
			{
				expNet = expNet2;
				this.WriteAppLog(expNet);
				rtn = DeviceCtrl.MakeDllRetCode(7001, 5002);
			}
			finally
			{
				if (ret == DeviceCtrl.IsSuccess(rtn))
				{
					result = "OK";
				}
				else
				{
					result = "NG";
				}
				TimeSpan ts = DateTime.Now - dt;
				Debug.WriteLine(String.Format("【所要時間】カメラ部データ取得: {0}秒 IPv4Address:{1} 結果:{2}", ts.TotalSeconds,
					ConvertIp.ToString(ipAddr.GetAddressBytes()), result));
			}
			return rtn;
		}

		/// <summary>
		/// Turns the setdata text into parallel arrays of HTTP method, CGI path and parameter
		/// string. Groups come in a fixed order: image adjustment, mask, privacy, CLBW, then motion
		/// areas. A value is cut by skipping its key plus two characters and stopping two
		/// characters before the next newline. In WHITEBAL,"3"\r\n with W at i, num is i+10 and the
		/// newline is at i+13, so length is 1 and the value is 3. The out arrays are assigned only
		/// when at least one group was built.
		/// </summary>
		protected override int Setdata1ParamToUpload(string strSetData, ref int[] iCGIhttpMethod, ref string[] strCGIName, ref string[] strCGIParm)
		{
			int rtn = 0;
			bool ret = true;
			string result = null;
			AdminConsoleException expAc = null;
			Exception expNet = null;
			int j = 0;
			int index2 = 0;
			int num = 0;
			int length = 0;
			string temp = null;
			string temp2 = null;
			List<string> imageAdjust = new List<string>();
			int num2 = 0;
			List<int> cgiMethodBuf = new List<int>();
			List<string> cgiNameBuf = new List<string>();
			List<string> cgiParmBuf = new List<string>();
			int k = 0;
			int randum = 0;
			int checkLen = 0;
			StringBuilder stbInfo = new StringBuilder();
			StringBuilder stbRet = new StringBuilder();
			StringBuilder resRetParam = new StringBuilder();
			int boxNm = 0;
			int headLen = 0;
			int headInd = 0;
			StringBuilder mask = new StringBuilder();
			string MaskCode_hex = null;
			DateTime dt = DateTime.Now;

			try
			{
				//　ここからSF346用

				for (k = 0; k < IMAGE_ADJUST_346_TBL.Length; k++)
				{
					index2 = 0;
					num = 0;
					length = 0;
					// BW, is accepted only right after a newline, so text such as CLBW, is passed
					// over. After each rejected match the search resumes one character later.
					if (IMAGE_ADJUST_346_TBL[k] == "BW,")
					{
						while (true)
						{
							if (index2 > strSetData.Length)
							{
								break;
							}
							index2 = strSetData.IndexOf(IMAGE_ADJUST_346_TBL[k], index2);
							if (index2 < 0)
							{
								break;
							}
							temp2 = strSetData.Substring(index2 - 1, 1);
							if (temp2 == "\n")
							{
								// The key already contains its comma, so only one more character
								// is skipped here.
								num = index2 + IMAGE_ADJUST_346_TBL[k].Length + 1;
								length = strSetData.IndexOf("\n", num) + -2 - num;
								temp = strSetData.Substring(num, length);
								imageAdjust.Add(String.Format("{0}={1}", IMAGE_ADJUST_PARAM_346_TBL[k], temp));
								break;
							}
							index2++;
						}
					}
					else
					{
						// Other keys take their first match anywhere in the text.
						index2 = strSetData.IndexOf(IMAGE_ADJUST_346_TBL[k], 0);
						if (index2 >= 0)
						{
							num = index2 + IMAGE_ADJUST_346_TBL[k].Length + 2;
							length = strSetData.IndexOf("\n", num) + -2 - num;
							// With no newline after the value, IndexOf gives -1 and length goes
							// negative. The value then ends at the next double quote instead.
							if (length < 0)
							{
								length = strSetData.IndexOf("\"", num) - num;
							}
							temp = strSetData.Substring(num, length);
							imageAdjust.Add(String.Format("{0}={1}", IMAGE_ADJUST_PARAM_346_TBL[k], temp));

						}
					}
				}

				// A non-empty group yields three POSTs in order: get_camdetail with
				// picture=detail, then the same combined image_adjust parameters twice.
				if (imageAdjust.Count > 0)
				{
					num2++;
					cgiMethodBuf.Add(1);
					cgiNameBuf.Add(string.Format("/cgi-bin/get_camdetail"));
					cgiParmBuf.Add(string.Format("picture=detail"));
					cgiMethodBuf.Add(1);
					cgiNameBuf.Add(string.Format("/cgi-bin/image_adjust"));
					cgiParmBuf.Add(CombainCGIParms(imageAdjust));
					cgiMethodBuf.Add(1);
					cgiNameBuf.Add(string.Format("/cgi-bin/image_adjust"));
					cgiParmBuf.Add(CombainCGIParms(imageAdjust));
					imageAdjust.Clear();
				}

				for (k = 0; k < IMAGE_ADJUST_346_TBL2.Length; k++)
				{
					index2 = 0;
					num = 0;
					length = 0;

					if (IMAGE_ADJUST_346_TBL2[k] == "CGI_IMAGE_ADJUST_MASKAREA")
					{
						index2 = strSetData.IndexOf(IMAGE_ADJUST_346_TBL2[k], 0);
						if (index2 >= 0)
						{
							num = index2 + IMAGE_ADJUST_346_TBL2[k].Length + 2;
							length = strSetData.IndexOf("\n", num) + -2 - num;
							if (length < 0)
							{
								length = strSetData.IndexOf("\"", num) - num;
							}
							MaskCode_hex = strSetData.Substring(num, length);
							mask = new StringBuilder();
							//取得値が48文字（８文字ｘ６）の場合は８文字毎に処理を実施(２進数から１６進数へ変換)
							if (MaskCode_hex.Length == 48)
							{
								// Digit j at position p of an 8-digit group adds j shifted left by
								// 7 - p. So 10000001 gives 129, written 81, and 48 digits yield 12
								// hex characters. Characters that don't parse as integers add
								// nothing.
								for (boxNm = 0; boxNm < MaskCode_hex.Length; boxNm += 8)
								{
									checkLen = 0;
									randum = 7;
									for (headInd = 0; headInd < 8; headInd++)
									{
										headLen = boxNm + headInd;
										stbInfo = new StringBuilder();
										stbInfo.Append(MaskCode_hex.Substring(headLen, 1));
										if (int.TryParse(stbInfo.ToString(), out j))
										{
											checkLen = (j << randum) + checkLen;
										}

										randum--;
									}
									mask.Append(string.Format("{0:x2}", checkLen));
								}
							}
							else
							{
								//mask値が取得できなかったときはすべて0を設定する
								mask.Append("000000000000");
							}
							// Both paths leave twelve hex characters, which are upper-cased when
							// the maskarea pair is added.
							stbRet = new StringBuilder();
							stbRet.Append(mask.ToString());
							resRetParam = new StringBuilder();
							resRetParam.Append(stbRet.ToString());

							imageAdjust.Add(String.Format("{0}={1}", IMAGE_ADJUST_PARAM_346_TBL2[k], resRetParam.ToString().ToUpper()));
						}
					}
					else
					{
						// Any other entry in this table has its value copied upper-cased without
						// conversion.
						index2 = strSetData.IndexOf(IMAGE_ADJUST_346_TBL2[k], 0);
						if (index2 >= 0)
						{
							num = index2 + IMAGE_ADJUST_346_TBL2[k].Length + 2;
							length = strSetData.IndexOf("\n", num) + -2 - num;
							if (length < 0)
							{
								length = strSetData.IndexOf("\"", num) - num;
							}
							temp = strSetData.Substring(num, length);
							temp2 = temp.ToUpper();
							imageAdjust.Add(String.Format("{0}={1}", IMAGE_ADJUST_PARAM_346_TBL2[k], temp2));
						}
					}
				}

				if (imageAdjust.Count > 0)
				{
					num2++;
					cgiMethodBuf.Add(1);
					cgiNameBuf.Add(string.Format("/cgi-bin/get_camdetail"));
					cgiParmBuf.Add(string.Format("picture=detail"));
					cgiMethodBuf.Add(1);
					cgiNameBuf.Add(string.Format("/cgi-bin/image_adjust"));
					cgiParmBuf.Add(CombainCGIParms(imageAdjust));
					cgiMethodBuf.Add(1);
					cgiNameBuf.Add(string.Format("/cgi-bin/image_adjust"));
					cgiParmBuf.Add(CombainCGIParms(imageAdjust));
					imageAdjust.Clear();
				}

				// Privacy values have no double-quote fallback. A key with no newline after its
				// value makes Substring throw, which ends the whole parse in the generic catch.
				for (k = 0; k < PRIVACYMODE_346_TBL.Length; k++)
				{
					index2 = 0;
					num = 0;
					length = 0;

					index2 = strSetData.IndexOf(PRIVACYMODE_346_TBL[k], 0);
					if (index2 >= 0)
					{
						num = index2 + PRIVACYMODE_346_TBL[k].Length + 2;
						length = strSetData.IndexOf("\n", num) + -2 - num;
						temp = strSetData.Substring(num, length);
						imageAdjust.Add(String.Format("{0}={1}", PRIVACYMODE_PARAM_346_TBL[k], temp));
					}
				}

				if (imageAdjust.Count > 0)
				{
					num2++;
					cgiMethodBuf.Add(1);
					cgiNameBuf.Add(string.Format("/cgi-bin/privacymode"));
					cgiParmBuf.Add(CombainCGIParms(imageAdjust));
					imageAdjust.Clear();
				}

				index2 = 0;

				// CLBW is four characters long, hence the offset of 6. Its value goes alone to
				// /cgi-bin/back_focus as cl_bw.
				index2 = strSetData.IndexOf("CLBW", 0);
				if (index2 >= 0)
				{
					num = index2 + 6;
					length = strSetData.IndexOf("\n", num) + -2 - num;
					temp = strSetData.Substring(num, length);
					num2++;
					cgiMethodBuf.Add(1);
					cgiNameBuf.Add(string.Format("/cgi-bin/back_focus"));
					cgiParmBuf.Add(string.Format("cl_bw={0}", temp));
				}

				// Each motion key takes its first match in the text, like the other plain keys.
				for (k = 0; k < VMDAREA_346_TBL.Length; k++)
				{
					index2 = 0;
					num = 0;
					length = 0;

					index2 = strSetData.IndexOf(VMDAREA_346_TBL[k], 0);
					if (index2 >= 0)
					{
						num = index2 + VMDAREA_346_TBL[k].Length + 2;
						length = strSetData.IndexOf("\n", num) + -2 - num;
						// A zero-length value is widened to two characters instead of being sent
						// empty.
						if (length == 0)
						{
							length = 2;
						}
						temp = strSetData.Substring(num, length);
						imageAdjust.Add(String.Format("{0}={1}", VMDAREA_PARAM_346_TBL[k], temp));
					}
				}

				if (imageAdjust.Count > 0)
				{
					num2++;
					cgiMethodBuf.Add(1);
					cgiNameBuf.Add(string.Format("/cgi-bin/set_vmdarea"));
					cgiParmBuf.Add(CombainCGIParms(imageAdjust));
					imageAdjust.Clear();
				}

				//　ここまでSF346用

				if (num2 > 0)
				{
					// num2 counts the groups built. With none, the caller's arrays are left as
					// they were.
					iCGIhttpMethod = cgiMethodBuf.ToArray();
					strCGIName = cgiNameBuf.ToArray();
					strCGIParm = cgiParmBuf.ToArray();
				}

				rtn = DeviceCtrl.MakeDllRetCode(5000, 5000);
			}
			catch (AdminConsoleException expAc2)
			{
				expAc = expAc2;
				this.WriteAppLog(expAc);
				rtn = expAc.ErrorCode;
			}
			catch (Exception expNet2)
			{
				expNet = expNet2;
				this.WriteAppLog(expNet);
				// An exception while cutting values, such as a Substring with a bad length, yields
				// 5005/5002. The out arrays are left untouched, since they are assigned only after
				// all groups are built.
				rtn = DeviceCtrl.MakeDllRetCode(5005, 5002);
			}
			finally
			{
				if (ret == DeviceCtrl.IsSuccess(rtn))
				{
					result = "OK";
				}
				else
				{
					result = "NG";
				}
				TimeSpan ts = DateTime.Now - dt;
				Debug.WriteLine(String.Format("【所要時間】付加情報設定1パラメータ設定: {0}秒 結果:{1}", ts.TotalSeconds, result));
			}

			return rtn;
		}

		/// <summary>
		/// Sets this model's setup file name and folder fields; no network call is made.
		/// </summary>
		protected override void SetFTPInfo()
		{
			m_NewSetupFileName = "sp306setup.dat";
			m_SetupFolerName = @"C:\";
		}
#endregion
	}
}

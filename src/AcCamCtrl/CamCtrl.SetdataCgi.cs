/*
 * Reads camera setting records from a PCS file byte buffer, prepares an SD card settings copy and
 * asks the camera to back up its settings, resends setting CGI tables around a credential change,
 * and builds CGI names and parameters from lookup tables. Results are packed codes from
 * MakeDllRetCode, where (5000, 5000) means success and failures are checked with IsSuccess and
 * GetDllErrDetail. The CGI helpers share two tables: m_CgiNameTable maps a kind to a "name?params"
 * template, and m_UploadCgiParmNameTable maps a kind to either a template string or a Hashtable of
 * templates keyed by value. Every CreateCGIParm overload first resolves a template through
 * GetCGIParamName and then fills it with string.Format.
 */
using Lorvolin.Bus.AdminConsole.AcCommon;
using Lorvolin.Bus.AdminConsole.AcProtocol;
using Lorvolin.Bus.AdminConsole.AcRecCamCtrl;
using Lorvolin.Bus.AdminConsole.AcSettingCtrl;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;

namespace Lorvolin.Bus.AdminConsole.AcCamCtrl
{
	public partial class CamCtrl : DeviceCtrl
	{
		/// <summary>
		/// The header holds a big-endian 4-byte section offset at bytes 20-23 and a 4-byte size at
		/// bytes 24-27; for example, offset bytes 0,0,1,0 give 256. Each record is a 2-byte
		/// big-endian address, a 1-byte length, then length*2 bytes of UTF-8 text. An index past
		/// the end of the buffer throws, and that is caught below and returned as (5006, 5002).
		/// </summary>
		protected int GetCamEvrFromPCSFile(ref byte[] originalData, ref int idataNum, ref string[] strEEPROM, ref string[] strByte, ref string[] strCamEvr, int intFileVer)
		{
			int result = default;
			int offset1 = 0;
			int offset2 = 0;
			int offset3 = 0;
			int offset4 = 0;
			int size1 = 0;
			int size2 = 0;
			int size3 = 0;
			int size4 = 0;
			int countHigh = 0;
			int countLow = 0;
			Encoding encoding = Encoding.UTF8;
			DateTime now = global::System.DateTime.Now;
			try
			{
				byte data = originalData[20];
				if (!int.TryParse(data.ToString(), out offset1))
				{
					result = MakeDllRetCode(7025, 5034);
					throw new AdminConsoleException(result);
				}
				data = originalData[21];
				if (!int.TryParse(data.ToString(), out offset2))
				{
					result = MakeDllRetCode(7025, 5034);
					throw new AdminConsoleException(result);
				}
				data = originalData[22];
				if (!int.TryParse(data.ToString(), out offset3))
				{
					result = MakeDllRetCode(7025, 5034);
					throw new AdminConsoleException(result);
				}
				data = originalData[23];
				if (!int.TryParse(data.ToString(), out offset4))
				{
					result = MakeDllRetCode(7025, 5034);
					throw new AdminConsoleException(result);
				}
				int dataOffset = (((((offset1 * 256) + offset2) * 256) + offset3) * 256) + offset4;
				data = originalData[24];
				if (!int.TryParse(data.ToString(), out size1))
				{
					result = MakeDllRetCode(7025, 5034);
					throw new AdminConsoleException(result);
				}
				data = originalData[25];
				if (!int.TryParse(data.ToString(), out size2))
				{
					result = MakeDllRetCode(7025, 5034);
					throw new AdminConsoleException(result);
				}
				data = originalData[26];
				if (!int.TryParse(data.ToString(), out size3))
				{
					result = MakeDllRetCode(7025, 5034);
					throw new AdminConsoleException(result);
				}
				data = originalData[27];
				if (!int.TryParse(data.ToString(), out size4))
				{
					result = MakeDllRetCode(7025, 5034);
					throw new AdminConsoleException(result);
				}
				int dataSize = (((((size1 * 256) + size2) * 256) + size3) * 256) + size4;
				// When the offset or the size is zero there are no records, the ref arrays are
				// left as passed in, and success is returned.
				if (dataOffset != 0 && dataSize != 0)
				{
					idataNum = 0;
					// Version 1 files store the record count in one byte. Other versions use two
					// bytes, high byte first, so 0x01,0x2C gives 300.
					if (intFileVer != 1)
					{
						data = originalData[dataOffset];
						if (!int.TryParse(data.ToString(), out countHigh))
						{
							result = MakeDllRetCode(7025, 5034);
							throw new AdminConsoleException(result);
						}
						data = originalData[dataOffset + 1];
						if (!int.TryParse(data.ToString(), out countLow))
						{
							result = MakeDllRetCode(7025, 5034);
							throw new AdminConsoleException(result);
						}
						idataNum = ((countHigh * 256) + countLow);
					}
					else
					{
						data = originalData[dataOffset];
						if (!int.TryParse(data.ToString(), out idataNum))
						{
							result = MakeDllRetCode(7025, 5034);
							throw new AdminConsoleException(result);
						}
					}
					// A zero count returns success early without reallocating the arrays, and the
					// finally block still logs the timing.
					if (idataNum == 0)
					{
						result = MakeDllRetCode(5000, 5000);
						return result;
					}
					// Records start right after the count field, which is 1 or 2 bytes depending
					// on the file version.
					int index = 0;
					if (intFileVer != 1)
					{
						index = dataOffset + 2;
					}
					else
					{
						index = dataOffset + 1;
					}
					int addressHigh = 0;
					int addressLow = 0;
					int length = 0;
					strEEPROM = new string[idataNum];
					strByte = new string[idataNum];
					strCamEvr = new string[idataNum];
					for (int i = 0; i < idataNum; i++)
					{
						data = originalData[index];
						if (!int.TryParse(data.ToString(), out addressHigh))
						{
							result = MakeDllRetCode(7025, 5034);
							throw new AdminConsoleException(result);
						}
						index++;
						data = originalData[index];
						if (!int.TryParse(data.ToString(), out addressLow))
						{
							result = MakeDllRetCode(7025, 5034);
							throw new AdminConsoleException(result);
						}
						index++;
						// For example, address bytes 0x01,0x0A give 266, which is stored as
						// "010A". A length byte of 8 is stored as "08", and 16 text bytes are then
						// read.
						int address = ((addressHigh * 256) + addressLow);
						strEEPROM[i] = address.ToString("X").PadLeft(4, '0');
						data = originalData[index];
						if (!int.TryParse(data.ToString(), out length))
						{
							result = MakeDllRetCode(7025, 5034);
							throw new AdminConsoleException(result);
						}
						index++;
						strByte[i] = length.ToString("X").PadLeft(2, '0');
						// A length of 0 yields an empty string and is treated as a format error. A
						// text run past the buffer end throws from GetString.
						string text = encoding.GetString(originalData, index, length * 2);
						if (string.IsNullOrEmpty(text))
						{
							result = MakeDllRetCode(7025, 5034);
							throw new AdminConsoleException(result);
						}
						strCamEvr[i] = text;
						// Skips past the text just read so that index points at the next record's
						// address bytes.
						index = length * 2 + index;
					}
				}
				result = MakeDllRetCode(5000, 5000);
			}
			catch (AdminConsoleException ex)
			{
				// Both handlers return the same (5006, 5002) code, so the caller cannot tell a
				// format error from any other exception.
				WriteAppLog(ex);
				result = MakeDllRetCode(5006, 5002);
			}
			catch (Exception ex)
			{
				WriteAppLog(ex);
				result = MakeDllRetCode(5006, 5002);
			}
			finally
			{
				TimeSpan timeSpan;
				string text;
				if (IsSuccess(result))
				{
					text = "OK";
				}
				else
				{
					text = "NG";
				}
				timeSpan = global::System.DateTime.Now - now;
				Debug.WriteLine(string.Format("【所要時間】カメラ部設定取得処理: {0}秒 結果:{1}", timeSpan.TotalSeconds, text));
			}
			return result;
		}

		/// <summary>
		/// As written here, it reports success and leaves every ref argument unchanged. It is
		/// virtual, so an override can supply real data.
		/// </summary>
		protected virtual int UploadCamEvr2(IPAddress ipAddr, ref int idataNum, ref string[] strEEPROM, ref string[] strByte, ref string[] strCamEvr, [MarshalAs(UnmanagedType.U1)] bool bHttps)
		{
			return MakeDllRetCode(5000, 5000);
		}

		/// <summary>
		/// First copies "&lt;strWinSaveFileName&gt;.dat" from strWinSavePath into SD\SETTINGS as
		/// "&lt;model name in lower case&gt;.dat", then issues the bkup_settings CGI request. The
		/// copy runs outside the try block, so file system exceptions reach the caller instead of
		/// becoming a return code.
		/// </summary>
		public int SDCardChangeCamera(IPAddress ipAddr, string strWinSavePath, string strWinSaveFileName, [MarshalAs(UnmanagedType.U1)] bool bHttps)
		{
			int result = default;
			string modelName = null;
			int modelNo = -1;
			modelName = string.Empty;
			string sourceFile = string.Format("{0}.dat", strWinSaveFileName);
			sourceFile = Path.Combine(strWinSavePath, sourceFile);
			if (DeviceInfoBasic.ChangeModelNoName(SystemAdmin.eSaDeviceKinds.Camera, strWinSaveFileName, ref modelNo, ref modelName))
			{
				// Some model names are mapped to another model's file name; for example, a file
				// recognised as SF346 is written as sf336.dat. SW458 becomes SW458M only when the
				// file name itself contains "SW458M".
				if (modelName.CompareTo("SF346") == 0)
				{
					modelName = "SF336";
				}
				else if (modelName.CompareTo("SF342") == 0)
				{
					modelName = "SF332";
				}
				else if (modelName.CompareTo("SW458") == 0)
				{
					int position = strWinSaveFileName.IndexOf("SW458M");
					if (0 <= position)
					{
						modelName = "SW458M";
					}
				}
				string settingsDir = Path.Combine(strWinSavePath, "SD", "SETTINGS");
				if (!Directory.Exists(settingsDir))
				{
					Directory.CreateDirectory(settingsDir);
				}
				modelName = string.Format("{0}.dat", modelName.ToLower(CultureInfo.CurrentCulture));
				modelName = Path.Combine(settingsDir, modelName);
				// The copy overwrites any existing target and is skipped silently when the source
				// file does not exist.
				if (sourceFile != null && !string.IsNullOrEmpty(sourceFile) && File.Exists(sourceFile))
				{
					File.Copy(sourceFile, modelName, true);
				}
			}
			// The timer starts after the copy, so the logged duration covers only the HTTP
			// request.
			DateTime now = global::System.DateTime.Now;
			try
			{
				WebResult webResult = default;
				string password = m_strAdminPassword;
				string userName = m_strAdminUserName;
				int httpPortNo = m_nHttpPortNo;
				ProtocolHttp protocolHttp = new ProtocolHttp(ipAddr, httpPortNo, userName, password);
				if (bHttps)
				{
					protocolHttp.HostAddressHttps = ConvertIp.ToString(ipAddr.GetAddressBytes());
				}
				// A failing HTTP status is only written to the log. The method still returns
				// success unless an exception is thrown.
				webResult = protocolHttp.HttpGet("/cgi-bin/sdcard?cmd=bkup_settings", default(StdProtocolCommon.ResponseTypes), bHttps);
				if (!protocolHttp.IsSuccess(webResult.StatusCode))
				{
					SharedInstance.AppLog.WriteOldDebug(string.Format("sdcard?cmd=bkup_settings {0}", webResult.StatusCode));
				}
				result = MakeDllRetCode(5000, 5000);
			}
			catch (AdminConsoleException ex)
			{
				WriteAppLog(ex);
				// An AdminConsoleException keeps its own error code, while any other exception
				// maps to (5006, 5002).
				result = ex.ErrorCode;
			}
			catch (Exception ex)
			{
				WriteAppLog(ex);
				result = MakeDllRetCode(5006, 5002);
			}
			finally
			{
				TimeSpan timeSpan;
				string text;
				if (IsSuccess(result))
				{
					text = "OK";
				}
				else
				{
					text = "NG";
				}
				timeSpan = global::System.DateTime.Now - now;
				Debug.WriteLine(string.Format("【所要時間】sdcard?cmd=bkup_settings: {0}秒 IPv4Address:{1} 結果:{2}", timeSpan.TotalSeconds, ConvertIp.ToString(ipAddr.GetAddressBytes()), text));
			}
			return result;
		}

		/// <summary>
		/// Sends camera.CgiSendTable four times: twice through the current RealPswdMgr, then after
		/// rebuilding the connection with the user ID and password held in the camera settings,
		/// twice more. In each pass, an error whose detail is 25004 or 25011 is stored in
		/// CGISendError and processing continues. Any other error detail stops the method and
		/// returns (25001, detail).
		/// </summary>
		protected int UserAuthenticationProc(DevSettingData camera, IPAddress ipAddr, string setData, ref int CGISendError, [MarshalAs(UnmanagedType.U1)] bool bHttps)
		{
			int result;
			AcSettingCtrl.AcSettingCtrl acSettingCtrl = new AcSettingCtrl.AcSettingCtrl();
			List<int> list = null;
			object userId = null;
			object password = null;
			camera.GetSecurityDelUserList();
			ProtocolHttp protocolHttp = RealPswdMgr;
			result = acSettingCtrl.ExecCGIs(camera.HttpMethodsType, protocolHttp, camera.CgiSendTable, bHttps);
			acSettingCtrl.GetSendErrorCGI(ref list);
			// camera.CgiSendError is overwritten on every pass, so after the method it reflects
			// only the last pass that ran.
			camera.CgiSendError = list;
			if (!IsSuccess(result))
			{
				if (GetDllErrDetail(result) != 25004 && GetDllErrDetail(result) != 25011)
				{
					return MakeDllRetCode(25001, GetDllErrDetail(result));
				}
				CGISendError = result;
			}
			protocolHttp = RealPswdMgr;
			result = acSettingCtrl.ExecCGIs(camera.HttpMethodsType, protocolHttp, camera.CgiSendTable, bHttps);
			acSettingCtrl.GetSendErrorCGI(ref list);
			camera.CgiSendError = list;
			if (!IsSuccess(result))
			{
				if (GetDllErrDetail(result) != 25004 && GetDllErrDetail(result) != 25011)
				{
					return MakeDllRetCode(25001, GetDllErrDetail(result));
				}
				CGISendError = result;
			}
			// The credentials are copied into the instance fields, so later requests made with
			// m_strAdminUserName and m_strAdminPassword use them. Both values are cast to string,
			// and a non-string value throws an exception that is not caught here.
			camera.GetItemValue(DevSettingData.DeviceProperty.eProp_UserId, ref userId);
			m_strAdminUserName = (string)userId;
			camera.GetItemValue(DevSettingData.DeviceProperty.eProp_Password, ref password);
			string strAdminPassword = (string)password;
			m_strAdminPassword = strAdminPassword;
			string username = m_strAdminUserName;
			int httpPortNo = m_nHttpPortNo;
			// The new connection replaces RealPswdMgr, so the next two passes authenticate with
			// the updated credentials.
			protocolHttp = new ProtocolHttp(ipAddr, httpPortNo, username, strAdminPassword);
			RealPswdMgr = protocolHttp;
			if (!bHttps)
			{
				protocolHttp.HostAddress = ConvertIp.ToString(ipAddr.GetAddressBytes());
			}
			else
			{
				protocolHttp.HostAddressHttps = ConvertIp.ToString(ipAddr.GetAddressBytes());
			}
			protocolHttp = RealPswdMgr;
			result = acSettingCtrl.ExecCGIs(camera.HttpMethodsType, protocolHttp, camera.CgiSendTable, bHttps);
			acSettingCtrl.GetSendErrorCGI(ref list);
			camera.CgiSendError = list;
			if (!IsSuccess(result))
			{
				if (GetDllErrDetail(result) != 25004 && GetDllErrDetail(result) != 25011)
				{
					return MakeDllRetCode(25001, GetDllErrDetail(result));
				}
				CGISendError = result;
			}
			protocolHttp = RealPswdMgr;
			result = acSettingCtrl.ExecCGIs(camera.HttpMethodsType, protocolHttp, camera.CgiSendTable, bHttps);
			acSettingCtrl.GetSendErrorCGI(ref list);
			camera.CgiSendError = list;
			if (!IsSuccess(result))
			{
				if (GetDllErrDetail(result) != 25004 && GetDllErrDetail(result) != 25011)
				{
					return MakeDllRetCode(25001, GetDllErrDetail(result));
				}
				CGISendError = result;
			}
			// Success is returned even when CGISendError was set, so callers must check
			// CGISendError separately.
			return MakeDllRetCode(5000, 5000);
		}

		/// <summary>
		/// An unknown kind returns null. A template without '?' is formatted as a whole into
		/// CGIName, and CGIParm is not set. Otherwise the part before '?' becomes CGIName
		/// unformatted, and only the part after it receives val. For example, "/cgi-bin/x?a={0}"
		/// with val 5 gives CGIName "/cgi-bin/x" and CGIParm "a=5".
		/// </summary>
		protected virtual CGIText CreateCGIText(eCGIKinds kind, object val)
		{
			if (!m_CgiNameTable.ContainsKey((int)kind))
			{
				return null;
			}
			int position;
			CGIText cGIText = new CGIText();
			string text = m_CgiNameTable[(int)kind];
			position = text.IndexOf("?");
			if (0 > position)
			{
				cGIText.CGIName = string.Format(null, text, val);
			}
			else
			{
				string cGIName = text.Substring(0, position);
				cGIText.CGIName = cGIName;
				position++;
				cGIText.CGIParm = string.Format(null, text.Substring(position, text.Length - position), val);
			}
			return cGIText;
		}

		/// <summary>
		/// Appends one entry to each of the four parallel lists for every CGI it builds, keeping
		/// them index-aligned, and returns how many entries it added (0 to 3). A value starts two
		/// characters after the key and ends two characters before the next "\n": in "KEY,xABCyz\n"
		/// the value is "ABC". If no "\n" follows, the computed length is negative and Substring
		/// throws.
		/// </summary>
		protected virtual int Setdata3ParamMergeFlgToUpload(string strSetData, List<int> iCGIhttpMethodList, List<string> strCGINameList, List<string> strCGIParmList, List<bool> brebootList, long mergeFlg)
		{
			List<string> list = new List<string>();
			int count = 0;
			if (!DeviceCtrl.UploadCam[0])
			{
				string text = "CAMTITLE";
				int keyPos = strSetData.IndexOf(text, 0);
				if (keyPos >= 0)
				{
					int start = keyPos + text.Length + 2;
					int length = strSetData.IndexOf("\n", start) + -2 - start;
					string title = strSetData.Substring(start, length);
					count++;
					iCGIhttpMethodList.Add(1);
					strCGINameList.Add(string.Format("/cgi-bin/set_basic"));
					strCGIParmList.Add(string.Format("cam_title={0}", title));
					brebootList.Add(false);
				}
			}
			if (!DeviceCtrl.UploadCam[1])
			{
				// For each ST1 key, the search takes the first occurrence that is directly
				// followed by ','. Occurrences that are only the start of a longer key are
				// skipped, because the loop resumes one character past each rejected hit.
				for (int i = 0; i < SET_H264_MULTI_ADDR_ST1_TBL.Length; i++)
				{
					for (int pos = 0; pos <= strSetData.Length; pos++)
					{
						pos = strSetData.IndexOf(SET_H264_MULTI_ADDR_ST1_TBL[i], pos);
						if (pos < 0)
						{
							break;
						}
						if (strSetData.Substring(SET_H264_MULTI_ADDR_ST1_TBL[i].Length + pos, 1) == ",")
						{
							int start = pos + SET_H264_MULTI_ADDR_ST1_TBL[i].Length + 2;
							int length = strSetData.IndexOf("\n", start) + -2 - start;
							string address = strSetData.Substring(start, length);
							list.Add(string.Format("{0}={1}", CGI_MULTI_ADDR_TBL[i], address));
							break;
						}
					}
				}
				// All ST1 addresses that were found are joined into a single set_h264 entry. The
				// list is then cleared so it can be reused for ST2.
				if (list.Count > 0)
				{
					count++;
					iCGIhttpMethodList.Add(1);
					strCGINameList.Add(string.Format("/cgi-bin/set_h264"));
					strCGIParmList.Add(CombainCGIParms(list));
					list.Clear();
					brebootList.Add(false);
				}
				// Unlike ST1, the ST2 search takes the first occurrence with no comma check. It
				// reuses the parameter names in CGI_MULTI_ADDR_TBL at the same index and sends
				// them to set_h264_2.
				for (int k = 0; k < SET_H264_MULTI_ADDR_ST2_TBL.Length; k++)
				{
					int keyPos = strSetData.IndexOf(SET_H264_MULTI_ADDR_ST2_TBL[k], 0);
					if (keyPos >= 0)
					{
						int start = keyPos + SET_H264_MULTI_ADDR_ST2_TBL[k].Length + 2;
						int length = strSetData.IndexOf("\n", start) + -2 - start;
						string address = strSetData.Substring(start, length);
						list.Add(string.Format("{0}={1}", CGI_MULTI_ADDR_TBL[k], address));
					}
				}
				if (list.Count > 0)
				{
					count++;
					iCGIhttpMethodList.Add(1);
					strCGINameList.Add(string.Format("/cgi-bin/set_h264_2"));
					strCGIParmList.Add(CombainCGIParms(list));
					list.Clear();
					brebootList.Add(false);
				}
			}
			return count;
		}

		protected int CreateCGIParm(eCamParamKinds kind, IPAddress ipAddr, ref string strCGIParm)
		{
			string text = null;
			if (null == ipAddr)
			{
				return 9;
			}
			text = string.Empty;
			int ret = GetCGIParamName(kind, 0, ref text);
			if (0 != ret)
			{
				return ret;
			}
			string value = ConvertIp.ToString(ipAddr.GetAddressBytes());
			if (0 > text.IndexOf("{0:d}"))
			{
				strCGIParm = string.Format(null, text, value);
			}
			else
			{
				char[] separator = new char[1] { '.' };
				string[] array = value.Split(separator);
				int partCount = array.Length;
				// When the address text contains no '.', no part is formatted, strCGIParm is left
				// as passed in, and 0 is still returned.
				if (1 < partCount)
				{
					strCGIParm = string.Format(null, text, 1, array[0]);
				}
				int partIndex = 1;
				if (1 < partCount)
				{
					int number;
					do
					{
						number = partIndex + 1;
						strCGIParm = strCGIParm + "&" + string.Format(null, text, number, array[partIndex]);
						partIndex = number;
					}
					while (partIndex < partCount);
				}
			}
			return 0;
		}

		/// <summary>
		/// The template is looked up with sub-key 0, and the converted device value fills its {0}.
		/// </summary>
		protected int CreateCGIParm(eCamParamKinds kind, string strPropCamVal, ref string strCGIParm)
		{
			string paramName = null;
			paramName = string.Empty;
			int ret = GetCGIParamName(kind, 0, ref paramName);
			if (0 != ret)
			{
				return ret;
			}
			string value = ConvertDevicePropertyToDeviceValue((int)kind, strPropCamVal);
			strCGIParm = string.Format(null, paramName, value);
			return 0;
		}

		protected int CreateCGIParm(eCamParamKinds kind, int nPropCamVal, ref string strCGIParm)
		{
			return CreateCGIParm(kind, DeviceCtrl.eValueKinds.eValNumeric, nPropCamVal, ref strCGIParm);
		}

		/// <summary>
		/// nPropCamVal serves both as the sub-key that chooses a template from a Hashtable entry
		/// and as the value to convert. index fills {0} and the value fills {1}.
		/// </summary>
		protected int CreateCGIParm(eCamParamKinds kind, DeviceCtrl.eValueKinds vKind, int index, int nPropCamVal, ref string strCGIParm)
		{
			string value;
			string paramName = null;
			paramName = string.Empty;
			int ret = GetCGIParamName(kind, nPropCamVal, ref paramName);
			if (0 != ret)
			{
				return ret;
			}
			if (DeviceCtrl.eValueKinds.eValIPv4 == vKind)
			{
				value = ConvertIp.ToString(nPropCamVal);
			}
			else
			{
				value = ConvertDevicePropertyToDeviceValue((int)kind, nPropCamVal);
			}
			strCGIParm = string.Format(null, paramName, index, value);
			return 0;
		}

		/// <summary>
		/// The eValIPv4 kind formats the integer as an address. Every other kind goes through
		/// ConvertDevicePropertyToDeviceValue.
		/// </summary>
		protected int CreateCGIParm(eCamParamKinds kind, DeviceCtrl.eValueKinds vKind, int nPropCamVal, ref string strCGIParm)
		{
			string value;
			string paramName = null;
			paramName = string.Empty;
			int ret = GetCGIParamName(kind, nPropCamVal, ref paramName);
			if (0 != ret)
			{
				return ret;
			}
			if (DeviceCtrl.eValueKinds.eValIPv4 == vKind)
			{
				value = ConvertIp.ToString(nPropCamVal);
			}
			else
			{
				value = ConvertDevicePropertyToDeviceValue((int)kind, nPropCamVal);
			}
			strCGIParm = string.Format(null, paramName, value);
			return 0;
		}

		protected int GetCGIParamName(eCamParamKinds kind, ref string strParmName)
		{
			return GetCGIParamName(kind, 0, ref strParmName);
		}

		/// <summary>
		/// Returns 2 when the kind is missing, or when a Hashtable entry has no template for
		/// nPropCameraVal. A plain string entry ignores nPropCameraVal. Any entry that is neither a
		/// Hashtable nor a string throws on the string cast.
		/// </summary>
		protected int GetCGIParamName(eCamParamKinds kind, int nPropCameraVal, ref string strParmName)
		{
			if (!m_UploadCgiParmNameTable.ContainsKey(kind))
			{
				return 2;
			}
			if (typeof(Hashtable) == m_UploadCgiParmNameTable[kind].GetType())
			{
				Hashtable hashtable = (Hashtable)m_UploadCgiParmNameTable[kind];
				if (!hashtable.ContainsKey(nPropCameraVal))
				{
					return 2;
				}
				strParmName = (string)hashtable[nPropCameraVal];
			}
			else
			{
				strParmName = (string)m_UploadCgiParmNameTable[kind];
			}
			return 0;
		}

		/// <summary>
		/// Appends the items in order, doing nothing when either list is null. The same CGIText
		/// objects end up in both lists, so changing one affects the other.
		/// </summary>
		protected void MergeStringList(List<CGIText> strDestLst, List<CGIText> strLst)
		{
			if (null == strDestLst || null == strLst)
			{
				return;
			}
			int count = strLst.Count;
			if (0 < count)
			{
				int index = 0;
				do
				{
					strDestLst.Add(strLst[index]);
					index++;
				}
				while (index < count);
			}
		}
	}
}

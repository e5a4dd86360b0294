/*
 * Fetches plate recognition results from a camera over HTTP and turns the camera's multipart reply
 * into LprResultInfo records. LprResultGet sends a Base64-encoded request through the camera's
 * application CGI and, on success, appends the raw reply to the shared m_ResultArrayByteList
 * without parsing it. LprResultAnalysis later takes one such reply and first copies the area
 * settings into static m_CurArea* fields. It then walks the parts: text parts add or replace list
 * entries, and the JPEG part that follows is written under savePath\JpegFiles. IsPathInsideDir
 * keeps each JPEG name inside that folder, and the raw reply can also be dumped to a .dat file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using Lorvolin.Bus.AdminConsole.AcCommon;
using Lorvolin.Bus.AdminConsole.AcProtocol;
using Lorvolin.Bus.AdminConsole.AcSettingCtrl;
using Lorvolin.Bus.AdminConsole.AcDocument;
using Lorvolin.Bus.AdminConsole.AcRecCamCtrl;

namespace Lorvolin.Bus.AdminConsole.AcCamCtrl
{
	/// <summary>
	/// デバイスを操作するCommonクラス
	/// </summary>
	public partial class CamCtrl : DeviceCtrl
	{
		/// <summary>
		/// カメラの機能を呼び出し、認識結果を取得する
		/// </summary>
		public int LprResultGet(IPAddress iPAddr, int nHttpPortNo, string strUserName, string strPassword, string strPath, ref DevSettingData camera, int nLprResultNum,  bool  bHttps)
		{
			// Start time for the elapsed-seconds debug line written in finally, so the timing
			// covers failures as well.
			DateTime fncStartTime = DateTime.Now;
			int iRet = 0;

			try
			{
				// -------------------------------
				// 処理本体
				// -------------------------------
				// HTTP CLIENT
				ProtocolHttp http = new ProtocolHttp(iPAddr, nHttpPortNo, strUserName, strPassword);
				// Both directions use the upload-CGI timeouts rather than the ordinary CGI ones.
				http.TimeoutSend = this.GetTimeoutUploadCgi(CamCtrl.eCommTyps.Send);
				http.TimeoutRecv = this.GetTimeoutUploadCgi(CamCtrl.eCommTyps.Recv);
				// For HTTPS the host is given as the dotted IP text built from the address bytes.
				if (bHttps == true) http.HostAddressHttps = ConvertIp.ToString(iPAddr.GetAddressBytes());

				// デバイス名の取得
				Object deviceName = string.Empty;
				// deviceName is used only to label the warning log below.
				camera.GetItemValue(DevSettingData.DeviceProperty.RecCamCtrl_ModelName, ref deviceName);

				// 識別結果取得コマンドの生成
				string appMethod = "{appMethod:get_lpr_result}";
				string numParam = "{" + string.Format("num:{0}", nLprResultNum) + "}";
				string thumbnailParam = "{" + string.Format("thumbnail:{0}", "on") + "}";
				string areaParam = "{" + string.Format("area:{0}", "all") + "}";
				string separator = ",";
				// Each parameter is wrapped in braces and the whole list in one more pair; with
				// nLprResultNum 5 the text is
				// {{appMethod:get_lpr_result},{num:5},{thumbnail:on},{area:all}} before UTF-8 and
				// Base64 encoding.
				string appData = "{" + appMethod + separator + numParam + separator + thumbnailParam + separator + areaParam + "}";
				string appDataBase64 = Convert.ToBase64String(Encoding.UTF8.GetBytes(appData));

				// Edge-container support, together with a found install ID, decides which CGI is
				// called below.
				bool isEdgeContainer = camera.IsSupportEdgeContainerEqualsOn();

				object extAppInfoObj = new object();
				camera.GetItemValue(DevSettingData.DeviceProperty.StationIotExtSetting, ref extAppInfoObj);

				// A missing extension list is only logged; the method goes on and, with no install
				// ID, falls back to adam.cgi.
				if (extAppInfoObj == null)
				{
					SharedInstance.AppLog.Write(AppLogCtrl.LogLevel.Warning, deviceName.ToString(), ConvertIp.ToString(iPAddr.GetAddressBytes()),
						"識別結果取得", "IotMode", "Exception", "extAppInfoObj == nullptr", "LprResultGet");
				}

				// 拡張アプリのインストールIDの取得
				string installId = string.Empty;
				// Casting null to the array type gives null, so the search loop is skipped in that
				// case.
				ExtensionAppInfo[] extAppInfos = (ExtensionAppInfo[])extAppInfoObj;
				if (extAppInfos != null)
				{
					foreach (ExtensionAppInfo extAppInfo in extAppInfos)
					{
						// Only the first entry whose ExtKind equals EXTKIND_XAE202 supplies the
						// install ID.
						if (extAppInfo.ExtKind.Equals(EXTKIND_XAE202))
						{
							installId = extAppInfo.InstallId;
							break;
						}
					}
				}

				// CGIの生成
				string cgiPath;
				// cadam.cgi addresses the application by install ID; every other case, including
				// edge container on with no matching entry, uses adam.cgi with the application
				// name NumCatchApp.
				if (isEdgeContainer == true && !string.IsNullOrEmpty(installId))
				{
					cgiPath = "/cgi-bin/cadam.cgi?methodName=sendDataToAdamApplication&installId=" + installId + "&s_appDataType=0&s_appData=" + appDataBase64;
				}
				else
				{
					cgiPath = "/cgi-bin/adam.cgi?methodName=sendDataToAdamApplication&appName=NumCatchApp&s_appDataType=0&s_appData=" + appDataBase64;
				}

				// The reply is taken as raw bytes because it mixes text and JPEG bodies, which
				// LprResultAnalysis splits later.
				WebResult webRes = http.HttpGet(cgiPath, StdProtocolCommon.ResponseTypes.ByteArray, bHttps);
				byte[] resData = webRes.ResponseByteArray;
				int httpState = webRes.StatusCode;

				// logParams supplies the six placeholders of each log format below.
				if (!http.IsSuccess(httpState))
				{
					object[] logParams = new object[] { http.UriText, "/cgi-bin/reg_admin", "", httpState, null, http.LastOsError };
					// Failure codes all use group 7007: transport codes 2 and 14 get detail 5049,
					// 403 keeps 403 as its detail, and anything else gets 5048.
					if (httpState == 2 || httpState == 14)
					{
						// タイムアウト
						SharedInstance.AppLog.WriteOld(string.Format("CGI TimeOut Err: Uri:{0:s} cgi:{1:s} cgiParm:{2:s} httpState:{3:d} httpRes:{4:s} .NetErrText{5:s}", logParams));
						iRet = MakeDllRetCode(7007, 5049);
					}
					else if (httpState == 403)
					{
						SharedInstance.AppLog.WriteOld(string.Format("CGI Forbidden Err: Uri:{0:s} cgi:{1:s} cgiParm:{2:s} httpState:{3:d} httpRes:{4:s} .NetErrText{5:s}", logParams));
						iRet = MakeDllRetCode(7007, 403);
					}
					else
					{
						SharedInstance.AppLog.WriteOld(string.Format("CGI Err: Uri:{0:s} cgi:{1:s} cgiParm:{2:s} httpState:{3:d} httpRes:{4:s} .NetErrText{5:s}", logParams));
						iRet = MakeDllRetCode(7007, 5048);
					}
				}
				else
				{
					// Successful replies are queued unparsed on the static list, so they
					// accumulate across calls; nothing here removes them.
					CamCtrl.m_ResultArrayByteList.Add(resData);

					// -------------------------------
					// 戻り値設定
					// -------------------------------

					// 正常終了
					iRet = MakeDllRetCode(200, 0);
				}
			}
			catch (AdminConsoleException iEx)
			{
				// 本メソッドが想定している例外を捕捉した場合
				WriteAppLog(iEx);						// 例外ログ出力
				// AdminConsoleException already carries a composed return code, which is returned
				// unchanged.
				iRet = iEx.ErrorCode;
			}
			catch (Exception e)
			{

				// 想定外の例外

				WriteAppLog(e);							// 例外ログ出力
				// Any other exception maps to 7007/5002.
				iRet = MakeDllRetCode(7007, 5002);			// 例外
			}
			finally
			{
				string rslt = null;
				// rslt only labels the debug output and does not change the returned code.
				if (IsSuccess(iRet) == true) rslt = "OK"; else rslt = "NG";
				TimeSpan ts = DateTime.Now - fncStartTime;
				System.Diagnostics.Debug.WriteLine($"【所要時間】識別結果取得: {ts.TotalSeconds}秒 IPv4Address:{ConvertIp.ToString(iPAddr.GetAddressBytes())} 結果:{rslt}");

			}

			return iRet;
		}

		/// <summary>
		/// LPR結果解析
		/// </summary>
		public static Boolean LprResultAnalysis(byte[] resData, List<LprResultInfo> ListLprResult, string savePath, String strFileName, double AreaInX, String lastTime1, String lastTime2, Boolean isSaveDat, Boolean isNumberCatch_Fix_MultiPtHttpHead)
		{
			// addition is the CRLF length used in the body-offset arithmetic; the labels are
			// matched case-sensitively.
			const string boundaryTitle = "Content-Type:";
			const string responseHeaderTitle = "Content-length:";
			const string addition = "\r\n";

			int index = 0;
			// Neither flag is reset when a part's type is neither text/plain nor image/jpeg, so
			// such a part is handled like the part before it.
			int isPlainText = -1;
			int isJpeg = -1;
			// Only the first RecogTime found in the reply names the .dat file.
			bool isFirstRecogTime = true;
			string tempRecogTimeFileDat = null;
			string tempFourNumber = null;
			// Area holds the area of the latest text part and goes into the file name of the
			// following JPEG.
			int Area = 0;
			string SaveFileName = null;

			// データが無い場合は終了
			if (resData == null) return false;
			if (ListLprResult == null) ListLprResult = new List<LprResultInfo>();

			byte[] textByte = resData;
			int textByteLength = textByte.Length;
			String resStr = String.Empty;
			// The whole reply is decoded once, because the area settings may appear anywhere in
			// it.
			resStr = System.Text.Encoding.UTF8.GetString(textByte, 0, textByteLength);

			// The six area settings go into static fields, so a reply lacking a key leaves the
			// value from an earlier call in place.
			int searchIdxArea1 = resStr.IndexOf("Area1.area_status=");
			if (searchIdxArea1 >= 0)
			{
				CamCtrl.m_CurArea1Status = SaCamStdafx2.get_Item_ss2(resStr, "Area1.area_status=", searchIdxArea1, resStr.Length);
			}

			int searchIdxA1 = resStr.IndexOf("Area1.recogarea_lpoint=");
			if (searchIdxA1 >= 0)
			{
				CamCtrl.m_CurArea1RecogareaLpoint = SaCamStdafx2.get_Item_ss2(resStr, "Area1.recogarea_lpoint=", searchIdxA1, resStr.Length);
			}

			int searchIdxA2 = resStr.IndexOf("Area1.recogarea_rpoint=");
			if (searchIdxA2 >= 0)
			{
				CamCtrl.m_CurArea1RecogareaRpoint = SaCamStdafx2.get_Item_ss2(resStr, "Area1.recogarea_rpoint=", searchIdxA2, resStr.Length);
			}
			int searchIdxArea2 = resStr.IndexOf("Area2.area_status=");
			if (searchIdxArea2 >= 0)
			{
				CamCtrl.m_CurArea2Status = SaCamStdafx2.get_Item_ss2(resStr, "Area2.area_status=", searchIdxArea2, resStr.Length);
			}

			int searchIdxB1 = resStr.IndexOf("Area2.recogarea_lpoint=");
			if (searchIdxB1 >= 0)
			{
				CamCtrl.m_CurArea2RecogareaLpoint = SaCamStdafx2.get_Item_ss2(resStr, "Area2.recogarea_lpoint=", searchIdxB1, resStr.Length);
			}

			int searchIdxB2 = resStr.IndexOf("Area2.recogarea_rpoint=");
			if (searchIdxB2 >= 0)
			{
				CamCtrl.m_CurArea2RecogareaRpoint = SaCamStdafx2.get_Item_ss2(resStr, "Area2.recogarea_rpoint=", searchIdxB2, resStr.Length);
			}


			try
			{

				int readOffset = 0; // 解析済み（解析中）の領域に関するカウンタ。
				while (readOffset < resData.Length)
				{
					// readOffset plus textByteLength always equals resData.Length, so this decode
					// covers exactly the unread tail and stays within the array.
					resStr = System.Text.Encoding.UTF8.GetString(resData, readOffset, textByteLength);
					LprResultInfo curResult = new LprResultInfo();
					// Searches restart at 0 in the freshly decoded tail, so every position below
					// is relative to readOffset.
					int contTypePosi = resStr.IndexOf(boundaryTitle, 0);
					if (contTypePosi < 0)
					{
						break;
					}

					String contType = SaCamStdafx2.get_Item_ss2(resStr, boundaryTitle, contTypePosi, resStr.Length);
					// A header with no extractable value aborts with false; the finally block
					// still runs.
					if (contType == null) return false;

					if (contType.CompareTo("text/plain") == 0)
					{
						isPlainText = 1;
						isJpeg = 0;
					}
					else if (contType.CompareTo("image/jpeg") == 0)
					{
						isPlainText = 0;
						isJpeg = 1;
					}
					else
					{
						// An unknown part type clears the values carried from the previous text
						// part, so a later JPEG is not saved under them.
						tempRecogTimeFileDat = null;
						tempFourNumber = null;
						Area = 0;
						SaveFileName = null;
					}

					int conLengthPosi = resStr.IndexOf(responseHeaderTitle, 0);
					if (conLengthPosi < 0)
					{
						break;
					}

					String resConLength = SaCamStdafx2.get_Item_ss2(resStr, responseHeaderTitle, conLengthPosi, resStr.Length);
					if (resConLength == null) return false;

					int conLength = 0;
					// An unparsable length leaves conLength 0, so the loop only steps past this
					// part's headers and no JPEG is written.
					Int32.TryParse(resConLength, out conLength);

					int multiPtRecogHeadLength = 0;
					// The fix header variant has an extra CRLF after the length line, which must
					// be skipped before the body.
					if (isNumberCatch_Fix_MultiPtHttpHead)
					{
						// 新バージョンのヘッダ
						multiPtRecogHeadLength = addition.Length;
					}

					int remainLength = addition.Length + resConLength.Length;

					// Example: conLengthPosi 40, length text "1234", fix mode gives 15 + (2 + 4) +
					// 2 + 40 = 63 as the body start, and dataEndPosi is then 63 + 1234 = 1297.
					int dataBeginPosi = responseHeaderTitle.Length + remainLength + multiPtRecogHeadLength + conLengthPosi;
					int dataEndPosi = conLength + dataBeginPosi; // 正確にはその次のアドレス

					if (isPlainText == 1)
					{
						// テキストデータの解析
						String tempText = resStr.Substring(dataBeginPosi, dataEndPosi - dataBeginPosi);


						// tempText is used only for the "Not Detected" check; the fields below are
						// searched between dataBeginPosi and dataEndPosi.
						int isNotDetectedPosi = tempText.IndexOf("Not Detected");
						if (isNotDetectedPosi >= 0)
						{
							curResult.Detected = false;
						}
						else
						{
							curResult.Detected = true;
						}

						// Area1 is tested first, so a body naming both areas counts as area 1;
						// with neither, curResult.Area is not assigned.
						String tempArea1 = SaCamStdafx2.get_Item_ss2(resStr, "Area1.", dataBeginPosi, dataEndPosi);
						String tempArea2 = SaCamStdafx2.get_Item_ss2(resStr, "Area2.", dataBeginPosi, dataEndPosi);

						if (!String.IsNullOrEmpty(tempArea1))
						{
							Area = 1;
							curResult.Area = 1;
						}
						else if (!String.IsNullOrEmpty(tempArea2))
						{
							Area = 2;
							curResult.Area = 2;
						}
						else
						{
							Area = 0;
						}


						String tempPlateCountId = SaCamStdafx2.get_Item_ss2(resStr, "PlateCountID=", dataBeginPosi, dataEndPosi);
						if (!String.IsNullOrEmpty(tempPlateCountId))
						{
							curResult.PlateCountID = tempPlateCountId;
						}

						String tempPref = SaCamStdafx2.get_Item_ss2(resStr, "pref=", dataBeginPosi, dataEndPosi);
						if (!String.IsNullOrEmpty(tempPref))
						{
							tempPref = tempPref.Replace(" ", "");
							tempPref = tempPref.Replace("%", "");
							// After spaces and '%' are removed, pref must be exactly 16 hex
							// digits, read as 8 bytes and decoded as Shift_JIS; any other length
							// stores an empty string.
							if (tempPref.Length != 16)
							{
								curResult.Pref = String.Empty;
							}
							else {
								Byte[] tempArray = new byte[tempPref.Length / 2];

								int i = 0, j = 0;
								for (j = 0; j < tempPref.Length; j += 2)
								{
									String tBuf = tempPref.Substring(j, 2);
									tempArray[i] = Convert.ToByte(tBuf, 16);
									i++;
								}
								curResult.Pref = Encoding.GetEncoding("shift_jis").GetString(tempArray);

							}
						}

						// 3num has no length check; each hex pair becomes one byte, and an odd
						// digit count makes Substring throw, which ends the analysis through the
						// catch.
						String temp3Num = SaCamStdafx2.get_Item_ss2(resStr, "3num=", dataBeginPosi, dataEndPosi);
						if (!String.IsNullOrEmpty(temp3Num))
						{
							temp3Num = temp3Num.Replace(" ", "");
							temp3Num = temp3Num.Replace("%", "");
							Byte[] tempArray = new byte[temp3Num.Length / 2];

							int i = 0, j = 0;
							for (j = 0; j < temp3Num.Length; j += 2)
							{
								String tBuf = temp3Num.Substring(j, 2);
								tempArray[i] = Convert.ToByte(tBuf, 16);
								i++;
							}

							curResult.ThreeNumber = Encoding.GetEncoding("shift_jis").GetString(tempArray);

						}

						String tempHira = SaCamStdafx2.get_Item_ss2(resStr, "hira=", dataBeginPosi, dataEndPosi);
						if (!String.IsNullOrEmpty(tempHira))
						{
							tempHira = tempHira.Replace(" ", "");
							tempHira = tempHira.Replace("%", "");
							// hira must be exactly 4 hex digits, read as 2 Shift_JIS bytes; any
							// other length stores an empty string.
							if (tempHira.Length != 4)
							{
								curResult.TypeHiragana = String.Empty;
							}
							else
							{
								Byte[] tempArray = new byte[tempHira.Length / 2];

								int i = 0, j = 0;
								for (j = 0; j < tempHira.Length; j += 2)
								{
									String tBuf = tempHira.Substring(j, 2);
									tempArray[i] = Convert.ToByte(tBuf, 16);
									i++;
								}

								curResult.TypeHiragana = Encoding.GetEncoding("shift_jis").GetString(tempArray);
							}
						}


						String tempfourNum = SaCamStdafx2.get_Item_ss2(resStr, "4num=", dataBeginPosi, dataEndPosi);
						if (!String.IsNullOrEmpty(tempfourNum))
						{
							tempfourNum = tempfourNum.Replace(" ", "");
							tempfourNum = tempfourNum.Replace("%", "");
							Byte[] tempArray = new byte[tempfourNum.Length / 2];

							int i = 0, j = 0;
							for (j = 0; j < tempfourNum.Length; j += 2)
							{
								String tBuf = tempfourNum.Substring(j, 2);
								tempArray[i] = Convert.ToByte(tBuf, 16);
								i++;
							}

							curResult.FourNumber = Encoding.GetEncoding("shift_jis").GetString(tempArray);

							// 参照用に保存
							tempFourNumber = Encoding.GetEncoding("shift_jis").GetString(tempArray);

						}

						String tempType = SaCamStdafx2.get_Item_ss2(resStr, "type=", dataBeginPosi, dataEndPosi);
						if (!String.IsNullOrEmpty(tempType))
						{
							curResult.PlateType = tempType;
						}

						String tempRecogTime = SaCamStdafx2.get_Item_ss2(resStr, "RecogTime=", dataBeginPosi, dataEndPosi);
						if (!String.IsNullOrEmpty(tempRecogTime))
						{
							curResult.RecogTime = tempRecogTime;

							// データファイル直接保存のとき
							tempRecogTimeFileDat = curResult.RecogTime.Replace("-", "");
							tempRecogTimeFileDat = tempRecogTimeFileDat.Replace("T", "_");
							tempRecogTimeFileDat = tempRecogTimeFileDat.Replace(":", "");
							tempRecogTimeFileDat = tempRecogTimeFileDat.Replace(".", "");
							tempRecogTimeFileDat = tempRecogTimeFileDat.Replace("Z", "");

							if (isFirstRecogTime)
							{
								// 最初に認識した識別結果のタイムスタンプを使用
								SaveFileName = tempRecogTimeFileDat;
								isFirstRecogTime = false;
							}
						}

						String tempRecogarea_lpoint = SaCamStdafx2.get_Item_ss2(resStr, "plate_lpoint=", dataBeginPosi, dataEndPosi);
						if (!String.IsNullOrEmpty(tempRecogarea_lpoint))
						{
							curResult.Plate_Lpoint = tempRecogarea_lpoint;
						}

						String tempRecogarea_rpoint = SaCamStdafx2.get_Item_ss2(resStr, "plate_rpoint=", dataBeginPosi, dataEndPosi);
						if (!String.IsNullOrEmpty(tempRecogarea_rpoint))
						{
							curResult.Plate_Rpoint = tempRecogarea_rpoint;
						}

						String tempLevel_lo = SaCamStdafx2.get_Item_ss2(resStr, "level_lo=", dataBeginPosi, dataEndPosi);
						if (!String.IsNullOrEmpty(tempLevel_lo))
						{
							curResult.Level_Lo = tempLevel_lo;
						}

						String tempLevel_hi = SaCamStdafx2.get_Item_ss2(resStr, "level_hi=", dataBeginPosi, dataEndPosi);
						if (!String.IsNullOrEmpty(tempLevel_hi))
						{
							curResult.Level_Hi = tempLevel_hi;
						}

						String tempScore = SaCamStdafx2.get_Item_ss2(resStr, "score=", dataBeginPosi, dataEndPosi);
						if (!String.IsNullOrEmpty(tempScore))
						{
							curResult.Score = tempScore;
						}

						// 値の加工
						int w = 0;
						// ナンバープレートの横幅
						if ((!String.IsNullOrEmpty(tempRecogarea_rpoint)) && (!String.IsNullOrEmpty(tempRecogarea_lpoint)))
						{
							// Width is right x minus left x, e.g. rpoint "300,120" and lpoint
							// "200,100" give 100; an unparsable x counts as 0.
							char[] delimiterChars1 = { ',' };
							String[] wordsRP = tempRecogarea_rpoint.Split(delimiterChars1);

							char[] delimiterChars2 = { ',' };
							String[] wordsLP = tempRecogarea_lpoint.Split(delimiterChars2);

							int tmpLocationRPX = 0;
							int tmpLocationLPX = 0;

							Int32.TryParse(wordsRP[0], out tmpLocationRPX);
							Int32.TryParse(wordsLP[0], out tmpLocationLPX);

							w = tmpLocationRPX - tmpLocationLPX;
							curResult.Plate_Width = w.ToString();
						}


						// ピッチ
						if (!String.IsNullOrEmpty(tempType))
						{

							// ナンバープレート四個角
							string[] wordsLeftUp;
							string[] wordsLeftBottom;

							char[] delimiterCharsRUD = { ',' };
							// The tilt step runs whenever type is present and splits both point
							// strings, reading index [1] from each, so both points need a
							// comma-separated pair here.
							wordsLeftUp = tempRecogarea_rpoint.Split(delimiterCharsRUD);

							char[] delimiterCharsLBD = { ',' };
							wordsLeftBottom = tempRecogarea_lpoint.Split(delimiterCharsLBD);

							//X座標、Y座標の整数への加工
							if ((tempRecogarea_rpoint.Equals("0,0") && tempRecogarea_lpoint.Equals("0,0")))
							{
								curResult.Ppm = string.Empty;
							}
							else
							{
								double xRU = 0;
								double xLB = 0;
								double yRU = 0;
								double yLB = 0;

								Double.TryParse(wordsLeftUp[0], out xRU);
								Double.TryParse(wordsLeftBottom[0], out xLB);
								Double.TryParse(wordsLeftUp[1], out yRU);
								Double.TryParse(wordsLeftBottom[1], out yLB);

								double a0 = Math.Abs(xRU - xLB);
								double a1 = Math.Abs(yRU - yLB);
								// Degrees from radians: the same points give atan(20 / 100) ≈
								// 0.197 rad × 57.2958 ≈ 11.3, truncated to 11; equal x values with
								// different y give infinity and 90.
								int pitchRad = (int)(Math.Atan(a1 / a0) * 57.2958); // Math.Atan の戻り値はRadian値

								curResult.Ppm = pitchRad.ToString();
							}
						}

						// 照度
						if ((!String.IsNullOrEmpty(tempLevel_hi)) && (!String.IsNullOrEmpty(tempLevel_lo)))
						{
							int brightDiff = 0;
							int brightLev = 0;

							Int32.TryParse(tempLevel_lo, out brightDiff);
							Int32.TryParse(tempLevel_hi, out brightLev);

							// Brightness difference is level_hi minus level_lo, e.g. 180 and 60
							// give 120.
							int bright = brightLev - brightDiff;
							curResult.BrightDiff = bright.ToString();
						}


						// エリア毎 Startボタン押下後(Area-> ON)に認識された結果を取得する
						if (CamCtrl.m_CurArea1Status.Equals("1") && curResult.Area == 1)
						{
							if (curResult.Detected)
							{
								if (IsInAreaA(CamCtrl.m_CurArea1RecogareaLpoint, CamCtrl.m_CurArea1RecogareaRpoint, curResult.Plate_Lpoint, curResult.Plate_Rpoint, AreaInX))
								{
									curResult.AreaIn = "A";
								}
								else
								{
									curResult.AreaIn = "B";
								}
							}
							else
							{
								curResult.AreaIn = "B";
							}

							// With no previous time every result is appended. A positive
							// GetTimeSpan from lastTime1 also appends; otherwise the newest area-1
							// entry with the same RecogTime is overwritten, and an unmatched
							// result is appended.
							if (string.IsNullOrEmpty(lastTime1))
							{
								ListLprResult.Add(curResult);
								// index records the entry just added or replaced; the next JPEG
								// part is attached to it.
								index = ListLprResult.Count - 1;
							}
							else
							{
								double timespan = GetTimeSpan(lastTime1, curResult.RecogTime);
								if(timespan > 0)
                                {
									ListLprResult.Add(curResult);
									index = ListLprResult.Count - 1;
								}
								else
                                {
									bool replaced = false;
									for (int i1 = ListLprResult.Count - 1; i1 >= 0; i1--)
									{
										if (curResult.RecogTime.Equals(ListLprResult[i1].RecogTime) && ListLprResult[i1].Area == 1)
										{
											ListLprResult[i1] = curResult;
											index = i1;
											replaced = true;
											break;
										}
									}
									if(!replaced) { ListLprResult.Add(curResult); index = ListLprResult.Count - 1; }
								}
							}
						}
						else if (CamCtrl.m_CurArea2Status.Equals("1") && curResult.Area == 2)
						{
							// Area 2 follows the same rules, using the area-2 settings and
							// lastTime2.
							if (curResult.Detected)
							{
								if (IsInAreaA(CamCtrl.m_CurArea2RecogareaLpoint, CamCtrl.m_CurArea2RecogareaRpoint, curResult.Plate_Lpoint, curResult.Plate_Rpoint, AreaInX))
								{
									curResult.AreaIn = "A";
								}
								else
								{
									curResult.AreaIn = "B";
								}
							}
							else
							{
								curResult.AreaIn = "B";
							}

							if (string.IsNullOrEmpty(lastTime2))
							{
								ListLprResult.Add(curResult);
								index = ListLprResult.Count - 1;
							}
							else
							{
								double timespan = GetTimeSpan(lastTime2, curResult.RecogTime);
								if(timespan > 0)
                                {
									ListLprResult.Add(curResult);
									index = ListLprResult.Count - 1;
								}
								else
                                {
									bool replaced = false;
									for (int i1 = ListLprResult.Count - 1; i1 >= 0; i1--)
									{
										if (curResult.RecogTime.Equals(ListLprResult[i1].RecogTime) && ListLprResult[i1].Area == 2)
										{
											ListLprResult[i1] = curResult;
											index = i1;
											replaced = true;
											break;
										}
									}
									if (!replaced) { ListLprResult.Add(curResult); index = ListLprResult.Count - 1; }
								}
							}
						}
					}
					else if (isJpeg == 1)
					{
						// An image arriving before any stored text part is ignored; otherwise
						// index points at the entry from the latest stored text part.
						if (ListLprResult.Count != 0)
						{
							if (ListLprResult[index] != null)
							{

								// jpegを別ファイルに保存
								ListLprResult[index].Jpeg = true;
								// A JPEG is saved only with a save path, a non-zero length and a
								// timestamp from the preceding text part; the timestamp is cleared
								// afterwards, so each text part yields at most one file.
								if (!string.IsNullOrEmpty(savePath) && (conLength != 0) && (tempRecogTimeFileDat != null))
								{
									// 引数の名前で新規にJPEGファイルを作る。 (パスの終端に \ を付加するなど)
									FileStream fs = null;

									// JPEG保存ファイル名
									string jpgFileNm = string.Format($"{tempRecogTimeFileDat}_Area{Area.ToString()}_{tempFourNumber}.jpeg");

									// 認識結果画像 保存ディレクトリ
									string jpgFileDir = Path.Combine(savePath, "JpegFiles");
									// JpegFiles is created under savePath on first use, and names
									// take the form <timestamp>_Area1_<four number>.jpeg.
									if (!Directory.Exists(jpgFileDir)) Directory.CreateDirectory(jpgFileDir);

									// 認識結果画像 保存先フルパス
									string fullJpgFilePath = Path.Combine(jpgFileDir, jpgFileNm);

									// 保存ディレクトリ外を指すファイル名は保存しない
									if (IsPathInsideDir(jpgFileDir, fullJpgFilePath))
									{
										// ファイルが存在する場合は上書きモードでオープン
										fs = new FileStream(fullJpgFilePath, FileMode.Create);
										// The inner finally closes the stream even when the write
										// throws.
										try
										{

										byte[] b = new byte[2];
										// nn is a byte offset into the whole reply: the part's
										// start plus the body offset computed on the decoded text.
										int nn = readOffset + dataBeginPosi;
										b[0] = resData[nn];
										b[1] = resData[nn + 1];

										char[] chars = Encoding.UTF8.GetChars(b);
										string lastString = null;
										lastString = new string(chars);
										// If the body still begins with CRLF, those two bytes are
										// skipped and the conLength bytes after them are written.
										if (lastString != addition)
										{
											// データを書き込む
											fs.Write(resData, nn, conLength);

										}
										else
										{
											// データを書き込む
											fs.Write(resData, nn + 2, conLength);

										}

										}
										finally
										{
											// クローズ
											fs.Close();
										}

										string yen = "\\";
										// The stored path is relative to savePath with a leading
										// backslash, e.g. \JpegFiles\<name>.jpeg.
										ListLprResult[index].JpegSavePath = yen + "JpegFiles" + yen + jpgFileNm;
									}

									tempRecogTimeFileDat = null;
								}
							}
						}
					}

					// Both counters move by the same amount, which keeps the tail decode at the
					// top of the loop in range.
					readOffset += dataEndPosi;
					textByteLength -= dataEndPosi;

				}

				// Reached once no further Content-Type or Content-length header is found in the
				// remaining data.
				return true;
			}
			catch (Exception ex)
			{
				if (SharedInstance.AppLog != null)
				{
					SharedInstance.AppLog.WriteOld(ex.ToString());
				}
			}
			finally
			{
				// The .dat dump runs on every exit from the try, including the early returns and
				// the exception path, and writes the whole raw reply named after the first
				// RecogTime.
				if (isSaveDat)
				{
					// データ直接保存のとき
					string strFile;
					strFile = string.Format($"{SaveFileName}.dat"); // ヘッダ内容日時

					//存在確認
					if (!Directory.Exists(savePath))
					{

						//存在しない場合、保存
						Directory.CreateDirectory(savePath);

					}
					// FileMode.Create overwrites an existing .dat of the same name.
					FileStream fs = new FileStream(savePath + "\\" + strFile, FileMode.Create);
					// データを書き込む
					fs.Write(resData, 0, resData.Length);
					fs.Flush();

					// クローズ
					fs.Close();
				}


			}
			// Reached only after an exception has been caught and logged.
			return false;
		}

		/// <summary>
		/// ファイルパスが指定ディレクトリ配下にあるか判定する
		/// </summary>
		private static bool IsPathInsideDir(string baseDir, string filePath)
		{
			// GetFullPath resolves ".." segments first, and the trailing separator stops a sibling
			// such as JpegFiles2 from matching by prefix; the comparison ignores case.
			string basePath = Path.GetFullPath(baseDir).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
			string fullPath = Path.GetFullPath(filePath);
			return fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
		}
	}
}

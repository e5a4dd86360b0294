/*
 * Fetches a camera's setting-area image through a CGI request, splits a buffer of
 * Content-Type/Content-length parts into text and JPEG bodies, and writes and reads the
 * tab-separated Result.csv recognition log with its companion files. GetSettingAreaJpeg stores the
 * raw response body in m_SettingAreaJpeg and reports the outcome as a DLL return code.
 * SettingAreaJpegAnalysis walks a byte buffer part by part and saves a JPEG body to disk under a
 * given name. SaveLprResultFile writes info.xml, Result.csv and MissingDataInfo.csv, and both load
 * methods read Result.csv back by line position and column index, so its line order, column order
 * and UTF-16 encoding must change in step across all three. The isNumberCatch_Fix_MultiPtHttpHead
 * flag selects the _fix request method, adds one CRLF to the parser's body offset and is passed to
 * the info.xml object.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.Script.Serialization;
using System.Web.Configuration;
using System.Xml.Serialization;

using Lorvolin.Bus.AdminConsole.AcCommon;
using Lorvolin.Bus.AdminConsole.AcDocument;
using Lorvolin.Bus.AdminConsole.AcDocument.RecDB;
using System.Web.Script.Services;
using System.Collections.Generic;
using Lorvolin.Bus.AdminConsole.AcFileIO;
using Lorvolin.Bus.AdminConsole.AcProtocol;
using Lorvolin.Bus.AdminConsole.AcRecCamCtrl;
using Lorvolin.Bus.AdminConsole.AcSettingCtrl;
using Lorvolin.Bus.AdminConsole.AcCamCtrl;
using System.Runtime.InteropServices;

namespace Lorvolin.Bus.AdminConsole.AcCamCtrl
{
    public partial class CamCtrl : DeviceCtrl
    {
        //////////////////////////////////////////////
        // メンバメソッド
        //////////////////////////////////////////////

        /*------------------------------------------------------------------
            設定エリアを撮影した画像を取得、JPEG形式
        ------------------------------------------------------------------*/
        public int GetSettingAreaJpeg(IPAddress iPAddr, int nHttpPortNo, string strUserName, 
            string strPassword, int nLprResultNum, [MarshalAs(UnmanagedType.U1)] bool bHttps, [MarshalAs(UnmanagedType.U1)] bool isIotMode, string strInstallId, [MarshalAs(UnmanagedType.U1)] bool isNumberCatch_Fix_MultiPtHttpHead)
        {
            // Requests the setting-area image from the camera's CGI and returns a DLL-style code.
            // On success it returns MakeDllRetCode(200, 0); an AdminConsoleException returns its
            // own ErrorCode; any other outcome returns a 7007 code whose detail separates timeout,
            // forbidden, other bad status and unexpected exception. m_SettingAreaJpeg is assigned
            // only on the success path, so a failed call leaves whatever it held before.
            int ret_code = 0;
            bool bAnalysisFlg = true;
            ProtocolHttp client_http = null;        // HTTP通信用
            string csHttpSendRecvOtherReason;

            string appName = null;
            string appNameString = null;
            string appData = null;
            byte[] sendBuff = null;
            string appDataString = null;
            string cgiParamText = null;
            WebResult webRet = null;
            string[] headers = null;
            byte[] resBinaryUtf8 = null;
            AdminConsoleException excp = null;
            Exception excp2 = null;
            string httpRes = null;
            // Taken before any work so the finally block can report elapsed seconds for every
            // outcome, including thrown exceptions.
            DateTime start = DateTime.Now;
            try
            {
                ////////////////////////////////////////
                // HTTP通信処理の準備
                client_http = new ProtocolHttp(iPAddr, nHttpPortNo,
                    strUserName, strPassword);

                //<<<2015/01/08 CR-07 CGIのタイム値を増加させる  --------------------------
                client_http.TimeoutSend = GetTimeoutUploadCgi(eCommTyps.Send);
                // Send and receive limits are set separately, each from the upload-CGI timeout
                // setting for its direction, before any request is made.
                client_http.TimeoutRecv = GetTimeoutUploadCgi(eCommTyps.Recv);
                //>>>2015/01/08 ----------------------------------------------------------------

                if (bHttps == true)
                {
                    // For HTTPS the host is given as text converted from the raw address bytes, in
                    // addition to the IPAddress passed to the constructor.
                    client_http.HostAddressHttps = ConvertIp.ToString(iPAddr.GetAddressBytes());
                }

                // システム初期化
                // リターンコードをSYSTEM内部エラー
                ret_code = -1;

                // CGI通信処理
                httpRes = String.Empty;

                ////////////////////////////////////////
                // ヘッダはtxtで固定です。
                if (isNumberCatch_Fix_MultiPtHttpHead)
                {
                    // The _fix method name goes with the same flag in SettingAreaJpegAnalysis,
                    // where it adds one extra CRLF to the computed body offset of each part.
                    appName = "{appMethod:get_setting_area_jpeg_fix}";
                }
                else
                {
                    appName = "{appMethod:get_setting_area_jpeg}";
                }
                appNameString = appName;

                // appName already carries its own braces, so wrapping it again gives a doubly
                // braced payload such as {{appMethod:get_setting_area_jpeg}}. That text is UTF-8
                // encoded and then Base64 encoded below.
                appDataString = "{" + appName + "}";

                // エンコード
                //<<3_2_2_2 工事要望対応 2018/12/05 TCPNoはN/Aであったので再取得した値を送らない
                sendBuff = System.Text.Encoding.UTF8.GetBytes(appDataString);
                //>>3_2_2_2 工事要望対応 2018/12/05 

                appData = System.Convert.ToBase64String(sendBuff);

                //<<<2015/09/08 CR-?? (主にiotトータルセキュリティ対応）------------------
                //■IoT対応のCGIで要求元がPC番地(IPv4IPAddr)ではない場合の不具合対応
                // AC設定値の"要求元"項目を"IotClient"としたときは、furigana認識へ登録した装置のIDを
                // CGI-sendDataToAdamApplication()に付加する
                cgiParamText = null;
                // IoT mode needs both the flag and a non-empty install id; it goes through
                // cadam.cgi and names the device by installId. Otherwise the request goes to
                // adam.cgi addressed to NumCatchApp. Both forms send s_appDataType=0 and append
                // the Base64 payload to the query as it is.
                if (isIotMode == true && !String.IsNullOrEmpty(strInstallId))
                {
                    // nメソッドのパラメータに|installId=XXXXを付加
                    cgiParamText = "/cgi-bin/cadam.cgi?methodName=" + "sendDataToAdamApplication"
                        + "&installId=" + strInstallId
                        + "&s_appDataType=" + "0"
                        + "&s_appData=" + appData;
                }
                else
                {
                    //<<<2016/09/28 要件C設定情報送信.xls-----------------------------------
                    cgiParamText = "/cgi-bin/adam.cgi?methodName=" + "sendDataToAdamApplication"
                        + "&appName=NumCatchApp"
                        + "&s_appDataType=" + "0"
                        + "&s_appData=" + appData;
                    //<<<2016/09/28 -------------------------------------------------------
                }
                //>>>2015/09/08 (主にiotトータルセキュリティ対応） ------------------------

                // HttpGetBinaryGzipResponseWithChek()
                webRet = client_http.HttpGet(cgiParamText,
                    ProtocolHttp.ResponseTypes.BinaryGzip, bHttps);
                // Headers can be null on the returned result, so the key names are copied only
                // when present.
                if (webRet.Headers != null)
                {
                    headers = webRet.Headers.AllKeys;
                }
                // The body is requested as BinaryGzip and kept as bytes; it is not decoded as text
                // here.
                resBinaryUtf8 = webRet.ResponseByteArray;
                // Until the IsSuccess check, ret_code holds the raw status from the HTTP layer;
                // every branch below replaces it with a DLL return code, so it means something
                // different afterwards.
                ret_code = webRet.StatusCode;

                if (!client_http.IsSuccess(ret_code))
                {
                    // 送信失敗
                    switch (ret_code)
                    {

                        // Statuses 2 and 14 are treated as no response. The log line records the
                        // request URI, the status and the last OS error text.
                        case 2:
                        case 14:           // 応答がない場合
                            //<<2_1_4_3 原因特徴化
                            //<<2_1_6_4 原因特徴化
                            AcCommon.SharedInstance.AppLog.WriteOld(
                                string.Format("CGI TimeOut Err: Uri:{0:s} cgi:{1:s} cgiParm:{2:s} httpState:{3:d} httpRes:{4:s} .NetErrText{5:s}",
                                client_http.UriText, "/cgi-bin/reg_admin", "", ret_code, httpRes, client_http.LastOsError));

                            // Detail 5049 marks a CGI timeout caused by the surroundings.
                            ret_code = MakeDllRetCode(7007, 5049/*CGIタイムアウト（周辺要因）*/);
                            break;

                        // A forbidden response keeps 403 itself as the detail code, so callers can
                        // tell it apart from the other failures.
                        case 403:

                            AcCommon.SharedInstance.AppLog.WriteOld(
                                    string.Format("CGI Forbidden Err: Uri:{0:s} cgi:{1:s} cgiParm:{2:s} httpState:{3:d} httpRes:{4:s} .NetErrText{5:s}",
                                    client_http.UriText, "/cgi-bin/reg_admin", "", 403, httpRes, client_http.LastOsError));

                            ret_code = MakeDllRetCode(7007, 403);
                            break;

                        // Any other status that IsSuccess rejects is logged with its value and
                        // mapped to detail 5048.
                        default:
                            AcCommon.SharedInstance.AppLog.WriteOld(
                                string.Format("CGI Err: Uri:{0:s} cgi:{1:s} cgiParm:{2:s} httpState:{3:d} httpRes:{4:s} .NetErrText{5:s}",
                                client_http.UriText, "/cgi-bin/reg_admin", "", ret_code, httpRes, client_http.LastOsError));

                            ret_code = MakeDllRetCode(7007, 5048/*カメラから異常応答を受信*/);
                            break;
                    }
                }
                else
                {
                    // The whole response body is stored unparsed; splitting it into parts is left
                    // to SettingAreaJpegAnalysis.
                    m_SettingAreaJpeg = resBinaryUtf8;

                    ret_code = MakeDllRetCode(200, 0);
                }
            }
            catch (AdminConsoleException ex)
            {
                // 例外発生
                excp = ex;
                WriteAppLog(excp);
                // An AdminConsoleException already carries a DLL return code, which is passed
                // through unchanged.
                ret_code = excp.ErrorCode;
            }
            catch (Exception ex)
            {
                // 例外発生
                excp2 = ex;
                WriteAppLog(excp2);
                // Any other exception, whether from setup or from HttpGet, is logged and becomes
                // detail 5002.
                ret_code = MakeDllRetCode(7007, 5002);
            }
            finally
            {
                // bAnalysisFlg is never cleared in this method, so the OK/NG label follows
                // IsSuccess(ret_code) alone.
                if (bAnalysisFlg == true && IsSuccess(ret_code))
                {
                    csHttpSendRecvOtherReason = "OK";
                }
                else
                {
                    csHttpSendRecvOtherReason = "NG";
                }
                // Debug.WriteLine is conditional on the DEBUG symbol, so this timing line is
                // absent from release builds, unlike the AppLog error lines.
                System.Diagnostics.Debug.WriteLine(
                    string.Format("【所要時間】識別結果取得: {0}秒 IPv4Address:{1} 結果:{2}",
                    ((TimeSpan)(DateTime.Now - start)).TotalSeconds,
                    ConvertIp.ToString(iPAddr.GetAddressBytes()),
                    csHttpSendRecvOtherReason));
            }
            return ret_code;
        }

        /// <summary>
        /// Splits resData into parts. For each part it finds Content-Type and Content-length,
        /// computes where the body starts and ends, handles the body by type, then moves to the end
        /// of the part. Returns false for null input, when get_Item_ss2 returns null for a header
        /// value, or on any exception, such as a length running past the buffer. Returns true when
        /// the buffer is used up or no further Content-Type or Content-length is found, even if no
        /// JPEG was written.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool SettingAreaJpegAnalysis(byte[] resData, string savePath, string saveFileName, [MarshalAs(UnmanagedType.U1)] bool isNumberCatch_Fix_MultiPtHttpHead)
        {

            string str = null;
            string lenStr;
            string typeStr;
            int typevalue = -1;
            int tempcount = 0;
            int lenvalue;
            int returnpos = 0;
            int jpegpos = 0;

            FileStream fs = null;
            string contentType = "Content-Type:";
            // Its length, 15 characters, is part of the body offset computed below.
            string contentLength = "Content-length:";
            // CRLF is 2 characters. It is counted once after the length value and, with the fix
            // flag, once more.
            string returncode = "\r\n";
            string filename, file;
            string area1Str = null, area2Str = null;
            int flag = 0;
            int chkRetLen = -1;

            if (resData == null)
            {
                return false;
            }

            LprResultInfo ColumData = null;
            bool retValue = false;
            string rcvMethodString = string.Empty;
            // Bytes left from position i. It is kept equal to resData.Length - i, so each decode
            // covers exactly the rest of the buffer.
            int rcvDataLen = resData.Length;

            try
            {
                tempcount = 0;
                // i advances at the end of the loop body, not in the loop header. The rest of the
                // buffer is decoded again on each pass, so character positions found in str count
                // from the start of the current part. Those positions are then used as byte
                // offsets into resData, which holds only while every header character before a
                // body is a single UTF-8 byte.
                for (int i = 0; i < resData.Length; )
                {
                    //開始位置から回答データを切り出し
                    str = System.Text.Encoding.UTF8.GetString(resData, i, rcvDataLen);
                    ColumData = new LprResultInfo();
                    //Content-Type:の検索
                    tempcount = str.IndexOf(contentType, 0);
                    // No further Content-Type means no further parts; this ends the walk with
                    // success rather than failure.
                    if (tempcount < 0)
                    {
                        break;
                    }
                    // The value returned is matched exactly against strings that begin with a
                    // space. A change in how get_Item_ss2 trims its result would change which
                    // parts are recognised.
                    typeStr = SaCamStdafx2.get_Item_ss2(str, contentType, tempcount, str.Length);
                    if (null == typeStr)
                    {
                        retValue = false;
                        return retValue;
                    }
                    if (typeStr.CompareTo(" /text/plain") == 0)
                    {
                        typevalue = 0;
                    }
                    else if (typeStr.CompareTo(" image/jpeg") == 0)
                    {
                        typevalue = 1;
                    }
                    else
                    {
                        // Any other type is neither scanned nor saved, but its length is still
                        // used to skip past it.
                        typevalue = -1;
                        flag = 0;
                    }


                    //Content-length:の検索
                    returnpos = str.IndexOf(contentLength, 0);
                    if (returnpos < 0)
                    {
                        break;
                    }
                    lenStr = SaCamStdafx2.get_Item_ss2(str, contentLength, returnpos, str.Length);
                    if (null == lenStr)
                    {
                        retValue = false;
                        return retValue;
                    }

                    // A length that does not parse leaves lenvalue at 0. The body is then taken as
                    // empty, and the walk moves only past the headers.
                    Int32.TryParse(lenStr, out lenvalue);
                    int lenInt;
                    if (isNumberCatch_Fix_MultiPtHttpHead == true)
                    {
                        lenInt = returncode.Length;
                    }
                    else
                    {
                        lenInt = 0;
                    }
                    // Length text plus one CRLF. For example, a 5-character length text gives 7.
                    chkRetLen = returncode.Length + lenStr.Length;
                    // Body offset within the part: position of Content-length, plus 15 for the
                    // label, plus the length text, plus 2 for CRLF, plus 2 more with the fix flag.
                    // For example, the label at 40 and a 5-character length text give 40 + 15 + 5
                    // + 2 = 62, or 64 with the flag.
                    tempcount = contentLength.Length + chkRetLen + lenInt + returnpos;
                    // End of this part relative to i. Continuing the example with a length of
                    // 1000, it is 1062, where the next part must begin.
                    jpegpos = lenvalue + tempcount;
                    if (0 == typevalue)
                    {   //TypeHeaderが応答アプリに依存する

                        // Markers are searched only between body start and body end, so text in a
                        // later part is not matched. Area1 takes precedence when both markers are
                        // present.
                        area1Str = SaCamStdafx2.get_Item_ss2(str, "Area1.", tempcount, jpegpos);
                        area2Str = SaCamStdafx2.get_Item_ss2(str, "Area2.", tempcount, jpegpos);
                        if (!String.IsNullOrEmpty(area1Str))
                        {
                            ColumData.Area = 1;
                            flag = 1;
                        }
                        else if (!String.IsNullOrEmpty(area2Str))
                        {
                            ColumData.Area = 2;
                            flag = 2;
                        }
                        else
                        {
                            flag = 0;
                        }
                    }
                    else if (1 == typevalue
                        && !string.IsNullOrEmpty(savePath)
                        && lenvalue != 0)
                    {
                        fs = null;
                        // The folder is created on demand. A path that cannot be created throws,
                        // and the method returns false.
                        if (!Directory.Exists(savePath))
                        {
                            Directory.CreateDirectory(savePath);
                        }
                        // The name is saveFileName with .jpeg appended, joined to savePath with a
                        // backslash.
                        filename = string.Format("{0}.jpeg", saveFileName);
                        file = savePath + "\\" + filename;
                        // FileMode.Create replaces an existing file, and each saved JPEG part uses
                        // the same name. With several image parts, only the last one remains on
                        // disk.
                        fs = new FileStream(file, FileMode.Create);

                        // Bytes are copied straight from resData at i + tempcount rather than from
                        // the decoded text, so the image bytes are written as received. A length
                        // that runs past the buffer throws, and the method returns false.
                        fs.Write(resData, i + tempcount, lenvalue);
                        fs.Close();
                    }

                    // i and rcvDataLen move together, so the next decode starts exactly at the
                    // next part. A computed end beyond the buffer simply ends the loop.
                    i = jpegpos + i;
                    rcvDataLen = rcvDataLen - jpegpos;
                }

                retValue = true;
            }
            catch (Exception ex)
            {
                WriteAppLog(ex);
                retValue = false;
            }
            finally
            {
                if (null != fs)
                {
                    fs.Close();
                }
            }

            return retValue;
        }

        /// <summary>
        /// Reads LoadPath\Result.csv in the layout SaveLprResultFile writes: a summary header, one
        /// summary line (camera mode, start time, end time, missing count), a column header, then
        /// one tab-separated row per result. Rows are appended to ListLprResult, which is created
        /// if null and never cleared. On any error the method returns false, and rows added before
        /// the error stay in the list.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool LoadLprResultFile(string LoadPath, ref List<LprResultInfo> ListLprResult)
        {
            FileStream fs = null;
            StreamReader sr = null;
            bool retValue = false;

            string tempStr = Path.Combine(LoadPath, "Result.csv");

            try
            {
                // Opening a file that does not exist throws, and the method returns false.
                fs = new FileStream(@tempStr, FileMode.Open, FileAccess.Read);
                sr = new StreamReader(fs);

                // No line has been read yet, so CurrentEncoding still reports the reader's
                // default. The file is then read through a new UTF-16 reader, which matches the
                // Encoding.Unicode that SaveLprResultFile writes.
                if (Encoding.Unicode != sr.CurrentEncoding)
                {
                    sr = new StreamReader(fs, Encoding.Unicode);
                }

                // Passed by ref so that a null list can be replaced by a new one the caller
                // receives.
                if (ListLprResult == null)
                {
                    ListLprResult = new List<LprResultInfo>();
                }

                string getline = sr.ReadLine();
                // An empty file or an empty first line counts as no content and returns false.
                if (string.IsNullOrEmpty(getline))
                {
                    retValue = false;
                    return retValue;
                }

                getline = sr.ReadLine();
                // The summary line is required. If it is missing, Split is called on null, throws,
                // and the method returns false.
                string[] breakString = getline.Split('\t');
                SystemAdmin.eCameraResolutionKinds cameraModeEnum = default(SystemAdmin.eCameraResolutionKinds);
                // Accepts the enum's name or the literal FDH, as well as 5M and 4K. Any other text
                // leaves the enum's default value.
                if (breakString[0] == Convert.ToString(SystemAdmin.eCameraResolutionKinds.FDH) || breakString[0] == "FDH")
                {
                    cameraModeEnum = SystemAdmin.eCameraResolutionKinds.FDH;
                }
                else if (breakString[0] == "5M")
                {
                    cameraModeEnum = SystemAdmin.eCameraResolutionKinds._5M;
                }
                else if (breakString[0] == "4K")
                {
                    cameraModeEnum = SystemAdmin.eCameraResolutionKinds._4K;
                }

                //ヘッダー行の読み込みのため、一行読込
                getline = sr.ReadLine();

                // A file with only the summary part yields no rows and still returns true.
                while ((getline = sr.ReadLine()) !=  null)
                {
                    //空行の判定
                    if (string.IsNullOrEmpty(getline) || string.IsNullOrWhiteSpace(getline))
                    {
                        continue;
                    }

                    //タブで区切ったデータを分割して、配列に入れる
                    if (getline.IndexOf('\t') < 0)
                    {
                        // Lines without a tab cannot be result rows and are skipped without error.
                        continue;
                    }
                    String[] getpoint = getline.Split('\t');

                    LprResultInfo ColumData = new LprResultInfo();
                    for (int i = 0; i < getpoint.Length; i++)
                    {
                        // Column 0 is the row number written by SaveLprResultFile and falls to
                        // default. Column n maps to case n - 1, so columns 1 to 19 fill the fields
                        // in the order Save writes them, and any extra columns are ignored.
                        switch (i - 1)
                        {
                            case 0:
                                // bool.Parse accepts the True/False text that Save writes. Any
                                // other value throws and fails the whole load.
                                ColumData.Detected = bool.Parse(getpoint[i]);
                                break;
                            case 1:
                                ColumData.JpegSavePath = getpoint[i];
                                break;
                            case 2:
                                ColumData.Pref = getpoint[i];
                                break;
                            case 3:
                                ColumData.ThreeNumber = getpoint[i];
                                break;
                            case 4:
                                ColumData.TypeHiragana = getpoint[i];
                                break;
                            case 5:
                                ColumData.FourNumber = getpoint[i];
                                break;
                            case 6:
                                ColumData.PlateCountID =getpoint[i];
                                break;
                            case 7:
                                ColumData.RecogTime = getpoint[i];
                                break;
                            case 8:
                                // Only the exact texts 1 and 2 select an area; anything else,
                                // including an empty field, becomes 0.
                                if (getpoint[i].Equals("1"))
                                {
                                    ColumData.Area = 1;
                                }
                                else if (getpoint[i].Equals("2"))
                                {
                                    ColumData.Area = 2;
                                }
                                else
                                {
                                    ColumData.Area = 0;
                                }
                                break;
                            case 9:
                                ColumData.Plate_Width = getpoint[i];
                                break;
                            case 10:
                                ColumData.Ppm = getpoint[i];
                                break;
                            case 11:
                                ColumData.BrightDiff = getpoint[i];
                                break;
                            case 12:
                                ColumData.AreaIn = getpoint[i];
                                break;
                            case 13:
                                ColumData.Plate_Lpoint = getpoint[i];
                                break;
                            case 14:
                                ColumData.Plate_Rpoint = getpoint[i];
                                break;
                            case 15:
                                ColumData.Level_Lo = getpoint[i];
                                break;
                            case 16:
                                ColumData.Level_Hi = getpoint[i];
                                break;
                            case 17:
                                ColumData.Score = getpoint[i];
                                break;
                            case 18:
                                ColumData.AreaTimeDiff = getpoint[i];
                                break;
                            default:
                                break;
                        }

                    }
                    // The summary values are copied onto every row. These index accesses run only
                    // when a row exists, so a summary line with fewer than four fields, or a
                    // non-numeric count, fails only files that have rows.
                    ColumData.CameraMode = cameraModeEnum;
                    ColumData.StartTime = breakString[1];
                    ColumData.EndTime = breakString[2];
                    ColumData.MissingCount = int.Parse(breakString[3]);

                    ListLprResult.Add(ColumData);
                }

                retValue = true;
            }
            catch (ArgumentOutOfRangeException ex)
            {
                if (null != AcCommon.SharedInstance.AppLog) { AcCommon.SharedInstance.AppLog.WriteOld(ex.ToString()); }
                retValue = false;
            }
            catch (Exception ex)
            {
                if (null != AcCommon.SharedInstance.AppLog) { AcCommon.SharedInstance.AppLog.WriteOld(ex.ToString()); }
                retValue = false;
            }
            finally
            {
                if (null != sr)
                {
                    sr.Close();
                }
                if (null != fs)
                {
                    fs.Close();
                }
            }
            return retValue;
        }
        /// <summary>
        /// Reads only the summary line of loadPath\Result.csv into the ref parameters. Returns
        /// false when the first line is empty or missing, or on any error. cameraMode stays
        /// unchanged when the text is not a known mode, and ref values assigned before a failure
        /// keep their new values.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool LoadLprResultFileBaseInfo(string loadPath, ref Enum cameraMode, ref string startTime, ref string endTime, ref ValueType missCount)
        {
            FileStream fs = null;
            StreamReader sr = null;
            bool retValue = false;

            string lofilePath = string.Format(@"{0}\Result.csv", loadPath);

            try
            {
                fs = new FileStream(@lofilePath, FileMode.Open, FileAccess.Read);
                sr = new StreamReader(fs);

                // The same UTF-16 switch as in LoadLprResultFile, done before the first read.
                if (Encoding.Unicode != sr.CurrentEncoding)
                {
                    sr = new StreamReader(fs, Encoding.Unicode);
                }

                string getline = sr.ReadLine();
                if (string.IsNullOrEmpty(getline))
                {
                    retValue = false;
                }
                else
                {
                    // A missing summary line makes Split throw, which returns false.
                    getline = sr.ReadLine();
                    String[] breakString = getline.Split('\t');
                    retValue = (breakString.Length == 4) ? true : false;

                    if (breakString[0] == Convert.ToString(SystemAdmin.eCameraResolutionKinds.FDH) || breakString[0] == "FDH")
                    {
                        cameraMode = SystemAdmin.eCameraResolutionKinds.FDH;
                    }
                    else if (breakString[0] == "5M")
                    {
                        cameraMode = SystemAdmin.eCameraResolutionKinds._5M;
                    }
                    else if (breakString[0] == "4K")
                    {
                        cameraMode = SystemAdmin.eCameraResolutionKinds._4K;
                    }

                    // A line with fewer than four fields throws IndexOutOfRangeException here. The
                    // general handler catches it and returns false, and cameraMode may already be
                    // set.
                    startTime = breakString[1];
                    endTime = breakString[2];
                    // int.Parse throws on a non-numeric count; the parsed int is boxed into the
                    // ValueType reference.
                    missCount = int.Parse(breakString[3]);

                    retValue = true;
                    return retValue;
                }
            }
            catch (ArgumentOutOfRangeException ex)
            {
                if (null != AcCommon.SharedInstance.AppLog) { AcCommon.SharedInstance.AppLog.WriteOld(ex.ToString()); }
                retValue = false;
            }
            catch (Exception ex)
            {
                if (null != AcCommon.SharedInstance.AppLog) { AcCommon.SharedInstance.AppLog.WriteOld(ex.ToString()); }
                retValue = false;
            }
            finally
            {
                if (null != sr)
                {
                    sr.Close();
                }
                if (null != fs)
                {
                    fs.Close();
                }
            }
            return retValue;
        }
        /// <summary>
        /// Writes three files into savePath, creating the folder if needed: info.xml in UTF-8, and
        /// Result.csv and MissingDataInfo.csv in UTF-16. It also assigns AreaTimeDiff on the items
        /// of listLprResult, so the caller's objects are changed. On any error it returns false,
        /// and files already created stay behind, possibly incomplete.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool SaveLprResultFile(string savePath
            , List<LprResultInfo> listLprResult
            , Enum cameraResolutionKind
            , string startTime
            , string endTime
            , int missCount
            , [MarshalAs(UnmanagedType.U1)] bool isNumberCatch_Fix_MultiPtHttpHead)
        {
            FileStream fs = null;
            StreamWriter sw = null;
            XmlSerializerNamespaces xmlns = null;
            CNumberCatchInfoXml si = null;
            bool retValue = false;
            Exception ex_1 = null;
            ArgumentOutOfRangeException ex = null;
            string missFilePath = Path.Combine(savePath, "MissingDataInfo.csv");
            string resultFilePath= Path.Combine(savePath, "Result.csv");
            FileStream fs2 = null;
            StreamWriter sw2 = null;
            FileStream fs3 = null;
            StreamWriter sw3 = null;
            string outXmlFilePath = Path.Combine(savePath, "info.xml");              // NC用XMLファイル  

            try
            {

                if (!Directory.Exists(@savePath))
                {
                    Directory.CreateDirectory(@savePath);
                }

                // info.xml is written and flushed before the CSV files are opened, so it exists
                // even when a later step fails.
                fs3 = new FileStream(@outXmlFilePath, FileMode.Create, FileAccess.Write);
                sw3 = new StreamWriter(fs3, Encoding.UTF8); ;

                // XmlSerializerにシリアライズ対象のオブジェクトのクラスを渡して、  
                // コンストラクタを作る  
                si = new CNumberCatchInfoXml(isNumberCatch_Fix_MultiPtHttpHead);
                XmlSerializer serializer = new XmlSerializer(si.GetType());

                // XMLファイルにシリアライズするときの名前空間を空に  
                xmlns = new XmlSerializerNamespaces();
                // Mapping an empty prefix to an empty namespace stops XmlSerializer from adding
                // its default xsi and xsd declarations to the root element.
                xmlns.Add(string.Empty, string.Empty);

                // シリアライズする  
                serializer.Serialize(sw3, si, xmlns);
                sw3.Flush();

                // FileMode.Create replaces earlier files of the same name. Encoding.Unicode here
                // is the encoding both load methods switch to.
                fs = new FileStream(@resultFilePath, FileMode.Create, FileAccess.Write);
                sw = new StreamWriter(fs, Encoding.Unicode);
                fs2 = new FileStream(@missFilePath, FileMode.Create, FileAccess.Write);
                sw2 = new StreamWriter(fs2, Encoding.Unicode);
                string csvLine = null;
                csvLine = "カメラ種別" + "\t"
                        + "開始タイム" + "\t"
                        + "最終タイム" + "\t"
                        + "受信パケット欠損数";
                sw.WriteLine(csvLine);

                string cameraModeString;
                int milliSecond = 0;
                // Maps the mode to the text stored in the file and to the expected interval
                // between recognitions in milliseconds: FDH 100, 5M and 4K 200. An unknown mode
                // writes an empty mode text and uses 1 ms, a nonzero divisor for the gap
                // calculation below.
                switch ((SystemAdmin.eCameraResolutionKinds)cameraResolutionKind)
                {
                    case SystemAdmin.eCameraResolutionKinds.FDH:
                        cameraModeString = Convert.ToString(SystemAdmin.eCameraResolutionKinds.FDH);
                        milliSecond = 100;
                        break;
                    case SystemAdmin.eCameraResolutionKinds._5M:
                        cameraModeString = "5M";
                        milliSecond = 200;
                        break;
                    case SystemAdmin.eCameraResolutionKinds._4K:
                        cameraModeString = "4K";
                        milliSecond = 200;
                        break;
                    default:
                        cameraModeString = string.Empty;
                        milliSecond = 1;
                        break;
                }

                csvLine = string.Format("{0}\t{1}\t{2}\t{3}",
                    cameraModeString
                    , startTime
                    , endTime
                    , missCount);
                sw.WriteLine(csvLine);

                csvLine = null;
                // Column header for the rows. It ends with a tab, and LoadLprResultFile skips it
                // by position, not by content.
                csvLine = "No" + "\t"
                        + "有効/無効" + "\t"
                        + "Jepgファイル" + "\t"
                        + "陸運支局" + "\t"
                        + "車種" + "\t"
                        + "種別" + "\t"
                        + "一連番号" + "\t"
                        + "車両識別ID" + "\t"
                        + "時間" + "\t"
                        + "エリア" + "\t"
                        + "横幅(px)" + "\t"
                        + "傾き(°)" + "\t"
                        + "輝度差" + "\t"
                        + "エリア内位置" + "\t"
                        + "左中央座標" + "\t"
                        + "右中央座標" + "\t"
                        + "輝度値(低照度)" + "\t"
                        + "輝度値(高照度)" + "\t"
                        + "文字認識信頼度" + "\t"
                        + "エリア毎の時間差" + "\t";
                sw.WriteLine(csvLine);

                string missHeaderLine = null;
                missHeaderLine = "No" + "\t"
                    + "エリア" + "\t"
                    + "欠損前最終時刻" + "\t"
                    + "欠損回数";
                // Each MissingDataInfo.csv line describes one gap: a running number across both
                // areas, the area, the recognition time before the gap, and the estimated count of
                // missed recognitions.
                sw2.WriteLine(missHeaderLine);

                string resultAreaLine = null;
                string recogTimeArea1Bef = null;
                string recogTimeArea2Bef = null;
                int missCount2 = 0;
                double wkTS = 0;
                double tempDouble = 0;
                // Rows are handled in list order, and each area keeps its own previous time, so
                // gaps are measured only between consecutive rows of the same area. Rows with
                // another Area value get no gap check. Every row is then written as 20
                // tab-separated fields: the 1-based row number, followed by the fields in the
                // order LoadLprResultFile's cases read them.
                for (int i = 0; i < listLprResult.Count; i++)
                {
                    wkTS = 0;
                    if (listLprResult[i].Area == 1)
                    {

                        if (recogTimeArea1Bef != null)
                        {
                            // Only a row with an earlier row in the same area gets a fresh
                            // AreaTimeDiff. The first row of an area keeps the value it already
                            // had, and the check below runs whenever that value is not the empty
                            // string.
                            listLprResult[i].AreaTimeDiff = GetTimeSpanString(recogTimeArea1Bef, listLprResult[i].RecogTime);
                        }
                        if (listLprResult[i].AreaTimeDiff != string.Empty)
                        {
                            int wkInt = 0;
                            tempDouble = 0.0;
                            // The span is multiplied by 1000 to give milliseconds. It is clamped
                            // at zero, so a time that goes backwards counts as no gap.
                            tempDouble = GetTimeSpan(recogTimeArea1Bef, listLprResult[i].RecogTime);
                            if (tempDouble < 0.0)
                            {
                                tempDouble = 0.0;
                            }
                            // Missed count is (gap ms - interval) / interval, with integer
                            // division after the cast. For FDH at 100 ms, a gap of 0.45 s gives
                            // (450 - 100) / 100 = 3 and is logged. A gap of 0.19 s gives 90 / 100
                            // = 0, and a clamped gap gives -1; neither is logged.
                            wkInt = (int)((tempDouble * 1000.0) - milliSecond) / milliSecond;

                            if (wkInt > 0)
                            {
                                missCount2 = missCount2 + 1;
                                resultAreaLine = string.Format("{0}\t{1}\t{2}\t{3}",
                                    missCount2
                                    , listLprResult[i].Area
                                    , recogTimeArea1Bef
                                    , wkInt);
                                sw2.WriteLine(resultAreaLine);
                            }
                        }

                        // Updated after the check, so the next area-1 row is measured from this
                        // one even when no gap was logged.
                        recogTimeArea1Bef = listLprResult[i].RecogTime;
                    }
                    else if (listLprResult[i].Area == 2)
                    {

                        if (recogTimeArea2Bef != null)
                        {
                            // Same steps as area 1, with its own previous time. missCount2 is
                            // shared, so numbering in MissingDataInfo.csv runs across both areas.
                            listLprResult[i].AreaTimeDiff = GetTimeSpanString(recogTimeArea2Bef, listLprResult[i].RecogTime);
                        }
                        if (listLprResult[i].AreaTimeDiff != string.Empty)
                        {
                            int wkInt = 0;
                            tempDouble = 0.0;
                            tempDouble = GetTimeSpan(recogTimeArea2Bef, listLprResult[i].RecogTime);
                            if (tempDouble < 0.0)
                            {
                                tempDouble = 0.0;
                            }
                            // With 5M or 4K at 200 ms, a gap of 1.0 s gives (1000 - 200) / 200 = 4
                            // missed recognitions.
                            wkInt = (int)((tempDouble * 1000.0) - milliSecond) / milliSecond;

                            if (wkInt > 0)
                            {
                                missCount2 = missCount2 + 1;
                                resultAreaLine = string.Format("{0}\t{1}\t{2}\t{3}",
                                    missCount2
                                    , listLprResult[i].Area
                                    , recogTimeArea2Bef
                                    , wkInt);
                                sw2.WriteLine(resultAreaLine);
                            }
                        }

                        recogTimeArea2Bef = listLprResult[i].RecogTime;
                    }
                    //本文
                    csvLine = string.Format("{0}\t{1}\t{2}\t{3}\t{4}\t{5}\t{6}\t{7}\t{8}\t{9}\t{10}\t{11}\t{12}\t{13}\t{14}\t{15}\t{16}\t{17}\t{18}\t{19}",
                         (i + 1)
                        , listLprResult[i].Detected
                        , listLprResult[i].JpegSavePath
                        , listLprResult[i].Pref
                        , listLprResult[i].ThreeNumber
                        , listLprResult[i].TypeHiragana
                        , listLprResult[i].FourNumber
                        , listLprResult[i].PlateCountID
                        , listLprResult[i].RecogTime
                        , listLprResult[i].Area
                        , listLprResult[i].Plate_Width
                        , listLprResult[i].Ppm
                        , listLprResult[i].BrightDiff
                        , listLprResult[i].AreaIn
                        , listLprResult[i].Plate_Lpoint
                        , listLprResult[i].Plate_Rpoint
                        , listLprResult[i].Level_Lo
                        , listLprResult[i].Level_Hi
                        , listLprResult[i].Score
                        , listLprResult[i].AreaTimeDiff);

                    //行を書き込む
                    sw.WriteLine(csvLine);

                }

                // Reached only after every row is written. The writers are closed in finally,
                // which flushes their buffers.
                retValue = true;
            }
            catch (ArgumentOutOfRangeException ex2)
            {
                ex = ex2;
                if (null != AcCommon.SharedInstance.AppLog) { AcCommon.SharedInstance.AppLog.WriteOld(ex.ToString()); }
                retValue = false;
            }
            catch (Exception ex2)
            {
                ex_1 = ex2;
                if (null != AcCommon.SharedInstance.AppLog) { AcCommon.SharedInstance.AppLog.WriteOld(ex_1.ToString()); }
                retValue = false;
            }
            finally
            {
                // Each writer is closed before its stream. Closing a StreamWriter flushes it and
                // closes the stream beneath, so the later stream Close has nothing left to do.
                if (null != sw)
                {
                    sw.Close();
                }
                if (null != fs)
                {
                    fs.Close();
                }
                if (null != sw2)
                {
                    sw2.Close();
                }
                if (null != fs2)
                {
                    fs2.Close();
                }
                if (null != sw3)
                {
                    sw3.Close();
                }
                if (null != fs3)
                {
                    fs3.Close();
                }
            }

            return retValue;
        }
    }

}

/*
 * Builds the camera controller's list of log sources and turns a settings text into camera CGI
 * requests. CreateLogInformation extends the base log list with HTTP pages and FTP folders or
 * files to fetch. Each Setdata1ParamToUpload method scans strSetData for keys from paired lookup
 * tables and turns each hit into a "name=value" pair. It appends one group of requests to the
 * caller's parallel method, command and parameter arrays, and replaces those ref arrays only when
 * a group was built. GetTimeSpanString formats a duration, and IsInAreaA tests whether a plate
 * rectangle lies strictly inside an area rectangle.
 */
using Lorvolin.Bus.AdminConsole.AcCommon;
using Lorvolin.Bus.AdminConsole.AcProtocol;
using Lorvolin.Bus.AdminConsole.AcRecCamCtrl;
using System;
using System.Collections.Generic;

namespace Lorvolin.Bus.AdminConsole.AcCamCtrl
{
    /// <summary>
    /// カメラコントローラ
    /// </summary>
    public partial class CamCtrl : DeviceCtrl
    {
        #region Protected メソッド
        /// <summary>
        /// ログファイル情報を作成する。
        /// </summary>
        protected override void CreateLogInformation()
        {
            // The base entries are added first, so the camera-specific entries below follow them
            // in m_LogInfoList in the order they are added here.
            base.CreateLogInformation();

            // A Fixed HTTP entry names one path, how its response is read (as a byte array), the
            // local file name to save it under, and the error class to use if fetching it fails.
            m_LogInfoList.Add(new LogInfoHttp(LogInfoHttp.CGITypes.Fixed
                                          , "/cgi-bin/get_syslog?list=top"
                                          , StdProtocolCommon.ResponseTypes.ByteArray, "setup_syslog_page1.html"
                                          , RetValErr.eErrClasses.E_RECCTRL_GET_SYSTEMLOG));

            // The Range1 entry has a {0} placeholder in both the path and the file name. It also
            // passes the values 1 and 40 and a result-check callback, and LogInfoHttp applies
            // these when it expands the entry.
            m_LogInfoList.Add(new LogInfoHttp(LogInfoHttp.CGITypes.Range1
                                          , "/cgi-bin/get_syslog?list=next&page={0}"
                                          , StdProtocolCommon.ResponseTypes.ByteArray, "setup_syslog_page{0}.html"
                                          , 1
                                          , 40
                                          , new LogInfoHttp.DelegateCheckCgiResult(CheckCGIResultSystemLog)
                                          , RetValErr.eErrClasses.E_RECCTRL_GET_SYSTEMLOG));

            m_LogInfoList.Add(new LogInfoHttp(LogInfoHttp.CGITypes.Fixed
                                          , "/cgi-bin/get_syslog?list=top"
                                          , StdProtocolCommon.ResponseTypes.ByteArray, "setup_syslog_page1.html"
                                          , RetValErr.eErrClasses.E_RECCTRL_GET_SYSTEMLOG));

            // The "page=1" form of the page is saved under a file name with no page number, so it
            // does not overwrite the numbered pages above.
            m_LogInfoList.Add(new LogInfoHttp(LogInfoHttp.CGITypes.Fixed
                                          , "/cgi-bin/get_syslog?page=1"
                                          , StdProtocolCommon.ResponseTypes.ByteArray, "setup_syslog_page.html"
                                          , RetValErr.eErrClasses.E_RECCTRL_GET_SYSTEMLOG));

            // The title bar page is listed under the same error class as the system log pages.
            m_LogInfoList.Add(new LogInfoHttp(LogInfoHttp.CGITypes.Fixed
                                          , "/live/titlebar_main.html"
                                          , StdProtocolCommon.ResponseTypes.ByteArray, "titlebar_main.html"
                                          , RetValErr.eErrClasses.E_RECCTRL_GET_SYSTEMLOG));

            // Each FTP Folder entry gives a drive, a folder on that drive and a local label for
            // the copied contents.
            m_LogInfoList.Add(new LogInfoFtp(LogInfoFtp.UnitTypes.Folder
                                          , "B:", "log"
                                          , "B_Drive"));

            m_LogInfoList.Add(new LogInfoFtp(LogInfoFtp.UnitTypes.Folder
                                          , "A:", "log"
                                          , "A_Drive"));

            // The folder "." takes the C: drive from its top level rather than from a subfolder.
            m_LogInfoList.Add(new LogInfoFtp(LogInfoFtp.UnitTypes.Folder
                                            , "C:", "."
                                            , "C_Drive"));

            // A File entry names one file, here .fatal.log at the top of C:, and reuses the
            // C_Drive label of the folder entry above.
            m_LogInfoList.Add(new LogInfoFtp(LogInfoFtp.UnitTypes.File
                                            , "C:", "."
                                            , ".fatal.log"
                                            , "C_Drive"));

            // The list is only added to here; fetching the entries is left to whoever reads
            // m_LogInfoList.
            return;
        }

        /// <summary>
        /// ファイルデータ欄を基に、設定値を作成する。(PromotionDDNS) カメラ
        /// SW396K : 保護等化設定
        /// </summary>
        /// <param name="strSetData">[I] ファイルデータ欄</param>
        /// <param name="iCGIhttpMethod">[O] CGI-HTTPメソッド</param>
        /// <param name="strCGIName">[O] コマンド</param>
        /// <param name="strCGIParm">[O] パラメータ</param>
        /// <returns>D_RETURN_SUCCESS:成功 D_RETURN_xxx:エラー</returns>
        protected int Setdata1ParamToUploadSW396v18(string strSetData, ref int[] iCGIhttpMethod, ref string[] strCGIName, ref string[] strCGIParm)
        {
            // Runs two stages on the same text: focus distance keys build a set_camfunc request,
            // then FOG keys build a get_camdetail request followed by two image_adjust requests.
            // Each stage counts as one group in iCGICnt.
            int iRetCode = 0;

            // The start time is taken before any work, so the debug timing in finally covers the
            // whole method, including failed runs.
            double elapsedTime = 0;//IK-50158
            DateTime uploaddatastartTime = DateTime.Now;   //IK-50158
            DateTime uploaddataendTime;
            string strLogValue;

            try
            {
                int iCGICnt = 0;
                int iCntPos = 0;
                int iStartPos = 0, iStrLen;

                string strCheckString;

                // lstCGIParms collects the "name=value" pairs of the stage in progress. The other
                // three lists stay in step, one entry per request.
                List<string> lstCGIParms = new List<string>();
                List<int> lstCGIhttpMethods = new List<int>();
                List<string> lstCGICommands = new List<string>();
                List<string> lstCGIParmsTmp = new List<string>();

                // The incoming entries are copied first, so new requests come after them.
                // strCGIName and strCGIParm must be at least as long as iCGIhttpMethod, or
                // indexing throws and the general catch returns its error code.
                for (int iCnt1 = 0; iCnt1 < iCGIhttpMethod.Length; iCnt1++)
                {
                    lstCGIhttpMethods.Add(iCGIhttpMethod[iCnt1]);
                    lstCGICommands.Add(strCGIName[iCnt1]);
                    lstCGIParmsTmp.Add(strCGIParm[iCnt1]);
                }

                // SET_FOCUSDISTANCE_TBL holds the keys to search for and
                // SET_PARAM_FOCUSDISTANCE_TBL the CGI names, matched by index, so both tables must
                // keep the same order.
                for (int iCnt1 = 0; iCnt1 < SET_FOCUSDISTANCE_TBL.Length; iCnt1++)
                {
                    iStartPos = 0;
                    iCntPos = 0;
                    iStrLen = 0;

                    // Only the first occurrence is used, and it may sit anywhere in the text, not
                    // just at the start of a line.
                    iStartPos = strSetData.IndexOf(SET_FOCUSDISTANCE_TBL[iCnt1], 0);
                    if (iStartPos >= 0)
                    {
                        // The value starts two characters after the key and ends two characters
                        // before the next newline. For a key K and text K,"7"\r\n, K is at 0, so
                        // the start is 0+1+2=3, the newline is at 6, and the length is 6-2-3=1,
                        // giving 7.
                        iCntPos = iStartPos + SET_FOCUSDISTANCE_TBL[iCnt1].Length + 2;
                        // If no newline follows, IndexOf gives -1, the length turns negative,
                        // Substring throws, and the general catch sets the error code.
                        iStrLen = strSetData.IndexOf("\n", iCntPos) - 2 - iCntPos;
                        strCheckString = strSetData.Substring(iCntPos, iStrLen);
                        lstCGIParms.Add(string.Format(@"{0}={1}", SET_PARAM_FOCUSDISTANCE_TBL[iCnt1], strCheckString));
                    }
                }
                // All focus pairs go out as one POST-style request (method 1) with the pairs
                // joined by CombainCGIParms.
                if (lstCGIParms.Count > 0)
                {
                    iCGICnt++;
                    lstCGIhttpMethods.Add(1);
                    lstCGICommands.Add(string.Format(@"/cgi-bin/set_camfunc"));
                    lstCGIParmsTmp.Add(CombainCGIParms(lstCGIParms));
                    // The list is cleared so the FOG stage starts with no focus pairs left in it.
                    lstCGIParms.Clear();
                }


                // 追加情報ファイルのデータ欄から付加情報（環境設定（下）－FOG）を取得する。
                for (int iCnt1 = 0; iCnt1 < SET_FOG_TBL.Length; iCnt1++)
                {
                    iStartPos = 0;
                    iCntPos = 0;
                    iStrLen = 0;

                    // "FOG," is the only key that must start a line, because its text can also
                    // appear inside longer keys. All other keys take their first match.
                    if (SET_FOG_TBL[iCnt1] == "FOG,")
                    {
                        while (true)
                        {
                            // IndexOf throws when the start index is past the end of the string,
                            // so the search stops before that happens. A start equal to the length
                            // is still allowed and simply finds nothing.
                            if (iStartPos > strSetData.Length) break;
                            iStartPos = strSetData.IndexOf(SET_FOG_TBL[iCnt1], iStartPos);
                            if (iStartPos < 0) break;

                            // The character just before the match must be a newline. A match at
                            // index 0 has no character before it, so Substring(-1, 1) throws and
                            // the method returns the general error code.
                            strCheckString = strSetData.Substring(iStartPos - 1, 1);
                            if (strCheckString == "\n")
                            {
                                // Here the offset is only +1, which skips the opening quote. For
                                // FOG,"1"\r\n the start is 0+4+1=5, the newline is at 8, and the
                                // length is 8-2-5=1, giving 1.
                                iCntPos = iStartPos + SET_FOG_TBL[iCnt1].Length + 1;
                                iStrLen = strSetData.IndexOf("\n", iCntPos) - 2 - iCntPos;
                                strCheckString = strSetData.Substring(iCntPos, iStrLen);

                                lstCGIParms.Add(string.Format(@"{0}={1}", SET_FOG_PARAM_TBL[iCnt1], strCheckString));
                                break;
                            }
                            // Advancing by one past a match that is not at the start of a line
                            // lets the next IndexOf find a later occurrence.
                            iStartPos = iStartPos + 1;
                        }
                    }
                    else
                    {
                        // Other FOG keys use the same +2/-2 rule as the focus keys, with a
                        // fallback for a value that has no newline after it.
                        iStartPos = strSetData.IndexOf(SET_FOG_TBL[iCnt1], 0);
                        if (iStartPos >= 0)
                        {
                            iCntPos = iStartPos + SET_FOG_TBL[iCnt1].Length + 2;
                            iStrLen = strSetData.IndexOf("\n", iCntPos) - 2 - iCntPos;
                            // With no newline after the value, the length is cut at the next
                            // double quote. For K,"7" at the end of the text, the start is 3, the
                            // quote is at 4, and the length is 4-3=1.
                            if (iStrLen < 0)
                            {
                                iStrLen = strSetData.IndexOf("\"", iCntPos) - iCntPos;
                            }


                            strCheckString = strSetData.Substring(iCntPos, iStrLen);

                            lstCGIParms.Add(string.Format(@"{0}={1}", SET_FOG_PARAM_TBL[iCnt1], strCheckString));
                        }
                    }
                }

                // One FOG group adds three entries but raises iCGICnt only once, so iCGICnt counts
                // groups, not requests.
                if (lstCGIParms.Count > 0)
                {
                    iCGICnt++;
                    lstCGIhttpMethods.Add(1);
                    lstCGICommands.Add(string.Format(@"/cgi-bin/get_camdetail"));
                    lstCGIParmsTmp.Add(string.Format(@"picture=detail"));
                    // The combined FOG pairs are sent in two image_adjust entries with the same
                    // parameter string, after the get_camdetail entry.
                    lstCGIhttpMethods.Add(1);//post=1
                    lstCGICommands.Add(string.Format(@"/cgi-bin/image_adjust"));
                    lstCGIParmsTmp.Add(CombainCGIParms(lstCGIParms));

                    lstCGIhttpMethods.Add(1);//post=1
                    lstCGICommands.Add(string.Format(@"/cgi-bin/image_adjust"));
                    lstCGIParmsTmp.Add(CombainCGIParms(lstCGIParms));

                    lstCGIParms.Clear();
                }


                // CGIパラメータを作成する。
                if (iCGICnt > 0)
                {
                    // The ref arrays are replaced only when a group was added; otherwise the
                    // caller keeps its own arrays. The replacement comes last, so an exception
                    // during parsing leaves the caller's arrays as they were passed in.
                    iCGIhttpMethod = lstCGIhttpMethods.ToArray();
                    strCGIName = lstCGICommands.ToArray();
                    strCGIParm = lstCGIParmsTmp.ToArray();
                }
                // This code is returned on the normal path, whether or not any key was found, and
                // finally checks it with IsSuccess.
                iRetCode =
                    MakeDllRetCode(5000
                                        , 5000);
            }
            catch (AdminConsoleException aceppEx)
            {
                // An AdminConsoleException keeps its own error code as the return value.
                WriteAppLog(aceppEx);
                iRetCode = (int)aceppEx.ErrorCode;
            }
            catch (Exception eppEx)
            {
                // Any other exception, such as a Substring out of range, maps to one fixed error
                // code after being logged.
                WriteAppLog(eppEx);
                iRetCode =
                    MakeDllRetCode(5005
                                        , 5002);
            }
            finally
            {
                // finally runs on every path, so the OK/NG label always matches the iRetCode that
                // is returned.
                if (IsSuccess(iRetCode))
                {
                    strLogValue = "OK";
                }
                else
                {
                    strLogValue = "NG";
                }

                uploaddataendTime = DateTime.Now;/*IK-50158*/
                TimeSpan elapsedSpan = uploaddataendTime - uploaddatastartTime;
                elapsedTime = elapsedSpan.TotalSeconds;
                // Debug.WriteLine runs only in builds with DEBUG defined, so release builds skip
                // this timing line.
                System.Diagnostics.Debug.WriteLine(string.Format("【所要時間】付加情報設定1パラメータ設定: {0}秒 結果:{1}",
                    elapsedTime, strLogValue));
            }

            return iRetCode;
        }
        #endregion

        /// <summary>
        /// ファイルデータ欄を基に、設定値を作成する。(PromotionDDNS) カメラ
        /// SP305L : 保護等化設定
        /// </summary>
        /// <param name="strSetData">[I] ファイルデータ欄</param>
        /// <param name="iCGIhttpMethod">[O] CGI-HTTPメソッド</param>
        /// <param name="strCGIName">[O] コマンド</param>
        /// <param name="strCGIParm">[O] パラメータ</param>
        /// <returns>D_RETURN_SUCCESS:成功 D_RETURN_xxx:エラー</returns>
        protected int Setdata1ParamToUploadSP305v18(string strSetData, ref int[] iCGIhttpMethod, ref string[] strCGIName, ref string[] strCGIParm)
        {
            // This method has only the FOG stage of the SW396 method, with no focus distance
            // stage. Here iCntPos holds the match position and iStartPos the value start, the
            // reverse of the SW396 method.
            int iRetCode = 0;

            double elapsedTime = 0;//IK-50158
            DateTime uploaddatastartTime = DateTime.Now;   //IK-50158
            DateTime uploaddataendTime;
            string strLogValue;

            try
            {
                int iCGICnt = 0;
                int iCntPos = 0;
                int iStartPos = 0, iStrLen;
                string strCheckString;

                List<string> lstCGIParms = new List<string>();
                List<int> lstCGIhttpMethods = new List<int>();
                List<string> lstCGICommands = new List<string>();
                List<string> lstCGIParmsTmp = new List<string>();

                // The existing requests are copied first under the same rule of equal-length
                // arrays, so the FOG entries come after them.
                for (int iCnt1 = 0; iCnt1 < iCGIhttpMethod.Length; iCnt1++)
                {
                    lstCGIhttpMethods.Add(iCGIhttpMethod[iCnt1]);
                    lstCGICommands.Add(strCGIName[iCnt1]);
                    lstCGIParmsTmp.Add(strCGIParm[iCnt1]);
                }


                // 追加情報ファイルのデータ欄から付加情報（カメラ設定－機能）を取得する。
                for (int iCnt1 = 0; iCnt1 < SET_FOG_TBL.Length; iCnt1++)
                {
                    iStartPos = 0;
                    iCntPos = 0;
                    iStrLen = 0;

                    // As in the SW396 method, only "FOG," must start a line. Its value is found
                    // with the +1/-2 offsets, and the other keys use +2/-2.
                    if (SET_FOG_TBL[iCnt1] == "FOG,")
                    {
                        while (true)
                        {
                            // This stops the scan before IndexOf could be given a start index past
                            // the end of the string.
                            if (iCntPos > strSetData.Length) break;
                            iCntPos = strSetData.IndexOf(SET_FOG_TBL[iCnt1], iCntPos);
                            if (iCntPos < 0) break;

                            // A "FOG," found at the very start of the text makes this Substring
                            // read index -1 and throw, which ends in the general error code.
                            strCheckString = strSetData.Substring(iCntPos - 1, 1);
                            if (strCheckString == "\n")
                            {
                                iStartPos = iCntPos + SET_FOG_TBL[iCnt1].Length + 1;
                                iStrLen = strSetData.IndexOf("\n", iStartPos) - 2 - iStartPos;
                                strCheckString = strSetData.Substring(iStartPos, iStrLen);

                                lstCGIParms.Add(string.Format(@"{0}={1}", SET_FOG_PARAM_TBL[iCnt1], strCheckString));
                                break;
                            }
                            iCntPos = iCntPos + 1;
                        }
                    }
                    else
                    {
                        iCntPos = strSetData.IndexOf(SET_FOG_TBL[iCnt1], 0);
                        if (iCntPos >= 0)
                        {
                            iStartPos = iCntPos + SET_FOG_TBL[iCnt1].Length + 2;
                            // When the value is on the last line with no newline, the length
                            // becomes negative and the next check falls back to the closing quote.
                            iStrLen = strSetData.IndexOf("\n", iStartPos) - 2 - iStartPos;
                            if (iStrLen < 0)
                            {
                                iStrLen = strSetData.IndexOf("\"", iStartPos) - iStartPos;
                            }


                            strCheckString = strSetData.Substring(iStartPos, iStrLen);

                            lstCGIParms.Add(string.Format(@"{0}={1}", SET_FOG_PARAM_TBL[iCnt1], strCheckString));
                        }
                    }
                }

                // The group is one get_camdetail request and two image_adjust requests carrying
                // the same joined pairs. It is added only when at least one FOG key matched.
                if (lstCGIParms.Count > 0)
                {
                    iCGICnt++;
                    lstCGIhttpMethods.Add(1);
                    lstCGICommands.Add(string.Format(@"/cgi-bin/get_camdetail"));
                    lstCGIParmsTmp.Add(string.Format(@"picture=detail"));
                    lstCGIhttpMethods.Add(1);//post=1
                    lstCGICommands.Add(string.Format(@"/cgi-bin/image_adjust"));
                    lstCGIParmsTmp.Add(CombainCGIParms(lstCGIParms));

                    lstCGIhttpMethods.Add(1);//post=1
                    lstCGICommands.Add(string.Format(@"/cgi-bin/image_adjust"));
                    lstCGIParmsTmp.Add(CombainCGIParms(lstCGIParms));

                    lstCGIParms.Clear();
                }


                // CGIパラメータを作成する。
                if (iCGICnt > 0)
                {
                    // With no FOG match, iCGICnt stays 0 and the caller's arrays are returned
                    // unchanged.
                    iCGIhttpMethod = lstCGIhttpMethods.ToArray();
                    strCGIName = lstCGICommands.ToArray();
                    strCGIParm = lstCGIParmsTmp.ToArray();
                }
                // The normal-path code is the same whether or not a group was added.
                iRetCode =
                    MakeDllRetCode(5000
                                        , 5000);
            }
            catch (AdminConsoleException aceppEx)
            {
                WriteAppLog(aceppEx);
                iRetCode = (int)aceppEx.ErrorCode;
            }
            catch (Exception eppEx)
            {
                WriteAppLog(eppEx);
                iRetCode =
                    MakeDllRetCode(5005
                                        , 5002);
            }
            finally
            {
                if (IsSuccess(iRetCode))
                {
                    strLogValue = "OK";
                }
                else
                {
                    strLogValue = "NG";
                }
                uploaddataendTime = DateTime.Now;/*IK-50158*/
                TimeSpan elapsedSpan = uploaddataendTime - uploaddatastartTime;
                elapsedTime = elapsedSpan.TotalSeconds;
                System.Diagnostics.Debug.WriteLine(string.Format("【所要時間】付加情報設定1パラメータ設定: {0}秒 結果:{1}",
                    elapsedTime, strLogValue));
            }

            return iRetCode;
        }

        /// <summary>
        /// ファイルデータ欄を基に、設定値を作成する。(PromotionDDNS) カメラ
        /// SC384K : フォーカス距離設定
        /// </summary>
        /// <param name="strSetData">[I] ファイルデータ欄</param>
        /// <param name="iCGIhttpMethod">[O] CGI-HTTPメソッド</param>
        /// <param name="strCGIName">[O] コマンド</param>
        /// <param name="strCGIParm">[O] パラメータ</param>
        /// <returns>D_RETURN_SUCCESS:成功 D_RETURN_xxx:エラー</returns>
        protected int Setdata1ParamToUploadSC384v18(string strSetData, ref int[] iCGIhttpMethod, ref string[] strCGIName, ref string[] strCGIParm)
        {
            // This method has only the focus distance stage: each matched key becomes a pair, and
            // all pairs together become one set_camfunc request.
            int iRetCode = 0;

            double elapsedTime = 0;//IK-50158
            DateTime uploaddatastartTime = DateTime.Now;   //IK-50158
            DateTime uploaddataendTime;
            string strLogValue;

            try
            {
                int iCGICnt = 0;
                int iCntPos = 0;
                int iStartPos = 0, iStrLen = 0;
                string strCheckString = null;

                List<string> lstCGIParms = new List<string>();
                List<int> lstCGIhttpMethods = new List<int>();
                List<string> lstCGICommands = new List<string>();
                List<string> lstCGIParmsTmp = new List<string>();

                // The existing entries are kept ahead of the new request. The three input arrays
                // must be at least as long as iCGIhttpMethod.
                for (int iCnt1 = 0; iCnt1 < iCGIhttpMethod.Length; iCnt1++)
                {
                    lstCGIhttpMethods.Add(iCGIhttpMethod[iCnt1]);
                    lstCGICommands.Add(strCGIName[iCnt1]);
                    lstCGIParmsTmp.Add(strCGIParm[iCnt1]);
                }

                for (int iCnt1 = 0; iCnt1 < SET_FOCUSDISTANCE_TBL.Length; iCnt1++)
                {
                    iStartPos = 0;
                    iCntPos = 0;
                    iStrLen = 0;

                    // The first occurrence anywhere in the text is used, with no check that it
                    // starts a line.
                    iCntPos = strSetData.IndexOf(SET_FOCUSDISTANCE_TBL[iCnt1], 0);
                    if (iCntPos >= 0)
                    {
                        // The offsets are +2 after the key and -2 before the newline, as in the
                        // SW396 focus stage. There is no quote fallback, so a last line without a
                        // newline throws and the method returns the general error code.
                        iStartPos = iCntPos + SET_FOCUSDISTANCE_TBL[iCnt1].Length + 2;
                        iStrLen = strSetData.IndexOf("\n", iStartPos) - 2 - iStartPos;
                        strCheckString = strSetData.Substring(iStartPos, iStrLen);
                        lstCGIParms.Add(string.Format(@"{0}={1}", SET_PARAM_FOCUSDISTANCE_TBL[iCnt1], strCheckString));
                    }
                }
                // A single set_camfunc request with method 1 carries every matched focus pair.
                if (lstCGIParms.Count > 0)
                {
                    iCGICnt++;
                    lstCGIhttpMethods.Add(1);
                    lstCGICommands.Add(string.Format(@"/cgi-bin/set_camfunc"));
                    lstCGIParmsTmp.Add(CombainCGIParms(lstCGIParms));
                    lstCGIParms.Clear();
                }



                // CGIパラメータを作成する。
                if (iCGICnt > 0)
                {
                    // The arrays are replaced only when the focus stage added its request.
                    iCGIhttpMethod = lstCGIhttpMethods.ToArray();
                    strCGIName = lstCGICommands.ToArray();
                    strCGIParm = lstCGIParmsTmp.ToArray();
                }
                iRetCode =
                    MakeDllRetCode(5000
                                        , 5000);
            }
            catch (AdminConsoleException aceppEx)
            {
                WriteAppLog(aceppEx);
                iRetCode = (int)aceppEx.ErrorCode;
            }
            catch (Exception eppEx)
            {
                WriteAppLog(eppEx);
                iRetCode =
                    MakeDllRetCode(5005
                                        , 5002);
            }
            finally
            {
                if (IsSuccess(iRetCode))
                {
                    strLogValue = "OK";
                }
                else
                {
                    strLogValue = "NG";
                }
                uploaddataendTime = DateTime.Now;/*IK-50158*/
                TimeSpan elapsedSpan = uploaddataendTime - uploaddatastartTime;
                elapsedTime = elapsedSpan.TotalSeconds;
                System.Diagnostics.Debug.WriteLine(string.Format("【所要時間】付加情報設定1パラメータ設定: {0}秒 結果:{1}",
                    elapsedTime, strLogValue));
            }

            return iRetCode;
        }

        /// <summary>
        /// ファイルデータ欄を基に、設定値を作成する。(PromotionDDNS) カメラ
        /// SW316LK : 保護等化設定
        /// </summary>
        /// <param name="strSetData">[I] ファイルデータ欄</param>
        /// <param name="iCGIhttpMethod">[O] CGI-HTTPメソッド</param>
        /// <param name="strCGIName">[O] コマンド</param>
        /// <param name="strCGIParm">[O] パラメータ</param>
        /// <returns>D_RETURN_SUCCESS:成功 D_RETURN_xxx:エラー</returns>
        protected int Setdata1ParamToUploadSW316Lv18(string strSetData, ref int[] iCGIhttpMethod, ref string[] strCGIName, ref string[] strCGIParm)
        {
            // This method does the same FOG stage as the SP305 method, but reads SET_FOG_316L_TBL
            // and SET_FOG_PARAM_316L_TBL, which must have the same length and order.
            int iRetCode = 0;

            double elapsedTime = 0;//IK-50158
            DateTime uploaddatastartTime = DateTime.Now;   //IK-50158
            DateTime uploaddataendTime;
            string strLogValue;

            try
            {
                int iCGICnt = 0;
                int iCntPos = 0;
                int iStartPos = 0, iStrLen;
                string strCheckString;

                List<string> lstCGIParms = new List<string>();
                List<int> lstCGIhttpMethods = new List<int>();
                List<string> lstCGICommands = new List<string>();
                List<string> lstCGIParmsTmp = new List<string>();

                // The caller's entries are copied ahead of the new ones, and the three arrays are
                // read at the same indices.
                for (int iCnt1 = 0; iCnt1 < iCGIhttpMethod.Length; iCnt1++)
                {
                    lstCGIhttpMethods.Add(iCGIhttpMethod[iCnt1]);
                    lstCGICommands.Add(strCGIName[iCnt1]);
                    lstCGIParmsTmp.Add(strCGIParm[iCnt1]);
                }


                // 追加情報ファイルのデータ欄から付加情報（カメラ設定－機能）を取得する。
                for (int iCnt1 = 0; iCnt1 < SET_FOG_316L_TBL.Length; iCnt1++)
                {
                    iStartPos = 0;
                    iCntPos = 0;
                    iStrLen = 0;

                    // Only the "FOG," entry of the 316L table must start a line. The other entries
                    // match anywhere in the text.
                    if (SET_FOG_316L_TBL[iCnt1] == "FOG,")
                    {
                        while (true)
                        {
                            if (iCntPos > strSetData.Length) break;
                            iCntPos = strSetData.IndexOf(SET_FOG_316L_TBL[iCnt1], iCntPos);
                            if (iCntPos < 0) break;

                            // The previous character must be a newline. A match at index 0 throws
                            // here and the method returns the general error code.
                            strCheckString = strSetData.Substring(iCntPos - 1, 1);
                            if (strCheckString == "\n")
                            {
                                iStartPos = iCntPos + SET_FOG_316L_TBL[iCnt1].Length + 1;
                                iStrLen = strSetData.IndexOf("\n", iStartPos) - 2 - iStartPos;
                                strCheckString = strSetData.Substring(iStartPos, iStrLen);

                                // The CGI name comes from the 316L parameter table at the same
                                // index as the matched key.
                                lstCGIParms.Add(string.Format(@"{0}={1}", SET_FOG_PARAM_316L_TBL[iCnt1], strCheckString));
                                break;
                            }
                            iCntPos = iCntPos + 1;
                        }
                    }
                    else
                    {
                        iCntPos = strSetData.IndexOf(SET_FOG_316L_TBL[iCnt1], 0);
                        if (iCntPos >= 0)
                        {
                            iStartPos = iCntPos + SET_FOG_316L_TBL[iCnt1].Length + 2;
                            iStrLen = strSetData.IndexOf("\n", iStartPos) - 2 - iStartPos;
                            if (iStrLen < 0)
                            {
                                iStrLen = strSetData.IndexOf("\"", iStartPos) - iStartPos;
                            }


                            strCheckString = strSetData.Substring(iStartPos, iStrLen);

                            lstCGIParms.Add(string.Format(@"{0}={1}", SET_FOG_PARAM_316L_TBL[iCnt1], strCheckString));
                        }
                    }
                }

                // The request group is the same three entries as in the other FOG methods, built
                // from the 316L pairs.
                if (lstCGIParms.Count > 0)
                {
                    iCGICnt++;
                    lstCGIhttpMethods.Add(1);
                    lstCGICommands.Add(string.Format(@"/cgi-bin/get_camdetail"));
                    lstCGIParmsTmp.Add(string.Format(@"picture=detail"));
                    lstCGIhttpMethods.Add(1);//post=1
                    lstCGICommands.Add(string.Format(@"/cgi-bin/image_adjust"));
                    lstCGIParmsTmp.Add(CombainCGIParms(lstCGIParms));

                    lstCGIhttpMethods.Add(1);//post=1
                    lstCGICommands.Add(string.Format(@"/cgi-bin/image_adjust"));
                    lstCGIParmsTmp.Add(CombainCGIParms(lstCGIParms));

                    lstCGIParms.Clear();
                }


                // CGIパラメータを作成する。
                if (iCGICnt > 0)
                {
                    // The caller's arrays are replaced only when a group was built.
                    iCGIhttpMethod = lstCGIhttpMethods.ToArray();
                    strCGIName = lstCGICommands.ToArray();
                    strCGIParm = lstCGIParmsTmp.ToArray();
                }
                iRetCode =
                    MakeDllRetCode(5000
                                        , 5000);
            }
            catch (AdminConsoleException aceppEx)
            {
                WriteAppLog(aceppEx);
                iRetCode = (int)aceppEx.ErrorCode;
            }
            catch (Exception eppEx)
            {
                WriteAppLog(eppEx);
                iRetCode =
                    MakeDllRetCode(5005
                                        , 5002);
            }
            finally
            {
                if (IsSuccess(iRetCode))
                {
                    strLogValue = "OK";
                }
                else
                {
                    strLogValue = "NG";
                }
                uploaddataendTime = DateTime.Now;/*IK-50158*/
                TimeSpan elapsedSpan = uploaddataendTime - uploaddatastartTime;
                elapsedTime = elapsedSpan.TotalSeconds;
                System.Diagnostics.Debug.WriteLine(string.Format("【所要時間】付加情報設定1パラメータ設定: {0}秒 結果:{1}",
                    elapsedTime, strLogValue));
            }

            return iRetCode;
        }
        /// <summary>
        /// ファイルデータ欄を基に、設定値を作成する。(PromotionDDNS) カメラ
        /// SW416LK : 保護等化設定
        /// HLC
        /// </summary>
        /// <param name="strSetData">[I] ファイルデータ欄</param>
        /// <param name="iCGIhttpMethod">[O] CGI-HTTPメソッド</param>
        /// <param name="strCGIName">[O] コマンド</param>
        /// <param name="strCGIParm">[O] パラメータ</param>
        /// <returns>D_RETURN_SUCCESS:成功 D_RETURN_xxx:エラー</returns>
        protected int Setdata1ParamToUploadHlc(string strSetData, ref int[] iCGIhttpMethod, ref string[] strCGIName, ref string[] strCGIParm)
        {
            // This method has the same structure as the FOG methods, but uses SET_HLC_TBL and
            // SET_HLC_PARAM_TBL, with "HLC," as the key that must start a line.
            int iRetCode = 0;

            double elapsedTime = 0;//IK-50158
            DateTime uploaddatastartTime = DateTime.Now;   //IK-50158
            DateTime uploaddataendTime;
            string strLogValue;

            try
            {
                int iCGICnt = 0;
                int iCntPos = 0;
                int iStartPos = 0, iStrLen;
                string strCheckString;

                List<string> lstCGIParms = new List<string>();
                List<int> lstCGIhttpMethods = new List<int>();
                List<string> lstCGICommands = new List<string>();
                List<string> lstCGIParmsTmp = new List<string>();

                // The existing requests come first in the new arrays, and the input arrays must be
                // at least as long as iCGIhttpMethod.
                for (int iCnt1 = 0; iCnt1 < iCGIhttpMethod.Length; iCnt1++)
                {
                    lstCGIhttpMethods.Add(iCGIhttpMethod[iCnt1]);
                    lstCGICommands.Add(strCGIName[iCnt1]);
                    lstCGIParmsTmp.Add(strCGIParm[iCnt1]);
                }


                // 追加情報ファイルのデータ欄から付加情報（カメラ設定－機能）を取得する。
                for (int iCnt1 = 0; iCnt1 < SET_HLC_TBL.Length; iCnt1++)
                {
                    iStartPos = 0;
                    iCntPos = 0;
                    iStrLen = 0;

                    // "HLC," is matched only at the start of a line. For HLC,"2"\r\n the start is
                    // 4+1=5, the newline is at 8, and the length is 8-2-5=1, giving 2.
                    if (SET_HLC_TBL[iCnt1] == "HLC,")
                    {
                        while (true)
                        {
                            if (iCntPos > strSetData.Length) break;
                            iCntPos = strSetData.IndexOf(SET_HLC_TBL[iCnt1], iCntPos);
                            if (iCntPos < 0) break;

                            // A match at the very start of the text has no character before it, so
                            // this Substring throws.
                            strCheckString = strSetData.Substring(iCntPos - 1, 1);
                            if (strCheckString == "\n")
                            {
                                iStartPos = iCntPos + SET_HLC_TBL[iCnt1].Length + 1;
                                iStrLen = strSetData.IndexOf("\n", iStartPos) - 2 - iStartPos;
                                strCheckString = strSetData.Substring(iStartPos, iStrLen);

                                lstCGIParms.Add(string.Format(@"{0}={1}", SET_HLC_PARAM_TBL[iCnt1], strCheckString));
                                break;
                            }
                            iCntPos = iCntPos + 1;
                        }
                    }
                    else
                    {
                        iCntPos = strSetData.IndexOf(SET_HLC_TBL[iCnt1], 0);
                        if (iCntPos >= 0)
                        {
                            iStartPos = iCntPos + SET_HLC_TBL[iCnt1].Length + 2;
                            // The other HLC keys use +2/-2 and fall back to the next double quote
                            // when no newline follows.
                            iStrLen = strSetData.IndexOf("\n", iStartPos) - 2 - iStartPos;
                            if (iStrLen < 0)
                            {
                                iStrLen = strSetData.IndexOf("\"", iStartPos) - iStartPos;
                            }


                            strCheckString = strSetData.Substring(iStartPos, iStrLen);

                            lstCGIParms.Add(string.Format(@"{0}={1}", SET_HLC_PARAM_TBL[iCnt1], strCheckString));
                        }
                    }
                }

                // The HLC pairs go out through the same get_camdetail request and two image_adjust
                // requests as the FOG pairs.
                if (lstCGIParms.Count > 0)
                {
                    iCGICnt++;
                    lstCGIhttpMethods.Add(1);
                    lstCGICommands.Add(string.Format(@"/cgi-bin/get_camdetail"));
                    lstCGIParmsTmp.Add(string.Format(@"picture=detail"));
                    lstCGIhttpMethods.Add(1);//post=1
                    lstCGICommands.Add(string.Format(@"/cgi-bin/image_adjust"));
                    lstCGIParmsTmp.Add(CombainCGIParms(lstCGIParms));

                    lstCGIhttpMethods.Add(1);//post=1
                    lstCGICommands.Add(string.Format(@"/cgi-bin/image_adjust"));
                    lstCGIParmsTmp.Add(CombainCGIParms(lstCGIParms));

                    lstCGIParms.Clear();
                }


                // CGIパラメータを作成する。
                if (iCGICnt > 0)
                {
                    // With no HLC key found, the caller's arrays are left as they were passed in.
                    iCGIhttpMethod = lstCGIhttpMethods.ToArray();
                    strCGIName = lstCGICommands.ToArray();
                    strCGIParm = lstCGIParmsTmp.ToArray();
                }
                iRetCode =
                    MakeDllRetCode(5000
                                        , 5000);
            }
            catch (AdminConsoleException aceppEx)
            {
                WriteAppLog(aceppEx);
                iRetCode = (int)aceppEx.ErrorCode;
            }
            catch (Exception eppEx)
            {
                WriteAppLog(eppEx);
                iRetCode =
                    MakeDllRetCode(5005
                                        , 5002);
            }
            finally
            {
                if (IsSuccess(iRetCode))
                {
                    strLogValue = "OK";
                }
                else
                {
                    strLogValue = "NG";
                }
                uploaddataendTime = DateTime.Now;/*IK-50158*/
                TimeSpan elapsedSpan = uploaddataendTime - uploaddatastartTime;
                elapsedTime = elapsedSpan.TotalSeconds;
                System.Diagnostics.Debug.WriteLine(string.Format("【所要時間】付加情報設定1パラメータ設定: {0}秒 結果:{1}",
                    elapsedTime, strLogValue));
            }

            return iRetCode;
        }

        /// <summary>
        /// SFTP情報を取得する
        /// </summary>
        protected virtual void SetFTPInfo()
        {
        }

        /// <summary>
        /// GetTimeSpan computes the value and this method only formats it as a double with the
        /// current culture, so the decimal separator depends on the machine's settings.
        /// </summary>
        protected string GetTimeSpanString(string startTime, string endTime)
        {           
            double elapsedTime = GetTimeSpan(startTime, endTime);
            return elapsedTime.ToString();
        }

        #region IsInAreaA
        /// <summary>
        /// 入り口Ａ上かを判定する。
        /// </summary>
        /// <param name="areaLpoint">入り口の開始座標時。左下座標）</param>
        /// <param name="areaRpoint">入り口の終了座標。（右上座標）</param>
        /// <param name="plateLpoint">車両の座標。（左下座標）</param>
        /// <param name="plateRpoint">車両の座標左上。（右上座標）</param>
        /// <returns>true: 範囲内 false:範囲外</returns>
        protected static bool IsInAreaA(
                 string areaLpoint,
                 string areaRpoint,
                 string plateLpoint,
                 string plateRpoint,
                 double rateX
                 )
        {
            // チェック
            if (string.IsNullOrEmpty(areaLpoint) ||
                string.IsNullOrEmpty(areaRpoint) ||
                string.IsNullOrEmpty(plateLpoint) ||
                string.IsNullOrEmpty(plateRpoint))
            {
                // Any missing coordinate string makes the result false rather than throwing.
                return false;
            }

            // Each point is an "x,y" string. A point without a comma makes indexing [1] throw, and
            // a value that is not a number makes double.Parse throw; neither is caught here.
            string[] areaLpointList = areaLpoint.Split(',');
            string[] areaRpointList = areaRpoint.Split(',');
            string[] plateLpointList = plateLpoint.Split(',');
            string[] plateRpointList = plateRpoint.Split(',');
            double[] dAreaInfo = new double[4];
            double[] dPlateInfo = new double[4];
            int isResult = 0;
            // The area width (right x minus left x) decides whether the horizontal margin is
            // scaled down.
            double dX2X1 = double.Parse(areaRpointList[0]) - double.Parse(areaLpointList[0]);
            // rateX is a margin cut from both the left and right edges of the area. The vertical
            // edges are never narrowed.
            double dEnterPlaceRateX = rateX;

            //sizeにより補正　エリアサイズは960×720前提
            if (dX2X1 < 960)
            {
                // For areas narrower than 960, the margin is scaled by width/960. With a width of
                // 480 and rateX 30, the margin is 480*30/960=15. A width of 960 or more uses rateX
                // unchanged.
                dEnterPlaceRateX = dX2X1 * rateX / 960;
            }

            // The x bounds are shrunk inward by the margin. The y bounds use the area points as
            // given, so the left point's y must be the smaller one or no plate can fit.
            dAreaInfo[0] = double.Parse(areaLpointList[0]) + dEnterPlaceRateX;
            dAreaInfo[1] = double.Parse(areaLpointList[1]);
            dAreaInfo[2] = double.Parse(areaRpointList[0]) - dEnterPlaceRateX;
            dAreaInfo[3] = double.Parse(areaRpointList[1]);
            // The plate's left and right points are read the same way, with x first and y second.
            dPlateInfo[0] = double.Parse(plateLpointList[0]);
            dPlateInfo[1] = double.Parse(plateLpointList[1]);
            dPlateInfo[2] = double.Parse(plateRpointList[0]);
            dPlateInfo[3] = double.Parse(plateRpointList[1]);

            // 車両－左下座標がエリアのＸ座標内で
            if (dAreaInfo[0] < dPlateInfo[0] && dPlateInfo[0] < dAreaInfo[2])
            {
                // 車両－左下座標がエリアのＹ座標内で
                if (dAreaInfo[1] < dPlateInfo[1] && dPlateInfo[1] < dAreaInfo[3])
                {
                    // 車両－右上座標がエリアのＸ座標内で
                    if (dAreaInfo[0] < dPlateInfo[2] && dPlateInfo[2] < dAreaInfo[2])
                    {
                        // All comparisons are strict, so a corner lying exactly on a shrunk edge
                        // counts as outside. With the area x range 115..565 and y range 50..400, a
                        // plate from (120,60) to (300,200) passes every test.
                        if (dAreaInfo[1] < dPlateInfo[3] && dPlateInfo[3] < dAreaInfo[3])
                        {
                            // Both plate corners lie inside the rectangle, and the rectangle is
                            // convex, so the whole plate box lies inside it.
                            isResult = 1;
                        }
                    }
                }
            }

            // 範囲内かどうかを判定
            return (isResult == 1);
        }
        #endregion
    }
}

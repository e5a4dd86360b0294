/*
 * Gives setdata-based camera controllers two kinds of helper: a multipart POST of a scene file to
 * data_upload, and extraction of one quoted value from setdata text laid out as name,"value" lines
 * ending in CR LF. The upload returns a packed class/detail code and logs the URI, status,
 * response and OS error on failure. The extractors need the caller to supply the position where
 * the name was found, for example from IndexOf.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Net;
using Lorvolin.Bus.AdminConsole.AcCommon;
using Lorvolin.Bus.AdminConsole.AcProtocol;
using Lorvolin.Bus.AdminConsole.AcRecCamCtrl;

namespace Lorvolin.Bus.AdminConsole.AcCamCtrl
{
    /// <summary>
    /// 付加情報設定3(setdata)で設定を書き戻すカメラの共通クラス
    /// </summary>
    public class CamCtrlSetdata3 : CamCtrl
    {
        /// <summary>
        /// シーンファイルをカメラへ送信する(data_upload, kind=scenefile)。
        /// </summary>
        /// <param name="bAuth">認証の有無</param>
        /// <returns>戻り値(エラーコード上位2バイト、エラーコード下位2バイト)</returns>
        protected int UpdateSceneFileS2(IPAddress iPAddr, int nHttpPortNo, string strUserName, string strPassword, string strSceneFile,
                                        string modelName, bool bHttps, bool bAuth)
        {
            int ret;
            try
            {
                ProtocolHttp http = new ProtocolHttp(iPAddr, nHttpPortNo, strUserName, strPassword);
                if (bHttps)
                {
                    http.HostAddressHttps = ConvertIp.ToString(iPAddr.GetAddressBytes());
                }
                // The send timeout is derived from the scene file, and the receive timeout reuses
                // the same value.
                http.TimeoutSend = CalculateVersionUpSendTimeout(strSceneFile);
                http.TimeoutRecv = http.TimeoutSend;
                HttpCtrl = http;

                List<HttpContent> contents = new List<HttpContent>();
                contents.Add(new HttpContent(ProtocolHttp.ContentType.FILE, "setdata_pics", Path.GetFileName(strSceneFile), ProtocolHttp.EncryptType.NONE));
                // Besides the file part, the fixed fields datascorp=0 and kind=scenefile are sent
                // with EncryptType.NONE.
                contents.Add(new HttpContent(ProtocolHttp.ContentType.STRING, "datascorp", 0, ProtocolHttp.EncryptType.NONE));
                contents.Add(new HttpContent(ProtocolHttp.ContentType.STRING, "kind", "scenefile", ProtocolHttp.EncryptType.NONE));
                int status = -1;
                string response = string.Empty;
                ret = http.HttpPostOld("/cgi-bin/data_upload", new ReadOnlyCollection<HttpContent>(contents), strSceneFile, ref status, ref response, bAuth, ProtocolHttp.PostType.MULTIPART_FORMDATA, 1);
                if (!http.IsSuccess(ret))
                {
                    SharedInstance.AppLog.WriteOld(string.Format("CGI Err: Uri:{0:s} cgi:{1:s} httpState:{2:d} httpRes:{3:s} .NetErrText{4:s}",
                                                                 http.UriText, "upload", status, response, http.LastOsError));
                    // The detail here is the HTTP status, not ret; it stays -1 if the call never
                    // set it.
                    return MakeDllRetCode((int)RG_SETTING_ERR.RG_SETTING_ERR_UPLOAD_SETDATAGET, status);
                }
                ret = MakeDllRetCode(RAD_NORMAL_ALL, RAD_NORMAL_ALL);
            }
            catch (Exception ex)
            {
                WriteAppLog(ex);
                ret = MakeDllRetCode((int)RG_SETTING_ERR.RG_SETTING_ERR_UPLOAD_SETDATAGET, (int)RAD_SETTING_ERR.RAD_SETTING_ERR_UNKNOWN);
            }
            return ret;
        }

        /// <summary>
        /// 設定データ(「項目名,"値"」の行)から、見つかった位置の項目の値を取り出す。
        /// </summary>
        /// <param name="iIndex">項目名の位置</param>
        protected string GetSetDataValue1(string strSetData, string strName, int iIndex)
        {
            // Skips the name and ',"', and stops before '"' and CR of the line end.
            int start = iIndex + strName.Length + 2;
            // Example: NAME,"abc" followed by CR LF, with iIndex 0, gives start 6 and a newline at
            // 11, so the length is 11-2-6 = 3, which yields abc. With no newline after start, the
            // length is negative and Substring throws ArgumentOutOfRangeException.
            return strSetData.Substring(start, strSetData.IndexOf("\n", start) - 2 - start);
        }

        /// <summary>
        /// GetSetDataValue1 と同じく値を取り出す。最終行で改行がない場合は閉じ引用符までを値とする。
        /// </summary>
        protected string GetSetDataValue2(string strSetData, string strName, int iIndex)
        {
            int start = iIndex + strName.Length + 2;
            int length = strSetData.IndexOf("\n", start) - 2 - start;
            // On a last line with no newline, IndexOf returns -1. For NAME,"abc" this gives -1-2-6
            // = -9, so the length is instead measured to the closing quote at 9: 9-6 = 3, which
            // yields abc.
            if (length < 0)
            {
                length = strSetData.IndexOf("\"", start) - start;
            }
            return strSetData.Substring(start, length);
        }
    }
}

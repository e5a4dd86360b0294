/*
 * Extends a settings buffer with i-VMD bitmap values read from the camera, one line per value.
 * Nothing is requested unless the buffer already contains the text "IVMDINFO". When it does, the
 * CGI get_ivmd_bitmap is called with sel_condition 1 through 4. From each reply, the values of the
 * four keys in SET_IVMD_502_TBL are cut out. Each value is appended to resData as a UTF-8 line:
 * CGI_IVMD_<n>_<KEY>,"value" followed by CRLF. The elapsed time and an OK/NG result are written to
 * the debug output.
 */
namespace Lorvolin.Bus.AdminConsole.AcCamCtrl
{
    using MySys = System;

    /// <summary>
    /// NP502用カメラ制御機能クラス。
    /// </summary>
    /// <remarks>
    /// NP502用カメラ制御IF機能群。
    /// </remarks>
    public class CamCtrlNP502v7 : CamCtrlSetdata3
    {
        /// <summary>
        /// ビットマップ取得ワード
        /// </summary>
        protected static string[] SET_IVMD_502_TBL =  {
              "bitmap_det1="
            , "bitmap_det2="
            , "bitmap_det3="
            , "bitmap_mask="
        };

        /// <summary>
        /// 付加情報設定2 用：i-VMD用のビットマップ情報を取得する.
        /// </summary>
        /// <param name="ipAddr">カメラのIPアドレス.</param>
        /// <param name="resData">i-VMDビットマップのデータ配列.</param>
        /// <param name="bHttps">HTTPS通信を利用するかどうか</param>
        /// <returns>実行結果.</returns>
        /// <remarks>
        /// <list type = "bullet" >
        /// <item><description>カメラから「get_ivmd_bitmap?sel_condition=1」で最初の面を取得</description></item>
        /// <item><description>「get_ivmd_bitmap?sel_condition=2」で２つ目以降の面を取得（最大4面分）</description></item>
        /// <item><description>取得したbitmap_det+n,bitmap_maskのデータを
        /// 取得した順に「識別子名(数字含む),値」の形に整え、resDataの末尾に追加</description></item>
        /// <item><description>上記を４面分繰り返す</description></item>
        /// </list>
        /// </remarks>
        protected override int GetSetdata_iVMDBitmap(System.Net.IPAddress ipAddr, ref byte[] resData, bool bHttps)
        {
            int nResult = default(int);
            int idx;
            int select_index;
            int str_valid_len;
            int str_data_len;
            int lpszBufLen;
            string tempStr = default(string);
            string lineStr = default(string);
            string valueStr = default(string);
            string rsBuff = default(string);
            string getCGIdata = default(string);
            string strResult = default(string);
            byte[] lpszBuf = null;
            byte[] newByte = null;
            Lorvolin.Bus.AdminConsole.AcCommon.AdminConsoleException excp = null;
            MySys::Text.Encoding enc = default(MySys::Text.Encoding);
            MySys::Exception excpOther = default(MySys::Exception);

            rsBuff = null;
            lineStr = null;
            lpszBuf = null;
            newByte = null;
            excp = null;
            excpOther = null;

            MySys::DateTime start = System.DateTime.Now;
            // resData is decoded as ASCII only to test for the marker. Without the marker, success
            // is returned with no HTTP request.
            if (MySys::Text.Encoding.ASCII.GetString(resData).IndexOf("IVMDINFO", 0) < 0)
            {
                //0:成功
                return AcRecCamCtrl.DeviceCtrl.MakeDllRetCode((int)ACAConstants.DLLRetCode.Success, 5000);
            }

            try
            {
                Lorvolin.Bus.AdminConsole.AcProtocol.WebResult ires = null;

                AcProtocol.ProtocolHttp http = new AcProtocol.ProtocolHttp(ipAddr,
                                                                          this.m_nHttpPortNo,
                                                                          this.m_strAdminUserName,
                                                                          this.m_strAdminPassword);
                if (true == bHttps)
                {
                    http.HostAddressHttps = AcCommon.ConvertIp.ToString(ipAddr.GetAddressBytes());
                }

                // Four requests are made, with sel_condition 1, 2, 3 and 4. A non-success status
                // on any of them aborts the method with 5006 and that status.
                for (select_index = 1; select_index <= 4; ++select_index)
                {
                    getCGIdata = string.Format(@"/cgi-bin/get_ivmd_bitmap?sel_condition={0}", select_index);

                    // HTTPメソッド：GETを指定
                    ires = http.HttpGet(
                                   getCGIdata,             // CGIにはコマンド名称部のみを指定
                                   AcProtocol.StdProtocolCommon.ResponseTypes.String,    // 戻り値はテキスト形式を指定
                                   bHttps);

                    if (false == http.IsSuccess(ires.StatusCode))
                    {
                        throw new AcCommon.AdminConsoleException(
                                    AcRecCamCtrl.DeviceCtrl.MakeDllRetCode(
                                                    5006,
                                                    ires.StatusCode));
                    }

                    rsBuff = string.Copy(ires.ResponseString);
                    enc = System.Text.Encoding.UTF8;

                    for (idx = 0; idx < SET_IVMD_502_TBL.Length; ++idx)
                    {
                        str_valid_len = 0;
                        // A missing key aborts the method with 5006/5002. Lines already appended
                        // stay in the caller's resData, because resData is replaced after each
                        // key.
                        str_valid_len = rsBuff.IndexOf(SET_IVMD_502_TBL[idx], 0);
                        if (0 > str_valid_len)
                        {
                            throw new AcCommon.AdminConsoleException(
                                    AcRecCamCtrl.DeviceCtrl.MakeDllRetCode(
                                                    5006,
                                                    5002));
                        }

                        //resBuf内に存在するタグの中身数から改行を探し、求める値を算出
                        str_data_len = (SET_IVMD_502_TBL[idx].Length);
                        // The value runs from the end of the key up to the next CRLF. For example,
                        // "bitmap_mask=AB\r\n" found at index 10 has a key length of 12 and CRLF
                        // at 24. That gives 24 - 12 - 10 = 2 characters, "AB".
                        lpszBufLen = rsBuff.IndexOf("\r\n", str_valid_len) - str_data_len - str_valid_len;

                        // When no CRLF follows, IndexOf returns -1 and the length comes out
                        // negative, so the value is taken up to the end of the reply instead.
                        if (0 > lpszBufLen)
                        {
                            str_data_len = (SET_IVMD_502_TBL[idx].Length);
                            lpszBufLen = rsBuff.Length - str_data_len - str_valid_len;
                        }

                        valueStr = rsBuff.Substring(SET_IVMD_502_TBL[idx].Length + str_valid_len, lpszBufLen);
                        lineStr = null;
                        tempStr = SET_IVMD_502_TBL[idx].ToUpper();
                        string quotes = "\"";
                        // For example, page 2 and key "bitmap_det1=" give
                        // CGI_IVMD_2_BITMAP_DET1,"<value>" followed by CRLF.
                        lineStr = string.Concat("CGI_IVMD_", select_index, "_", tempStr.Substring(0, tempStr.Length - 1),
                            ",", quotes, valueStr, quotes, "\r\n");

                        lpszBuf = new byte[enc.GetByteCount(lineStr)];
                        lpszBuf = enc.GetBytes(lineStr);

                        // A new array holds the old bytes followed by the new line. A fully
                        // successful call therefore appends 4 pages × 4 keys = 16 lines.
                        newByte = new byte[resData.Length + lpszBuf.Length];
                        for (int x = 0; x < resData.Length; x++)
                        {
                            newByte[x] = resData[x];
                        }
                        for (int y = 0; y < lpszBuf.Length; y++)
                        {
                            newByte[resData.Length + y] = lpszBuf[y];
                        }

                        resData = newByte;

                    }
                    // Success is set after each page, so it stands as the result only when all
                    // four pages complete.
                    nResult = AcRecCamCtrl.DeviceCtrl.MakeDllRetCode(
                                            (int)ACAConstants.DLLRetCode.Success,
                                            (int)ACAConstants.HttpErrCode.Sucess);
                }
            }
            catch (AcCommon.AdminConsoleException excp2)
            {
                excp = excp2;
                this.WriteAppLog(excp);
                // The combined code stored in the exception becomes the return value.
                nResult = excp.ErrorCode;
            }
            catch (MySys.Exception excp2)
            {
                excpOther = excp2;
                this.WriteAppLog(excpOther);
                // Any other exception, such as a failed substring, is mapped to 5006/5002.
                nResult = AcRecCamCtrl.DeviceCtrl.MakeDllRetCode(5006, 5002);
            }
            finally
            {
                if (true == AcRecCamCtrl.DeviceCtrl.IsSuccess(nResult))
                {
                    strResult = "OK";
                }
                else
                {
                    strResult = "NG";
                }

                MySys::DateTime checkTime1 = MySys::DateTime.Now;
                // The time is measured from before the marker check, but the debug line is written
                // only when the HTTP part ran.
                MySys::TimeSpan ts1 = checkTime1 - start;
                MySys::Diagnostics.Debug.WriteLine(string.Format("【所要時間】付加情報設定2のi-VMDビットマップデータ取得: {0}秒 IPv4Address:{1} 結果:{2}", ts1.TotalSeconds, AcCommon.ConvertIp.ToString(ipAddr.GetAddressBytes()), strResult));
            }
            return nResult;
        }
    }
}

/*
 * Camera controller for model number 244 that differs from Model207CamController in its wait times
 * and in how setdata text is turned into CGI requests. Both the firmware-update wait and the
 * reboot wait start with a fixed 480000 ms sleep; the firmware wait then hands over to the base
 * class. Setdata3ParamMergeFlgToUpload reads the camera title and two groups of H.264 values from
 * the setdata text. It appends one request per group to four parallel lists (method, CGI path,
 * parameters, reboot flag) and skips any group whose DeviceCtrl.UploadCam flag is set.
 */
using Lorvolin.Bus.AdminConsole.AcCamCtrl;
using Lorvolin.Bus.AdminConsole.AcCommon;
using Lorvolin.Bus.AdminConsole.AcProtocol;
using Lorvolin.Bus.AdminConsole.AcRecCamCtrl;
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;

namespace Lorvolin.Bus.AdminConsole.AcCamCtrl
{
    /// <summary>
    /// S4150
    /// </summary>
    public class CamCtrlS4150 : Model207CamController
    {
        /// <summary>
        /// カメラ機種番号
        /// </summary>
        public override int ModelNo
        {
            // Fixed model number reported by this controller.
            get { return 244; }
        }

        public CamCtrlS4150()
        {
        }

        /// <summary>
        /// アップデート終了完待
        /// </summary>
        protected override int WaitForEndofUpdateFirmware(IPAddress iPAddress, int httpPortNo, string userName, string password, bool bHttps)
        {
            // 480000 ms is eight minutes; base polling starts only after that.
            System.Threading.Thread.Sleep(480000);
            return base.WaitForEndofUpdateFirmware(iPAddress, httpPortNo, userName, password, bHttps);
        }

        /// <summary>
        /// リブート完了待
        /// </summary>
        /// <returns>本I/F定義のエラーコード</returns>
        protected override int WaitForReboot()
        {
            // 約8分程度 待つことにする。
            System.Threading.Thread.Sleep(480000);

            return DeviceCtrl.MakeDllRetCode(5000, 5000);	// 正常終了
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// Setdata情報をCGI送信用に最適化して格納します。
        /// </summary>
        /// <param name="strSetData">setdata</param>
        /// <param name="iCGIhttpMethodList">送信メソッドタイプリスト</param>
        /// <param name="strCGINameList">送信先CGI名称リスト</param>
        /// <param name="strCGIParmList">送信するCGIにセットするパラメータリスト</param>
        /// <param name="brebootList">送信完了後にリブートは必要かのリスト</param>
        /// <param name="mergeFlg">結合対象か否か</param>
        /// <returns>格納したCGIの件数</returns>
        protected override int Setdata3ParamMergeFlgToUpload(
            string strSetData, List<int> iCGIhttpMethodList, List<string> strCGINameList,
            List<string> strCGIParmList, List<bool> brebootList, long mergeFlg)
        {
            // retIndex counts the requests added; each request adds exactly one entry to each of
            // the four lists, so they stay aligned by index.
            int retIndex = 0;
            List<string> cgitemp = new List<string>();
            
            if (!DeviceCtrl.UploadCam[(int)DeviceCtrl.UploadCamParam.CAMTITLE])    // カメラタイトル
            {
                string start = "CAMTITLE";
                int startindex = strSetData.IndexOf(start, 0);
                if (startindex >= 0)
                {
                    // The value starts two characters after the key and ends two characters before
                    // the next newline. Example: key at 0, length 8, so the value starts at 10;
                    // with the newline at 16 the length is 16 - 12 = 4, giving characters 10 to
                    // 13.
                    int StartValPos = startindex + start.Length + 2;
                    int lenVal = (strSetData.IndexOf("\n", StartValPos) - (2 + StartValPos));
                    string curVal = strSetData.Substring(StartValPos, lenVal);
                    retIndex++;

                    iCGIhttpMethodList.Add((int)DeviceCtrl.HttpMethods.Post);
                    strCGINameList.Add("/cgi-bin/set_basic");
                    strCGIParmList.Add(string.Format("cam_title={0}", curVal));
                    brebootList.Add(false);
                }
            }

            // Flag index 1 controls both H.264 groups; when it is set, neither set_h264 nor
            // set_h264_2 is queued.
            if (!DeviceCtrl.UploadCam[1])
            {
                int j = 0, i = 0;
                for (j = 0; j < CamCtrl.SET_H264_MULTI_ADDR_ST1_TBL.Length; j++)
                {
                    for (i = 0; i <= strSetData.Length; i++)
                    {
                        // A match whose next character is not "," is skipped and the search goes
                        // on from that position.
                        i = strSetData.IndexOf(CamCtrl.SET_H264_MULTI_ADDR_ST1_TBL[j], i);
                        if (i < 0)
                        {
                            break;
                        }
                        if (0 == string.Compare(
                            strSetData.Substring(
                                CamCtrl.SET_H264_MULTI_ADDR_ST1_TBL[j].Length + i, 1),
                                ","))
                        {
                            //条件に該当
                            break;
                        }
                    }
                    // A key not found moves on to the next table entry, so only the keys that are
                    // present end up in the request.
                    if (i < 0 || i > strSetData.Length)
                    {
                        continue;
                    }
                    int StartValPos = i + CamCtrl.SET_H264_MULTI_ADDR_ST1_TBL[j].Length + 2;
                    int lenVal = (strSetData.IndexOf("\n", StartValPos) - (2 + StartValPos));
                    string curVal = strSetData.Substring(StartValPos, lenVal);
                    // Parameter names come from CGI_MULTI_ADDR_TBL at the same index j, so it must
                    // stay aligned with both SET tables.
                    cgitemp.Add(string.Format("{0}={1}", CamCtrl.CGI_MULTI_ADDR_TBL[j], curVal));
                }

                //H264の設定があればsettaaの1個目の項目を入れ込む。
                if (cgitemp.Count > 0)
                {
                    retIndex++;
                    strCGINameList.Add("/cgi-bin/set_h264");
                    iCGIhttpMethodList.Add((int)DeviceCtrl.HttpMethods.Post);
                    // All pairs found are joined into one parameter string, and cgitemp is cleared
                    // so that stream 2 starts empty.
                    strCGIParmList.Add(CombainCGIParms(cgitemp));
                    cgitemp.Clear();

                    brebootList.Add(false);
                }
                //２個目の項目を入れ込む。
                for (j = 0; j < CamCtrl.SET_H264_MULTI_ADDR_ST2_TBL.Length; j++)
                {
                    // Stream 2 keys use their first match with no comma check, unlike the stream 1
                    // search.
                    i = strSetData.IndexOf(CamCtrl.SET_H264_MULTI_ADDR_ST2_TBL[j], 0);
                    if (i >= 0)
                    {
                        int StartValPos = i + CamCtrl.SET_H264_MULTI_ADDR_ST2_TBL[j].Length + 2;
                        int lenVal = (strSetData.IndexOf("\n", StartValPos) - (2 + StartValPos));
                        string curVal = strSetData.Substring(StartValPos, lenVal);

                        cgitemp.Add(string.Format("{0}={1}", CamCtrl.CGI_MULTI_ADDR_TBL[j], curVal));
                    }
                }
                //H264_2の設定があればsettaaの2個目の項目を入れ込む。
                if (cgitemp.Count > 0)
                {
                    // 送信内容の情報を格納する。
                    retIndex++;
                    
                    // Uses the same parameter names as stream 1 and differs only in the CGI path.
                    strCGINameList.Add("/cgi-bin/set_h264_2");
                    iCGIhttpMethodList.Add((int)DeviceCtrl.HttpMethods.Post);
                    
                    strCGIParmList.Add(CombainCGIParms(cgitemp));
                    cgitemp.Clear();
                    
                    brebootList.Add(false);
                }
            }
            // Returns between 0 and 3, one for each request that was queued.
            return (retIndex);
        }
    }
}

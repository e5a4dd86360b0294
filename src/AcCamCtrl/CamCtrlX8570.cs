/*
 * Camera controller reporting model number 251 that works with four channels. Snapshot capture
 * fetches one bitmap per channel through the per-channel overload, saves all four as JPEG files
 * and disposes of them whether saving succeeds or fails. The firmware-update and reboot waits are
 * fixed 480000 ms sleeps, and the reboot wait returns success without contacting the camera.
 * Setdata3ParamMergeFlgToUpload turns keys found in a setup-data string into CGI requests by
 * appending to four parallel lists. It uses the static tables at the end of the class to pair
 * setup-data keys with CGI parameter names.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;
using System.Threading;
using System.Xml.XPath;
using Lorvolin.Bus.AdminConsole.AcCommon;
using Lorvolin.Bus.AdminConsole.AcFileIO;
using Lorvolin.Bus.AdminConsole.AcProtocol;
using Lorvolin.Bus.AdminConsole.AcRecCamCtrl;

namespace Lorvolin.Bus.AdminConsole.AcCamCtrl
{
    public class CamCtrlX8570 : Model207CamController
    {
        public override int ModelNo
        {
            get
            {
                const int RET_OK = 0;
                return (RET_OK + 251);
            }
        }

        public CamCtrlX8570()
        {
        }

        /// <summary>
        /// カメラ画像スナップショット取得
        /// </summary>
        /// <param name="iPAddr">カメラＩＰアドレス</param>
        /// <param name="nHttpPortNo">カメラＨＴＴＰポート番号</param>
        /// <param name="strUserName">ユーザ名</param>
        /// <param name="strPassword">パスワード</param>
        /// <param name="rootSavePath">保存パス</param>
        /// <param name="getInfo">取得情報</param>
        /// <param name="bHttps">https使用フラグ</param>
        /// <returns>エラーコード</returns>
        public override int GetSnapshotCameraImage(IPAddress iPAddr, int nHttpPortNo, string strUserName, string strPassword, string rootSavePath, ref DeviceCtrl.StGetInfo getInfo, bool bHttps)
        {
            int pcret;
            // There is one slot per channel; the array length of 4 bounds both loops, and fileName
            // is indexed in step with it.
            Bitmap[] bitimg = new Bitmap[4];
            string[] fileName = new string[4];
            // Each file is <name>_ChN_<address>.jpg under rootSavePath; for example, the name Gate
            // at index 0 gives Gate_Ch1_<address>.jpg, where the address text comes from
            // ConvertIp.
            fileName[0] = string.Format(CultureInfo.CurrentCulture, "{0}_{1}.jpg", string.Format("{0}{1}", getInfo.name, "_Ch1"), ConvertIp.ToString(iPAddr.GetAddressBytes()));             
            fileName[0] = Path.Combine(rootSavePath, fileName[0]);                                                
            fileName[1] = string.Format(CultureInfo.CurrentCulture, "{0}_{1}.jpg", string.Format("{0}{1}", getInfo.name, "_Ch2"), ConvertIp.ToString(iPAddr.GetAddressBytes()));                
            fileName[1] = Path.Combine(rootSavePath, fileName[1]);                                               
            fileName[2] = string.Format(CultureInfo.CurrentCulture, "{0}_{1}.jpg", string.Format("{0}{1}", getInfo.name, "_Ch3"), ConvertIp.ToString(iPAddr.GetAddressBytes()));                
            fileName[2] = Path.Combine(rootSavePath, fileName[2]);                                              
            fileName[3] = string.Format(CultureInfo.CurrentCulture, "{0}_{1}.jpg", string.Format("{0}{1}", getInfo.name, "_Ch4"), ConvertIp.ToString(iPAddr.GetAddressBytes()));               
            fileName[3] = Path.Combine(rootSavePath, fileName[3]);                                              

            // カメラ画像スナップショット取得要求
            for (int i = 0; i < bitimg.Length; i++)
            {
                // The loop index 0 to 3 is passed as the channel argument. The first failing
                // channel stops the loop, releases the bitmaps obtained so far and returns its
                // code unchanged.
                pcret = GetSnapshotCameraImage(iPAddr, nHttpPortNo, strUserName, strPassword, 640, ref bitimg[i], bHttps, i);
                if (!DeviceCtrl.IsSuccess(pcret))
                {
                    DisposeBitmaps(bitimg);
                    return pcret;
                }
            }

            // 取得したスナップショットをファイルに保存
            try
            {
                for (int i = 0; i < bitimg.Length; ++i)
                {
                    // If saving one channel throws, the later channels are not written, but files
                    // already saved stay on disk.
                    bitimg[i].Save(fileName[i], ImageFormat.Jpeg);
                }

                pcret = DeviceCtrl.MakeDllRetCode(DeviceCtrl.RetTypes.RET_OK, DeviceCtrl.RetDetail.OK);
            }
            catch (ArgumentNullException e)
            {
                // Both catch branches log the exception and return the same snapshot exception
                // code.
                SharedInstance.AppLog.WriteOld(e.ToString());
                pcret = DeviceCtrl.MakeDllRetCode(DeviceCtrl.RetTypes.RET_ERR_SNAPSHOT, DeviceCtrl.RetDetailSnapshot.NG_EXCEPTION);
            }
            catch (Exception e)
            {
                SharedInstance.AppLog.WriteOld(e.ToString());
                pcret = DeviceCtrl.MakeDllRetCode(DeviceCtrl.RetTypes.RET_ERR_SNAPSHOT, DeviceCtrl.RetDetailSnapshot.NG_EXCEPTION);
            }
            finally
            {
                // Runs after success and after a save error alike, so the bitmaps are released
                // before the method returns.
                DisposeBitmaps(bitimg);
            }

            return pcret;
        }

        /// <summary>
        /// リブート終了待ち（ファームアップ時）
        /// </summary>
        /// <param name="iPAddress">接続先のカメラのＩＰアドレス</param>
        /// <param name="httpPortNo">接続先のカメラのＨＴＴＰポート番号</param>
        /// <param name="userName">ユーザ名</param>
        /// <param name="password">パスワード</param>
        /// <param name="bHttps">https使用フラグ</param>
        /// <returns>DLL戻り値：エラーコード/0xFFFF:ファームVer変更不可/0x1001:ファームVer変更なし/0x0000:OK(ファームVer変更あり)(0xFFFF/0xFFFE以外で戻り)</returns>
        protected override int WaitForEndofUpdateFirmware(IPAddress iPAddress, int httpPortNo, string userName, string password, bool bHttps)
        {
            // The base firmware-update polling starts only after this fixed delay.
            Thread.Sleep(480000);       // 8min
            return base.WaitForEndofUpdateFirmware(iPAddress, httpPortNo, userName, password, bHttps);
        }

        /// <summary>
        /// リブート（レスポンスが無くなるまで待つ）
        /// </summary>
        /// <returns>エラーコード</returns>
        protected override int WaitForReboot()
        {
            // Sleeps 480000 ms (eight minutes) and returns success without querying the camera.
            Thread.Sleep(480000);
            return DeviceCtrl.MakeDllRetCode(DeviceCtrl.RetTypes.RET_OK, DeviceCtrl.RetDetail.OK);
        }

        // SETDATAコマンド3Param用CGI文字列組立(カメラ別担当部のみ)
        protected override int Setdata3ParamMergeFlgToUpload(string strSetData, List<int> iCGIhttpMethodList, List<string> strCGINameList, List<string> strCGIParmList, List<bool> brebootList, Int64 mergeFlg)
        {
            // Each increment of retcount pairs with one Add to each of the four lists, which keeps
            // them aligned by index. For example, setup data holding CAMTITLE and two H.264 keys
            // returns 2: one set_basic request and one combined setdata request.
            int retcount = 0;
            List<string> H264AddrPortF = new List<string>();

            // 基本設定  タイトル
            if (!DeviceCtrl.UploadCam[(int)DeviceCtrl.UploadCamParam.CAMTITLE])
            {
                string strName = "CAMTITLE";
                int iIndex = strSetData.IndexOf(strName, 0);
                if (iIndex >= 0)
                {
                    string strValue = null;
                    strValue = GetSetDataValue1(strSetData, strName, iIndex);
                    retcount = retcount + 1;
                    iCGIhttpMethodList.Add((int)DeviceCtrl.HttpMethods.Post);
                    strCGINameList.Add("/cgi-bin/set_basic");
                    // The title is sent as a POST to set_basic and marked as not needing a reboot.
                    strCGIParmList.Add(string.Format("cam_title={0}", strValue));
                    brebootList.Add(false);
                }
            }
            // H.264
            if (!DeviceCtrl.UploadCam[(int)DeviceCtrl.UploadCamParam.H264ST])
            {
                int j;
                // Index j pairs each SET table key with the CGI table name at the same position,
                // so each CGI table must have at least as many entries as its SET table.
                for (j = 0; j < SET_H264_MULTI_ADDR_CH_ST1_TBL.Length; j++)
                {
                    // The search is a substring match from the start of strSetData, so only the
                    // first occurrence of each key is read.
                    int iIndex = strSetData.IndexOf(SET_H264_MULTI_ADDR_CH_ST1_TBL[j], 0);
                    if (iIndex >= 0)
                    {
                        string strValue = null;
                        strValue = GetSetDataValue2(strSetData, SET_H264_MULTI_ADDR_CH_ST1_TBL[j], iIndex);
                        H264AddrPortF.Add(string.Format("{0}={1}", CGI_MULTI_ADDR_CH_ST1_TBL[j], strValue));
                    }
                }
                for (j = 0; j < SET_H264_MULTI_ADDR_CH_ST2_TBL.Length; j++)
                {
                    int iIndex = strSetData.IndexOf(SET_H264_MULTI_ADDR_CH_ST2_TBL[j], 0);
                    if (iIndex >= 0)
                    {
                        string strValue = null;
                        strValue = GetSetDataValue2(strSetData, SET_H264_MULTI_ADDR_CH_ST2_TBL[j], iIndex);
                        H264AddrPortF.Add(string.Format("{0}={1}", CGI_MULTI_ADDR_CH_ST2_TBL[j], strValue));
                    }
                }
                // All H.264 pairs found in both tables are merged into a single setdata request
                // rather than one request per key; nothing is appended when none were found.
                if (H264AddrPortF.Count > 0)
                {
                    retcount = retcount + 1;
                    iCGIhttpMethodList.Add((int)DeviceCtrl.HttpMethods.Post);
                    strCGINameList.Add("/cgi-bin/setdata");
                    strCGIParmList.Add(CombainCGIParms((H264AddrPortF)));
                    H264AddrPortF.Clear();
                    brebootList.Add(false);
                }
            }
            return retcount;
        }

        /// <summary>
        /// Setup-data keys read in the ST1 loop: address keys for channels 1 to 4, then port keys;
        /// the order must match CGI_MULTI_ADDR_CH_ST1_TBL.
        /// </summary>
        private static readonly string[] SET_H264_MULTI_ADDR_CH_ST1_TBL = {
            "H264MLADD_1_CH1",
            "H264MLADD_1_CH2",
            "H264MLADD_1_CH3",
            "H264MLADD_1_CH4",
            "H264MLPORT_CH1",
            "H264MLPORT_CH2",
            "H264MLPORT_CH3",
            "H264MLPORT_CH4"
        };
        private static readonly string[] SET_H264_MULTI_ADDR_CH_ST2_TBL = {
            "H264MLADD_2_CH1",
            "H264MLADD_2_CH2",
            "H264MLADD_2_CH3",
            "H264MLADD_2_CH4",
            "H264MLPORT_2_CH1",
            "H264MLPORT_2_CH2",
            "H264MLPORT_2_CH3",
            "H264MLPORT_2_CH4"
        };
        /// <summary>
        /// CGI parameter names written for the SET_H264_MULTI_ADDR_CH_ST1_TBL keys at the same
        /// index; each entry equals its key, so the names pass through unchanged.
        /// </summary>
        private static readonly string[] CGI_MULTI_ADDR_CH_ST1_TBL = {
            "H264MLADD_1_CH1",
            "H264MLADD_1_CH2",
            "H264MLADD_1_CH3",
            "H264MLADD_1_CH4",
            "H264MLPORT_CH1",
            "H264MLPORT_CH2",
            "H264MLPORT_CH3",
            "H264MLPORT_CH4",
        };
        /// <summary>
        /// Same pairing for the ST2 loop, matched index by index to SET_H264_MULTI_ADDR_CH_ST2_TBL.
        /// </summary>
        private static readonly string[] CGI_MULTI_ADDR_CH_ST2_TBL = {
            "H264MLADD_2_CH1",
            "H264MLADD_2_CH2",
            "H264MLADD_2_CH3",
            "H264MLADD_2_CH4",
            "H264MLPORT_2_CH1",
            "H264MLPORT_2_CH2",
            "H264MLPORT_2_CH3",
            "H264MLPORT_2_CH4",
        };
    }       // public class CamCtrlX8570 : Model207CamController
}           // namespace Lorvolin.Bus.AdminConsole.AcCamCtrl

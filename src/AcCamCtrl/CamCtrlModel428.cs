/*
 * Fetches one JPEG snapshot per channel from a two-channel camera and saves the images into a
 * folder, building on the base camera model class. The public overload names two output files,
 * then requests channel 0 and then channel 1 through the inherited per-channel overload, and stops
 * at the first failure. A failure triggers one retry with channel index -1, and that single image
 * is saved under both names. Otherwise each channel image is saved under its own name. The bitmap
 * array is passed to DisposeBitmaps in a finally block.
 */
namespace Lorvolin.Bus.AdminConsole.AcCamCtrl
{
    using Lorvolin.Bus.AdminConsole.AcRecCamCtrl;
    using System;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.IO;
    using System.Net;

    public class CamCtrlModel428 : CamCtrlModel361
    {
        /// <summary>
        /// 型式番号(WRエントリー用)
        /// </summary>
        public override int ModelNo
        {
            get
            {
                return 428;
            }
        }

        /// <summary>
        /// The result is the retry's failing code, MakeDllRetCode(5000, 5000) after saving, or
        /// MakeDllRetCode(7007, 5002) when saving throws.
        /// </summary>
        public override int GetSnapshotCameraImage(
            IPAddress iPAddr,
            int nHttpPortNo,
            string strUserName,
            string strPassword,
            string rootSavePath,
            ref AcRecCamCtrl.DeviceCtrl.StGetInfo getInfo,
            bool bHttps
            )
        {
            bool result = true;
            int retUnitCode;

            Bitmap[] bm = new Bitmap[2];

            string[] saveFilePath = new string[2];
            // With the name Cam, the file names become Cam_Ch1_<address>.jpg and
            // Cam_Ch2_<address>.jpg under rootSavePath.
            saveFilePath[0] = String.Format("{0}_{1}.jpg", getInfo.name + "_Ch1", AcCommon.ConvertIp.ToString(iPAddr.GetAddressBytes()));
            saveFilePath[0] = Path.Combine(rootSavePath, saveFilePath[0]);

            saveFilePath[1] = String.Format("{0}_{1}.jpg", getInfo.name + "_Ch2", AcCommon.ConvertIp.ToString(iPAddr.GetAddressBytes()));
            saveFilePath[1] = Path.Combine(rootSavePath, saveFilePath[1]);

            // Becomes true on the first failed channel request, and the loop then stops.
            bool isBadConnectCam = false;
            int idxCount;
            for (idxCount = 0; idxCount < 2; idxCount++)
            {
                // This call reaches the per-channel overload, which writes its image into
                // bm[idxCount] by ref.
                retUnitCode = GetSnapshotCameraImage(
                    iPAddr,
                    nHttpPortNo,
                    strUserName,
                    strPassword,
                    640,                //if use D1 aspect radio is wrong, so use 640
                    ref bm[idxCount],
                    bHttps,
                    idxCount
                    );
                if (!AcRecCamCtrl.DeviceCtrl.IsSuccess(retUnitCode))
                {
                    isBadConnectCam = true;
                    break;
                }
            }

            try
            {
                // result never changes from true, so this tests for a failed channel request.
                if (isBadConnectCam == result)
                {
                    // Only bm[0] is released and cleared before it is reused for the retry; bm[1]
                    // waits for the finally block.
                    if (bm[0] != null)
                    {
                        bm[0].Dispose();
                    }
                    bm[0] = null;
                    // Retries with index -1 rather than a channel number, filling bm[0].
                    retUnitCode = this.GetSnapshotCameraImage(
                        iPAddr,
                        nHttpPortNo,
                        strUserName,
                        strPassword,
                        640,                //if use D1 aspect radio is wrong, so use 640
                        ref bm[0],
                        bHttps,
                        -1
                        );
                    if (!AcRecCamCtrl.DeviceCtrl.IsSuccess(retUnitCode))
                    {
                        // Returning from inside try still runs finally, so the bitmaps are
                        // disposed.
                        return retUnitCode;
                    }

                    // The same image is saved under both channel names.
                    for (int i = 0; i < 2; i++)
                    {
                        bm[0].Save(saveFilePath[i], ImageFormat.Jpeg);
                    }


                    retUnitCode = DeviceCtrl.MakeDllRetCode(5000, 5000);
                }
                else
                {
                    // Both slots hold images, because the loop finished without breaking.
                    for (int i = 0; i < 2; i++)
                    {
                        bm[i].Save(saveFilePath[i], ImageFormat.Jpeg);
                    }

                    retUnitCode = DeviceCtrl.MakeDllRetCode(5000, 5000);
                }
            }
            catch (ArgumentNullException e)
            {
                // Any exception, null-argument or otherwise, is logged and mapped to one code.
                // Files saved before the throw stay on disk.
                AcCommon.SharedInstance.AppLog.WriteOld(e.ToString());
                retUnitCode = DeviceCtrl.MakeDllRetCode(7007, 5002);
            }
            catch (Exception ex)
            {
                AcCommon.SharedInstance.AppLog.WriteOld(ex.ToString());
                retUnitCode = DeviceCtrl.MakeDllRetCode(7007, 5002);
            }
            finally
            {
                DisposeBitmaps(bm);
            }
            return retUnitCode;
        }

        /// <summary>
        /// Each table holds four command names: two channel address entries (indexes 0 and 1), then
        /// two channel port entries (indexes 2 and 3). The SET_ and CGI_ tables for the same stream
        /// have identical contents.
        /// </summary>
        static string[] SET_H264_MULTI_ADDR_CH_ST1_TBL = new string[] {
            "H264MLADD_1_CH1",      //!< 0
            "H264MLADD_1_CH2",      //!< 1
            "H264MLPORT_CH1",       //!< 2
            "H264MLPORT_CH2",       //!< 3
        };

        /// <summary>
        /// H264マルチキャスト情報取得 ch1-ch2 st2用 CGIコマンドテーブル
        /// </summary>
        static string[] SET_H264_MULTI_ADDR_CH_ST2_TBL = new string[] {
            "H264MLADD_2_CH1",      //!< 0
            "H264MLADD_2_CH2",      //!< 1
            "H264MLPORT_2_CH1",     //!< 2
            "H264MLPORT_2_CH2",     //!< 3             
        };

        /// <summary>
        ///  H264マルチキャスト情報取得 st1用 CGIコマンドテーブル
        /// </summary>
        static string[] CGI_MULTI_ADDR_CH_ST1_TBL = new string[] {
            "H264MLADD_1_CH1",      //!< 0
            "H264MLADD_1_CH2",      //!< 1
            "H264MLPORT_CH1",       //!< 2
            "H264MLPORT_CH2",       //!< 3
        };

        /// <summary>
        /// H264マルチキャスト情報取得 st2用 CGIコマンドテーブル
        /// </summary>
        static string[] CGI_MULTI_ADDR_CH_ST2_TBL = new string[] {
            "H264MLADD_2_CH1",      //!< 0
            "H264MLADD_2_CH2",      //!< 1
            "H264MLPORT_2_CH1",     //!< 2
            "H264MLPORT_2_CH2",     //!< 3             
        };
    }
}

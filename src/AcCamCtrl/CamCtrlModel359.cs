/*
 * Fetches one JPEG snapshot per channel from a three-channel camera and writes the images into a
 * given folder; other behaviour comes from the base camera model class. The public overload builds
 * the three target paths, then calls the inherited per-channel overload for channels 0, 1 and 2 in
 * order, and stops at the first failure. If any channel failed, it makes one retry with channel
 * index -1 and writes that single image to all three paths. Otherwise each channel image goes to
 * its own path. A finally block passes the bitmaps to DisposeBitmaps, including on the early
 * return.
 */
namespace Lorvolin.Bus.AdminConsole.AcCamCtrl
{
    using Lorvolin.Bus.AdminConsole.AcRecCamCtrl;
    using System;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.IO;
    using System.Net;

    public class CamCtrlModel359 : CamCtrlModel361
    {
        /// <summary>
        /// 型式番号(WRエントリー用)
        /// </summary>
        public override int ModelNo
        {
            get
            {
                return 359;
            }
        }

        /// <summary>
        /// Returns a unit code from DeviceCtrl: the retry's code if the retry fails,
        /// MakeDllRetCode(5000, 5000) after the files are saved, or MakeDllRetCode(7007, 5002) if
        /// saving throws.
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

            Bitmap[] bm = new Bitmap[3];

            string[] saveFilePath = new string[3];
            // Each name is getInfo.name, a channel suffix, an underscore, the address text and
            // .jpg. For example, the name Cam gives Cam_Ch1_<address>.jpg inside rootSavePath. The
            // three paths differ only in the channel suffix.
            saveFilePath[0] = String.Format("{0}_{1}.jpg", getInfo.name + "_Ch1", AcCommon.ConvertIp.ToString(iPAddr.GetAddressBytes()));
            saveFilePath[0] = Path.Combine(rootSavePath, saveFilePath[0]);

            saveFilePath[1] = String.Format("{0}_{1}.jpg", getInfo.name + "_Ch2", AcCommon.ConvertIp.ToString(iPAddr.GetAddressBytes()));
            saveFilePath[1] = Path.Combine(rootSavePath, saveFilePath[1]);

            saveFilePath[2] = String.Format("{0}_{1}.jpg", getInfo.name + "_Ch3", AcCommon.ConvertIp.ToString(iPAddr.GetAddressBytes()));
            saveFilePath[2] = Path.Combine(rootSavePath, saveFilePath[2]);

            // Set on the first failed request; the loop breaks there, so later channels are not
            // requested.
            bool isBadConnectCam = false;
            int idxCount;
            for (idxCount = 0; idxCount < 3; idxCount++)
            {
                // This unqualified call goes to the per-channel overload, which fills bm[idxCount]
                // through ref.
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
                // result is always true, so this branch runs exactly when a channel request
                // failed.
                if (isBadConnectCam == result)
                {
                    // Only slot 0 is cleared before the retry. Images already fetched into other
                    // slots stay in the array until the finally block.
                    if (bm[0] != null)
                    {
                        bm[0].Dispose();
                    }
                    bm[0] = null;
                    // Retries with channel index -1 instead of a loop index; the single image
                    // lands in bm[0].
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
                        // The finally block still runs on this return, so the bitmaps are disposed
                        // here too.
                        return retUnitCode;
                    }

                    // The one retry image is written under all three channel paths, so the full
                    // set of files exists even after a partial failure.
                    for (int i = 0; i < 3; i++)
                    {
                        bm[0].Save(saveFilePath[i], ImageFormat.Jpeg);
                    }

                    retUnitCode = DeviceCtrl.MakeDllRetCode(5000, 5000);
                }
                else
                {
                    // No break occurred, so the loop filled all three slots.
                    for (int i = 0; i < 3; i++)
                    {
                        bm[i].Save(saveFilePath[i], ImageFormat.Jpeg);
                    }

                    retUnitCode = DeviceCtrl.MakeDllRetCode(5000, 5000);
                }
            }
            catch (ArgumentNullException e)
            {
                // Both handlers log and return the same code. If a Save throws partway through,
                // the files written before it remain on disk.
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
        /// Each table holds six command names: three channel address entries (indexes 0 to 2), then
        /// three channel port entries (indexes 3 to 5). The SET_ and CGI_ tables for the same
        /// stream have identical contents.
        /// </summary>
        static string[] SET_H264_MULTI_ADDR_CH_ST1_TBL = new string[] {
            "H264MLADD_1_CH1",      //!< 0
            "H264MLADD_1_CH2",      //!< 1
            "H264MLADD_1_CH3",      //!< 2
            "H264MLPORT_CH1",       //!< 3
            "H264MLPORT_CH2",       //!< 4
            "H264MLPORT_CH3",       //!< 5 
        };

        /// <summary>
        /// H264マルチキャスト情報取得 ch1-ch3 st2用 CGIコマンドテーブル
        /// </summary>
        static string[] SET_H264_MULTI_ADDR_CH_ST2_TBL = new string[] {
            "H264MLADD_2_CH1",      //!< 0
            "H264MLADD_2_CH2",      //!< 1
            "H264MLADD_2_CH3",      //!< 2
            "H264MLPORT_2_CH1",     //!< 3
            "H264MLPORT_2_CH2",     //!< 4
            "H264MLPORT_2_CH3",     //!< 5             
        };

        /// <summary>
        ///  H264マルチキャスト情報取得 ch1-ch3 st1用 CGIコマンドテーブル
        /// </summary>
        static string[] CGI_MULTI_ADDR_CH_ST1_TBL = new string[] {
            "H264MLADD_1_CH1",      //!< 0
            "H264MLADD_1_CH2",      //!< 1
            "H264MLADD_1_CH3",      //!< 2
            "H264MLPORT_CH1",       //!< 3
            "H264MLPORT_CH2",       //!< 4
            "H264MLPORT_CH3",       //!< 5 
        };

        /// <summary>
        /// H264マルチキャスト情報取得 ch1-ch3 st2用 CGIコマンドテーブル
        /// </summary>
        static string[] CGI_MULTI_ADDR_CH_ST2_TBL = new string[] {
            "H264MLADD_2_CH1",      //!< 0
            "H264MLADD_2_CH2",      //!< 1
            "H264MLADD_2_CH3",      //!< 2
            "H264MLPORT_2_CH1",     //!< 3
            "H264MLPORT_2_CH2",     //!< 4
            "H264MLPORT_2_CH3",     //!< 5             
        };
    }
}

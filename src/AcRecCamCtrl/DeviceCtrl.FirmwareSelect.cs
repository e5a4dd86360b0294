/*
 * Firmware selection for one camera (the firmselect job). It reads the camera firmware files of a
 * folder through FirmUpFileManager, fills m_CamTypeMaxVersion with FindCamTypeMaxVersion (newest
 * file first, so each model slot keeps its newest firmware), then applies the existing rules:
 * GetFirmVerUpType, GetCameraMaxFirmVerUpInfoByFirmVerUpKinds, GetCameraMaxFirmVerUpInfo,
 * ControlFirmwareTargetCheckBox and MultiUploadOldPTZDeviceCtrlProc.
 */
using System.Collections;
using Lorvolin.Bus.AdminConsole.AcCommon;
using Lorvolin.Bus.AdminConsole.AcFileIO;
using Lorvolin.Bus.AdminConsole.AcForms;
using Lorvolin.Bus.AdminConsole.AcSettingCtrl;

namespace Lorvolin.Bus.AdminConsole.AcRecCamCtrl
{
    public partial class DeviceCtrl
    {
        /// <summary>
        /// カメラ1台のファームを選ぶ
        /// </summary>
        /// <param name="firmwareFolder">ファームウエアフォルダ</param>
        /// <param name="devInfo">機器情報 (ModelNo, Version を読む。CheckBox, Result, FirmwarePath1/2, AfterVersion を設定)</param>
        /// <param name="firmVerUpKind">ファーム種別 (BISES/BUSES)</param>
        /// <param name="uploadType">転送種別。状態遷移制限で変わった種別を返す</param>
        /// <param name="firmwareStateTransitionLimit">状態遷移を許すか</param>
        /// <param name="searchType">検索種別</param>
        /// <returns>選んだファーム。なければ null (devInfo.Result にファームなしの結果)</returns>
        public static unsafe FirmVerUpInfo SelectCameraFirmware(string firmwareFolder, TargetDeviceInfo devInfo, SystemAdmin.eFirmVerUpKinds firmVerUpKind,
            ref DevSettingData.eFirmUploadType uploadType, bool firmwareStateTransitionLimit, eFimwareSearchType searchType)
        {
            FirmUpFileManager firmUpFileManager = new FirmUpFileManager(firmwareFolder, devInfo.Version);
            // 通常型式 561 とバイセス型式 561
            m_CamTypeMaxVersion = new ArrayList(new object[561 * 2]);
            int activeFileCount = 0;
            foreach (FirmVerUpInfo info in firmUpFileManager.FirmVerUpInfoList)
            {
                int modelNo = DeviceInfoBasic.ChangeModelNo(SystemAdmin.eSaDeviceKinds.Camera, info.m_fileName);
                if (0 <= modelNo)
                {
                    FindCamTypeMaxVersion((int)SystemAdmin.eSaDeviceKinds.Camera, modelNo, &activeFileCount, info);
                }
            }

            uploadType = GetFirmVerUpType(firmwareStateTransitionLimit, uploadType);
            int index = GetCameraMaxFirmVerUpInfoByFirmVerUpKinds(devInfo.ModelNo, firmVerUpKind);
            FirmVerUpInfo firmVerUpInfo = GetCameraMaxFirmVerUpInfo(uploadType, (FirmVerUpInfo)m_CamTypeMaxVersion[index], firmUpFileManager, searchType);

            string version = string.Empty;
            ControlFirmwareTargetCheckBox(firmVerUpInfo, devInfo, false, ref version);
            if (null != firmVerUpInfo)
            {
                MultiUploadOldPTZDeviceCtrlProc(firmVerUpInfo, devInfo);
            }
            return firmVerUpInfo;
        }
    }
}

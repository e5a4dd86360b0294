/*
 * Fills the shared support table with one control Type per device kind, model number and firmware
 * version pattern, so that FindCtrlClass can later pick a class for a connected device.
 * Registration only takes effect after CreateCtrlClassTableInstance has built the table. For each
 * model, a version key that is already present keeps its first Type. Models with several patterns
 * are searched in dictionary order, and the first matching key wins.
 */
using System;
using Lorvolin.Bus.AdminConsole.AcCommon;
using Lorvolin.Bus.AdminConsole.AcCamCtrl;
using Lorvolin.Bus.AdminConsole.AcRecCtrl;
using Lorvolin.Bus.AdminConsole.AcRecCamCtrl.MNOSwitch;

namespace Lorvolin.Bus.AdminConsole.AcRecCamCtrl
{
    public partial class DeviceCtrl
    {
        /// <summary>
        /// 機器制御クラスをサポート機器管理テーブルに登録する
        /// </summary>
        /// <remarks>
        /// 機種番号は各クラスの ModelNo (持たないクラスは SystemAdmin の機種番号)、
        /// バージョンキーはクラス名の版数 (v10x → "1.0*", v42 → "4.2*", 版数なし → "*.*") に従う。
        /// 数字の版数は古い順に登録する (版数なしの CreateInstance は後に登録した新しい版を選ぶため)。
        /// </remarks>
        protected static void RegisterDeviceCtrlClasses()
        {
            // The kinds are cast to int because the table is an array indexed by that value. A
            // kind outside 0 to 5 would throw IndexOutOfRangeException inside
            // AddDeviceCtrlClassTable.
            int cam = (int)SystemAdmin.eSaDeviceKinds.Camera;
            int rec = (int)SystemAdmin.eSaDeviceKinds.Recorder;
            int mno = (int)SystemAdmin.eSaDeviceKinds.MNOSwitch;

            // カメラ
            AddDeviceCtrlClassTable(cam, 132, typeof(CamCtrlSetdataS2), "*.*");
            // For a "*.*" key, any device major that contains a digit matches, and the class is
            // taken without checking the minor. These models therefore use one class for every
            // firmware.
            AddDeviceCtrlClassTable(cam, 207, typeof(Model207CamController), "*.*");
            AddDeviceCtrlClassTable(cam, 253, typeof(Model253CamController), "*.*");
            AddDeviceCtrlClassTable(cam, 288, typeof(CamCtrlBase), "*.*");
            AddDeviceCtrlClassTable(cam, 356, typeof(Model356CamCtrl), "*.*");
            AddDeviceCtrlClassTable(cam, 359, typeof(CamCtrlModel359), "*.*");
            AddDeviceCtrlClassTable(cam, 361, typeof(CamCtrlModel361), "*.*");
            AddDeviceCtrlClassTable(cam, 428, typeof(CamCtrlModel428), "*.*");
            AddDeviceCtrlClassTable(cam, 236, typeof(CamCtrlX6531), "*.*");
            AddDeviceCtrlClassTable(cam, 267, typeof(CamCtrlX6533L), "*.*");
            AddDeviceCtrlClassTable(cam, 251, typeof(CamCtrlX8570), "*.*");
            AddDeviceCtrlClassTable(cam, 244, typeof(CamCtrlS4150), "*.*");
            AddDeviceCtrlClassTable(cam, 202, typeof(CamCtrlSP104Wv42), "4.2*");
            AddDeviceCtrlClassTable(cam, 106, typeof(CamCtrlSW175v42), "4.2*");
            AddDeviceCtrlClassTable(cam, 55, typeof(CamCtrlSC384v18), "1.8*");
            // Model 55 has two keys. The search skips a key whose numeric major differs from the
            // device major, so a firmware major that neither key's major equals finds no class.
            AddDeviceCtrlClassTable(cam, 55, typeof(CamCtrlSC384v42), "4.2*");
            AddDeviceCtrlClassTable(cam, 173, typeof(CamCtrlSC364), "*.*");
            AddDeviceCtrlClassTable(cam, 178, typeof(CamCtrlSC382), "*.*");
            AddDeviceCtrlClassTable(cam, 58, typeof(CamCtrlSW355), "*.*");
            AddDeviceCtrlClassTable(cam, 60, typeof(CamCtrlSF346), "*.*");
            AddDeviceCtrlClassTable(cam, 98, typeof(CamCtrlSP509), "*.*");
            AddDeviceCtrlClassTable(cam, 310, typeof(CamCtrlTW310), "*.*");
            AddDeviceCtrlClassTable(cam, 100, typeof(CamCtrlGXE100), "*.*");
            // A model number taken from an enum shares one version dictionary with any other row
            // that uses the same number.
            AddDeviceCtrlClassTable(cam, (int)SystemAdmin.ModelCamera.GXE500, typeof(CamCtrlGXE500), "*.*");
            AddDeviceCtrlClassTable(cam, 230, typeof(CamCtrlNP502v7), "7.*");
            AddDeviceCtrlClassTable(cam, 234, typeof(CamCtrlSW598v15), "1.5*");
            // Model 234 gets a second key. Under FindVersion.IsMatchOrLater a same-major key that
            // does not match can still become the candidate, and a later key of equal or higher
            // version replaces it.
            AddDeviceCtrlClassTable(cam, 234, typeof(CamCtrlSW598v16), "1.6*");

            // レコーダ
            AddDeviceCtrlClassTable(rec, (int)SystemAdmin.ModelRecorder.NU101, typeof(RecCtrlNU101v10x), "1.0*");
            // Once the key major is read as 1, a recorder with another major finds no class for
            // these models. The differing numeric major is skipped before any candidate is
            // recorded.
            AddDeviceCtrlClassTable(rec, (int)SystemAdmin.ModelRecorder.NU201, typeof(RecCtrlNU201v10x), "1.0*");
            AddDeviceCtrlClassTable(rec, (int)SystemAdmin.ModelRecorder.NU300, typeof(RecCtrlNU300v10x), "1.0*");
            AddDeviceCtrlClassTable(rec, (int)SystemAdmin.ModelRecorder.NU301, typeof(RecCtrlNU301v10x), "1.0*");
            AddDeviceCtrlClassTable(rec, (int)SystemAdmin.ModelRecorder.EU101, typeof(RecCtrlEU101v10x), "1.0*");
            AddDeviceCtrlClassTable(rec, (int)SystemAdmin.ModelRecorder.EU201, typeof(RecCtrlEU201v10x), "1.0*");
            AddDeviceCtrlClassTable(rec, (int)SystemAdmin.ModelRecorder.EU301, typeof(RecCtrlEU301v10x), "1.0*");
            AddDeviceCtrlClassTable(rec, (int)SystemAdmin.ModelRecorder.EX310, typeof(RecCtrlEX310v10x), "1.0*");
            AddDeviceCtrlClassTable(rec, (int)SystemAdmin.ModelRecorder.NX310, typeof(RecCtrlNX310v10x), "1.0*");
            AddDeviceCtrlClassTable(rec, (int)SystemAdmin.ModelRecorder.NX410, typeof(RecCtrlNX410v10x), "1.0*");
            AddDeviceCtrlClassTable(rec, (int)SystemAdmin.ModelRecorder.NX510, typeof(RecCtrlNX510v10x), "1.0*");
            AddDeviceCtrlClassTable(rec, (int)SystemAdmin.ModelRecorder.NX210, typeof(RecCtrlNX210v10x), "1.0*");
            // When candidates are ranked under IsMatchOrLater, wildcards are read as 9, so "1.*"
            // counts as 1.9.
            AddDeviceCtrlClassTable(rec, (int)SystemAdmin.ModelRecorder.NX200, typeof(RecCtrlNX200), "1.*");
            AddDeviceCtrlClassTable(rec, (int)SystemAdmin.ModelRecorder.NX200, typeof(RecCtrlNX200v23x), "2.3*");
            AddDeviceCtrlClassTable(rec, (int)SystemAdmin.ModelRecorder.NX200, typeof(RecCtrlNX200v40x), "4.0*");
            AddDeviceCtrlClassTable(rec, (int)SystemAdmin.ModelRecorder.NX300, typeof(RecCtrlNX300), "*.*");
            AddDeviceCtrlClassTable(rec, (int)SystemAdmin.ModelRecorder.NX400, typeof(RecCtrlNX400), "1.*");
            AddDeviceCtrlClassTable(rec, (int)SystemAdmin.ModelRecorder.NX400, typeof(RecCtrlNX400v40x), "4.0*");

            // MNO スイッチ
            AddDeviceCtrlClassTable(mno, (int)SystemAdmin.ModelMNO.MnoMc1NewFw, typeof(MNOControl), "*.*");
            // Both MNO model numbers map to the same MNOControl Type, each under its own version
            // dictionary.
            AddDeviceCtrlClassTable(mno, (int)SystemAdmin.ModelMNO.MnoMc2NewFw, typeof(MNOControl), "*.*");
        }
    }
}

/*
 * Maps device names, including saved file names and paths, to a device kind and model number, and
 * answers per-model feature questions from fixed number tables. Every name lookup goes through
 * Find, which reduces the text with ModelPart and lets Match keep the longest camera-table or
 * recorder-enum name that the reduced text starts with. The ChangeModelNo and ChangeModelNoName
 * overloads differ in which kinds they search, whether they try an alternate name, and what they
 * return on failure. Storage kinds skip Find and are parsed against the ModelMNO member names.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Lorvolin.Bus.AdminConsole.AcCommon
{
    /// <summary>
    /// 機種名と機種番号(機種タイプ)の対応、および機種ごとの機能判定。
    /// 機種名はメーカ接頭辞("WV-" など)を除いた形で照合し、表の名前で始まる名前のうち最長のものを採る
    /// (例: "WV-SW458M" は SW458、"WV-X6533LN" は X6533L)。
    /// </summary>
    public static class DeviceInfoBasic
    {
        /// <summary>カメラの機種名と機種番号(機種番号はコントロールクラスの ModelNo と一致)</summary>
        private static readonly KeyValuePair<string, int>[] s_CameraModels =
        {
            new KeyValuePair<string, int>("GXE100", 100),
            new KeyValuePair<string, int>("SC384", 55),
            new KeyValuePair<string, int>("SC385", (int)SystemAdmin.ModelCamera.MODEL_CAMERA_WV_SC385),
            new KeyValuePair<string, int>("SW355", 58),
            new KeyValuePair<string, int>("SF346", 60),
            new KeyValuePair<string, int>("SF342", 61),
            new KeyValuePair<string, int>("SPW631", (int)SystemAdmin.ModelCamera.BB_SPW631),
            new KeyValuePair<string, int>("SP509", 98),
            new KeyValuePair<string, int>("SW175", 106),
            new KeyValuePair<string, int>("SC364", 173),
            new KeyValuePair<string, int>("SC382", 178),
            new KeyValuePair<string, int>("SP104W", 202),
            new KeyValuePair<string, int>("NP502", 230),
            new KeyValuePair<string, int>("SW598", 234),
            new KeyValuePair<string, int>("SW458", 235),
            new KeyValuePair<string, int>("X6531", 236),
            new KeyValuePair<string, int>("S4150", 244),
            new KeyValuePair<string, int>("X8570", 251),
            new KeyValuePair<string, int>("X6533L", (int)SystemAdmin.ModelCamera.MODEL_CAMERA_WV_X6533LN),
            new KeyValuePair<string, int>("X1551L", 288),
            new KeyValuePair<string, int>("S8544", 361),
            new KeyValuePair<string, int>("TW310", 310),
            new KeyValuePair<string, int>("GXE500", (int)SystemAdmin.ModelCamera.GXE500),
        };

        /// <summary>BB シリーズの機種番号の範囲</summary>
        private const int BbFirst = 62, BbLast = 81;

        /// <summary>S2 プラットフォーム機(CamCtrlSetdataS2 系列)。拡張アプリ(KMS)対応</summary>
        private static readonly int[] s_S2Models = { 132, 145, 207, 236, 244, 251, 253, 267, 288, 356, 359, 361, 428 };

        /// <summary>AI 対応機(CamCtrlBase 系列と CamCtrlModel361 系列)</summary>
        private static readonly int[] s_AIModels = { 288, 356, 359, 361, 428 };

        /// <summary>H.265 機(X シリーズ)</summary>
        private static readonly int[] s_H265Models = { 236, 251, 267 };

        /// <summary>HiSilicon 搭載機</summary>
        private static readonly int[] s_HiSiliconModels = { 244 };

        /// <summary>
        /// 機種名(と代用名称)からデバイス種別と機種番号を求める。
        /// 対応機種なら true。BB カメラは種別と番号を設定して false、不明な名前は -1, -1 で false。
        /// </summary>
        public static bool ChangeModelNo(string name, string altName, ref int devType, ref int modelNo)
        {
            // The alternate name is tried only when the first name matches in neither table; a
            // null entry fails in ModelPart and is skipped.
            foreach (string text in new[] { name, altName })
            {
                SystemAdmin.eSaDeviceKinds kind;
                int no;
                string modelName;
                if (Find(text, null, out kind, out no, out modelName))
                {
                    devType = (int)kind;
                    modelNo = no;
                    // A BB camera still sets devType and modelNo but returns false: "BB-SPW631"
                    // reduces to SPW631, which gives devType 1 and modelNo 62, and 62 lies in
                    // 62..81.
                    return !(kind == SystemAdmin.eSaDeviceKinds.Camera && IsModelCameraBB((SystemAdmin.ModelCamera)no));
                }
            }
            // The outputs are set to -1 only when neither name matched.
            devType = -1;
            modelNo = -1;
            return false;
        }

        /// <summary>
        /// 機種名からデバイス種別と機種番号を求める(代用名称なし)。
        /// </summary>
        public static bool ChangeModelNo(string name, ref int devType, ref int modelNo)
        {
            return ChangeModelNo(name, null, ref devType, ref modelNo);
        }

        /// <summary>
        /// 指定種別の機種番号を求める。名前に続けて代用名称を照合する。不明なら -1。
        /// Storage(MNO 対応機器)は SystemAdmin.ModelMNO のメンバ名と完全一致で照合する。
        /// </summary>
        public static int ChangeModelNo(SystemAdmin.eSaDeviceKinds kind, string name, string altName = null)
        {
            if (kind == SystemAdmin.eSaDeviceKinds.Storage)
            {
                SystemAdmin.ModelMNO mno;
                // The match ignores case but needs the whole member name, with no prefix stripping
                // and no alternate name; IsDefined also rejects numeric text such as "7", which
                // TryParse alone would accept.
                return (Enum.TryParse(name, true, out mno) && Enum.IsDefined(typeof(SystemAdmin.ModelMNO), mno)) ? (int)mno : -1;
            }
            int modelNo = -1;
            string modelName = null;
            // The local -1 stays when nothing matches, because ChangeModelNoName leaves its ref
            // arguments untouched on failure; kinds other than Camera and Recorder search no
            // table, so they always give -1 here.
            ChangeModelNoName(kind, name, altName, ref modelNo, ref modelName);
            return modelNo;
        }

        /// <summary>
        /// 保存ファイル名("機種名_IP_vバージョン" やそのパス)から指定種別の機種番号と機種名(接頭辞なし)を求める。
        /// 見つからなければ false で、引数は変更しない。
        /// </summary>
        public static bool ChangeModelNoName(SystemAdmin.eSaDeviceKinds kind, string text, ref int modelNo, ref string modelName)
        {
            return ChangeModelNoName(kind, text, null, ref modelNo, ref modelName);
        }

        /// <summary>
        /// ChangeModelNoName の代用名称付き。text で見つからなければ altName で照合する。
        /// </summary>
        public static bool ChangeModelNoName(SystemAdmin.eSaDeviceKinds kind, string text, string altName, ref int modelNo, ref string modelName)
        {
            foreach (string t in new[] { text, altName })
            {
                SystemAdmin.eSaDeviceKinds found;
                int no;
                string name;
                // Find writes only to locals, so a failed lookup never touches the caller's
                // modelNo or modelName.
                if (Find(t, kind, out found, out no, out name))
                {
                    modelNo = no;
                    modelName = name;
                    return true;
                }
            }
            return false;
        }

        /// <summary>BB シリーズのカメラか</summary>
        public static bool IsModelCameraBB(SystemAdmin.ModelCamera modelNo)
        {
            // The range is inclusive: 62 and 81 are BB, while 82 is not.
            return BbFirst <= (int)modelNo && (int)modelNo <= BbLast;
        }

        /// <summary>NX 系列のレコーダか</summary>
        public static bool IsModelRecorderNx(SystemAdmin.ModelRecorder modelNo)
        {
            // Undefined numbers are ruled out first; defined members whose names start with NX,
            // such as NX310, qualify, while NU101 and EX310 do not.
            return Enum.IsDefined(typeof(SystemAdmin.ModelRecorder), modelNo) && modelNo.ToString().StartsWith("NX", StringComparison.Ordinal);
        }

        /// <summary>拡張アプリ(KMS)対応機か</summary>
        public static bool IsModelKMS(SystemAdmin.ModelCamera modelNo)
        {
            return Array.IndexOf(s_S2Models, (int)modelNo) >= 0;
        }

        /// <summary>S2 プラットフォーム機か</summary>
        public static bool IsModelUniphierS2(SystemAdmin.ModelCamera modelNo)
        {
            // IsModelKMS and IsModelUniphierS2 read the same table, so they always agree.
            return Array.IndexOf(s_S2Models, (int)modelNo) >= 0;
        }

        /// <summary>AI 対応機か</summary>
        public static bool IsModelAI(SystemAdmin.ModelCamera modelNo)
        {
            return Array.IndexOf(s_AIModels, (int)modelNo) >= 0;
        }

        /// <summary>H.265 機か</summary>
        public static bool IsModelH265(SystemAdmin.ModelCamera modelNo)
        {
            return Array.IndexOf(s_H265Models, (int)modelNo) >= 0;
        }

        /// <summary>
        /// AI 対応種別: Maxim 搭載機は AIVMDFixed(種別 2)、S2 プラットフォーム機は BBEN(種別 1)、他は None。
        /// </summary>
        public static SystemAdmin.eExistAI IsModelUniphierS(SystemAdmin.ModelCamera modelNo)
        {
            // Maxim (87) is checked first because it is not in the S2 table; 236 gives BBEN, and
            // 55 gives None.
            if (modelNo == SystemAdmin.ModelCamera.Maxim)
            {
                return SystemAdmin.eExistAI.AIVMDFixed;
            }
            return IsModelUniphierS2(modelNo) ? SystemAdmin.eExistAI.BBEN : SystemAdmin.eExistAI.None;
        }

        /// <summary>HiSilicon 搭載機か(機種名で判定)</summary>
        public static bool IsModelHiSilicon(string modelName)
        {
            // Only the camera table is searched. An unknown name yields -1, which is not in the
            // table, so the answer is false, while "WV-S4150" gives 244 and true.
            int modelNo = ChangeModelNo(SystemAdmin.eSaDeviceKinds.Camera, modelName);
            return Array.IndexOf(s_HiSiliconModels, modelNo) >= 0;
        }

        /// <summary>
        /// 名前を機種表と照合する。kind が null ならカメラとレコーダの両方から最長一致を探す。
        /// </summary>
        private static bool Find(string text, SystemAdmin.eSaDeviceKinds? kind,
                                 out SystemAdmin.eSaDeviceKinds foundKind, out int modelNo, out string modelName)
        {
            // The outputs are reset first, so every false return reports NoDef, -1 and null.
            foundKind = SystemAdmin.eSaDeviceKinds.NoDef;
            modelNo = -1;
            modelName = null;
            string part = ModelPart(text);
            if (string.IsNullOrEmpty(part))
            {
                return false;
            }
            // A null kind searches cameras and then recorders against one shared best match, so a
            // longer recorder name can replace a camera match; any other kind searches nothing.
            if (kind == null || kind == SystemAdmin.eSaDeviceKinds.Camera)
            {
                foreach (KeyValuePair<string, int> model in s_CameraModels)
                {
                    Match(part, model.Key, model.Value, SystemAdmin.eSaDeviceKinds.Camera, ref foundKind, ref modelNo, ref modelName);
                }
            }
            if (kind == null || kind == SystemAdmin.eSaDeviceKinds.Recorder)
            {
                foreach (SystemAdmin.ModelRecorder model in Enum.GetValues(typeof(SystemAdmin.ModelRecorder)))
                {
                    Match(part, model.ToString(), (int)model, SystemAdmin.eSaDeviceKinds.Recorder, ref foundKind, ref modelNo, ref modelName);
                }
            }
            // Success is read from modelName because Match sets it only on a hit.
            return modelName != null;
        }

        /// <summary>
        /// part が name で始まり、これまでの一致より長ければ採用する
        /// </summary>
        private static void Match(string part, string name, int no, SystemAdmin.eSaDeviceKinds kind,
                                  ref SystemAdmin.eSaDeviceKinds foundKind, ref int modelNo, ref string modelName)
        {
            // The ordinal comparison works because part is already uppercase, and so are the table
            // and recorder names. The strict length test keeps the earlier entry when lengths are
            // equal. Example: "X6533LN" starts with X6533L but not with X6531, so 267 is chosen.
            if (part.StartsWith(name, StringComparison.Ordinal) && (modelName == null || modelName.Length < name.Length))
            {
                foundKind = kind;
                modelNo = no;
                modelName = name;
            }
        }

        /// <summary>
        /// 照合する機種名部分: パスならファイル名、最初の '_' まで、英字だけの接頭辞と '-' を除いて大文字にする
        /// (例: "C:\logs\WV-SC384_192.168.0.10_v1.00" は "SC384")
        /// </summary>
        private static string ModelPart(string text)
        {
            if (text == null)
            {
                return null;
            }
            // Trailing slashes are trimmed first, so a path that ends in a separator still yields
            // its last segment; with no separator, LastIndexOfAny gives -1 and the whole text is
            // kept.
            string part = text.Trim().TrimEnd('\\', '/');
            part = part.Substring(part.LastIndexOfAny(new[] { '\\', '/' }) + 1);
            // Everything from the first underscore on is dropped, which removes the IP and version
            // parts of a saved file name.
            int underscore = part.IndexOf('_');
            if (underscore >= 0)
            {
                part = part.Substring(0, underscore);
            }
            int hyphen = part.IndexOf('-');
            // Only a letters-only prefix before the first hyphen is removed. "WV-SW458M" becomes
            // "SW458M", while "SC384-2" keeps its hyphen because that prefix has digits; a leading
            // hyphen is also kept.
            if (hyphen > 0 && part.Substring(0, hyphen).All(char.IsLetter))
            {
                part = part.Substring(hyphen + 1);
            }
            // Uppercasing lets lowercase input such as "wv-sc384" match.
            return part.ToUpperInvariant();
        }
    }
}

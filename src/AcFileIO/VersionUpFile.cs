/*
 * Parses firmware file names of the form name_Vmajor.minor[_MID].ext into a firmware name, a
 * version and an intermediate flag. It also splits version strings into major and minor parts, as
 * text or as numbers. The name check requires the file to exist and, for camera firmware, a .bin
 * extension, and it returns a packed class and detail code from DeviceCtrl.MakeDllRetCode. The
 * parameterless constructor allows the version splitters to be used without a file, as
 * FirmUpFileManager does.
 */
using System.IO;
using System.Text.RegularExpressions;
using Lorvolin.Bus.AdminConsole.AcCommon;
using Lorvolin.Bus.AdminConsole.AcRecCamCtrl;

namespace Lorvolin.Bus.AdminConsole.AcFileIO
{
    /// <summary>
    /// バージョンアップファイル (ファイル名の解析とバージョン文字列の分解)
    /// ファイル名の形式: &lt;ファーム名&gt;_V&lt;メジャー&gt;.&lt;マイナー&gt;[_MID].&lt;拡張子&gt;
    /// 例: WV-SC385_V2.05.bin, WV-SC385_Bises_V1.12.bin, WV-SC385_V2.00_MID.bin (中間ファーム)
    /// </summary>
    public class VersionUpFile
    {
        /// <summary>
        /// バージョンアップファイルの種別
        /// </summary>
        public enum VersionUpFileType
        {
            /// <summary>レコーダーのシステムファーム (拡張子は問わない)</summary>
            System,
            /// <summary>カメラのファーム (.bin)</summary>
            PTZ_CAMERA_AUDIO,
        }

        /// <summary>
        /// ファーム更新の指定種別 (TargetDeviceInfo.FirmVerUpType)。0 は指定なし
        /// </summary>
        public enum FirmVerUpKindSpecify
        {
            /// <summary>
            /// The explicit 1 leaves 0 for no selection; FirmVerUpFileTypeFirmUpdateMode is 2 and
            /// FirmVerUpFileSignedFirmware is 3.
            /// </summary>
            FirmVerUpFileTypeTwoPartModel = 1,
            FirmVerUpFileTypeFirmUpdateMode,
            FirmVerUpFileSignedFirmware,
        }

        /// <summary>ファイルなし</summary>
        private const int DETAIL_FILE_NOT_FOUND = 5001;
        /// <summary>ファイル名の形式違い</summary>
        private const int DETAIL_INVALID_FILE_NAME = 5003;

        /// <summary>
        /// The name group is greedy, so for WV-SC385_Bises_V1.12.bin it captures WV-SC385_Bises.
        /// The V may be upper or lower case, and both version parts must be digits.
        /// </summary>
        private static readonly Regex s_fileNameFormat =
            new Regex(@"^(?<name>.+)_[Vv](?<ver>\d+\.\d+)(?<mid>_MID)?\.(?<ext>[A-Za-z0-9]+)$");

        private string m_filePath;

        /// <summary>
        /// バージョン分解だけに使うコンストラクタ
        /// </summary>
        public VersionUpFile() : this(string.Empty)
        {
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="filePath">バージョンアップファイルのパス</param>
        public VersionUpFile(string filePath)
        {
            m_filePath = filePath;
        }

        /// <summary>
        /// ファイル名がバージョンアップファイルの形式か調べ、ファーム名とバージョンを取り出す。
        /// result は必ず生成する(失敗時は Version が空)
        /// </summary>
        /// <returns>戻り値(クラス上位16ビット、詳細下位16ビット)</returns>
        public int CheckValidFormatVersionUpFile(VersionUpFileType fileType, ref ResultCheckFirmwareFileName result)
        {
            // Creating the result first means callers always get a non-null object, whose
            // FirmwareName and Version stay empty on failure.
            result = new ResultCheckFirmwareFileName();
            // An empty path, as set by the parameterless constructor, fails File.Exists and
            // returns detail 5001.
            if (!File.Exists(m_filePath))
            {
                return DeviceCtrl.MakeDllRetCode((int)RetValErr.eErrClasses.FWUpFile, DETAIL_FILE_NOT_FOUND);
            }
            // Only the file name is matched, so folder names that contain _V have no effect.
            Match match = s_fileNameFormat.Match(Path.GetFileName(m_filePath));
            if (!match.Success ||
                (fileType == VersionUpFileType.PTZ_CAMERA_AUDIO && match.Groups["ext"].Value.ToLowerInvariant() != "bin"))
            {
                return DeviceCtrl.MakeDllRetCode((int)RetValErr.eErrClasses.FWUpFile, DETAIL_INVALID_FILE_NAME);
            }
            result.FirmwareName = match.Groups["name"].Value;
            result.Version = match.Groups["ver"].Value;
            // The Success flag of the optional _MID group, not its text, marks an intermediate
            // firmware.
            result.IsIntermediate = match.Groups["mid"].Success;
            return DeviceCtrl.MakeDllRetCode(5000, 5000);
        }

        /// <summary>
        /// 戻り値が成功か
        /// </summary>
        public bool IsSuccess(int nRetCode)
        {
            return DeviceCtrl.IsSuccess(nRetCode);
        }

        /// <summary>
        /// バージョン文字列を最初の '.' でメジャーとマイナーの文字列に分ける ("1.*" → "1", "*")。
        /// マイナーは次の '.' まで。'.' がなければマイナーは空
        /// </summary>
        public void SplitVersion(string version, ref string major, ref string minor)
        {
            // Example: "1.0.12" gives major "1" and minor "0", and anything after the second dot
            // is dropped.
            string[] parts = version.Split('.');
            major = parts[0];
            minor = (parts.Length > 1) ? parts[1] : string.Empty;
        }

        /// <summary>
        /// バージョン文字列をメジャーとマイナーの数値に分ける ("V2.05b" → 2, 5)。
        /// 各部の最初の数字列を使い、数字がなければ 0
        /// </summary>
        public void SplitVersion(string version, ref int major, ref int minor)
        {
            string strMajor = null;
            string strMinor = null;
            SplitVersion(version, ref strMajor, ref strMinor);
            // Example: "V2.05b" splits into "V2" and "05b", which give 2 and 5; an empty minor
            // becomes 0.
            major = ToNumber(strMajor);
            minor = ToNumber(strMinor);
        }

        /// <summary>
        /// MNOスイッチのバージョン ("1.0.12" の形) を分ける。最初の数をメジャー、最後の数をマイナーとする
        /// </summary>
        public void SplitVersionMno(string version, ref int major, ref int minor)
        {
            string[] parts = version.Split('.');
            major = ToNumber(parts[0]);
            // Example: "1.0.12" gives 1 and 12, and the middle part is ignored; a version with no
            // dot gives minor 0.
            minor = (parts.Length > 1) ? ToNumber(parts[parts.Length - 1]) : 0;
        }

        private static int ToNumber(string text)
        {
            // A digit run beyond the int range makes int.Parse throw OverflowException.
            Match match = Regex.Match(text, @"\d+");
            return match.Success ? int.Parse(match.Value) : 0;
        }
    }
}

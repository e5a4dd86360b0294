/*
 * Scans a folder for .bin camera firmware whose names parse as VersionUpFile names, splits them
 * into regular and intermediate lists sorted newest first, and answers lookups by firmware name.
 * Versions become doubles of the form major.minor, with a two-digit minor, so they compare as
 * numbers. The device version given to the constructor is kept for deciding whether an
 * intermediate firmware must go on before the newest regular one. Both lists are built once in the
 * constructor, and every lookup relies on their order.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Lorvolin.Bus.AdminConsole.AcForms;

namespace Lorvolin.Bus.AdminConsole.AcFileIO
{
    /// <summary>
    /// フォルダ内のカメラファーム(*.bin)の一覧。ファイル名は VersionUpFile の形式。
    /// 通常ファームと中間ファーム(_MID)を別々に、バージョンの新しい順(同じなら更新日時の新しい順)に保持する
    /// </summary>
    public class FirmUpFileManager
    {
        private List<FirmVerUpInfo> m_firmList = new List<FirmVerUpInfo>();
        private List<FirmVerUpInfo> m_intermediateList = new List<FirmVerUpInfo>();
        /// <summary>
        /// Device version in the same numeric form as the file versions; a null or empty input
        /// becomes 0.
        /// </summary>
        private double m_deviceVersion;

        /// <summary>
        /// フォルダ内のファームを読み込む。形式に合わないファイルは除く
        /// </summary>
        /// <param name="folderPath">ファームウエアフォルダ</param>
        /// <param name="deviceVersion">対象機器の版数 (これ以下の中間ファームは当てない)</param>
        public FirmUpFileManager(string folderPath, string deviceVersion)
        {
            m_deviceVersion = ToVersionNumber(deviceVersion ?? string.Empty);
            // Directory.GetFiles throws when the folder does not exist, so the constructor fails
            // rather than producing empty lists.
            foreach (string path in Directory.GetFiles(folderPath, "*.bin"))
            {
                ResultCheckFirmwareFileName result = null;
                VersionUpFile file = new VersionUpFile(path);
                // Skips files that do not exist or whose names are not of the form
                // name_Vx.y[_MID].bin.
                if (!file.IsSuccess(file.CheckValidFormatVersionUpFile(VersionUpFile.VersionUpFileType.PTZ_CAMERA_AUDIO, ref result)))
                {
                    continue;
                }
                FirmVerUpInfo info = new FirmVerUpInfo();
                info.m_fullPath = path;
                info.m_fileName = Path.GetFileName(path);
                info.m_FirewareName = result.FirmwareName;
                info.m_Version = result.Version;
                // Example: "2.05" becomes 2.05, and "2.5" also becomes 2.05, because the minor
                // part is written with two digits.
                info.m_dVersion = ToVersionNumber(result.Version);
                info.m_update = File.GetLastWriteTime(path);
                (result.IsIntermediate ? m_intermediateList : m_firmList).Add(info);
            }
            // Ties on version are broken by last write time, so the most recently written copy of
            // a version comes first and is the one FirstOrDefault returns.
            m_firmList = m_firmList.OrderByDescending(f => f.m_dVersion).ThenByDescending(f => f.m_update).ToList();
            m_intermediateList = m_intermediateList.OrderByDescending(f => f.m_dVersion).ThenByDescending(f => f.m_update).ToList();
        }

        /// <summary>
        /// 通常ファームの一覧 (新しい順)
        /// </summary>
        public List<FirmVerUpInfo> FirmVerUpInfoList
        {
            get { return m_firmList; }
        }

        /// <summary>
        /// 同じファーム名で limitVersion 以下の最新の通常ファーム。なければ null
        /// </summary>
        public FirmVerUpInfo GetMaxFirmVerUpInfoByLimitVersion(string firmwareName, double limitVersion)
        {
            // Because the list is sorted newest first, the first match is the highest version not
            // above the limit; double.MaxValue gives the newest file of that name.
            return m_firmList.FirstOrDefault(f => f.m_FirewareName == firmwareName && f.m_dVersion <= limitVersion);
        }

        /// <summary>
        /// 同じファーム名の最新の中間ファーム。なければ null
        /// </summary>
        public FirmVerUpInfo GetMaybeIntermediateFirmVerUpInfo(string firmwareName)
        {
            return m_intermediateList.FirstOrDefault(f => f.m_FirewareName == firmwareName);
        }

        /// <summary>
        /// firmVerUpInfo が同じファーム名の最新版で、中間ファームより新しく、中間ファームが機器の版数より新しいか (先に中間ファームを当てる必要があるか)
        /// </summary>
        public bool IsCamTypeMaxVersion(FirmVerUpInfo firmVerUpInfo, FirmVerUpInfo intermediateFirmVerUpInfo)
        {
            // Example: regular files 3.00 and 2.50, intermediate 2.00, device 1.50. For the 3.00
            // file the newest is 3.00, 2.00 < 3.00 and 1.50 < 2.00, so the result is true. With
            // the device at 2.00 the last test fails and the result is false. Both arguments must
            // be non-null.
            FirmVerUpInfo max = GetMaxFirmVerUpInfoByLimitVersion(firmVerUpInfo.m_FirewareName, double.MaxValue);
            return max != null && max.m_dVersion == firmVerUpInfo.m_dVersion
                && intermediateFirmVerUpInfo.m_dVersion < firmVerUpInfo.m_dVersion
                && m_deviceVersion < intermediateFirmVerUpInfo.m_dVersion;
        }

        /// <summary>
        /// 版数 ("2.05"、"B2.20") を比べられる数 (メジャー.マイナー2桁) にする
        /// </summary>
        private static double ToVersionNumber(string version)
        {
            int major = 0;
            int minor = 0;
            // A throwaway VersionUpFile is created only to reach its instance SplitVersion; each
            // part takes its first run of digits, so "B2.20" gives 2 and 20.
            new VersionUpFile().SplitVersion(version, ref major, ref minor);
            // Formatting and parsing with the invariant culture keeps '.' as the decimal separator
            // whatever the machine's locale.
            return double.Parse(string.Format(CultureInfo.InvariantCulture, "{0}.{1:d2}", major, minor), CultureInfo.InvariantCulture);
        }
    }
}

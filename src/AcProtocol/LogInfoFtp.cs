/*
 * Describes one log fetched over FTP: drive, folder, optional file name and local folder to save
 * into, taken as a whole folder or one file. The file name is kept as the base class's
 * SaveFileName, which FileName returns, and the four-argument constructor leaves it empty.
 */
using Lorvolin.Bus.AdminConsole.AcRecCamCtrl;

namespace Lorvolin.Bus.AdminConsole.AcProtocol
{
    /// <summary>
    /// FTP で取得するログ
    /// </summary>
    public class LogInfoFtp : DeviceLogInfo
    {
        /// <summary>取得単位</summary>
        public enum UnitTypes
        {
            /// <summary>フォルダ一式</summary>
            Folder = 0,
            /// <summary>1ファイル</summary>
            File,
        }

        public LogInfoFtp(UnitTypes unitType, string driveName, string folderName, string saveFolderName)
            : this(unitType, driveName, folderName, string.Empty, saveFolderName)
        {
        }

        /// <summary>
        /// The scheme is always Ftp here.
        /// </summary>
        public LogInfoFtp(UnitTypes unitType, string driveName, string folderName, string fileName, string saveFolderName)
            : base(DeviceCtrl.UriSchemes.Ftp, fileName)
        {
            UnitType = unitType;
            DriveName = driveName;
            FolderName = folderName;
            SaveFolderName = saveFolderName;
        }

        public UnitTypes UnitType { get; }
        /// <summary>ドライブ(空なら移動しない)</summary>
        public string DriveName { get; }
        public string FolderName { get; }
        /// <summary>ファイル名(フォルダ単位では絞り込みの名前)</summary>
        public string FileName
        {
            get { return SaveFileName; }
        }
        /// <summary>保存先フォルダ名</summary>
        public string SaveFolderName { get; }
    }
}

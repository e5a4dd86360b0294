namespace Lorvolin.Bus.AdminConsole.AcProtocol
{
    /// <summary>
    /// FTP の LIST 結果の1項目
    /// </summary>
    public class FtpResultListDirectory
    {
        public FtpResultListDirectory(string name, bool isPath)
        {
            Name = name;
            IsPath = isPath;
        }

        /// <summary>名前</summary>
        public string Name { get; }
        /// <summary>true: フォルダ</summary>
        public bool IsPath { get; }
    }
}

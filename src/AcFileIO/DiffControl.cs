using System;
using System.IO;
using System.Text;

namespace Lorvolin.Bus.AdminConsole.AcFileIO
{
    /// <summary>
    /// 差分見直し用の設定データ保存 (ViewingData フォルダ)
    /// </summary>
    public class DiffControl
    {
        /// <summary>
        /// 設定データ (setdata の "KEY=VALUE" 行) を saveDir\fileName.txt にUTF-8で保存する。既存は上書き
        /// </summary>
        /// <returns>保存できたら true</returns>
        public bool SaveCGIFile(string setdata, string saveDir, string fileName)
        {
            try
            {
                Directory.CreateDirectory(saveDir);
                File.WriteAllText(Path.Combine(saveDir, fileName + ".txt"), setdata ?? string.Empty, Encoding.UTF8);
                return true;
            }
            catch (Exception ex)
            {
                AcCommon.SharedInstance.AppLog.WriteOld(ex.ToString());
                return false;
            }
        }
    }
}

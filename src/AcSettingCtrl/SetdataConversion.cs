/*
 * Compares the settings that were sent with the settings read back from a device. The constructor
 * and Clone each keep their own copy of the expected key/value pairs. SetdataDiffCheck takes the
 * read-back text, from memory or from the saved file, checks every expected key against it, and
 * lists each key that does not match.
 */
using System.Collections.Generic;
using System.IO;

namespace Lorvolin.Bus.AdminConsole.AcSettingCtrl
{
    /// <summary>
    /// 一括設定の差分チェック。送信した設定値と、送信後に機器から読み戻した設定データを比べる
    /// </summary>
    public class SetdataConversion
    {
        private readonly Dictionary<string, string> m_Expected;

        /// <summary>
        /// 送信した設定 (設定キー → 値) を指定して作成する
        /// </summary>
        public SetdataConversion(IDictionary<string, string> expected)
        {
            // Copying the dictionary means later changes to the caller's dictionary do not affect
            // this checker.
            m_Expected = new Dictionary<string, string>(expected);
        }

        /// <summary>
        /// 機器ごとのチェックに使う複製を作る (スレッド間で共有しない)
        /// </summary>
        public SetdataConversion Clone()
        {
            // Passing m_Expected through the constructor copies it again, so each clone gets its
            // own dictionary.
            return new SetdataConversion(m_Expected);
        }

        /// <summary>
        /// 読み戻した設定データ (camera.Setdata、空なら camera.SaveFilePath のファイル) の値が
        /// 送信した値と違う・無いキーを camera.DiffErrorDeviceProperty に入れる
        /// </summary>
        public void SetdataDiffCheck(ref DevSettingData camera)
        {
            string text = camera.Setdata;
            // The saved file is read only when Setdata is null or empty and the file exists.
            // Otherwise the check runs on Setdata as it is.
            if (string.IsNullOrEmpty(text) && File.Exists(camera.SaveFilePath))
            {
                text = File.ReadAllText(camera.SaveFilePath);
            }
            // Clearing first means keys flagged by an earlier check on the same object do not
            // carry over.
            camera.DiffErrorDeviceProperty.Clear();
            foreach (KeyValuePair<string, string> item in m_Expected)
            {
                // A null expected value is compared as an empty string. For example, with expected
                // {A:"1", B:null} and read-back A=2 and B empty, only A is added.
                if (DevSettingData.GetDataValue(item.Key, text) != (item.Value ?? string.Empty))
                {
                    camera.DiffErrorDeviceProperty.Add(item.Key);
                }
            }
        }
    }
}

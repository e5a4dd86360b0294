/*
 * Writes and reads a binary PCS container: a 28-byte header whose integer fields are stored
 * most-significant byte first, then the bytes of a .dat file from the save folder, an optional
 * settings block, and, when the per-entry counts add up to more than zero, a two-byte record count
 * plus one record per list entry. CreatePCSFile_MultiVer2 and CreatePCSFile_MultiVer3 build that
 * layout from the same inputs. They differ in the version number stamped into the header and in
 * when the per-entry pass clears the two trailing address fields. GetSystemcfgFromPCSFile and
 * GetSetdataFromPCSFile take the bytes of such a file and use header fields at offsets 4–11 and
 * 12–19 to cut out the dat section and to decode the settings section as UTF-8 text. Each method
 * reports through a code from MakeDllRetCode, passes caught exceptions to WriteAppLog and prints
 * its elapsed time and OK/NG result to the debug output.
 */
#pragma warning disable 1591
namespace Lorvolin.Bus.AdminConsole.AcCamCtrl
{
    #region ジア-ファイラー WG .NET用のC#コードコンバーター(some defualt-cases are not supported)

    using System;
    using System.Text;
    using System.Collections;
    using System.Diagnostics;
    using System.IO;
    using Lorvolin.Bus.AdminConsole.AcCommon;
    using Lorvolin.Bus.AdminConsole.AcRecCamCtrl;

    #endregion ジア-ファイラー WG .NET用のC#コードコンバーター(some defualt-cases are not supported)

    /// <summary>
    /// カメラの制御機能を提供するクラスです。 [Camera controll functions class]
    /// </summary>
    /// <remarks></remarks>
    public partial class CamCtrl : DeviceCtrl
    {
        #region Protected関数

        /// <summary>
        /// PCSファイルを生成する処理です。(ver2.0) [Create PCS files method]
        /// </summary>
        /// <param name="strWinSavePath"> [file path]</param>
        /// <param name="strWinSaveFileName"> [file name]</param>
        /// <param name="bsetData"> [setting binary data]</param>
        /// <param name="numDataList"> [Number data collection LIST]</param>
        /// <param name="addDataList"> [additional data collection LIST]</param>
        /// <param name="sizeDataList"> [size data collection LIST]</param>
        /// <param name="bCamEvrList"> [camera and evidence collection LIST]</param>
        /// <returns>処理が正常に行われたかの状態を返却する。[return value]</returns>
        /// <remarks></remarks>
        protected int CreatePCSFile_MultiVer2(string strWinSavePath, string strWinSaveFileName, ref byte[] bsetData, ref ArrayList numDataList, ref ArrayList addDataList, ref ArrayList sizeDataList, ref ArrayList bCamEvrList)
        {
            // Stays 0 when the save folder does not exist, because the only success assignment
            // sits inside that branch; in that case no .pcs file is written and the finally block
            // judges this 0 with IsSuccess.
            var rtn = default(int);
            // Start time for the elapsed-time line printed in the finally block, taken before any
            // file access so the whole operation is measured.
            DateTime tStart = DateTime.Now;
            // Used only to turn the two-character tag into the first header bytes; for these ASCII
            // letters UTF-8 gives exactly two bytes, which the 28-byte header size relies on.
            System.Text.Encoding enc = System.Text.Encoding.UTF8;

            byte[] tmpAdd = null;
            byte[] tmpSize = null;
            byte[] datData = null;
            // Each header buffer holds one field already reversed into most-significant-first
            // order; they are filled one by one and then copied into hDataByte at fixed offsets.
            byte[] pcsHeader_File_b = null;
            byte[] pcsHeader_DataSize_b = null;
            byte[] pcsHeader_SavedFlag_b = null;
            byte[] pcsHeader_DatFileSize_b = null;
            byte[] pcsHeader_SettingDataAdd_b = null;
            byte[] pcsHeader_SettingDataSize_b = null;
            byte[] pcsHeader_AddCorrespondNum_b = null;
            byte[] pcsHeader_AddDataSizeDataAdd_b = null;
            byte[] hDataByte = null;
            byte[] dataCountByte = null;
            // PCSファイルのパス
            string tmpPcs = string.Empty;
            // Running total of the first byte of every numDataList entry; when it ends above zero
            // it is written as a two-byte count before the per-entry records, and zero means no
            // records are written at all.
            int datacount = 0;
            // Byte length of the .dat file, left at 0 when the file is missing; it goes into
            // header bytes 8–11 and fixes where the settings block starts.
            int datFileSize = 0;
            // File offset of the settings block, computed as header size plus dat length, or 0
            // when no settings are passed.
            int settingDataAdd = 0;
            int settingDataSize = 0;
            // Header value for bytes 20–23; set to the offset just past the settings block
            // whenever an entry with camera/evidence data is counted.
            int camEvrNumAdd = 0;
            // Accumulates a length over all counted entries and is written to header bytes 24–27;
            // each new sum builds on the previous value, so a reset partway through the loop
            // discards everything added before it.
            int addDataSizeDataAdd = 0;

            byte[] addCorerspondNum_b = null;

            // Two-character tag that becomes header bytes 0–1.
            string sDAta = "";
            string filePath = "";

            // Assigned on both branches in the finally block before it is printed, so it needs no
            // initial value.
            string strResult;

            try
            {
                #region バリーベル定義

                // PCSファイル名を定義
                sDAta = "CS";
                // バージョンを定義
                ushort supportVer = 2;
                // ヘッダー部の要素数を定義
                int HEADER_SIZE = 28;

                #endregion バリーベル定義

                #region datファイル情報取得

                // 呼出し元から渡されたファイルパスを作成する。 [get parameter print]
                filePath = Path.Combine(strWinSavePath, strWinSaveFileName + ".dat");

                // datファイルが存在する場合 [if dat file exist]
                if (System.IO.File.Exists(filePath) == true)
                {
                    // Reads the whole file into memory; these bytes are later copied into the .pcs
                    // directly after the header, so datFileSize matches exactly what is written.
                    datData = File.ReadAllBytes(filePath);
                    datFileSize = datData.Length;
                }

                // 設定情報未発行の場合 [No setting information communications]
                if ((bsetData == null))
                {
                    // Zero address and size in the header mark that no settings follow, and
                    // GetSetdataFromPCSFile treats that pair as success with nothing to read.
                    // Otherwise the settings start right after the header and dat bytes: with a
                    // 1000-byte .dat file the address is 28 + 1000 = 1028 and the size is
                    // bsetData.Length.
                    settingDataAdd = 0; // 設定情報のアドレス
                    settingDataSize = 0; // 設定情報のサイズ
                }
                // 設定情報発行の場合 [setting information communications]
                else
                {
                    // 設定情報のアドレス(ヘッダー部とdatファイルの後) [setting information address]
                    settingDataAdd = datFileSize + HEADER_SIZE;
                    // 設定情報のサイズ
                    settingDataSize = bsetData.Length;
                }

                #endregion datファイル情報取得

                #region PCSファイル情報取得

                // 追加情報フラグ
                datacount = 0;
                // 埋め込みファイル用件数分ループを行う [Loop for the number of embedded files]
                for (int lcnt = 0; lcnt < numDataList.Count; lcnt++)
                {
                    // Per entry, the first byte of the numDataList entry is added to datacount.
                    // When the camera/evidence entry at the same index is non-null and the count
                    // is non-zero, camEvrNumAdd becomes settingDataAdd + settingDataSize and
                    // addDataSizeDataAdd grows by size length + camera/evidence length − 1 +
                    // numDataList entry length. Example: lengths 1, 5 and 1 add 1 + 5 − 1 + 1 = 6
                    // per entry, so two such entries give 12. Without settings both address terms
                    // are 0, so camEvrNumAdd stays 0.
                    if (numDataList != null)
                    {
                        // Only element 0 of this array feeds the count, while its full length is
                        // used in the address sum; an empty or null entry throws before the file
                        // is created, and the general catch turns that into a failure code.
                        tmpAdd = (byte[])numDataList[lcnt];
                        int ret = default(int);
                        // 数量値に数値以外が入った場合 [If it is not numeric]
                        if (!int.TryParse((tmpAdd[0].ToString()), out ret))
                        {
                            // Parsing a byte's decimal text yields its value 0–255, which is added
                            // into datacount; a failed parse clears the whole running total, not
                            // just this entry's share.
                            datacount = 0;
                        }
                        else
                        {
                            // 追加情報フラグ設定 [Set flag]
                            datacount = ret + datacount;
                        }
                        // カメラと対応証拠が1件以上ある場合 [If there are more than one camera and the corresponding evidence]
                        if (null != (byte[])bCamEvrList[lcnt] && datacount != 0)
                        {

                            // 追加情報
                            tmpAdd = (byte[])numDataList[lcnt];
                            // サイズデータ
                            tmpSize = (byte[])sizeDataList[lcnt];
                            // カメラと証拠
                            addCorerspondNum_b = (byte[])bCamEvrList[lcnt];


                            // カメラ証拠対応付けアドレス
                            camEvrNumAdd = settingDataSize + settingDataAdd;


                            // 追加情報　＋　カメラと対応証拠　＋　サイズ情報
                            addDataSizeDataAdd = tmpSize.Length + addCorerspondNum_b.Length - 1 + (tmpAdd.Length + addDataSizeDataAdd);
                        }
                        else if (datacount == 0)
                        {
                            // A zero running count clears both addresses. A null camera/evidence
                            // entry after counted ones keeps them, as nothing is written for it.
                            camEvrNumAdd = 0;
                            addDataSizeDataAdd = 0;
                        }
                    }
                    else
                    {
                        // Clears the count and both addresses, leaving zeros in the header and no
                        // per-entry records.
                        datacount = 0;
                        camEvrNumAdd = 0;
                        addDataSizeDataAdd = 0;
                    }
                }

                // Only a positive total gets an encoded count; dataCountByte stays null otherwise,
                // and the write step checks it before use.
                if ((datacount > 0))
                {
                    // BitConverter returns host order, low byte first on a little-endian host; the
                    // write step uses elements 1 and 0, so only the low 16 bits of the count reach
                    // the file.
                    dataCountByte = System.BitConverter.GetBytes(datacount);
                }

                #endregion PCSファイル情報取得

                // 保存先フォルダが存在する場合 [If the save folder exists]
                if (Directory.Exists(strWinSavePath))
                {
                    // The .pcs takes the same base name as the .dat input in the same folder;
                    // FileMode.Create replaces any existing file of that name.
                    tmpPcs = Path.Combine(strWinSavePath, strWinSaveFileName + ".pcs");
                    // Bytes go out one at a time in the order header, dat, settings, records; the
                    // offsets stored in the header assume exactly this order.
                    FileStream fs = new FileStream(tmpPcs, FileMode.Create, FileAccess.Write);
                    #region PCSファイルヘッダー生成

                    // PCSファイル名をbyte型に変換 [Convert PCS file name to byte]
                    pcsHeader_File_b = enc.GetBytes(sDAta);

                    // バージョンをbyte型に変換する [Convert version to byte]
                    byte[] versionByte = System.BitConverter.GetBytes(supportVer);
                    // Reversing the GetBytes output turns the host's low-byte-first order into
                    // most-significant-first on a little-endian host, the order both readers
                    // decode. Version 2 becomes 00 02 at bytes 2–3.
                    pcsHeader_SavedFlag_b = new byte[versionByte.Length];

                    for (var i = 0; i <= versionByte.Length - 1; i++)
                    {
                        pcsHeader_SavedFlag_b[i] = versionByte[versionByte.Length - i - 1];
                    }

                    // ヘッダー部の要素数をbyte型に変換する [Convert the number of elements of header part to byte]
                    byte[] headerSizeByte = System.BitConverter.GetBytes(HEADER_SIZE);
                    // The header size 28 is stored as 00 00 00 1C at bytes 4–7.
                    // GetSystemcfgFromPCSFile reads these bytes as a start address, and 28 is
                    // exactly where the dat bytes begin.
                    pcsHeader_DataSize_b = new byte[headerSizeByte.Length];

                    for (var i = 0; i <= headerSizeByte.Length - 1; i++)
                    {
                        pcsHeader_DataSize_b[i] = headerSizeByte[headerSizeByte.Length - i - 1];
                    }

                    // datファイルのサイズをbyte型に変換する [Convert the size of the dat file to bytes]
                    byte[] datSizeByte = System.BitConverter.GetBytes(datFileSize);
                    // Dat length at bytes 8–11, which GetSystemcfgFromPCSFile reads as the size of
                    // the block it extracts; a missing .dat gives 0 here, and that reader then
                    // reports an error.
                    pcsHeader_DatFileSize_b = new byte[datSizeByte.Length];

                    for (var i = 0; i <= datSizeByte.Length - 1; i++)
                    {
                        pcsHeader_DatFileSize_b[i] = datSizeByte[datSizeByte.Length - i - 1];
                    }

                    // 設定情報のアドレスをbyte型に変換する [Convert setting information address to byte]
                    byte[] setDataAddByte = System.BitConverter.GetBytes(settingDataAdd);
                    // Settings offset at bytes 12–15, read back by GetSetdataFromPCSFile as its
                    // start address.
                    pcsHeader_SettingDataAdd_b = new byte[setDataAddByte.Length];

                    for (var i = 0; i <= setDataAddByte.Length - 1; i++)
                    {
                        pcsHeader_SettingDataAdd_b[i] = setDataAddByte[setDataAddByte.Length - i - 1];
                    }

                    // 設定情報のサイズをbyte型に変換する [Convert the setting information size to byte]
                    byte[] setDataSizeByte = System.BitConverter.GetBytes(settingDataSize);
                    // Settings length at bytes 16–19, the byte count GetSetdataFromPCSFile decodes
                    // as UTF-8.
                    pcsHeader_SettingDataSize_b = new byte[setDataSizeByte.Length];

                    for (var i = 0; i <= setDataSizeByte.Length - 1; i++)
                    {
                        pcsHeader_SettingDataSize_b[i] = setDataSizeByte[setDataSizeByte.Length - i - 1];
                    }

                    // カメラ証拠対応付けアドレスをbyte型に変換する [Convert the camera evidence association address to byte]
                    byte[] camEvrNumAddByte = System.BitConverter.GetBytes(camEvrNumAdd);
                    // Camera/evidence offset at bytes 20–23; neither reader in this class consumes
                    // it.
                    pcsHeader_AddCorrespondNum_b = new byte[camEvrNumAddByte.Length];

                    for (var i = 0; i <= camEvrNumAddByte.Length - 1; i++)
                    {
                        pcsHeader_AddCorrespondNum_b[i] = camEvrNumAddByte[camEvrNumAddByte.Length - i - 1];
                    }

                    // 追加情報とサイズ格納するアドレスをbyte型に変換する [Convert the address to store additional information and size to byte]
                    byte[] sizeDataAddByte = System.BitConverter.GetBytes(addDataSizeDataAdd);
                    // Accumulated length at bytes 24–27, the last header field; neither reader in
                    // this class consumes it.
                    pcsHeader_AddDataSizeDataAdd_b = new byte[sizeDataAddByte.Length];

                    for (var i = 0; i <= sizeDataAddByte.Length - 1; i++)
                    {
                        pcsHeader_AddDataSizeDataAdd_b[i] = sizeDataAddByte[sizeDataAddByte.Length - i - 1];
                    }

                    // ヘッダー部のすべての値を格納する配列を用意する [Prepare an array holding all values of the header part]
                    hDataByte = new byte[pcsHeader_AddDataSizeDataAdd_b.Length + pcsHeader_AddCorrespondNum_b.Length + pcsHeader_SettingDataSize_b.Length + pcsHeader_SettingDataAdd_b.Length + pcsHeader_DatFileSize_b.Length + pcsHeader_DataSize_b.Length + pcsHeader_SavedFlag_b.Length + pcsHeader_File_b.Length];

                    // byte型に変換した各値をセットする [Set each value converted to byte]
                    pcsHeader_File_b.CopyTo(hDataByte, 0);
                    // Fields land at offsets 0, 2, 4, 8, 12, 16, 20 and 24, and the array totals 2
                    // + 2 + 6 × 4 = 28 bytes, equal to HEADER_SIZE; changing any field width means
                    // changing these offsets and HEADER_SIZE together.
                    pcsHeader_SavedFlag_b.CopyTo(hDataByte, pcsHeader_File_b.Length);
                    pcsHeader_DataSize_b.CopyTo(hDataByte, pcsHeader_SavedFlag_b.Length + pcsHeader_File_b.Length);
                    pcsHeader_DatFileSize_b.CopyTo(hDataByte, pcsHeader_DataSize_b.Length + pcsHeader_SavedFlag_b.Length + pcsHeader_File_b.Length);
                    // Twice the header-size width appears because the dat-size field before this
                    // one is also 4 bytes wide, giving offset 4 + 4 + 2 + 2 = 12.
                    pcsHeader_SettingDataAdd_b.CopyTo(hDataByte, pcsHeader_DataSize_b.Length * 2 + pcsHeader_SavedFlag_b.Length + pcsHeader_File_b.Length);
                    pcsHeader_SettingDataSize_b.CopyTo(hDataByte, pcsHeader_DataSize_b.Length * 2 + pcsHeader_SettingDataAdd_b.Length + pcsHeader_SavedFlag_b.Length + pcsHeader_File_b.Length);
                    pcsHeader_AddCorrespondNum_b.CopyTo(hDataByte, pcsHeader_DataSize_b.Length * 2 + pcsHeader_SettingDataSize_b.Length + pcsHeader_SettingDataAdd_b.Length + pcsHeader_SavedFlag_b.Length + pcsHeader_File_b.Length);
                    pcsHeader_AddDataSizeDataAdd_b.CopyTo(hDataByte, pcsHeader_DataSize_b.Length * 2 + pcsHeader_AddCorrespondNum_b.Length + pcsHeader_SettingDataSize_b.Length + pcsHeader_SettingDataAdd_b.Length + pcsHeader_SavedFlag_b.Length + pcsHeader_File_b.Length);
                    // PCSファイルに書き込み [Write to PCS file]
                    for (var i = 0; i <= hDataByte.Length - 1; i++)
                        fs.WriteByte(hDataByte[i]);
                    #endregion PCSファイルヘッダー生成

                    #region 各データ書き込み

                    // datファイルの書き込み [Write datfile]
                    if ((datData != null))
                    {
                        // Dat bytes start at offset 28, right after the header, so the settings
                        // address computed earlier points just past them.
                        for (var i = 0; i <= datData.Length - 1; i++)
                            fs.WriteByte(datData[i]);
                    }
                    // 設定情報の書き込み [Write setting information]
                    if ((bsetData != null))
                    {
                        // Settings bytes are written unchanged, beginning at settingDataAdd.
                        for (var i = 0; i <= bsetData.Length - 1; i++)
                            fs.WriteByte(bsetData[i]);
                    }
                    // 追加情報が1件でも存在する場合 [Write additional information]
                    if ((datacount != 0))
                    {
                        // Writes the count as two bytes, high byte first: a total of 3 gives
                        // GetBytes 03 00 00 00 and the file receives 00 03.
                        if ((dataCountByte != null))
                        {
                            fs.WriteByte(dataCountByte[1]);
                            fs.WriteByte(dataCountByte[0]);
                        }

                        // Loops over numDataList.Count but reads addDataList, sizeDataList and
                        // bCamEvrList at each index, so those lists need at least as many items; a
                        // shorter one throws ArgumentOutOfRangeException, the general catch
                        // returns a failure code, and the partly written .pcs stays on disk.
                        for (var i = 0; i <= numDataList.Count - 1; i++)
                        {
                            // 追加情報ファイルの書き込み [Additional information]
                            tmpAdd = (byte[])addDataList[i];
                            // A null entry writes nothing, leaving no placeholder bytes for that
                            // index.
                            if ((tmpAdd != null))
                            {
                                for (var j = 0; j <= tmpAdd.Length - 1; j++)
                                    fs.WriteByte(tmpAdd[j]);
                            }

                            // サイズ情報 [Size information]
                            tmpSize = (byte[])sizeDataList[i];
                            if ((tmpSize != null))
                            {
                                // Only the first byte of each size entry is written, whatever the
                                // array's length.
                                fs.WriteByte(tmpSize[0]);
                            }

                            // カメラと対応証拠を書き込み [Write camera information and corresponding evidence]
                            addCorerspondNum_b = (byte[])bCamEvrList[i];
                            // Camera/evidence bytes follow the size byte, so one record is
                            // additional data, one size byte, then camera/evidence data.
                            if ((addCorerspondNum_b != null))
                            {
                                for (var j = 0; j <= addCorerspondNum_b.Length - 1; j++)
                                    fs.WriteByte(addCorerspondNum_b[j]);
                            }
                        }
                    }


                    #endregion

                    //解放
                    hDataByte = null;
                    pcsHeader_File_b = null;
                    pcsHeader_SavedFlag_b = null;
                    pcsHeader_DataSize_b = null;
                    pcsHeader_DatFileSize_b = null;
                    pcsHeader_AddCorrespondNum_b = null;
                    pcsHeader_AddDataSizeDataAdd_b = null;
                    pcsHeader_SettingDataAdd_b = null;
                    pcsHeader_SettingDataSize_b = null;

                    // ファイルを閉じる [Close file]
                    fs.Close();

                    // The success code is set only after Close, so an exception anywhere earlier
                    // leaves the failure code from a catch block instead.
                    rtn = MakeDllRetCode(5000, 5000);
                }
            }
            catch (AdminConsoleException exc)
            {
                // Both catch blocks log the exception and make the same MakeDllRetCode(7019, 5002)
                // call, so the return value does not distinguish an AdminConsoleException from any
                // other error.
                WriteAppLog(exc);

                rtn = MakeDllRetCode(7019, 5002);
            }
            catch (Exception ex)
            {
                WriteAppLog(ex);

                rtn = MakeDllRetCode(7019, 5002);
            }
            finally
            {
                // Runs on every exit path, including the missing-folder path where rtn is still 0.
                if (true == IsSuccess(rtn))
                {
                    strResult = "OK";
                }
                else
                {
                    strResult = "NG";
                }

                #region 所要時間算出

                // 終了時刻(処理開始後に取得)
                DateTime dtEnd = DateTime.Now;
                // 差分計算
                TimeSpan dtDiff = dtEnd - tStart;

                // Debug.WriteLine is compiled only into builds that define DEBUG, so release
                // builds print nothing here.
                Debug.WriteLine($"【所要時間】PCSファイル生成処理: {dtDiff.TotalSeconds}秒 結果:{strResult}");

                #endregion

            }

            // Returns the code built by MakeDllRetCode, or 0 when the save folder was absent.
            return rtn;
        }

        /// <summary>
        /// PCSファイルを生成する処理です。(ver3.0) [Create PCS files method]
        /// </summary>
        /// <param name="strWinSavePath"> [file path]</param>
        /// <param name="strWinSaveFileName"> [file name]</param>
        /// <param name="bsetData"> [setting binary data]</param>
        /// <param name="numDataList"> [Number data collection LIST]</param>
        /// <param name="addDataList"> [additional data collection LIST]</param>
        /// <param name="sizeDataList"> [size data collection LIST]</param>
        /// <param name="bCamEvrList"> [camera and evidence collection LIST]</param>
        /// <returns>処理が正常に行われたかの状態を返却する。[return value]</returns>
        /// <remarks></remarks>
        protected int CreatePCSFile_MultiVer3(string strWinSavePath, string strWinSaveFileName, ref byte[] bsetData, ref ArrayList numDataList, ref ArrayList addDataList, ref ArrayList sizeDataList, ref ArrayList bCamEvrList)
        {
            // Follows the same layout and steps as CreatePCSFile_MultiVer2, but stamps version 3
            // into header bytes 2–3 and clears both addresses whenever an entry is skipped, not
            // only when the running count is zero.
            var rtn = default(int);
            DateTime tStart = DateTime.Now;
            System.Text.Encoding enc = System.Text.Encoding.UTF8;

            byte[] tmpAdd = null;
            byte[] tmpSize = null;
            byte[] datData = null;
            byte[] pcsHeader_File_b = null;
            byte[] pcsHeader_DataSize_b = null;
            byte[] pcsHeader_SavedFlag_b = null;
            byte[] pcsHeader_DatFileSize_b = null;
            byte[] pcsHeader_SettingDataAdd_b = null;
            byte[] pcsHeader_SettingDataSize_b = null;
            byte[] pcsHeader_AddCorrespondNum_b = null;
            byte[] pcsHeader_AddDataSizeDataAdd_b = null;
            byte[] hDataByte = null;
            byte[] dataCountByte = null;
            // PCSファイルのパス
            string tmpPcs = string.Empty;
            // Running total of the first bytes of numDataList entries, written as the two-byte
            // record count when positive.
            int datacount = 0;
            int datFileSize = 0;
            int settingDataAdd = 0;
            int settingDataSize = 0;
            int camEvrNumAdd = 0;
            // Sum carried across entries; any skipped entry resets it, so only the entries after
            // the last skipped one contribute.
            int addDataSizeDataAdd = 0;

            byte[] addCorerspondNum_b = null;

            string sDAta = "";
            string filePath = "";

            string strResult;

            try
            {
                #region バリーベル定義

                // PCSファイル名を定義
                sDAta = "CS";
                // バージョンを定義(ver3.0)
                ushort supportVer = 3;
                // ヘッダー部の要素数を定義
                int HEADER_SIZE = 28;

                #endregion バリーベル定義

                #region datファイル情報取得

                // 呼出し元から渡されたファイルパスを作成する。 [get parameter print]
                filePath = Path.Combine(strWinSavePath, strWinSaveFileName + ".dat");

                // datファイルが存在する場合 [if dat file exist]
                if (System.IO.File.Exists(filePath) == true)
                {
                    // Whole .dat file read into memory and later copied right after the 28-byte
                    // header.
                    datData = File.ReadAllBytes(filePath);
                    datFileSize = datData.Length;
                }

                // 設定情報未発行の場合 [No setting information communications]
                if ((bsetData == null))
                {
                    // Zero address and size tell GetSetdataFromPCSFile there is no settings block;
                    // otherwise the address is 28 plus the dat length.
                    settingDataAdd = 0; // 設定情報のアドレス
                    settingDataSize = 0; // 設定情報のサイズ
                }
                // 設定情報発行の場合 [setting information communications]
                else
                {
                    // 設定情報のアドレス(ヘッダー部とdatファイルの後) [setting information address]
                    settingDataAdd = datFileSize + HEADER_SIZE;
                    // 設定情報のサイズ
                    settingDataSize = bsetData.Length;
                }

                #endregion datファイル情報取得

                #region PCSファイル情報取得

                // 追加情報フラグ
                datacount = 0;
                // 埋め込みファイル用件数分ループを行う [Loop for the number of embedded files]
                for (int lcnt = 0; lcnt < numDataList.Count; lcnt++)
                {
                    // Each entry's first byte is added to the count, and for a non-null
                    // camera/evidence entry with a non-zero count the address moves past the
                    // settings block and the length sum grows, as in CreatePCSFile_MultiVer2.
                    if (numDataList != null)
                    {
                        tmpAdd = (byte[])numDataList[lcnt];
                        int ret = default(int);
                        // 数量値に数値以外が入った場合 [If it is not numeric]
                        if (!int.TryParse((tmpAdd[0].ToString()), out ret))
                        {
                            // A non-numeric parse clears the total accumulated so far.
                            datacount = 0;
                        }
                        else
                        {
                            // 追加情報フラグ設定 [Set flag]
                            datacount = ret + datacount;
                        }
                        // カメラと対応証拠が1件以上ある場合 [If there are more than one camera and the corresponding evidence]
                        if (null != (byte[])bCamEvrList[lcnt] && datacount != 0)
                        {

                            // 追加情報
                            tmpAdd = (byte[])numDataList[lcnt];
                            // サイズデータ
                            tmpSize = (byte[])sizeDataList[lcnt];
                            // カメラと証拠
                            addCorerspondNum_b = (byte[])bCamEvrList[lcnt];


                            // カメラ証拠対応付けアドレス
                            camEvrNumAdd = settingDataSize + settingDataAdd;


                            // 追加情報　＋　カメラと対応証拠　＋　サイズ情報
                            addDataSizeDataAdd = tmpSize.Length + addCorerspondNum_b.Length - 1 + (tmpAdd.Length + addDataSizeDataAdd);
                        }
                        else
                        {
                            // Unlike CreatePCSFile_MultiVer2, a null camera/evidence entry also
                            // lands here, so a final entry without camera/evidence data zeros both
                            // header addresses even when earlier entries were counted. Example:
                            // entries adding 6 and 6 followed by a null one end with
                            // addDataSizeDataAdd 0, while datacount stays positive and the records
                            // are still written.
                            camEvrNumAdd = 0;
                            addDataSizeDataAdd = 0;
                        }
                    }
                    else
                    {
                        // A null list clears the count and both addresses.
                        datacount = 0;
                        camEvrNumAdd = 0;
                        addDataSizeDataAdd = 0;
                    }
                }

                if ((datacount > 0))
                {
                    // Host-order bytes; only elements 1 and 0 are written later.
                    dataCountByte = System.BitConverter.GetBytes(datacount);
                }

                #endregion PCSファイル情報取得

                // 保存先フォルダが存在する場合 [If the save folder exists]
                if (Directory.Exists(strWinSavePath))
                {
                    // Replaces any existing .pcs of the same base name in the save folder.
                    tmpPcs = Path.Combine(strWinSavePath, strWinSaveFileName + ".pcs");
                    FileStream fs = new FileStream(tmpPcs, FileMode.Create, FileAccess.Write);
                    #region PCSファイルヘッダー生成

                    // PCSファイル名をbyte型に変換 [Convert PCS file name to byte]
                    pcsHeader_File_b = enc.GetBytes(sDAta);

                    // バージョンをbyte型に変換する [Convert version to byte]
                    byte[] versionByte = System.BitConverter.GetBytes(supportVer);
                    // After the reversal below, version 3 is written as 00 03 at bytes 2–3, the
                    // only header byte that differs from the version 2 writer for the same inputs.
                    pcsHeader_SavedFlag_b = new byte[versionByte.Length];

                    for (var i = 0; i <= versionByte.Length - 1; i++)
                    {
                        pcsHeader_SavedFlag_b[i] = versionByte[versionByte.Length - i - 1];
                    }

                    // ヘッダー部の要素数をbyte型に変換する [Convert the number of elements of header part to byte]
                    byte[] headerSizeByte = System.BitConverter.GetBytes(HEADER_SIZE);
                    // Header size 28 at bytes 4–7, which GetSystemcfgFromPCSFile reads as the dat
                    // start address.
                    pcsHeader_DataSize_b = new byte[headerSizeByte.Length];

                    for (var i = 0; i <= headerSizeByte.Length - 1; i++)
                    {
                        pcsHeader_DataSize_b[i] = headerSizeByte[headerSizeByte.Length - i - 1];
                    }

                    // datファイルのサイズをbyte型に変換する [Convert the size of the dat file to bytes]
                    byte[] datSizeByte = System.BitConverter.GetBytes(datFileSize);
                    // Dat length at bytes 8–11, read back as the extraction size.
                    pcsHeader_DatFileSize_b = new byte[datSizeByte.Length];

                    for (var i = 0; i <= datSizeByte.Length - 1; i++)
                    {
                        pcsHeader_DatFileSize_b[i] = datSizeByte[datSizeByte.Length - i - 1];
                    }

                    // 設定情報のアドレスをbyte型に変換する [Convert setting information address to byte]
                    byte[] setDataAddByte = System.BitConverter.GetBytes(settingDataAdd);
                    // Settings offset at bytes 12–15.
                    pcsHeader_SettingDataAdd_b = new byte[setDataAddByte.Length];

                    for (var i = 0; i <= setDataAddByte.Length - 1; i++)
                    {
                        pcsHeader_SettingDataAdd_b[i] = setDataAddByte[setDataAddByte.Length - i - 1];
                    }

                    // 設定情報のサイズをbyte型に変換する [Convert the setting information size to byte]
                    byte[] setDataSizeByte = System.BitConverter.GetBytes(settingDataSize);
                    // Settings length at bytes 16–19.
                    pcsHeader_SettingDataSize_b = new byte[setDataSizeByte.Length];

                    for (var i = 0; i <= setDataSizeByte.Length - 1; i++)
                    {
                        pcsHeader_SettingDataSize_b[i] = setDataSizeByte[setDataSizeByte.Length - i - 1];
                    }

                    // カメラ証拠対応付けアドレスをbyte型に変換する [Convert the camera evidence association address to byte]
                    byte[] camEvrNumAddByte = System.BitConverter.GetBytes(camEvrNumAdd);
                    // Camera/evidence offset at bytes 20–23, cleared to 0 if the last entry was
                    // skipped.
                    pcsHeader_AddCorrespondNum_b = new byte[camEvrNumAddByte.Length];

                    for (var i = 0; i <= camEvrNumAddByte.Length - 1; i++)
                    {
                        pcsHeader_AddCorrespondNum_b[i] = camEvrNumAddByte[camEvrNumAddByte.Length - i - 1];
                    }

                    // 追加情報とサイズ格納するアドレスをbyte型に変換する [Convert the address to store additional information and size to byte]
                    byte[] sizeDataAddByte = System.BitConverter.GetBytes(addDataSizeDataAdd);
                    // Length sum at bytes 24–27, subject to the same reset.
                    pcsHeader_AddDataSizeDataAdd_b = new byte[sizeDataAddByte.Length];

                    for (var i = 0; i <= sizeDataAddByte.Length - 1; i++)
                    {
                        pcsHeader_AddDataSizeDataAdd_b[i] = sizeDataAddByte[sizeDataAddByte.Length - i - 1];
                    }

                    // ヘッダー部のすべての値を格納する配列を用意する [Prepare an array holding all values of the header part]
                    hDataByte = new byte[pcsHeader_AddDataSizeDataAdd_b.Length + pcsHeader_AddCorrespondNum_b.Length + pcsHeader_SettingDataSize_b.Length + pcsHeader_SettingDataAdd_b.Length + pcsHeader_DatFileSize_b.Length + pcsHeader_DataSize_b.Length + pcsHeader_SavedFlag_b.Length + pcsHeader_File_b.Length];

                    // byte型に変換した各値をセットする [Set each value converted to byte]
                    pcsHeader_File_b.CopyTo(hDataByte, 0);
                    // Same fixed offsets 0 through 24 as the version 2 writer, totalling 28 bytes.
                    pcsHeader_SavedFlag_b.CopyTo(hDataByte, pcsHeader_File_b.Length);
                    pcsHeader_DataSize_b.CopyTo(hDataByte, pcsHeader_SavedFlag_b.Length + pcsHeader_File_b.Length);
                    pcsHeader_DatFileSize_b.CopyTo(hDataByte, pcsHeader_DataSize_b.Length + pcsHeader_SavedFlag_b.Length + pcsHeader_File_b.Length);
                    pcsHeader_SettingDataAdd_b.CopyTo(hDataByte, pcsHeader_DataSize_b.Length * 2 + pcsHeader_SavedFlag_b.Length + pcsHeader_File_b.Length);
                    pcsHeader_SettingDataSize_b.CopyTo(hDataByte, pcsHeader_DataSize_b.Length * 2 + pcsHeader_SettingDataAdd_b.Length + pcsHeader_SavedFlag_b.Length + pcsHeader_File_b.Length);
                    pcsHeader_AddCorrespondNum_b.CopyTo(hDataByte, pcsHeader_DataSize_b.Length * 2 + pcsHeader_SettingDataSize_b.Length + pcsHeader_SettingDataAdd_b.Length + pcsHeader_SavedFlag_b.Length + pcsHeader_File_b.Length);
                    pcsHeader_AddDataSizeDataAdd_b.CopyTo(hDataByte, pcsHeader_DataSize_b.Length * 2 + pcsHeader_AddCorrespondNum_b.Length + pcsHeader_SettingDataSize_b.Length + pcsHeader_SettingDataAdd_b.Length + pcsHeader_SavedFlag_b.Length + pcsHeader_File_b.Length);
                    // PCSファイルに書き込み [Write to PCS file]
                    for (var i = 0; i <= hDataByte.Length - 1; i++)
                        fs.WriteByte(hDataByte[i]);
                    #endregion PCSファイルヘッダー生成

                    #region 各データ書き込み

                    // datファイルの書き込み [Write datfile]
                    if ((datData != null))
                    {
                        // Dat bytes follow the header at offset 28.
                        for (var i = 0; i <= datData.Length - 1; i++)
                            fs.WriteByte(datData[i]);
                    }
                    // 設定情報の書き込み [Write setting information]
                    if ((bsetData != null))
                    {
                        for (var i = 0; i <= bsetData.Length - 1; i++)
                            fs.WriteByte(bsetData[i]);
                    }
                    // 追加情報が1件でも存在する場合 [Write additional information]
                    if ((datacount != 0))
                    {
                        if ((dataCountByte != null))
                        {
                            // Count written high byte first, low 16 bits only.
                            fs.WriteByte(dataCountByte[1]);
                            fs.WriteByte(dataCountByte[0]);
                        }

                        // The other three lists are indexed up to numDataList's count and must be
                        // at least that long.
                        for (var i = 0; i <= numDataList.Count - 1; i++)
                        {
                            // 追加情報ファイルの書き込み [Additional information]
                            tmpAdd = (byte[])addDataList[i];
                            if ((tmpAdd != null))
                            {
                                for (var j = 0; j <= tmpAdd.Length - 1; j++)
                                    fs.WriteByte(tmpAdd[j]);
                            }

                            // サイズ情報 [Size information]
                            tmpSize = (byte[])sizeDataList[i];
                            if ((tmpSize != null))
                            {
                                // One byte per size entry, whatever the array's length.
                                fs.WriteByte(tmpSize[0]);
                            }

                            // カメラと対応証拠を書き込み [Write camera information and corresponding evidence]
                            addCorerspondNum_b = (byte[])bCamEvrList[i];
                            if ((addCorerspondNum_b != null))
                            {
                                for (var j = 0; j <= addCorerspondNum_b.Length - 1; j++)
                                    fs.WriteByte(addCorerspondNum_b[j]);
                            }
                        }
                    }
                    #endregion

                    //解放
                    hDataByte = null;
                    pcsHeader_File_b = null;
                    pcsHeader_SavedFlag_b = null;
                    pcsHeader_DataSize_b = null;
                    pcsHeader_DatFileSize_b = null;
                    pcsHeader_AddCorrespondNum_b = null;
                    pcsHeader_AddDataSizeDataAdd_b = null;
                    pcsHeader_SettingDataAdd_b = null;
                    pcsHeader_SettingDataSize_b = null;

                    // ファイルを閉じる [Close file]
                    fs.Close();

                    // Success is set only after the stream is closed.
                    rtn = MakeDllRetCode(5000, 5000);
                }
            }
            catch (AdminConsoleException exc)
            {
                WriteAppLog(exc);

                // Both catch paths log and then return the same failure pair.
                rtn = MakeDllRetCode(7019, 5002);
            }
            catch (Exception ex)
            {
                WriteAppLog(ex);

                rtn = MakeDllRetCode(7019, 5002);
            }
            finally
            {
                if (true == IsSuccess(rtn))
                {
                    strResult = "OK";
                }
                else
                {
                    strResult = "NG";
                }

                #region 所要時間算出

                // 終了時刻(処理開始後に取得)
                DateTime dtEnd = DateTime.Now;
                // 差分計算
                TimeSpan dtDiff = dtEnd - tStart;

                // Printed only in DEBUG builds.
                Debug.WriteLine($"【所要時間】PCSファイル生成処理: {dtDiff.TotalSeconds}秒 結果:{strResult}");

                #endregion

            }

            return rtn;
        }

        /// <summary>
        /// PCSファイルを読み込み、ネットワーク設定のみ取得する処理です。
        /// </summary>
        /// <param name="originalData">PCSファイルのバイト配列</param>
        /// <param name="getsyscfgData">ネットワーク部設定配列</param>
        /// <param name="intFileVer">バージョン番号</param>
        /// <returns>正常に処理されたかの状態を返却する。</returns>
        protected int GetSystemcfgFromPCSFile(ref byte[] originalData, ref byte[] getsyscfgData, int intFileVer)
        {
            // Reads header bytes 4–11 of a PCS image as a start address and a size, both
            // most-significant byte first, and copies that range into a new getsyscfgData array.
            // For files from the writers above, bytes 4–7 hold the header size 28 and bytes 8–11
            // the dat length, so the copy is exactly the dat section.
            var rtn = default(int);
            DateTime tStart = DateTime.Now;
            string strResult;

            try
            {
                // The _24, _16, _08 and _00 suffixes mark the bit shift each byte gets when the
                // four bytes are combined.
                int iCheck_DatStaAdress = 0;
                int iCheck_DatStaAdress_24 = 0;
                int iCheck_DatStaAdress_16 = 0;
                int iCheck_DatStaAdress_08 = 0;
                int iCheck_DatStaAdress_00 = 0;
                int iCheck_DatSize = 0;
                int iCheck_DatSize_24 = 0;
                int iCheck_DatSize_16 = 0;
                int iCheck_DatSize_08 = 0;
                int iCheck_DatSize_00 = 0;

                // loopCnt walks the source from the start address; getCnt walks the destination
                // from 0.
                var loopCnt = default(int);
                int getCnt = default(int);

                // Byte型から数値に変換を行う [Convert from Byte type to numerical value]
                if (!int.TryParse((originalData[4].ToString()), out iCheck_DatStaAdress_24))
                {
                    // The code set before each throw reaches WriteAppLog inside the exception, but
                    // the catch then overwrites rtn, so the caller receives the catch's pair. An
                    // originalData shorter than 12 bytes throws IndexOutOfRangeException before
                    // any check and also ends in the general catch.
                    rtn = MakeDllRetCode(7023, 5034);
                    throw new AdminConsoleException(rtn);
                }

                if (!int.TryParse((originalData[5].ToString()), out iCheck_DatStaAdress_16))
                {
                    rtn = MakeDllRetCode(7023, 5034);
                    throw new AdminConsoleException(rtn);
                }

                if (!int.TryParse((originalData[6].ToString()), out iCheck_DatStaAdress_08))
                {
                    rtn = MakeDllRetCode(7023, 5034);
                    throw new AdminConsoleException(rtn);
                }

                if (!int.TryParse((originalData[7].ToString()), out iCheck_DatStaAdress_00))
                {
                    rtn = MakeDllRetCode(7023, 5034);
                    throw new AdminConsoleException(rtn);
                }

                // Combines most-significant first: bytes 00 00 00 1C give ((0 × 256 + 0) × 256 +
                // 0) × 256 + 28 = 28. A first byte of 128 or more overflows int; wrapped to a
                // negative value it is rejected by the range check below, and in a checked context
                // the OverflowException reaches the general catch.
                iCheck_DatStaAdress = ((iCheck_DatStaAdress_24 * 256 + iCheck_DatStaAdress_16) * 256 + iCheck_DatStaAdress_08) * 256 + iCheck_DatStaAdress_00;

                if (!int.TryParse((originalData[8].ToString()), out iCheck_DatSize_24))
                {
                    rtn = MakeDllRetCode(7023, 5034);
                    throw new AdminConsoleException(rtn);
                }

                if (!int.TryParse((originalData[9].ToString()), out iCheck_DatSize_16))
                {
                    rtn = MakeDllRetCode(7023, 5034);
                    throw new AdminConsoleException(rtn);
                }

                if (!int.TryParse((originalData[10].ToString()), out iCheck_DatSize_08))
                {
                    rtn = MakeDllRetCode(7023, 5034);
                    throw new AdminConsoleException(rtn);
                }

                if (!int.TryParse((originalData[11].ToString()), out iCheck_DatSize_00))
                {
                    rtn = MakeDllRetCode(7023, 5034);
                    throw new AdminConsoleException(rtn);
                }

                // サイズを取得 [Get size]
                iCheck_DatSize = ((iCheck_DatSize_24 * 256 + iCheck_DatSize_16) * 256 + iCheck_DatSize_08) * 256 + iCheck_DatSize_00;

                // A zero address or zero size is treated as an error, so a file written without a
                // .dat file, whose bytes 8–11 are 0, cannot be read here.
                if ((iCheck_DatStaAdress != 0) && (iCheck_DatSize != 0))
                {
                    // 先頭アドレスとサイズがデータ範囲内か確認する [Check that address and size lie within the data]
                    if (iCheck_DatStaAdress < 0 || iCheck_DatSize < 0 || iCheck_DatStaAdress > originalData.Length || iCheck_DatSize > originalData.Length - iCheck_DatStaAdress)
                    {
                        // Rejects negative values and any range running past the array: with 100
                        // bytes, address 28 and size 80, 80 > 100 − 28 = 72 fails. Comparing
                        // against a difference instead of adding address and size keeps the
                        // comparison itself from overflowing.
                        rtn = MakeDllRetCode(7023, 5034);
                        throw new AdminConsoleException(rtn);
                    }

                    // Allocates a fresh array of exactly the size and assigns it to the caller's
                    // ref variable; the failure paths above leave the caller's array as it was.
                    getsyscfgData = new byte[iCheck_DatSize];
                    loopCnt = iCheck_DatStaAdress;
                    // Copies indexes address through address + size − 1; address 28 and size 4
                    // copy indexes 28–31 into 0–3.
                    while (loopCnt < iCheck_DatSize + iCheck_DatStaAdress)
                    {
                        getsyscfgData[getCnt] = originalData[loopCnt];
                        getCnt = getCnt + 1;
                        loopCnt = loopCnt + 1;
                    }
                    rtn = MakeDllRetCode(5000, 5000);
                }
                else
                {
                    // Zero address or size: the code is set, then thrown so the catch logs it and
                    // returns the failure pair.
                    rtn = MakeDllRetCode(7023, 5034);
                    throw new AdminConsoleException(rtn);
                }
            }
            catch (AdminConsoleException exc)
            {
                WriteAppLog(exc);

                // Returned to the caller for every failure, whichever code was set before the
                // throw.
                rtn = MakeDllRetCode(5006, 5002);
            }
            catch (Exception ex)
            {
                WriteAppLog(ex);

                rtn = MakeDllRetCode(5006, 5002);
            }
            finally
            {
                if (true == IsSuccess(rtn))
                {
                    strResult = "OK";
                }
                else
                {
                    strResult = "NG";
                }

                #region 所要時間算出

                // 終了時刻(処理開始後に取得)
                DateTime dtEnd = DateTime.Now;
                // 差分計算
                TimeSpan dtDiff = dtEnd - tStart;

                // Elapsed time and OK/NG result, printed only in DEBUG builds.
                Debug.WriteLine($"【所要時間】ネットワーク部設定取得処理: {dtDiff.TotalSeconds}秒 結果:{strResult}");

                #endregion

            }

            // Success pair after a completed copy, or the catch's failure pair.
            return rtn;

        }

        /// <summary>
        /// PCSファイルを読み込み、設定情報部を取得する処理です。 [PCS file reading process]
        /// </summary>
        /// <param name="originalData"> [backup data]</param>
        /// <param name="strSetData"> [setting data string]</param>
        /// <param name="intFileVer"> [file version]</param>
        /// <returns>処理が正常に行われたかの状態を返却する。[return value]</returns>
        /// <remarks></remarks>
        protected int GetSetdataFromPCSFile(ref byte[] originalData, ref string strSetData, int intFileVer)
        {
            // Reads header bytes 12–15 as the settings offset and 16–19 as its length, both
            // most-significant byte first, and decodes that range as UTF-8 into strSetData. A zero
            // offset or zero length counts as success with strSetData untouched, matching the 0/0
            // pair the writers store when no settings are passed.
            var rtn = default(int);
            DateTime tStart = DateTime.Now;

            System.Text.Encoding enc = System.Text.Encoding.UTF8;
            string strResult;

            // Holds the decoded text so strSetData is assigned only after the emptiness check
            // passes.
            string tmpSetData = "";

            // Byte parts of the offset and length, suffixed by the bit shift each receives.
            int iCheck_DatStaAdress = 0;
            int iCheck_DatStaAdress_24 = 0;
            int iCheck_DatStaAdress_16 = 0;
            int iCheck_DatStaAdress_08 = 0;
            int iCheck_DatStaAdress_00 = 0;
            int iCheck_DatSize_24 = 0;
            int iCheck_DatSize_16 = 0;
            int iCheck_DatSize_08 = 0;
            int iCheck_DatSize_00 = 0;

            try
            {
                // Byte型から10進数の数値に変換を行う [Convert from Byte type to decimal numeric value]
                if (!int.TryParse((originalData[12].ToString()), out iCheck_DatStaAdress_24))
                {
                    // As in GetSystemcfgFromPCSFile, this code travels in the exception to
                    // WriteAppLog while the catch returns its own pair; data shorter than 20 bytes
                    // throws IndexOutOfRangeException first and ends in the general catch.
                    rtn = MakeDllRetCode(7024, 5034);
                    throw new AdminConsoleException(rtn);
                }

                if (!int.TryParse((originalData[13].ToString()), out iCheck_DatStaAdress_16))
                {
                    rtn = MakeDllRetCode(7024, 5034);
                    throw new AdminConsoleException(rtn);
                }

                if (!int.TryParse((originalData[14].ToString()), out iCheck_DatStaAdress_08))
                {
                    rtn = MakeDllRetCode(7024, 5034);
                    throw new AdminConsoleException(rtn);
                }

                if (!int.TryParse((originalData[15].ToString()), out iCheck_DatStaAdress_00))
                {
                    rtn = MakeDllRetCode(7024, 5034);
                    throw new AdminConsoleException(rtn);
                }

                // Most-significant first: 00 00 04 04 gives 4 × 256 + 4 = 1028, the offset the
                // writers store for a 1000-byte dat file.
                iCheck_DatStaAdress = ((iCheck_DatStaAdress_24 * 256 + iCheck_DatStaAdress_16) * 256 + iCheck_DatStaAdress_08) * 256 + iCheck_DatStaAdress_00;

                if (!int.TryParse((originalData[16].ToString()), out iCheck_DatSize_24))
                {
                    rtn = MakeDllRetCode(7024, 5034);
                    throw new AdminConsoleException(rtn);
                }

                if (!int.TryParse((originalData[17].ToString()), out iCheck_DatSize_16))
                {
                    rtn = MakeDllRetCode(7024, 5034);
                    throw new AdminConsoleException(rtn);
                }

                if (!int.TryParse((originalData[18].ToString()), out iCheck_DatSize_08))
                {
                    rtn = MakeDllRetCode(7024, 5034);
                    throw new AdminConsoleException(rtn);
                }

                if (!int.TryParse((originalData[19].ToString()), out iCheck_DatSize_00))
                {
                    rtn = MakeDllRetCode(7024, 5034);
                    throw new AdminConsoleException(rtn);
                }

                // 先頭アドレスとサイズを取得 [Get start address and size]
                int wDataAdrTopUw = iCheck_DatStaAdress;
                // Length combined the same way; a leading byte of 128 or more overflows int, and a
                // wrapped negative result is rejected by the range check.
                int wDataSizeUw = ((iCheck_DatSize_24 * 256 + iCheck_DatSize_16) * 256 + iCheck_DatSize_08) * 256 + iCheck_DatSize_00;

                // Both non-zero means a settings block is present; any other combination takes the
                // else branch and succeeds.
                if ((wDataAdrTopUw != 0) && (wDataSizeUw != 0))
                {
                    // 先頭アドレスとサイズがデータ範囲内か確認する [Check that address and size lie within the data]
                    if (wDataAdrTopUw < 0 || wDataSizeUw < 0 || wDataAdrTopUw > originalData.Length || wDataSizeUw > originalData.Length - wDataAdrTopUw)
                    {
                        // Same bounds rule as GetSystemcfgFromPCSFile, so GetString only reads
                        // within the array.
                        rtn = MakeDllRetCode(7024, 5034);
                        throw new AdminConsoleException(rtn);
                    }

                    // Decodes exactly wDataSizeUw bytes starting at the offset; Encoding.UTF8
                    // replaces malformed sequences with U+FFFD rather than throwing.
                    tmpSetData = enc.GetString(originalData, wDataAdrTopUw, wDataSizeUw);
                    // An empty result is reported as an error instead of returning an empty
                    // setting string.
                    if (string.IsNullOrEmpty(tmpSetData))
                    {
                        rtn = MakeDllRetCode(7024, 5034);
                        throw new AdminConsoleException(rtn);
                    }

                    // The caller's string changes only here, after decoding succeeded.
                    strSetData = tmpSetData;

                    rtn = MakeDllRetCode(5000, 5000);
                }
                else
                {
                    // No settings block: success with strSetData left as the caller passed it.
                    rtn = MakeDllRetCode(5000, 5000);
                }
            }
            catch (AdminConsoleException exc)
            {
                WriteAppLog(exc);

                // Every failure returns this pair, whatever code was set before the throw.
                rtn = MakeDllRetCode(5006, 5002);
            }
            catch (Exception ex)
            {
                WriteAppLog(ex);

                rtn = MakeDllRetCode(5006, 5002);
            }
            finally
            {
                if (true == IsSuccess(rtn))
                {
                    strResult = "OK";
                }
                else
                {
                    strResult = "NG";
                }
                #region 所要時間算出

                // 終了時刻(処理開始後に取得)
                DateTime dtEnd = DateTime.Now;
                // 差分計算
                TimeSpan dtDiff = dtEnd - tStart;

                // Printed only in DEBUG builds.
                Debug.WriteLine($"【所要時間】ネットワーク部設定取得処理: {dtDiff.TotalSeconds}秒 結果:{strResult}");

                #endregion
            }

            // Success pair from either branch, or the catch's failure pair.
            return rtn;
        }
        #endregion Protected関数
    }
}

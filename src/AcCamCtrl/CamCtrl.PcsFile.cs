/*
 * Builds a .pcs file in a given folder from a fixed 28-byte header, the whole contents of a
 * same-named .dat file if there is one, and byte arrays supplied by the caller. All three methods
 * follow one path: read the .dat file, work out lengths and offsets, store each integer header
 * field with its BitConverter bytes reversed, write the header and then the body byte by byte, and
 * turn the outcome into a return code through MakeDllRetCode. CreatePCSFile writes version 1 with
 * a one-byte count. CreatePCSFileVer2 writes version 2 with a two-byte count. CreatePCSFile_Multi
 * writes version 1 from parallel lists whose counts are added together. No fields are read or
 * written; each call works only on its arguments and the two files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Lorvolin.Bus.AdminConsole.AcDocument;
using Lorvolin.Bus.AdminConsole.AcCommon;

namespace Lorvolin.Bus.AdminConsole.AcCamCtrl
{
    /// <summary>
    /// カメラ制御クライアントAPI
    /// </summary>
    public partial class CamCtrl : AcRecCamCtrl.DeviceCtrl
    {
        #region プロトコル制御API

        /// <summary>
        /// PCSファイルを生成する
        /// </summary>
        /// <param name="strWinSavePath">[IN] 生成するフォルダパス</param>
        /// <param name="strWinSaveFileName">[IN] 生成するファイル名　拡張子なし</param>
        /// <param name="bsetData">[IN]Mf情報</param>
        /// <param name="numData">[IN]SeqNum情報</param>
        /// <param name="addData">[IN]Address情報</param>
        /// <param name="sizeData">[IN]Size情報</param>
        /// <param name="bCamEvr">[IN]ブレードイベント情報</param>
        /// <returns>戻り値　(DLL戻り値)</returns>
        protected int CreatePCSFile(string strWinSavePath, string strWinSaveFileName, ref byte[] bsetData, ref byte[] numData, ref byte[] addData, ref byte[] sizeData, ref byte[] bCamEvr)
        {
            //■戻り値用変数
            int iRet = 0;

            ///*************************
            ///[開始]ログ用変数
            string strOutLogStatus = "NG";

            //処理開始時間
            DateTime dtStart = System.DateTime.Now;
            ///[終了]ログ用変数
            ///*************************

            byte[] _bFileInfo = null;
            byte[] _bSizeNum = null;
            byte[] _bPCSTime = null;
            byte[] byWritePCSData = null;
            byte[] bBladEvrData = null;

            byte[] byAllSendByte = null;
            byte[] bBladEvrSendData = null;

            // Declared outside the try so that the finally block can close the stream when an
            // exception is thrown after it is opened.
            FileStream fswriter = null;

            //コード変換クラス
            System.Text.Encoding _enc;

            // Exceptions thrown in this block, including index and null errors from the caller's
            // arrays, are caught below and become the error code, so callers get a return value
            // rather than an exception.
            try
            {
                //■UTF-8形式に変換
                _enc = System.Text.Encoding.UTF8;

                //■送り用文字列の準備
                string strPCSFormatID = "CS";

                //■ファイルが存在するかを調べる。なければ、ファイルからデータを読み取るをしないフラグをたてる。
                byte[] _byReadAllBytes = null;
                int _iFileInfoLen = 0;
                // Written as the two-byte format version at header bytes 2 and 3;
                // CreatePCSFileVer2 writes 2 here instead.
                UInt16 _u16PCSVer = 1;
                byte[] _byPCSVer = null;
                byte[] _byPCSCreateTimeBt = null;
                // Fixed header length: 2 bytes of "CS", 2 bytes of version and six 4-byte
                // integers, so 2 + 2 + 6 × 4 = 28. The value is written into the header and is
                // also the base of the offsets below, so adding a header field means changing it
                // as well.
                int _iPCSHeaderSize = 28;

                // _iPCSCreateTimeBtLen ends up as the file offset where bsetData starts, and
                // _iPCSWriteSizeOffset as the offset where the count byte starts; both are left at
                // 0 in the cases handled below.
                int _iPCSCreateTimeBtLen = 0;
                int _iFileInfoLenByte = 0;
                int _iFileInfoOffset = 0;
                int _iPCSWriteSizeOffset = 0;
                int _iPCSWriteSizeInfoLenByte = 0;
                // The .dat file sits in the same folder and shares the base name of the output;
                // its bytes are copied into the .pcs right after the header.
                string _filename = Path.Combine(strWinSavePath, strWinSaveFileName + ".dat");
                string tmpFileInfo = null;
                // A missing .dat file is not an error: its length is recorded as 0 and nothing is
                // copied. ReadAllBytes loads the whole file into memory.
                if (File.Exists(_filename))
                {

                    _byReadAllBytes = File.ReadAllBytes(_filename);
                    _iFileInfoLen = _byReadAllBytes.Length;
                }
                else
                {
                    _iFileInfoLen = 0;
                }

                // Without bsetData, both its start offset and its length go into the header as 0,
                // even when .dat bytes precede it, and the count offset computed below adds up to
                // 0 as well.
                if (null == bsetData)
                {
                    _iPCSCreateTimeBtLen = 0;
                    _iFileInfoLenByte = 0;
                }
                else
                {
                    // bsetData follows the 28-byte header and the .dat bytes, so it starts at 28 +
                    // .dat length; for example, a 100-byte .dat gives 128.
                    _iPCSCreateTimeBtLen = _iFileInfoLen + _iPCSHeaderSize;
                    _iFileInfoLenByte = bsetData.Length; //byte
                }
                // データサイズを求める
                if (numData != null)
                {
                    byte _byFlag;
                    // The decimal text of a byte always parses, so the else branch runs and the
                    // count is simply numData[0], from 0 to 255. An empty numData array throws
                    // here and ends in the error code.
                    if (!int.TryParse(numData[0].ToString(), out _iPCSWriteSizeInfoLenByte))
                    {
                        _iPCSWriteSizeInfoLenByte = 0;
                    }
                    else
                    {
                        _byFlag = numData[0];
                        _iPCSWriteSizeInfoLenByte = int.Parse(_byFlag.ToString());
                    }

                    // The trailing section is written whenever the count is nonzero, but its
                    // header offsets are filled only when bCamEvr is also present; otherwise both
                    // are written as 0.
                    if (null != bCamEvr && _iPCSWriteSizeInfoLenByte != 0)
                    {
                        // The count byte follows bsetData, so its offset is 28 + .dat length +
                        // bsetData length; for example, 28 + 100 + 40 = 168.
                        _iPCSWriteSizeOffset = _iFileInfoLenByte + _iPCSCreateTimeBtLen; //byte
                        // addData and sizeData must both be non-null here, or a
                        // NullReferenceException sends the call to the error code. Example: 10
                        // event bytes, 4 address bytes and a 2-byte sizeData give 10 + 4 − 1 + 2 =
                        // 15. That equals the bytes written after the count byte (4 + 1 + 10),
                        // because only sizeData[0] is written.
                        _iFileInfoOffset = bCamEvr.Length + addData.Length - 1 + sizeData.Length; //サイズについて共通分を含まないので-1しています。
                    }
                    else
                    {
                        _iPCSWriteSizeOffset = 0; //byte
                        _iFileInfoOffset = 0;
                    }
                }
                else
                {
                    // Without numData, no count byte and no trailing section are written, and both
                    // offsets go into the header as 0.
                    _iPCSWriteSizeInfoLenByte = 0;
                    _iPCSWriteSizeOffset = 0; //byte
                    _iFileInfoOffset = 0;
                }
                //■ディレクトリの存在を確認する
                if (Directory.Exists(strWinSavePath))
                {
                    //■PCSファイル生成
                    tmpFileInfo = Path.Combine(strWinSavePath, strWinSaveFileName + ".pcs");
                    // Reached only when the folder exists; otherwise nothing is written and iRet
                    // stays 0 rather than either code from MakeDllRetCode. FileMode.Create
                    // replaces any earlier .pcs file of the same name.
                    fswriter = new FileStream(tmpFileInfo, FileMode.Create, FileAccess.Write);

                    //PCSファイル書き込み用の一時配列を作成
                    _bFileInfo = _enc.GetBytes(strPCSFormatID);
                    // Each integer field comes from BitConverter and is copied in reverse. On a
                    // little-endian machine this stores it most significant byte first, so version
                    // 1 becomes 00 01 and 28 becomes 00 00 00 1C.
                    byte[] pcsVer = BitConverter.GetBytes(_u16PCSVer);

                    //+++++
                    _byPCSVer = new byte[pcsVer.Length];

                    //■PCSフォーマットバージョン
                    int _iIndex = 0;
                    while (_iIndex < pcsVer.Length)
                    {
                        // Target index 0 takes the last source byte, index 1 the byte before it,
                        // and so on down to the first.
                        _byPCSVer[_iIndex] = pcsVer[pcsVer.Length - _iIndex - 1];
                        _iIndex++;
                    }
                    // Header bytes 4 to 7 hold the header size, 28.
                    byte[] bPCSCreateTime = BitConverter.GetBytes(_iPCSHeaderSize);

                    //+++++
                    _byPCSCreateTimeBt = new byte[bPCSCreateTime.Length];
                    _iIndex = 0;
                    while (_iIndex < bPCSCreateTime.Length)
                    {
                        _byPCSCreateTimeBt[_iIndex] = bPCSCreateTime[bPCSCreateTime.Length - _iIndex - 1];
                        _iIndex++;
                    }

                    // Header bytes 8 to 11 hold the .dat length; _bSizeNum carries these bytes.
                    byte[] byFileInfo = BitConverter.GetBytes(_iFileInfoLen);

                    //+++++
                    _bSizeNum = new byte[byFileInfo.Length];
                    _iIndex = 0;
                    while (_iIndex < byFileInfo.Length)
                    {
                        _bSizeNum[_iIndex] = byFileInfo[byFileInfo.Length - _iIndex - 1];
                        _iIndex++;
                    }

                    // Header bytes 20 to 23 hold the count byte offset; _bPCSTime carries these
                    // bytes.
                    byte[] bFileInfoLen = BitConverter.GetBytes(_iPCSWriteSizeOffset);

                    //+++++
                    _bPCSTime = new byte[bFileInfoLen.Length];
                    _iIndex = 0;
                    while (_iIndex < bFileInfoLen.Length)
                    {
                        _bPCSTime[_iIndex] = bFileInfoLen[bFileInfoLen.Length - _iIndex - 1];
                        _iIndex++;
                    }
                    // Header bytes 12 to 15 hold where bsetData starts; byWritePCSData carries
                    // these bytes.
                    byte[] byPCSCreateTimeBt = BitConverter.GetBytes(_iPCSCreateTimeBtLen);

                    //+++++
                    byWritePCSData = new byte[byPCSCreateTimeBt.Length];
                    _iIndex = 0;
                    while (_iIndex < byPCSCreateTimeBt.Length)
                    {
                        byWritePCSData[_iIndex] = byPCSCreateTimeBt[byPCSCreateTimeBt.Length - _iIndex - 1];
                        _iIndex++;
                    }

                    // Header bytes 24 to 27 hold _iFileInfoOffset; bBladEvrData carries these
                    // bytes.
                    byte[] byFileInfoOffset = BitConverter.GetBytes(_iFileInfoOffset);

                    //+++++
                    bBladEvrData = new byte[byFileInfoOffset.Length];
                    _iIndex = 0;
                    while (_iIndex < byFileInfoOffset.Length)
                    {
                        bBladEvrData[_iIndex] = byFileInfoOffset[byFileInfoOffset.Length - _iIndex - 1];
                        _iIndex++;
                    }
                    // Header bytes 16 to 19 hold the bsetData length.
                    byte[] bySize = BitConverter.GetBytes(_iFileInfoLenByte);

                    //+++++
                    bBladEvrSendData = new byte[bySize.Length];
                    _iIndex = 0;
                    while (_iIndex < bySize.Length)
                    {
                        bBladEvrSendData[_iIndex] = bySize[bySize.Length - _iIndex - 1];
                        _iIndex++;
                    }

                    //■返り値を準備
                    byAllSendByte = new byte[ bBladEvrData.Length +
                                                _bPCSTime.Length +
                                                bBladEvrSendData.Length +
                                                byWritePCSData.Length +
                                                _bSizeNum.Length +
                                                _byPCSCreateTimeBt.Length +
                                                _byPCSVer.Length +
                                                _bFileInfo.Length];

                    //■返り値に値を代入する
                    _bFileInfo.CopyTo(byAllSendByte, 0);

                    // The fields are placed in a fixed order that differs from the order they were
                    // built in: "CS", version, header size, .dat length, bsetData start, bsetData
                    // length, count offset, then _iFileInfoOffset. Each CopyTo offset is the sum
                    // of the lengths before it, so the 28 bytes are filled with no gaps.
                    _byPCSVer.CopyTo(byAllSendByte, _bFileInfo.Length);

                    _byPCSCreateTimeBt.CopyTo(byAllSendByte, (_bFileInfo.Length + _byPCSVer.Length));

                    _bSizeNum.CopyTo(byAllSendByte, (_bFileInfo.Length + _byPCSVer.Length + _byPCSCreateTimeBt.Length));

                    //+++++
                    byWritePCSData.CopyTo(byAllSendByte, (_bFileInfo.Length + _byPCSVer.Length + _byPCSCreateTimeBt.Length + _bSizeNum.Length));

                    //+++++
                    bBladEvrSendData.CopyTo(byAllSendByte, (_bFileInfo.Length + _byPCSVer.Length + _byPCSCreateTimeBt.Length + _bSizeNum.Length + byWritePCSData.Length));
                    _bPCSTime.CopyTo(byAllSendByte, (_bFileInfo.Length + _byPCSVer.Length + _byPCSCreateTimeBt.Length + _bSizeNum.Length + byWritePCSData.Length + bBladEvrSendData.Length));
                    bBladEvrData.CopyTo(byAllSendByte, (_bFileInfo.Length + _byPCSVer.Length + _byPCSCreateTimeBt.Length + _bSizeNum.Length + byWritePCSData.Length + bBladEvrSendData.Length + _bPCSTime.Length));

                    //■そのデータをファイルに書き込む
                    for (int i = 0; i < byAllSendByte.Length; i++)
                    {
                        // Header first. The body order that follows (.dat, bsetData, count,
                        // address, size, events) is what the header offsets describe.
                        fswriter.WriteByte(byAllSendByte[i]);
                    }

                    //■現在のファイルからデータを読み取った場合は
                    if (null != _byReadAllBytes)
                    {
                        // The .dat contents follow the header unchanged.
                        for (int i = 0; i < _byReadAllBytes.Length; i++)
                        {
                            fswriter.WriteByte(_byReadAllBytes[i]);
                        }
                    }

                    if (null != bsetData)
                    {
                        for (int i = 0; i < bsetData.Length; i++)
                        {
                            fswriter.WriteByte(bsetData[i]);
                        }
                    }
                    // The one-byte count is written whenever numData is given, even when it is 0
                    // and nothing follows it.
                    if (null != numData)
                    {
                        fswriter.WriteByte(numData[0]);
                    }

                    // This depends on the count alone, so the section can be written while its
                    // header offsets were left at 0 because bCamEvr was null.
                    if (_iPCSWriteSizeInfoLenByte != 0)
                    {
                        if (null != addData)
                        {
                            for (int i = 0; i < addData.Length; i++)
                            {
                                fswriter.WriteByte(addData[i]);
                            }
                        }
                        if (null != sizeData)
                        {
                            // Only the first byte of sizeData is written, whatever its length.
                            fswriter.WriteByte(sizeData[0]);
                        }
                        if (null != bCamEvr)
                        {
                            for (int i = 0; i < bCamEvr.Length; i++)
                            {
                                fswriter.WriteByte(bCamEvr[i]);
                            }
                        }
                    }
                    //■配列を初期化
                    byAllSendByte = null;
                    //+++++++++++++++++++++++++++++++++++++++
                    _bFileInfo = null;
                    pcsVer = null;
                    bPCSCreateTime = null;
                    byFileInfo = null;
                    byPCSCreateTimeBt = null;
                    bySize = null;
                    bFileInfoLen = null;
                    byFileInfoOffset = null;
                    _byPCSVer = null;
                    _byPCSCreateTimeBt = null;
                    _bSizeNum = null;
                    byWritePCSData = null;
                    bBladEvrSendData = null;
                    _bPCSTime = null;
                    bBladEvrData = null;

                    // ファイルを閉じる
                    fswriter.Close();

                    //■返り値を設定する
                    iRet = AcRecCamCtrl.DeviceCtrl.MakeDllRetCode(5000, 5000);
                }
            }


            //AdminConsoleException
            catch (AdminConsoleException ex)
            {
                // Both catches log the exception and set the same code built from 7019 and 5002.
                // The specific type has to come before Exception, or the compiler rejects the
                // pair.
                WriteAppLog(ex);
                iRet = AcRecCamCtrl.DeviceCtrl.MakeDllRetCode(7019, 5002);
            }
            //Exception
            catch (Exception ex)
            {
                // A partly written .pcs file stays on disk; the finally block only closes it.
                WriteAppLog(ex);
                iRet = AcRecCamCtrl.DeviceCtrl.MakeDllRetCode(7019, 5002);
            }
            ///([エラー]終了
            finally
            {
                // エラー処理
                if (true == AcRecCamCtrl.DeviceCtrl.IsSuccess(iRet))
                {
                    // OK or NG feeds only the timing line below.
                    strOutLogStatus = "OK";
                }

                //■所要時間をデバック出力
                TimeSpan objTs = System.DateTime.Now - dtStart;
                // Debug.WriteLine calls are compiled only in builds that define DEBUG, so release
                // builds print nothing.
                System.Diagnostics.Debug.WriteLine(
                                                string.Format("【所要時間】PCSファイル生成処理: {0}秒 結果:{1}",
                                                objTs.TotalSeconds,
                                                strOutLogStatus));

                // Closes the stream when an exception skipped the Close in the try. After a normal
                // run the stream is already closed, and closing it again has no effect.
                if (null != fswriter)
                {
                    fswriter.Close();
                }
            }
            // Returns 0 when the folder does not exist, the code built from 5000 and 5000 after a
            // full write, or the code built from 7019 and 5002 after any exception.
            return iRet;
        }

        /// <summary>
        /// Same layout and flow as CreatePCSFile, but it writes format version 2 and reads a
        /// two-byte count from numData, which must therefore hold at least two bytes. The two count
        /// bytes are written high byte first and, unlike in version 1, only when the count is
        /// nonzero.
        /// </summary>
        protected int CreatePCSFileVer2(string strWinSavePath, string strWinSaveFileName, ref byte[] bsetData, ref byte[] numData, ref byte[] addData, ref byte[] sizeData, ref byte[] bCamEvr)
        {
            //■戻り値用変数
            int iRet = 0;

            ///*************************
            ///[開始]ログ用変数
            string strOutLogStatus = "NG";

            //処理開始時間
            DateTime dtStart = System.DateTime.Now;
            ///[終了]ログ用変数
            ///*************************

            byte[] _bFileInfo = null;
            byte[] _bSizeNum = null;
            byte[] _bPCSTime = null;
            byte[] byWritePCSData = null;
            byte[] bBladEvrData = null;

            byte[] byAllSendByte = null;
            byte[] bBladEvrSendData = null;

            FileStream fswriter = null;

            //コード変換クラス
            System.Text.Encoding _enc;

            try
            {
                //■UTF-8形式に変換
                _enc = System.Text.Encoding.UTF8;

                //■送り用文字列の準備
                string strPCSFormatID = "CS";

                //■ファイルが存在するかを調べる。なければ、ファイルからデータを読み取るをしないフラグをたてる。
                byte[] _byReadAllBytes = null;
                int _iFileInfoLen = 0;
                // Goes into header bytes 2 and 3 as 00 02 on a little-endian machine.
                UInt16 _u16PCSVer = 2;
                byte[] _byPCSVer = null;
                byte[] _byPCSCreateTimeBt = null;
                int _iPCSHeaderSize = 28;

                int _iPCSCreateTimeBtLen = 0;
                int _iFileInfoLenByte = 0;
                int _iFileInfoOffset = 0;
                int _iPCSWriteSizeOffset = 0;
                int _iPCSWriteSizeInfoLenByte = 0;
                string _filename = Path.Combine(strWinSavePath, strWinSaveFileName + ".dat");
                string tmpFileInfo = null;
                if (File.Exists(_filename))
                {

                    _byReadAllBytes = File.ReadAllBytes(_filename);
                    _iFileInfoLen = _byReadAllBytes.Length;
                }
                else
                {
                    _iFileInfoLen = 0;
                }

                if (null == bsetData)
                {
                    _iPCSCreateTimeBtLen = 0;
                    _iFileInfoLenByte = 0;
                }
                else
                {
                    // As in CreatePCSFile, bsetData starts after the 28 header bytes and the .dat
                    // bytes.
                    _iPCSCreateTimeBtLen = _iFileInfoLen + _iPCSHeaderSize;
                    _iFileInfoLenByte = bsetData.Length; //byte
                }
                // データサイズを求める
                if (numData != null)
                {
                    byte _byFlag;
                    // Unlike CreatePCSFile, the count has two bytes, low byte first: numData[1] is
                    // its high byte, so a count of 256 is not taken for zero.
                    if (!int.TryParse(numData[0].ToString(), out _iPCSWriteSizeInfoLenByte))
                    {
                        _iPCSWriteSizeInfoLenByte = 0;
                    }
                    else
                    {
                        _byFlag = numData[0];
                        // Example: numData[0] = 44 and numData[1] = 1 give 44 + (1 << 8) = 300. A
                        // numData array with only one byte throws here and ends in the error code.
                        _iPCSWriteSizeInfoLenByte = int.Parse(_byFlag.ToString()) + (numData[1] << 8);
                    }

                    if (null != bCamEvr && _iPCSWriteSizeInfoLenByte != 0)
                    {
                        // Here the offset points at the first of the two count bytes; for example,
                        // 28 + 100 + 40 = 168.
                        _iPCSWriteSizeOffset = _iFileInfoLenByte + _iPCSCreateTimeBtLen; //byte
                        // Same length sum as in CreatePCSFile, with the same requirement that
                        // addData and sizeData are non-null when events are present.
                        _iFileInfoOffset = bCamEvr.Length + addData.Length - 1 + sizeData.Length; //サイズについて共通分を含まないので-1しています。
                    }
                    else
                    {
                        _iPCSWriteSizeOffset = 0; //byte
                        _iFileInfoOffset = 0;
                    }
                }
                else
                {
                    _iPCSWriteSizeInfoLenByte = 0;
                    _iPCSWriteSizeOffset = 0; //byte
                    _iFileInfoOffset = 0;
                }
                //■ディレクトリの存在を確認する
                if (Directory.Exists(strWinSavePath))
                {
                    //■PCSファイル生成
                    tmpFileInfo = Path.Combine(strWinSavePath, strWinSaveFileName + ".pcs");
                    // Reached only when the folder exists; otherwise iRet stays 0. Any earlier
                    // .pcs file of the same name is replaced.
                    fswriter = new FileStream(tmpFileInfo, FileMode.Create, FileAccess.Write);

                    //PCSファイル書き込み用の一時配列を作成
                    _bFileInfo = _enc.GetBytes(strPCSFormatID);
                    byte[] pcsVer = BitConverter.GetBytes(_u16PCSVer);

                    //+++++
                    _byPCSVer = new byte[pcsVer.Length];

                    //■PCSフォーマットバージョン
                    int _iIndex = 0;
                    while (_iIndex < pcsVer.Length)
                    {
                        _byPCSVer[_iIndex] = pcsVer[pcsVer.Length - _iIndex - 1];
                        _iIndex++;
                    }
                    byte[] bPCSCreateTime = BitConverter.GetBytes(_iPCSHeaderSize);

                    //+++++
                    _byPCSCreateTimeBt = new byte[bPCSCreateTime.Length];
                    _iIndex = 0;
                    while (_iIndex < bPCSCreateTime.Length)
                    {
                        _byPCSCreateTimeBt[_iIndex] = bPCSCreateTime[bPCSCreateTime.Length - _iIndex - 1];
                        _iIndex++;
                    }

                    byte[] byFileInfo = BitConverter.GetBytes(_iFileInfoLen);

                    //+++++
                    _bSizeNum = new byte[byFileInfo.Length];
                    _iIndex = 0;
                    while (_iIndex < byFileInfo.Length)
                    {
                        _bSizeNum[_iIndex] = byFileInfo[byFileInfo.Length - _iIndex - 1];
                        _iIndex++;
                    }

                    byte[] bFileInfoLen = BitConverter.GetBytes(_iPCSWriteSizeOffset);

                    //+++++
                    _bPCSTime = new byte[bFileInfoLen.Length];
                    _iIndex = 0;
                    while (_iIndex < bFileInfoLen.Length)
                    {
                        _bPCSTime[_iIndex] = bFileInfoLen[bFileInfoLen.Length - _iIndex - 1];
                        _iIndex++;
                    }
                    byte[] byPCSCreateTimeBt = BitConverter.GetBytes(_iPCSCreateTimeBtLen);

                    //+++++
                    byWritePCSData = new byte[byPCSCreateTimeBt.Length];
                    _iIndex = 0;
                    while (_iIndex < byPCSCreateTimeBt.Length)
                    {
                        byWritePCSData[_iIndex] = byPCSCreateTimeBt[byPCSCreateTimeBt.Length - _iIndex - 1];
                        _iIndex++;
                    }

                    byte[] byFileInfoOffset = BitConverter.GetBytes(_iFileInfoOffset);

                    //+++++
                    bBladEvrData = new byte[byFileInfoOffset.Length];
                    _iIndex = 0;
                    while (_iIndex < byFileInfoOffset.Length)
                    {
                        bBladEvrData[_iIndex] = byFileInfoOffset[byFileInfoOffset.Length - _iIndex - 1];
                        _iIndex++;
                    }
                    byte[] bySize = BitConverter.GetBytes(_iFileInfoLenByte);

                    //+++++
                    bBladEvrSendData = new byte[bySize.Length];
                    _iIndex = 0;
                    while (_iIndex < bySize.Length)
                    {
                        bBladEvrSendData[_iIndex] = bySize[bySize.Length - _iIndex - 1];
                        _iIndex++;
                    }

                    //■返り値を準備
                    byAllSendByte = new byte[ bBladEvrData.Length +
                                                _bPCSTime.Length +
                                                bBladEvrSendData.Length +
                                                byWritePCSData.Length +
                                                _bSizeNum.Length +
                                                _byPCSCreateTimeBt.Length +
                                                _byPCSVer.Length +
                                                _bFileInfo.Length];

                    //■返り値に値を代入する
                    _bFileInfo.CopyTo(byAllSendByte, 0);

                    _byPCSVer.CopyTo(byAllSendByte, _bFileInfo.Length);

                    _byPCSCreateTimeBt.CopyTo(byAllSendByte, (_bFileInfo.Length + _byPCSVer.Length));

                    _bSizeNum.CopyTo(byAllSendByte, (_bFileInfo.Length + _byPCSVer.Length + _byPCSCreateTimeBt.Length));

                    //+++++
                    byWritePCSData.CopyTo(byAllSendByte, (_bFileInfo.Length + _byPCSVer.Length + _byPCSCreateTimeBt.Length + _bSizeNum.Length));

                    //+++++
                    bBladEvrSendData.CopyTo(byAllSendByte, (_bFileInfo.Length + _byPCSVer.Length + _byPCSCreateTimeBt.Length + _bSizeNum.Length + byWritePCSData.Length));
                    _bPCSTime.CopyTo(byAllSendByte, (_bFileInfo.Length + _byPCSVer.Length + _byPCSCreateTimeBt.Length + _bSizeNum.Length + byWritePCSData.Length + bBladEvrSendData.Length));
                    bBladEvrData.CopyTo(byAllSendByte, (_bFileInfo.Length + _byPCSVer.Length + _byPCSCreateTimeBt.Length + _bSizeNum.Length + byWritePCSData.Length + bBladEvrSendData.Length + _bPCSTime.Length));

                    //■そのデータをファイルに書き込む
                    for (int i = 0; i < byAllSendByte.Length; i++)
                    {
                        fswriter.WriteByte(byAllSendByte[i]);
                    }

                    //■現在のファイルからデータを読み取った場合は
                    if (null != _byReadAllBytes)
                    {
                        for (int i = 0; i < _byReadAllBytes.Length; i++)
                        {
                            fswriter.WriteByte(_byReadAllBytes[i]);
                        }
                    }

                    if (null != bsetData)
                    {
                        for (int i = 0; i < bsetData.Length; i++)
                        {
                            fswriter.WriteByte(bsetData[i]);
                        }
                    }

                    // With a zero count nothing at all follows bsetData, not even the count, and
                    // the header's count offset is 0 too.
                    if (_iPCSWriteSizeInfoLenByte != 0)
                    {

                        if (null != numData)
                        {
                            // High byte first, matching the reversed header fields on a
                            // little-endian machine; for a count of 300 this writes 01 then 2C.
                            fswriter.WriteByte(numData[1]);
                            fswriter.WriteByte(numData[0]);
                        }
                        if (null != addData)
                        {
                            for (int i = 0; i < addData.Length; i++)
                            {
                                fswriter.WriteByte(addData[i]);
                            }
                        }
                        if (null != sizeData)
                        {
                            // Only the first byte of sizeData is written.
                            fswriter.WriteByte(sizeData[0]);
                        }
                        if (null != bCamEvr)
                        {
                            for (int i = 0; i < bCamEvr.Length; i++)
                            {
                                fswriter.WriteByte(bCamEvr[i]);
                            }
                        }
                    }
                    //■配列を初期化
                    byAllSendByte = null;
                    //+++++++++++++++++++++++++++++++++++++++
                    _bFileInfo = null;
                    pcsVer = null;
                    bPCSCreateTime = null;
                    byFileInfo = null;
                    byPCSCreateTimeBt = null;
                    bySize = null;
                    bFileInfoLen = null;
                    byFileInfoOffset = null;
                    _byPCSVer = null;
                    _byPCSCreateTimeBt = null;
                    _bSizeNum = null;
                    byWritePCSData = null;
                    bBladEvrSendData = null;
                    _bPCSTime = null;
                    bBladEvrData = null;

                    // ファイルを閉じる
                    fswriter.Close();

                    //■返り値を設定する
                    iRet = AcRecCamCtrl.DeviceCtrl.MakeDllRetCode(5000, 5000);
                }
            }


            //AdminConsoleException
            catch (AdminConsoleException ex)
            {
                // Logs the exception and sets the code built from 7019 and 5002, the same as the
                // general catch below.
                WriteAppLog(ex);
                iRet = AcRecCamCtrl.DeviceCtrl.MakeDllRetCode(7019, 5002);
            }
            //Exception
            catch (Exception ex)
            {
                WriteAppLog(ex);
                iRet = AcRecCamCtrl.DeviceCtrl.MakeDllRetCode(7019, 5002);
            }
            ///([エラー]終了
            finally
            {
                // エラー処理
                if (true == AcRecCamCtrl.DeviceCtrl.IsSuccess(iRet))
                {
                    strOutLogStatus = "OK";
                }

                //■所要時間をデバック出力
                TimeSpan objTs = System.DateTime.Now - dtStart;
                // Prints the elapsed seconds and OK or NG in DEBUG builds only.
                System.Diagnostics.Debug.WriteLine(
                                                string.Format("【所要時間】PCSファイル生成処理: {0}秒 結果:{1}",
                                                objTs.TotalSeconds,
                                                strOutLogStatus));

                // Releases the stream when an exception skipped the Close in the try.
                if (null != fswriter)
                {
                    fswriter.Close();
                }
            }
            // Returns 0 if the folder is missing, otherwise the code set by the try or by a catch.
            return iRet;
        }

        /// <summary>
        /// （複数パス対応）PCSファイルを生成する
        /// </summary>
        /// <param name="strWinSavePath">[IN] 生成するフォルダパス</param>
        /// <param name="strWinSaveFileName">[IN] 生成するファイル名　拡張子なし</param>
        /// <param name="bsetData">[IN]Mf情報</param>
        /// <param name="numDataList">[IN]SeqNum情報リスト</param>
        /// <param name="addDataList">[IN]Address情報リスト</param>
        /// <param name="sizeDataList">[IN]Size情報リスト</param>
        /// <param name="bCamEvrList">[IN]ブレードイベント情報リスト</param>
        /// <returns>戻り値　(DLL戻り値)</returns>
        protected int CreatePCSFile_Multi(string strWinSavePath, string strWinSaveFileName, ref byte[] bsetData, ref System.Collections.ArrayList numDataList, ref System.Collections.ArrayList addDataList, ref System.Collections.ArrayList sizeDataList, ref System.Collections.ArrayList bCamEvrList)
        {
            //■戻り値用変数
            int iRet = 0;

            ///*************************
            ///[開始]ログ用変数
            string strOutLogStatus = "NG";

            //処理開始時間
            DateTime dtStart = System.DateTime.Now;
            ///[終了]ログ用変数
            ///*************************

            byte[] _bFileInfo = null;
            byte[] _bSizeNum = null;
            byte[] _bPCSTime = null;
            byte[] byWritePCSData = null;
            byte[] _bBladEvrData = null;

            byte[] _bAddSendDat = null;
            byte[] _bSizeSendDat = null;
            byte[] byAllSendByte = null;
            byte[] bBladEvrSendData = null;

            byte[] _bNum = null;
            byte[] numInfo =null;
            byte[] numNumByte = null;

            string _strPCSPath = "";

            FileStream fswriter = null;

            //コード変換クラス
            System.Text.Encoding _enc;

            try
            {
                //■UTF-8形式に変換
                _enc = System.Text.Encoding.UTF8;

                //■送り用文字列の準備
                string strPCSFormatID = "CS";

                //■ファイルが存在するかを調べる。なければ、ファイルからデータを読み取るをしないフラグをたてる。
                byte[] _byReadAllBytes = null;

                //+++++
                int _iFileInfoLen = 0;
                // This multi-entry variant writes format version 1 and a single one-byte count,
                // like CreatePCSFile.
                UInt16 _u16PCSVer = 1;
                byte[] _byPCSVer = null;
                byte[] _byPCSCreateTimeBt = null;
                int _iPCSHeaderSize = 28;

                //+++++
                int _iPCSCreateTimeBtLen = 0;
                int _iFileInfoLenByte = 0;
                int _iFileInfoOffset = 0;
                int _iPCSWriteSizeOffset = 0;
                int _iPCSWriteSizeInfoLenByte = 0;
                // Holds each entry's first byte before it is added to the running total in
                // _iPCSWriteSizeInfoLenByte.
                int _iPCSWriteSizeInfoLenByteWork = 0;
                string _filename = Path.Combine(strWinSavePath, strWinSaveFileName + ".dat");
                if (File.Exists(_filename))
                {
                    // ファイルを読み込む
                    _byReadAllBytes = File.ReadAllBytes(_filename);
                    _iFileInfoLen = _byReadAllBytes.Length;
                }
                else
                {
                    _iFileInfoLen = 0;
                }

                if (null == bsetData)
                {
                    _iPCSCreateTimeBtLen = 0;
                    _iFileInfoLenByte = 0;
                }
                else
                {
                    _iPCSCreateTimeBtLen = _iFileInfoLen + _iPCSHeaderSize;
                    _iFileInfoLenByte = bsetData.Length; //byte
                }

                // numDataList must not be null, since its Count is read first. bCamEvrList must
                // have at least as many entries, and every entry must be a byte[] for the casts;
                // otherwise the exception ends in the error code.
                for (int iIndex = 0; iIndex < numDataList.Count; iIndex++)
                {
                    // データサイズを求める
                    if (numDataList != null)
                    {
                        numInfo = (byte[])numDataList[iIndex];
                        // Each entry's first byte is added to the total; for example, entries
                        // starting with 3 and 5 give 8. An empty entry array throws here.
                        if (!int.TryParse(numInfo[0].ToString(), out _iPCSWriteSizeInfoLenByteWork))
                        {
                            _iPCSWriteSizeInfoLenByte = 0;
                        }
                        else
                        {
                            _iPCSWriteSizeInfoLenByte = _iPCSWriteSizeInfoLenByteWork + _iPCSWriteSizeInfoLenByte;
                        }

                        // Once the running count is nonzero, each entry with events adds its
                        // sizes. An entry with null events keeps what earlier entries added, as
                        // nothing is written for it; only a zero running count resets them to 0.
                        if (null != (byte[])bCamEvrList[iIndex] && _iPCSWriteSizeInfoLenByte != 0)
                        {
                            // _bNum, _bSizeNum and _bFileInfo are borrowed here for list entries.
                            // The header build below reassigns _bSizeNum and _bFileInfo, so their
                            // values from this loop are not used again.
                            _bNum = (byte[])numDataList[iIndex];
                            _bSizeNum = (byte[])sizeDataList[iIndex];
                            _bFileInfo = (byte[])bCamEvrList[iIndex];
                            _iPCSWriteSizeOffset = _iFileInfoLenByte + _iPCSCreateTimeBtLen; //byte

                            //サイズについて共通分を含まないので-1しています。
                            _iFileInfoOffset = _bFileInfo.Length + _bSizeNum.Length - 1 + (_bNum.Length + _iFileInfoOffset);
                        }
                        else if (_iPCSWriteSizeInfoLenByte == 0)
                        {
                            _iPCSWriteSizeOffset = 0; //byte
                            _iFileInfoOffset = 0;
                        }
                    }
                    else
                    {
                        _iPCSWriteSizeInfoLenByte = 0;
                        _iPCSWriteSizeOffset = 0; //byte
                        _iFileInfoOffset = 0;
                    }
                }
                // The total is used only when positive; a zero total leaves numNumByte null, so no
                // count byte is written.
                if (_iPCSWriteSizeInfoLenByte > 0)
                {
                    // Only numNumByte[0] is written below. On a little-endian machine that is the
                    // low byte, so a total of 300 is written as 44.
                    numNumByte = BitConverter.GetBytes(_iPCSWriteSizeInfoLenByte);
                }
                //■ディレクトリの存在を確認する
                if (Directory.Exists(strWinSavePath))
                {
                    //■PCSファイル生成
                    _strPCSPath = Path.Combine(strWinSavePath, strWinSaveFileName + ".pcs");
                    // Reached only when the folder exists, otherwise iRet stays 0; FileMode.Create
                    // replaces any earlier .pcs file of the same name.
                    fswriter = new FileStream(_strPCSPath, FileMode.Create, FileAccess.Write);

                    //PCSファイル書き込み用の一時配列を作成
                    _bFileInfo = _enc.GetBytes(strPCSFormatID);
                    byte[] pcsVer = BitConverter.GetBytes(_u16PCSVer);

                    //+++++
                    _byPCSVer = new byte[pcsVer.Length];

                    //■PCSフォーマットバージョン
                    int _iIndex = 0;
                    while (_iIndex < pcsVer.Length)
                    {
                        _byPCSVer[_iIndex] = pcsVer[pcsVer.Length - _iIndex - 1];
                        _iIndex++;
                    }
                    byte[] bPCSCreateTime = BitConverter.GetBytes(_iPCSHeaderSize);

                    //+++++
                    _byPCSCreateTimeBt = new byte[bPCSCreateTime.Length];
                    _iIndex = 0;
                    while (_iIndex < bPCSCreateTime.Length)
                    {
                        _byPCSCreateTimeBt[_iIndex] = bPCSCreateTime[bPCSCreateTime.Length - _iIndex - 1];
                        _iIndex++;
                    }

                    byte[] byFileInfo = BitConverter.GetBytes(_iFileInfoLen);

                    //+++++
                    _bSizeNum = new byte[byFileInfo.Length];
                    _iIndex = 0;
                    while (_iIndex < byFileInfo.Length)
                    {
                        _bSizeNum[_iIndex] = byFileInfo[byFileInfo.Length - _iIndex - 1];
                        _iIndex++;
                    }

                    // The count offset is 28 + .dat length + bsetData length whenever any entry
                    // set it, and 0 when the running total was 0 at the last entry.
                    byte[] bFileInfoLen = BitConverter.GetBytes(_iPCSWriteSizeOffset);

                    //+++++
                    _bPCSTime = new byte[bFileInfoLen.Length];
                    _iIndex = 0;
                    while (_iIndex < bFileInfoLen.Length)
                    {
                        _bPCSTime[_iIndex] = bFileInfoLen[bFileInfoLen.Length - _iIndex - 1];
                        _iIndex++;
                    }
                    byte[] byPCSCreateTimeBt = BitConverter.GetBytes(_iPCSCreateTimeBtLen);

                    //+++++
                    byWritePCSData = new byte[byPCSCreateTimeBt.Length];
                    _iIndex = 0;
                    while (_iIndex < byPCSCreateTimeBt.Length)
                    {
                        byWritePCSData[_iIndex] = byPCSCreateTimeBt[byPCSCreateTimeBt.Length - _iIndex - 1];
                        _iIndex++;
                    }

                    // Carries the running sum from the loop above.
                    byte[] byFileInfoOffset = BitConverter.GetBytes(_iFileInfoOffset);

                    //+++++
                    _bBladEvrData = new byte[byFileInfoOffset.Length];
                    _iIndex = 0;
                    while (_iIndex < byFileInfoOffset.Length)
                    {
                        _bBladEvrData[_iIndex] = byFileInfoOffset[byFileInfoOffset.Length - _iIndex - 1];
                        _iIndex++;
                    }
                    byte[] bySize = BitConverter.GetBytes(_iFileInfoLenByte);

                    //+++++
                    bBladEvrSendData = new byte[bySize.Length];
                    _iIndex = 0;
                    while (_iIndex < bySize.Length)
                    {
                        bBladEvrSendData[_iIndex] = bySize[bySize.Length - _iIndex - 1];
                        _iIndex++;
                    }

                    //■返り値を準備
                    byAllSendByte = new byte[ _bBladEvrData.Length +
                                                _bPCSTime.Length +
                                                bBladEvrSendData.Length +
                                                byWritePCSData.Length +
                                                _bSizeNum.Length +
                                                _byPCSCreateTimeBt.Length +
                                                _byPCSVer.Length +
                                                _bFileInfo.Length];

                    //■返り値に値を代入する
                    _bFileInfo.CopyTo(byAllSendByte, 0);
                    // Same header order as CreatePCSFile: "CS", version, header size, .dat length,
                    // bsetData start, bsetData length, count offset, then _iFileInfoOffset.
                    _byPCSVer.CopyTo(byAllSendByte, _bFileInfo.Length);
                    _byPCSCreateTimeBt.CopyTo(byAllSendByte, (_bFileInfo.Length + _byPCSVer.Length));
                    _bSizeNum.CopyTo(byAllSendByte, (_bFileInfo.Length + _byPCSVer.Length + _byPCSCreateTimeBt.Length));
                    byWritePCSData.CopyTo(byAllSendByte, (_bFileInfo.Length + _byPCSVer.Length + _byPCSCreateTimeBt.Length + _bSizeNum.Length));
                    bBladEvrSendData.CopyTo(byAllSendByte, (_bFileInfo.Length + _byPCSVer.Length + _byPCSCreateTimeBt.Length + _bSizeNum.Length + byWritePCSData.Length));
                    _bPCSTime.CopyTo(byAllSendByte, (_bFileInfo.Length + _byPCSVer.Length + _byPCSCreateTimeBt.Length + _bSizeNum.Length + byWritePCSData.Length + bBladEvrSendData.Length));
                    _bBladEvrData.CopyTo(byAllSendByte, (_bFileInfo.Length + _byPCSVer.Length + _byPCSCreateTimeBt.Length + _bSizeNum.Length + byWritePCSData.Length + bBladEvrSendData.Length + _bPCSTime.Length));

                    //■そのデータをファイルに書き込む
                    for (int i = 0; i < byAllSendByte.Length; i++)
                    {
                        fswriter.WriteByte(byAllSendByte[i]);
                    }
                    
                    //■現在のファイルからデータを読み取った場合は
                    if (null != _byReadAllBytes)
                    {
                        for (int i = 0; i < _byReadAllBytes.Length; i++)
                        {
                            fswriter.WriteByte(_byReadAllBytes[i]);
                        }
                    }

                    if (null != bsetData)
                    {
                        for (int i = 0; i < bsetData.Length; i++)
                        {
                            fswriter.WriteByte(bsetData[i]);
                        }
                    }
                    // Unlike CreatePCSFile, the count byte is skipped when the total is 0.
                    if (null != numNumByte)
                    {
                        fswriter.WriteByte(numNumByte[0]);
                    }

                    if (_iPCSWriteSizeInfoLenByte != 0)
                    {

                        // For each entry in list order, writes its address bytes, the first byte
                        // of its size and its event bytes, skipping any that are null. addDataList
                        // is read only here and needs at least numDataList.Count entries.
                        for (int iIndex = 0; iIndex < numDataList.Count; iIndex++)
                        {
                            _bAddSendDat = (byte[])addDataList[iIndex];
                            if (null != _bAddSendDat)
                            {
                                for (int i = 0; i < _bAddSendDat.Length; i++)
                                {
                                    fswriter.WriteByte(_bAddSendDat[i]);
                                }
                            }
                            _bSizeSendDat = (byte[])sizeDataList[iIndex];
                            if (null != _bSizeSendDat)
                            {
                                fswriter.WriteByte(_bSizeSendDat[0]);
                            }
                            // _bFileInfo is reused once more, now for the event bytes of this
                            // entry.
                            _bFileInfo = (byte[])bCamEvrList[iIndex];
                            if (null != _bFileInfo)
                            {
                                for (int i = 0; i < _bFileInfo.Length; i++)
                                {
                                    fswriter.WriteByte(_bFileInfo[i]);
                                }
                            }
                        }

                    }
                    //■配列を初期化
                    byAllSendByte = null;
                    //+++++++++++++++++++++++++++++++++++++++
                    _bFileInfo = null;
                    pcsVer = null;
                    bPCSCreateTime = null;
                    byFileInfo = null;
                    byPCSCreateTimeBt = null;
                    bySize = null;
                    bFileInfoLen = null;
                    byFileInfoOffset = null;
                    _byPCSVer = null;
                    _byPCSCreateTimeBt = null;
                    _bSizeNum = null;
                    byWritePCSData = null;
                    bBladEvrSendData = null;
                    _bPCSTime = null;
                    _bBladEvrData = null;

                    // ファイルを閉じる
                    fswriter.Close();

                    //■返り値を設定する
                    iRet = AcRecCamCtrl.DeviceCtrl.MakeDllRetCode(5000, 5000);
                }
            }


            //AdminConsoleException
            catch (AdminConsoleException ex)
            {
                // Logs the exception and sets the code built from 7019 and 5002, the same as the
                // general catch below.
                WriteAppLog(ex);
                iRet = AcRecCamCtrl.DeviceCtrl.MakeDllRetCode(7019, 5002);
            }
            //Exception
            catch (Exception ex)
            {
                // A partly written .pcs file stays on disk; the finally block only closes it.
                WriteAppLog(ex);
                iRet = AcRecCamCtrl.DeviceCtrl.MakeDllRetCode(7019, 5002);
            }
            ///([エラー]終了
            finally
            {
                // エラー処理
                if (true == AcRecCamCtrl.DeviceCtrl.IsSuccess(iRet))
                {
                    strOutLogStatus = "OK";
                }

                //■所要時間をデバック出力
                TimeSpan objTs = System.DateTime.Now - dtStart;
                // Prints the elapsed seconds and OK or NG in DEBUG builds only.
                System.Diagnostics.Debug.WriteLine(
                                                string.Format("【所要時間】PCSファイル生成処理: {0}秒 結果:{1}",
                                                objTs.TotalSeconds,
                                                strOutLogStatus));

                // Releases the stream when an exception skipped the Close in the try.
                if (null != fswriter)
                {
                    fswriter.Close();
                }
            }
            // Returns 0 if the folder is missing, otherwise the code set by the try or by a catch.
            return iRet;
        }

        #endregion
    }
}

/*
 * Camera control for the model reported as number 173, built on CamCtrlSC384v42. It adds two
 * one-row register tables to the inherited EVR address/size tables, so the per-call EVR read walks
 * indexes 0–141 instead of stopping after the inherited entries. UploadProperty checks a .pcs
 * file's header and splits it into system config, setdata and EVR blocks before any network step.
 * It then reads the camera's current setdata, makes sure FTP is reachable, and pushes the file's
 * content in a fixed order, ending by sending the setdata read at the start back to the camera.
 * The credentials and ports stored by UploadProperty are read by GetCamEvr when it builds its HTTP
 * connection.
 */
using Ionic.Zip;
using Lorvolin.Bus.AdminConsole.AcCamCtrl;
using Lorvolin.Bus.AdminConsole.AcCommon;
using Lorvolin.Bus.AdminConsole.AcDocument;
using Lorvolin.Bus.AdminConsole.AcProtocol;
using Lorvolin.Bus.AdminConsole.AcRecCamCtrl;
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
namespace Lorvolin.Bus.AdminConsole.AcCamCtrl
{
    public class CamCtrlSC364 : CamCtrlSC384v42
    {
        /// <summary>
        /// Each table has one row of {address, size, 0}, and only columns 0 and 1 are read. The
        /// fields are static, so every instance shares them, and they stay null until
        /// CamEvrAddrSizeSet runs. Until then, CamEvrAddrSizeGet throws for indexes 140 and 141.
        /// </summary>
        protected static int[,] CAM_PTRANGE_364_DAT;
        protected static int[,] CAM_DISTCOMP_364_DAT;

        public override int ModelNo => 173;

        public CamCtrlSC364()
        {
        }

        /// <summary>
        /// CamEvrAddrSizeSet runs first so that the static tables exist before the multi-part
        /// download walks the register indexes.
        /// </summary>
        public override int DownloadSetupFile(IPAddress ipAddr, string strWinSavePath, string strWinSaveFileName, bool bHttps)
        {
            CamEvrAddrSizeSet();
            return DownloadSetupFile_Multi(ipAddr, strWinSavePath, strWinSaveFileName, false, bHttps);
        }

        /// <summary>
        /// Scene files are not supported here. The method returns error 5006/3015 without
        /// contacting the camera.
        /// </summary>
        public override int DownloadSceneFile(IPAddress ipAddr, string strWinSavePath, string strWinSaveFileName, bool bHttps)
        {
            return DeviceCtrl.MakeDllRetCode(5006, 3015);
        }

        /// <summary>
        /// Every failure raised as AdminConsoleException ends up as that exception's code. Any
        /// other exception, such as a file shorter than four bytes indexed below, becomes
        /// 5005/5002. The one exception is a failed GetSetdata, whose code is returned directly.
        /// </summary>
        public override int UploadProperty(IPAddress ipAddr, int httpPortNo, int ftpPortNo, string userName, string password, string uploadFileName, string modelName, ref DeviceCtrl.StGetInfo getInfo, bool bHttps)
        {
            bool bTrue = true;
            int returnValue = 0;
            byte[] pcsData = null;
            string setdata = string.Empty;
            string crnt = null;
            string strVer = null;
            string extension = null;
            byte[] systemcfg = null;
            string pCSData = null;
            System.Text.Encoding encoding = System.Text.Encoding.UTF8;
            int pcsVer = 0;
            string[] pLifeCtrl = null;
            string[] bkupCtrl = null;
            string[] sChkInfo = null;
            string[] ftpInfo = null;
            CamNetworkInfo network = null;
            byte[] curSystemCfg;
            try
            {
                if (null == ipAddr)
                {
                    throw new ArgumentNullException("ipAddr");
                }
                // These fields must be set before any network step, because GetCamEvr and the
                // other upload helpers build their HTTP connections from them.
                m_strAdminUserName = userName;
                m_strAdminPassword = password;
                m_nFtpPortNo = ftpPortNo;
                m_nHttpPortNo = httpPortNo;
                strVer = getInfo.ver;
                extension = Path.GetExtension(uploadFileName);
                // The extension check is case-insensitive, so ".PCS" passes and anything else
                // returns 5005/5034 before the file is opened.
                if (0 != string.Compare(extension, ".pcs", ignoreCase: true, CultureInfo.CurrentCulture))
                {
                    returnValue = DeviceCtrl.MakeDllRetCode(5005, 5034);
                    throw new AdminConsoleException(returnValue);
                }
                if (File.Exists(uploadFileName) == bTrue)
                {
                    pcsData = File.ReadAllBytes(uploadFileName);
                    if (null == pcsData)
                    {
                        returnValue = DeviceCtrl.MakeDllRetCode(5005, 5034);
                        throw new AdminConsoleException(returnValue);
                    }
                    // A file shorter than two bytes makes GetString throw, and the general handler
                    // turns that into 5005/5002.
                    pCSData = encoding.GetString(pcsData, 0, 2);
                    if (bTrue == string.IsNullOrEmpty(pCSData))
                    {
                        returnValue = DeviceCtrl.MakeDllRetCode(7022, 5034);
                        throw new AdminConsoleException(returnValue);
                    }
                    if (pCSData != "CS")
                    {
                        returnValue = DeviceCtrl.MakeDllRetCode(7022, 5034);
                        throw new AdminConsoleException(returnValue);
                    }
                    // Bytes 2 and 3 are turned into their decimal text and parsed back, so
                    // fileHead and fileStream end up as the raw byte values.
                    if (!int.TryParse(pcsData[2].ToString(), out var fileHead))
                    {
                        returnValue = DeviceCtrl.MakeDllRetCode(7022, 5034);
                        throw new AdminConsoleException(returnValue);
                    }
                    if (!int.TryParse(pcsData[3].ToString(), out var fileStream))
                    {
                        returnValue = DeviceCtrl.MakeDllRetCode(7022, 5034);
                        throw new AdminConsoleException(returnValue);
                    }
                    // Byte 2 is the high nibble and byte 3 the low nibble. For example, bytes 0
                    // and 3 give type 3 and are accepted. Bytes 1 and 0 give 16, which falls to
                    // the default case and returns 7022/5034.
                    int fileType = fileHead * 16 + fileStream;
                    switch (fileType)
                    {
                        case 1:
                        case 2:
                        case 3:
                            // All three extraction steps parse the local file before any network
                            // call, so a malformed file fails without changing the camera.
                            returnValue = GetSystemcfgFromPCSFile(ref pcsData, ref systemcfg, fileType);
                            if (!DeviceCtrl.IsSuccess(returnValue))
                            {
                                throw new AdminConsoleException(returnValue);
                            }
                            returnValue = GetSetdataFromPCSFile(ref pcsData, ref setdata, fileType);
                            if (!DeviceCtrl.IsSuccess(returnValue))
                            {
                                throw new AdminConsoleException(returnValue);
                            }
                            returnValue = GetCamEvrFromPCSFile(ref pcsData, ref pcsVer, ref pLifeCtrl, ref bkupCtrl, ref sChkInfo, fileType);
                            if (!DeviceCtrl.IsSuccess(returnValue))
                            {
                                throw new AdminConsoleException(returnValue);
                            }
                            curSystemCfg = null;
                            // The camera's current setdata is captured here, before anything is
                            // uploaded, and is sent back as the last step below.
                            int getSetdataResult = GetSetdata(ipAddr, ref curSystemCfg, bHttps);
                            if (!DeviceCtrl.IsSuccess(getSetdataResult))
                            {
                                return getSetdataResult;
                            }
                            // CheckedFTPpermission fills network. When it reports FTP as not
                            // accessible, SetFTPserver is called with 1 before the uploads that
                            // follow.
                            returnValue = CheckedFTPpermission(ipAddr, ref network, bHttps);
                            if (!DeviceCtrl.IsSuccess(returnValue))
                            {
                                throw new AdminConsoleException(returnValue);
                            }
                            if (!network.CanAccessFtp)
                            {
                                returnValue = SetFTPserver(ipAddr, 1, bHttps);
                                if (!DeviceCtrl.IsSuccess(returnValue))
                                {
                                    throw new AdminConsoleException(returnValue);
                                }
                            }
                            // The file's content goes up in this order: UploadCamEvr2, then
                            // setdata through the CamCtrlSC384 path, then UploadCamEvr. The first
                            // failure stops the sequence and leaves the later steps unsent.
                            returnValue = UploadCamEvr2(ipAddr, ref pcsVer, ref pLifeCtrl, ref bkupCtrl, ref sChkInfo, bHttps);
                            if (!DeviceCtrl.IsSuccess(returnValue))
                            {
                                throw new AdminConsoleException(returnValue);
                            }
                            returnValue = ((CamCtrlSC384)this).UploadSetdata1(ipAddr, setdata, bHttps);
                            if (!DeviceCtrl.IsSuccess(returnValue))
                            {
                                throw new AdminConsoleException(returnValue);
                            }
                            returnValue = UploadCamEvr(ipAddr, ref pcsVer, ref pLifeCtrl, ref bkupCtrl, ref sChkInfo, bHttps);
                            if (!DeviceCtrl.IsSuccess(returnValue))
                            {
                                throw new AdminConsoleException(returnValue);
                            }
                            // The FTP info is sent together with the system config taken from the
                            // file and the network state read above.
                            SetFTPInfo();
                            returnValue = ((CamCtrlSetdata3)this).UploadFTPInfo(ipAddr, systemcfg, ftpInfo, network, bHttps);
                            if (!DeviceCtrl.IsSuccess(returnValue))
                            {
                                throw new AdminConsoleException(returnValue);
                            }
                            // When setdata has an "FTPS," entry, its value starts 6 characters
                            // after the key and ends 2 characters before the next newline. For
                            // example, a key at 10 and a newline at 19 give start 16 and length 19
                            // − 2 − 16 = 1. If the value is not an integer, SetFTPserver is
                            // skipped. If no newline follows, the length goes negative, Substring
                            // throws, and the result is 5005/5002.
                            int ftpsPos = setdata.IndexOf("FTPS,", 0);
                            if (ftpsPos >= 0)
                            {
                                int ftpsValuePos = ftpsPos + 6;
                                int ftpsValueLen = setdata.IndexOf("\n", ftpsValuePos) + (-2 - ftpsValuePos);
                                string ftpsValue = setdata.Substring(ftpsValuePos, ftpsValueLen);
                                int ftps = -1;
                                if (bTrue == int.TryParse(ftpsValue, out ftps))
                                {
                                    returnValue = SetFTPserver(ipAddr, ftps, bHttps);
                                    if (!DeviceCtrl.IsSuccess(returnValue))
                                    {
                                        throw new AdminConsoleException(returnValue);
                                    }
                                }
                            }
                            // The configuration captured from the camera before the upload is
                            // decoded as UTF-8 and sent through UploadSetdata3 as the final step.
                            crnt = Encoding.UTF8.GetString(curSystemCfg);
                            returnValue = ((CamCtrlSetdata3)this).UploadSetdata3(ipAddr, crnt, network, 1L, bHttps);
                            if (!DeviceCtrl.IsSuccess(returnValue))
                            {
                                throw new AdminConsoleException(returnValue);
                            }
                            returnValue = DeviceCtrl.MakeDllRetCode(5000, 5000);
                            break;
                        default:
                            returnValue = DeviceCtrl.MakeDllRetCode(7022, 5034);
                            throw new AdminConsoleException(returnValue);
                    }
                }
                else
                {
                    returnValue = DeviceCtrl.MakeDllRetCode(5005, 3019);
                    throw new AdminConsoleException(returnValue);
                }
            }
            catch (AdminConsoleException adminEx)
            {
                Debug.WriteLine(((Exception)adminEx).ToString());
                returnValue = adminEx.ErrorCode;
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex.ToString());
                returnValue = DeviceCtrl.MakeDllRetCode(5005, 5002);
            }
            return returnValue;
        }

        /// <summary>
        /// The base tables are filled first, and then the two model-specific one-row tables are
        /// created. This must run before CamEvrAddrSizeGet is asked for index 140 or 141.
        /// </summary>
        protected override void CamEvrAddrSizeSet()
        {
            base.CamEvrAddrSizeSet();
            CAM_PTRANGE_364_DAT = new int[1, 3]
            {
                {
                    8280,
                    17,
                    0
                }
            };
            CAM_DISTCOMP_364_DAT = new int[1, 3]
            {
                {
                    557,
                    1,
                    0
                }
            };
        }

        /// <summary>
        /// Maps a flat counter onto consecutive table ranges: 0–63 CAM_EVR_384_DAT, 64–127
        /// CAM_VMD_384_DAT, 128–137 CAM_PRIVACY_384_DAT, 138 CAM_PRISET_384_DAT, 139
        /// CAM_AUTOPAN_384_DAT, 140 CAM_PTRANGE_364_DAT, 141 CAM_DISTCOMP_364_DAT. For example, 130
        /// reads privacy row 2. The address is cast to short and the size to sbyte before __hex_box
        /// formats them.
        /// </summary>
        protected override bool CamEvrAddrSizeGet(int GetCamEvrProcCnt, ref string Addr, ref string Size)
        {
            if (GetCamEvrProcCnt < 64)
            {
                Addr = SaCamStdafx2.__hex_box((short)CAM_EVR_384_DAT[GetCamEvrProcCnt, 0]);
                Size = SaCamStdafx2.__hex_box((sbyte)CAM_EVR_384_DAT[GetCamEvrProcCnt, 1]);
            }
            else if (GetCamEvrProcCnt < 128)
            {
                int index = GetCamEvrProcCnt - 64;
                Addr = SaCamStdafx2.__hex_box((short)CAM_VMD_384_DAT[index, 0]);
                Size = SaCamStdafx2.__hex_box((sbyte)CAM_VMD_384_DAT[index, 1]);
            }
            else if (GetCamEvrProcCnt < 138)
            {
                int index = GetCamEvrProcCnt - 128;
                Addr = SaCamStdafx2.__hex_box((short)CAM_PRIVACY_384_DAT[index, 0]);
                Size = SaCamStdafx2.__hex_box((sbyte)CAM_PRIVACY_384_DAT[index, 1]);
            }
            else if (GetCamEvrProcCnt < 139)
            {
                int index = GetCamEvrProcCnt - 138;
                Addr = SaCamStdafx2.__hex_box((short)CAM_PRISET_384_DAT[index, 0]);
                Size = SaCamStdafx2.__hex_box((sbyte)CAM_PRISET_384_DAT[index, 1]);
            }
            else if (GetCamEvrProcCnt < 140)
            {
                int index = GetCamEvrProcCnt - 139;
                Addr = SaCamStdafx2.__hex_box((short)CAM_AUTOPAN_384_DAT[index, 0]);
                Size = SaCamStdafx2.__hex_box((sbyte)CAM_AUTOPAN_384_DAT[index, 1]);
            }
            else if (GetCamEvrProcCnt < 141)
            {
                int index = GetCamEvrProcCnt - 140;
                Addr = SaCamStdafx2.__hex_box((short)CAM_PTRANGE_364_DAT[index, 0]);
                Size = SaCamStdafx2.__hex_box((sbyte)CAM_PTRANGE_364_DAT[index, 1]);
            }
            else
            {
                // Only 141 gets past this check. Any count of 142 or more returns false and leaves
                // Addr and Size as the caller passed them.
                if (GetCamEvrProcCnt >= 142)
                {
                    return false;
                }
                int index = GetCamEvrProcCnt - 141;
                Addr = SaCamStdafx2.__hex_box((short)CAM_DISTCOMP_364_DAT[index, 0]);
                Size = SaCamStdafx2.__hex_box((sbyte)CAM_DISTCOMP_364_DAT[index, 1]);
            }
            return true;
        }

        /// <summary>
        /// Reads one EVR block per call, at index m_GetCamEvrProcCnt. m_GetCamEvrProcFlg stays true
        /// while indexes remain and turns false once the count reaches 142, and that final call
        /// reports success without any HTTP request. The block's address, size and data are taken
        /// from the cam_evr response text.
        /// </summary>
        protected override int GetCamEvr(IPAddress ipAddr, ref byte[] numData, ref byte[] addData, ref byte[] sizeData, ref byte[] resData, bool bHttps)
        {
            int returnValue = 0;
            bool bTrue = true;
            string strRet = null;
            DateTime startTime = DateTime.Now;
            try
            {
                string pass = m_strAdminPassword;
                string user = m_strAdminUserName;
                int httpPort = m_nHttpPortNo;
                ProtocolHttp protocol = new ProtocolHttp(ipAddr, httpPort, user, pass);
                if (bHttps == bTrue)
                {
                    ((StdProtocolCommon)protocol).HostAddressHttps = ConvertIp.ToString(ipAddr.GetAddressBytes());
                }
                int procCnt = m_GetCamEvrProcCnt;
                if (142 <= procCnt)
                {
                    m_GetCamEvrProcFlg = false;
                    returnValue = DeviceCtrl.MakeDllRetCode(5000, 5000);
                }
                else
                {
                    m_GetCamEvrProcFlg = true;
                    string addr = null;
                    string size = null;
                    if (!CamEvrAddrSizeGet(procCnt, ref addr, ref size))
                    {
                        // CamEvrAddrSizeGet fails only for counts of 142 or more, which were
                        // handled above, so this error code carries the count itself.
                        throw new AdminConsoleException(DeviceCtrl.MakeDllRetCode(7001, m_GetCamEvrProcCnt));
                    }
                    string uri = string.Format("/cgi-bin/cam_evr?mode=re&add={0}&size={1}", addr, size);
                    WebResult webResult = protocol.HttpGet(uri, ProtocolHttp.ResponseTypes.String, bHttps);
                    if (!((ProtocolCommon)protocol).IsSuccess(webResult.StatusCode))
                    {
                        throw new AdminConsoleException(DeviceCtrl.MakeDllRetCode(7001, webResult.StatusCode));
                    }
                    string buf = string.Copy(webResult.ResponseString);
                    System.Text.Encoding encoding = System.Text.Encoding.UTF8;
                    // The "var sAddress" marker is 12 characters long. The value starts 16
                    // characters after its start, which skips 4 more characters, and it runs to
                    // the next double quote.
                    int targetPoint = buf.IndexOf("var sAddress", 0);
                    int addrPos = targetPoint + 16;
                    int addrLen = buf.IndexOf('"', addrPos) - addrPos;
                    // The hex text is parsed as a short and then reinterpreted as ushort. The
                    // bytes from BitConverter are then reversed, so on a little-endian machine hex
                    // 1A2B becomes the bytes 1A, 2B.
                    ushort tempAddr = (ushort)short.Parse(buf.Substring(addrPos, addrLen), NumberStyles.AllowHexSpecifier);
                    byte[] addrBytes = BitConverter.GetBytes(tempAddr);
                    byte[] reversedAddr = new byte[addrBytes.Length];
                    for (int i = 0; i < reversedAddr.Length; i++)
                    {
                        reversedAddr[i] = addrBytes[addrBytes.Length - i - 1];
                    }
                    addData = reversedAddr;
                    // Each search starts just after the previous marker, so the fields are
                    // expected in the order sAddress, sSize, sData. "var sSize" is 9 characters
                    // long, so the offset of 13 again skips 4 more. Unlike the address, the size
                    // bytes are kept in machine order.
                    targetPoint = buf.IndexOf("var sSize", targetPoint + 1);
                    int sizePos = targetPoint + 13;
                    int sizeLen = buf.IndexOf('"', sizePos) - sizePos;
                    ushort tempSize = (ushort)short.Parse(buf.Substring(sizePos, sizeLen), NumberStyles.AllowHexSpecifier);
                    byte[] sizeDataWQ = BitConverter.GetBytes(tempSize);
                    sizeData = sizeDataWQ;
                    // The sData value is stored as the UTF-8 bytes of its text, not decoded from
                    // hex.
                    targetPoint = buf.IndexOf("var sData", targetPoint + 1);
                    targetPoint = targetPoint + 13;
                    int dataLen = buf.IndexOf('"', targetPoint) - targetPoint;
                    string camEvrData = buf.Substring(targetPoint, dataLen);
                    byte[] resDataWQ = new byte[encoding.GetByteCount(camEvrData)];
                    resDataWQ = encoding.GetBytes(camEvrData);
                    resData = resDataWQ;
                    object[] formatArgs = new object[0];
                    // The count always comes from the constant "1", so numData holds the value 1
                    // in machine byte order.
                    ushort num = (ushort)short.Parse(string.Format("1", formatArgs), NumberStyles.AllowHexSpecifier);
                    byte[] numDataWQ = BitConverter.GetBytes(num);
                    numData = numDataWQ;
                    returnValue = DeviceCtrl.MakeDllRetCode(5000, 5000);
                }
                return returnValue;
            }
            catch (AdminConsoleException excp)
            {
                WriteAppLog((Exception)excp);
                returnValue = excp.ErrorCode;
                return returnValue;
            }
            catch (Exception excp2)
            {
                // Unexpected exceptions, including a missing marker that makes Substring throw,
                // become 7001/5002.
                WriteAppLog(excp2);
                returnValue = DeviceCtrl.MakeDllRetCode(7001, 5002);
                return returnValue;
            }
            finally
            {
                // The elapsed time and an OK/NG result are written to debug output on every path,
                // including the early success at the end of the table.
                strRet = ((bTrue == DeviceCtrl.IsSuccess(returnValue)) ? "OK" : "NG");
                TimeSpan timeSpan = DateTime.Now - startTime;
                string message = string.Format("【所要時間】カメラ部データ取得: {0}秒 IPv4Address:{1} 結果:{2}", timeSpan.TotalSeconds, ConvertIp.ToString(ipAddr.GetAddressBytes()), strRet);
                Debug.WriteLine(message);
            }
        }

        /// <summary>
        /// The FUNCTION_/IMAGE_POSITION_ keys pair with the CGI_PARAM_ query parameter names and
        /// the CGI_ endpoint paths of the same suffix.
        /// </summary>
        protected static string FUNCTION_FOCUSDISTANCE = "FOCUSDISTANCE";
        protected static string FUNCTION_UPSIDEDOWN = "UPSIDEDOWN";
        protected static string IMAGE_POSITION_DISTCOMP = "DISTCOMP";
        protected static string CGI_PARAM_FUNCTION_FOCUSDISTANCE = "focus_distance";
        protected static string CGI_PARAM_FUNCTION_UPSIDEDOWN = "upsidedown";
        protected static string CGI_PARAM_IMAGE_POSITION_DISTCOMP = "comp";
        protected static string CGI_FUNCTION_FOCUSDISTANCE = "/cgi-bin/set_camfunc";
        protected static string CGI_FUNCTION_UPSIDEDOWN = "/cgi-bin/set_basic";
        protected static string CGI_IMAGE_POSITION_DISTCOMP = "/cgi-bin/dist_comp";
    }
}

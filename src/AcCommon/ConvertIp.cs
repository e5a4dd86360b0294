using System.Net;

namespace Lorvolin.Bus.AdminConsole.AcCommon
{
    /// <summary>
    /// IPv4 アドレスの形式変換。int 形式は IPAddress.Address と同じ並び(第 1 オクテットが最下位バイト)。
    /// </summary>
    public static class ConvertIp
    {
        /// <summary>
        /// アドレスのバイト列をドット区切り文字列にする(例: 192.168.0.10)
        /// </summary>
        public static string ToString(byte[] address)
        {
            return string.Join(".", address);
        }

        /// <summary>
        /// int 形式のアドレスをドット区切り文字列にする
        /// </summary>
        public static string ToString(int address)
        {
            return ToString(ToByteArray(address));
        }

        /// <summary>
        /// int 形式のアドレスをバイト列にする
        /// </summary>
        public static byte[] ToByteArray(int address)
        {
            return new byte[] { (byte)address, (byte)(address >> 8), (byte)(address >> 16), (byte)(address >> 24) };
        }

        /// <summary>
        /// IPv4 アドレスを int 形式にする
        /// </summary>
        public static int ToInt(IPAddress address)
        {
            byte[] b = address.GetAddressBytes();
            return b[0] | (b[1] << 8) | (b[2] << 16) | (b[3] << 24);
        }
    }
}

using System;

namespace Lorvolin.Bus.AdminConsole.AcCommon
{
    /// <summary>
    /// 入力パラメータのチェック
    /// </summary>
    public static class CheckParam
    {
        /// <summary>
        /// IPv4アドレス(とサブネットマスク・デフォルトゲートウェイ)の妥当性を調べる。
        /// アドレスは IPAddress.Address と同じ並び (第1オクテットが最下位バイト)
        /// </summary>
        /// <param name="ipAddr">IPアドレス</param>
        /// <param name="subnetMask">サブネットマスク (0 なら調べない)</param>
        /// <param name="gateway">デフォルトゲートウェイ (0 なら調べない)</param>
        /// <param name="hostCheck">1 ならアドレスがホストとして使えるか (0.0.0.0・ブロードキャスト・マルチキャスト以上でない) も調べる</param>
        /// <returns>0:正常 1:IPアドレス不正 2:サブネットマスク不正 3:ゲートウェイ不正</returns>
        public static int IpValid(int ipAddr, int subnetMask, int gateway, int hostCheck)
        {
            uint ip = ToHostOrder(ipAddr);
            if (1 == hostCheck && (0 == (ip >> 24) || 224 <= (ip >> 24)))
            {
                return 1;
            }
            uint mask = ToHostOrder(subnetMask);
            if (0 != mask && 0 != (~mask & (~mask + 1)))
            {
                return 2;
            }
            uint gw = ToHostOrder(gateway);
            if (0 != gw && 0 != mask && (gw & mask) != (ip & mask))
            {
                return 3;
            }
            return 0;
        }

        /// <summary>
        /// IPAddress.Address の並びを第1オクテットが最上位の値にする
        /// </summary>
        private static uint ToHostOrder(int address)
        {
            byte[] b = BitConverter.GetBytes(address);
            return ((uint)b[0] << 24) | ((uint)b[1] << 16) | ((uint)b[2] << 8) | b[3];
        }
    }
}

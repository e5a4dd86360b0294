namespace Lorvolin.Bus.AdminConsole.AcCommon
{
    /// <summary>
    /// 結果コードの分解に使う定数
    /// </summary>
    public enum ConstNumber
    {
        /// <summary>結果クラスのシフト量</summary>
        Sixteen = 16,
        /// <summary>詳細部(下位 16 ビット)のマスク</summary>
        FFFF = 0xFFFF,
    }
}

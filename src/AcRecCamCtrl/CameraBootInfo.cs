using System.Collections.Generic;

namespace Lorvolin.Bus.AdminConsole.AcRecCamCtrl
{
    /// <summary>
    /// カメラ起動履歴情報(boothist ファイルの見出しと履歴行)
    /// </summary>
    public class CameraBootInfo
    {
        /// <summary>起動回数(見出し2行目)</summary>
        public string BootCounter { get; set; }

        /// <summary>起動履歴の保持上限(見出し3行目)</summary>
        public string BootHistoryLimit { get; set; }

        /// <summary>起動回数付きの製品情報かどうか</summary>
        public int WithBootNum { get; set; }

        /// <summary>起動履歴(ファイル順)</summary>
        public List<CameraBootHistory> BootHistory { get; set; }
    }
}

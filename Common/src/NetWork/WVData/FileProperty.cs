namespace Selnevel.Common.NetWork.WVData
{
    /// <summary>
    /// カメラ上のファイル1つの情報(ファイル一覧の1行)
    /// </summary>
    public class FileProperty
    {
        /// <summary>ファイル名</summary>
        public string FileName { get; set; }

        /// <summary>ディレクトリなら true</summary>
        public bool IsDirectory { get; set; }

        /// <summary>更新日時("yyyy/MM/dd HH:mm:ss")</summary>
        public string TimeStamp { get; set; }

        /// <summary>サイズ(バイト)</summary>
        public string FileSize { get; set; }
    }
}

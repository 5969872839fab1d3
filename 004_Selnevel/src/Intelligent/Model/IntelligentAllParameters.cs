using Selnevel.Common.NetWork;

namespace Selnevel.Intelligent.Model
{
    /// <summary>
    /// Holds the whole settings set for one camera. The camera type is static and lives on the
    /// application's ConnectionData, so all instances share it.
    /// </summary>
    public class IntelligentAllParameters
    {
        /// <summary>
        /// 音声ファイルの数を格納する。
        /// </summary>
        public const int AudioFileMax = 3;

        /// <summary>
        /// カメラ機種を取得または設定する。
        /// </summary>
        public string ModelName { get; set; }

        /// <summary>
        /// ファームウェアバージョンを取得または設定する。
        /// </summary>
        public string FirmwareVersion { get; set; }

        /// <summary>
        /// 音声ファイル名を取得または設定する。
        /// AudioFile[0] 通知音
        /// AudioFile[1] 復帰音
        /// AudioFile[2] 動作音
        /// </summary>
        public string[] AudioFile { get; set; }

        /// <summary>
        /// メール送信設定を取得または設定する。
        /// </summary>
        public string MailServer { get; set; }

        /// <summary>
        /// アップロードの設定を取得または設定する。
        /// </summary>
        public int UploadAction { get; set; }

        /// <summary>
        /// 録画動作を取得または設定する。
        /// </summary>
        public bool RecordingAction { get; set; }

        /// <summary>
        /// SD カード撤去動作を取得または設定する。
        /// </summary>
        public bool SdAction { get; set; }

        /// <summary>
        /// ルールマネージャーを取得または設定する
        /// </summary>
        public IntelligentRuleManager RuleManager { get; set; }

        /// <summary>
        /// プリセットマネージャーを取得または設定する。
        /// </summary>
        public IntelligentPresetManager PresetManager { get; set; }

        /// <summary>
        /// カメラ機種を取得または設定する。
        /// </summary>
        public static ConnectionData.CameraType TargetCameraType
        {
            get
            {
                // Reads through to App.ConnectionData with no null check, so ConnectionData must
                // be set before this is used.
                return ((App)App.Current).ConnectionData.CamType;
            }
            set
            {
                ((App)App.Current).ConnectionData.CamType = value;
            }
        }
        /// <summary>
        /// カメラ付加情報設定を取得または設定する。
        /// ※OptionSettingでデバイス共通のもの。CameraOptionSettingはカメラ固有のもの。
        /// </summary>
        public IntelligentOptionSetting CameraOptionSetting { get; set; }

        /// <summary>
        /// オプション設定を取得または設定する。
        /// </summary>
        public IntelligentOptionSetting OptionSetting { get; set; }



        /// <summary>
        /// 全てのパラメーターのコンストラクタ
        /// </summary>
        public IntelligentAllParameters()
        {
            // Starts with AudioFileMax null entries, indexed as listed on AudioFile. The setter
            // can still replace the array with one of another length.
            AudioFile = new string[IntelligentAllParameters.AudioFileMax];
        }

        /// <summary>
        /// PTカメラかどうかを判定する
        /// </summary>
        /// <returns>PTカメラ：true, それ以外　false　</returns>
        public static bool IsPTEnabled()
        {
            // Bit flag test: true whenever the Pan bit is set, whatever other bits the type also
            // carries.
            if ((IntelligentAllParameters.TargetCameraType & ConnectionData.CameraType.Pan) != ConnectionData.CameraType.Pan)
            {
                return false;
            }
            return true;
        }
    }
}

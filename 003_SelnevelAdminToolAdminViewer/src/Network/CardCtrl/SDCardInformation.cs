namespace Selnevel.AdminTool.AdminViewer.Network.CardCtrl
{
    public class SDCardInformation
    {
        // SDカードの状態
        public enum StatusList { None = -1, NotInsert/* SDカード未挿入 SDカードが装着されてません */, Unmount/* アンマウント中 SDカードがアンマウントされています */, Mount/* マウント中 SDカードがマウントされています */ }

        // 動作中の内容
        public enum OperatingStateList { None = -1, Other/* その他 記録ディレクトリ名の変更動作中 */, ReconstructImageManagementInfo/* 画像管理情報ファイルの復元動作中 */, RemoveImage/* 画像の削除動作中 */, MakeFileList/* 画像ファイル一覧.txt作成動作中 */ }

        // sdmi(0-4)のi番目のディレクトリコードの種類
        public enum DirectoryList { Rec/*recディレクトリ（録画記録用）*/, Upload/*uploadディレクトリ（画像アップロード用）*/,  Event/*eventディレクトリ（イベント記録）*/, Timer/*timerディレクトリ（タイマー録画用）*/, Man/*manディレクトリ（録画ボタン用）*/ }

        // SDカード管理情報状態
        public enum ImageManagementInfoStateList { None = -1, Normal/*正常*/, Abnormal/*異常*/ }

        // SDカード残数状態
        public enum UsingStateList { None = -1, PreservationPossible/*減らせる 画像の保存が可能です*/, PreservationImpossible/*減らせない  画像の保存ができません。残数が 0 以上の場合でも保存できません。 */ }

        // SDカードの状態
        public StatusList Status { get; set; }
        // 動作中の内容
        public OperatingStateList OperatingState { get; set; }
        // SD カードにある蓄積ディレクトリの、画像管理情報ファイルのファイル状態
        public ImageManagementInfoStateList[] ImageManagementInfoStates { get; set; }
        // SD カードにある蓄積ディレクトリの、残数を減らせるか
        public UsingStateList[] UsingStates { get; set; }
        // SDカードの画像枚数
        public int Capacity { get; set; }
        // SDカードの使用中の画像枚数
        public int Used { get; set; }

        public SDCardInformation()
        {
            this.Status = StatusList.None;
            this.OperatingState = OperatingStateList.None;
            this.ImageManagementInfoStates = null;
            this.UsingStates = null;
            // int.MinValue separates a value that was not reported from the 0 that unsupported
            // models return.
            this.Capacity = int.MinValue;
            this.Used = int.MinValue;
        }
    }
}

/*
 * Shared string constants for the log tool: level labels that FilterInfo.GetLevelByte matches
 * exactly, icon resource names, and fixed log file names.
 */
namespace Selnevel.SXGATools.Log
{
    /// <summary>
    /// Level strings are compared case-sensitively in FilterInfo, so changing one here changes
    /// which entries a level filter recognises; LEVEL_UNDEF has no case there and maps to Undefine.
    /// </summary>
    public class LogComConst
    {
        /// <summary>ログレベル - 情報、 文字列のイメージ</summary>
        public const string LEVEL_INFO = "Inf";
        /// <summary>ログレベル - 警告、 文字列のイメージ</summary>
        public const string LEVEL_WARN = "War";
        /// <summary>ログレベル - 失敗or異常？、 文字列のイメージ</summary>
        public const string LEVEL_ERR = "Err";
        /// <summary>ログレベル - 不定値、 文字列のイメージ</summary>
        public const string LEVEL_UNDEF = "Undef";

        /// <summary>ログアイコン画像のリソースファイル名称</summary>
        public const string ICON_RESOURCE_NAME_INFO = "Icon_LogInfo";
        /// <summary>ログアイコン画像のリソースファイル名称</summary>
        public const string ICON_RESOURCE_NAME_WARN = "Icon_LogWarning";
        /// <summary>ログアイコン画像のリソースファイル名称</summary>
        public const string ICON_RESOURCE_NAME_ERR = "Icon_LogError";

        /// <summary>ログファイル名（for データベース）</summary>
        public const string LOG_FILE_NAME_FROM_RAM = "messages";
        /// <summary>ログファイル名（for データベース）</summary>
        public const string LOG_FILE_NAME_FROM_RAM_OLD = "messages.old";
        /// <summary>ログファイル名（for データベース）</summary>
        public const string LOG_FILE_NAME_FROM_SD = "MSG";
    }
}

// Stand-ins for what DownloadHelper.cs needs from files of a later issue (options, [8/9]): OptionsForm's NamePart and
// GetSeparatorChar (they go with OptionsForm's own files) and the subscription manager's types behind
// ShowActivationResult (they go with the subscription-manager stand-in). Delete each when its file comes in.
namespace FreeAllDownload {
    public partial class OptionsForm {
        /// <summary>The parts of an output file name, in the numbers NameFormatOrder stores ("0,1,2,3" by default).</summary>
        public enum NamePart { Numbering, Title, Author, ResolutionStandard, DownloadDate, UploadDate }

        static readonly string[] separators = { "-", "_", ".", " " };

        /// <summary>The separator between the parts of a file name for a SeparatorIndex; an unknown index gives the first.</summary>
        public static string GetSeparatorChar(int separatorIndex) {
            return separators[separatorIndex >= 0 && separatorIndex < separators.Length ? separatorIndex : 0];
        }
    }
}

namespace AlnoZa.SubscriptionMgr2 {
    public class ActivationResult {
        public int ErrorCode, ExtendedErrorCode, WebServerActivationState, WebServerActivationInfo;
    }

    public static class SubscriptionMgrDefs {
        public enum SActivationInfo { None, WrongKey, HidLimit, Expired }
    }

    public static class SubscriptionHelper {
        public static string GetRegistrationResultString(int errorCode) {
            return errorCode == 0 ? "No error" : "Activation failed (error " + errorCode + ")";
        }
    }
}

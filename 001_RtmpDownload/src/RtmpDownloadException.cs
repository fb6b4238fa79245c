/*
 * Defines the exception used for engine and wrapper errors, carrying a numeric custom code and,
 * optionally, a system error code and a message. The code constants fall in numeric bands: small
 * values for general errors, the 20s for files, the 70s for library loading, the 800s for pipes
 * and helper processes, and 1000 and above for RTMP and Flash. The constructors only record their
 * arguments, and two read-only properties expose them.
 */
using System;

namespace RtmpDownload
{
    public class RtmpDownloadException : Exception
    {
        /// <summary>
        /// Zero means no error, and RETURN_CODES.RETCODE_SUCCESS takes this value. The codes are
        /// not contiguous, since 9, 1002 and many other values are unassigned, so comparisons
        /// should use the named constants.
        /// </summary>
        public const int success = 0;
        public const int invalidData = 1;
        public const int invalidParameter = 2;
        public const int nullPointer = 3;
        public const int notImplemented = 4;
        public const int overflowCapacity = 5;
        public const int alreadyExists = 6;
        public const int notEnoughMemory = 7;
        public const int unknownError = 8;
        public const int busy = 10;
        public const int openFileFailed = 20;
        public const int pathNotFound = 21;
        public const int operationAborted = 61;
        public const int fileNotOpened = 70;
        public const int fileNameNotDefined = 71;
        public const int fileNotFound = 72;
        /// <summary>
        /// RETURN_CODES.RETCODE_LIBRARY_NOT_LOADED is defined from this value (73).
        /// </summary>
        public const int dllNotLoaded = 73;
        public const int loadDllFailed = 74;
        public const int getProcAddrFailed = 75;
        public const int procAddrNotInitialized = 76;
        public const int createPipeFailed = 80;
        public const int itemNotFound = 90;
        public const int engineNotStarted = 100;
        public const int engineNotInitialized = 101;
        public const int startItemFailed = 200;
        public const int pauseItemFailed = 201;
        public const int resumeItemFailed = 202;
        public const int stopItemFailed = 203;
        public const int prepareItemToDownloadFailed = 250;
        public const int openSocketFailed = 300;
        public const int readSocketFailed = 301;
        public const int writeSocketFailed = 302;
        public const int serverNotStarted = 303;
        public const int veryLargeDataToSend = 400;
        public const int setPrivilegeFailed = 500;
        public const int injectLibFailed = 600;
        public const int startMgrServerFailed = 700;
        public const int startLogServerFailed = 701;
        public const int startLogWriterFailed = 702;
        public const int writePipeDataFailed = 800;
        public const int readPipeDataFailed = 801;
        public const int connectPipeFailed = 802;
        public const int sendCmdPipeFailed = 803;
        public const int sendStartCmdPipeFailed = 804;
        public const int createCallbackPipeFailed = 820;
        public const int createCmdPipeFailed = 821;
        public const int runDownloaderFailed = 822;
        public const int downloaderTerminated = 823;
        public const int htmlDocumentNotLoaded = 824;
        public const int adobeFlashNotLoaded = 825;
        public const int timeoutToStartDownloadExpired = 826;
        public const int timeoutToContinueDownloadExpired = 827;
        public const int invalidRtmpPacket = 1000;
        public const int invalidRtmpPacketSize = 1001;
        public const int rtmpDownloadFailed = 1003;
        public const int adobeFlashNotInstalled = 1100;
        public const int adobeFlashNeedUpdate = 1101;
        
        /// <summary>
        /// Only the custom code is set, so systemError stays 0 and Message is the default text
        /// supplied by the base Exception.
        /// </summary>
        public RtmpDownloadException(int error)
        {
            customError = error;
        }

        /// <summary>
        /// No message is passed to the base class, so Message falls back to the default Exception
        /// text.
        /// </summary>
        public RtmpDownloadException(int customError, int systemError)
        {
            this.customError = customError;
            this.systemError = systemError;
        }

        /// <summary>
        /// The message goes to Exception's constructor and becomes Message, while systemError
        /// remains 0.
        /// </summary>
        public RtmpDownloadException(int error, String errorMessage)
            : base(errorMessage)
        {
            customError = error;
        }

        public RtmpDownloadException(int customError, int systemError, String errorMessage)
            : base(errorMessage)
        {
            this.customError = customError;
            this.systemError = systemError;
        }

        /// <summary>
        /// Read-only. It holds whatever the constructor received and is never changed afterward.
        /// </summary>
        public int CustomError
        {
            get { return customError; }
        }

        public int SystemError
        {
            get { return systemError; }
        }
        /// <summary>
        /// Both fields are assigned only in constructors. systemError is 0 whenever a constructor
        /// without a systemError argument was used.
        /// </summary>
        private int customError;
        private int systemError;
    };
}

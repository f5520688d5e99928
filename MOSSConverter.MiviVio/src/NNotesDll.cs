/*
 * Prepares the process to use the Notes client library. The static constructor reads the install
 * path from the registry and puts it at the front of PATH so the native library can be found.
 * Initialize then starts the library, sets two Notes environment values and remembers the calling
 * thread. Other threads must call InitializeThread and TerminateThread around their work, while
 * the thread that called Initialize skips both. Native status codes become ObtaNixException, whose
 * message pairs the library's text with the number.
 */
using System;
using Microsoft.Win32;
using ObtaNixNative = MOSSConverter.MiviVio.Native.ObtaNixNative;
using System.Threading;

// The tests reach internal members of the items (their constructors are internal).
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("MOSSConverter.Tests")]

namespace MOSSConverter.MiviVio
{
    /// <summary>
    /// NNotesのWindowsディレクトリのDLLを読み込むためのクラス
    /// 
    /// </summary>
    public class NNotesDll
    {
        private static string sNotesDirectory;
        /// <summary>
        /// Records which thread called Initialize; Terminate clears it.
        /// </summary>
        private static Thread trdInitialize = null;

        static NNotesDll()
        {
            sNotesDirectory = FindNotesDirectory();
            // Without the registry value nothing is changed, IsReady stays false, and Initialize
            // and Terminate throw.
            if (sNotesDirectory != null)
            {
                AppendPathEnvironment(sNotesDirectory);
            }
        }

        /// <summary>
        /// Notesの利用が可能かを取得します。
        /// </summary>
        public static bool IsReady
        {
            get { return (sNotesDirectory != null); }
        }

        /// <summary>
        /// 
        /// NNotesを初期化する。
        /// 
        /// @Precond  Notesのインストールパスがレジストリに登録されていること。
        /// @Note     このメソッドを呼び出さないとNotesの機能を使えない。
        /// 
        /// </summary>
        public static void Initialize()
        {
            if (sNotesDirectory == null)
            {
                throw new ApplicationException("Notesを利用することができません。");
            }

            UInt16 wSTS = ObtaNixNative.Initialize();
            ObtaNixException.ThrowExceptionIfError(wSTS);

            // EXTMGR_ADDINS gets ASNPSWD put in front of any existing list with a semicolon, while
            // ASN is set to 1; either is left alone if its value is already present.
            AppendNotesEnvironment("EXTMGR_ADDINS", "ASNPSWD", ";");
            AppendNotesEnvironment("ASN", "1", null);
            // Runs only after native initialization succeeds; if that call threw, the thread is
            // not recorded.
            trdInitialize = Thread.CurrentThread;
        }

        /// <summary>
        /// NNotesの終了処理を行います。
        /// 
        /// </summary>
        public static void Terminate()
        {
            if (sNotesDirectory == null)
            {
                throw new ApplicationException("Notesを利用することができません。");
            }

            // After this no thread matches, so every thread, including the one that called
            // Initialize, would run the per-thread native calls.
            trdInitialize = null;
            ObtaNixNative.Terminate();
        }

        /// <summary>
        /// Call on a worker thread after Initialize; the thread that called Initialize is already
        /// set up and is skipped.
        /// </summary>
        internal static void InitializeThread()
        {
            if (trdInitialize != Thread.CurrentThread)
            {
                UInt16 wSTS = ObtaNixNative.InitThread();
                ObtaNixException.ThrowExceptionIfError(wSTS);
            }
        }

        /// <summary>
        /// Pairs with InitializeThread on the same thread, with the same skip for the initializing
        /// thread.
        /// </summary>
        internal static void TerminateThread()
        {
            if (trdInitialize != Thread.CurrentThread)
            {
                ObtaNixNative.TermThread();
            }
        }

        /// <summary>
        /// 
        /// Notesのディレクトリを特定する
        /// 
        /// </summary>
        /// <returns>Lotus Notes7のインストールディレクトリ</returns>
        private static string FindNotesDirectory()
        {
            // レジストリからインストールパスを取得する
            string sNotes;
            using (
                RegistryKey rk = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Lotus\\Notes")
            )
            {
                // A missing key or missing value gives null, which turns off all Notes use.
                sNotes = (rk != null) ? (string)rk.GetValue("Path") : null;
            }
            return sNotes;
        }

        /// <summary>
        /// 
        /// process.envに、Notesのパスを追加する
        /// 
        /// </summary>
        /// <param name="sPath">Notesのインストールパス</param>
        private static void AppendPathEnvironment(string sPath)
        {
            string sEnvPath = Environment.GetEnvironmentVariable("PATH");
            // The substring test skips the change when the directory text already appears anywhere
            // in PATH; otherwise the directory goes first, so it is searched before the other
            // entries.
            if (sEnvPath.IndexOf(sPath) < 0)
            {
                sEnvPath = sNotesDirectory + ";" + sEnvPath;
                Environment.SetEnvironmentVariable("PATH", sEnvPath);
            }
        }

        /// <summary>
        /// 指定したNotes用環境変数に、指定した値を追加する
        /// </summary>
        /// <param name="sKey">環境変数名</param>
        /// <param name="sValue">値</param>
        /// <param name="sSeparator">値を分割する記号。nullの場合は、値は分割されない。</param>
        private static void AppendNotesEnvironment(string sKey, string sValue, string sSeparator)
        {
            string sCurrentValue = ObtaNixNative.GetEnvironmentString(sKey);
            // With value v and current value c: an empty c is set to v; a c that contains v
            // anywhere, ignoring case, is left as it is; otherwise a separator gives v + separator
            // + c, and no separator replaces c with v. Example: EXTMGR_ADDINS = "X" becomes
            // "ASNPSWD;X", while ASN = "10" is kept because it contains "1".
            if (sCurrentValue != String.Empty)
            {
                // 値が存在する場合、存在確認を行う
                if (sCurrentValue.IndexOf(sValue, StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    // 存在している場合は何もしない
                    return;
                }
                else if (sSeparator != null)
                {
                    // 値を追加する
                    sValue = sValue + sSeparator + sCurrentValue;
                }
            }

            ObtaNixNative.SetEnvironmentString(sKey, sValue);
        }

        private static void RemoveNotesEnvironment(string sKey, string sValue, string sSeparator)
        {
        }

        /// <summary>
        /// インスタンスのコンストラクタ。
        /// </summary>
        private NNotesDll()
        {
            //nop
        }
    }

    /// <summary>
    /// Raised for non-zero native status codes; the message always ends with the status number in
    /// parentheses.
    /// </summary>
    public class ObtaNixException : ApplicationException
    {
        /// <summary>
        /// ステータスコードの値から例外を生成するコンストラクタ。
        /// </summary>
        public ObtaNixException(UInt16 sts)
            : base(GetStatusString(sts))
        {
            //nop
        }

        /// <summary>
        /// ステータスコードと内部例外から原因を取得するコンストラクタ。
        /// </summary>
        public ObtaNixException(UInt16 sts, Exception exInner)
            : base(GetStatusString(sts), exInner)
        {
            //nop
        }

        /// <summary>
        /// 指定したステータスコードに対する文字列を取得する。
        /// </summary>
        /// <param name="sts">ステータスコード</param>
        /// <returns>
        /// 文字列に変換できない場合は数値文字列、
        /// 文字列に変換できる場合は"{文字列}({数値})"という書式の文字列
        /// </returns>
        public static string GetStatusString(UInt16 sts)
        {
            // If the native text lookup throws, a fixed message is used instead. Either way the
            // number is appended, so status 3 with text T reads "T(3)".
            string resultString;
            try
            {
                resultString = ObtaNixNative.STATUS2BSTR(sts);
            }
            catch
            {
                resultString = "Notesの呼び出しでエラーが発生しました。";
            }
            resultString = String.Format("{0}({1})", resultString, sts);

            return resultString;
        }

        /// <summary>
        /// ステータスコードがエラーの場合に例外を発生させる。
        /// </summary>
        public static void ThrowExceptionIfError(UInt16 sts)
        {
            // Zero means success; any other value throws, carrying its formatted status text.
            if (sts != 0)
            {
                throw new ObtaNixException(sts);
            }
        }
    }
}

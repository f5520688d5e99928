/*
 * Writes two kinds of XML listing through one XmlTextWriter kept per XmlDataWriter instance, and
 * shows Windows Forms message boxes for errors and prompts. A caller opens a file with
 * OpenXmlFile, writes either an application list (a webAppList root holding webApp elements) or a
 * site list (a siteList root holding siteData elements), and then closes the file. Each siteData
 * element stays open, so nested content can be written before WriteSLChildElementEnd is called.
 * Every write method does nothing until OpenXmlFile has assigned the writer. ExceptionControl
 * casts its enums straight to MessageBoxIcon and MessageBoxButtons values and swallows any failure
 * while showing a dialog.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace MOSSConverter.ConverterUtilities
{
    /// <summary>
    /// Start and End calls must be paired in nesting order, because each End method closes
    /// whichever element is open on the writer, not a named one.
    /// </summary>
    public class XmlDataWriter
    {
        #region private const(アプリケーション一覧XML定義)

        /// <summary>
        /// Each webApp element carries the appName, appUrl and appDesc attributes named here.
        /// </summary>
        private const string AL_ELEMENT_ROOT = "webAppList";
        private const string AL_ELEMENT_WAPP = "webApp";
        private const string AL_ATTR_WAPP_NAME = "appName";
        private const string AL_ATTR_WAPP_URL = "appUrl";
        private const string AL_ATTR_WAPP_DESC = "appDesc";

        #endregion

        #region private const(サイト一覧XML定義)

        private const string SL_ELEMENT_ROOT = "siteList";
        private const string SL_ELEMENT_SITE = "siteData";

        /// <summary>
        /// appName is written once on the siteList root rather than on each siteData, so one file
        /// covers a single application.
        /// </summary>
        private const string SL_ATTR_WAPP_NAME = "appName";

        private const string SL_ATTR_TITLE = "SiteTitle";
        private const string SL_ATTR_TEMPLATE = "SiteTemplate";
        private const string SL_ATTR_URL = "SiteURL";
        private const string SL_ATTR_DESC = "SiteDes";
        private const string SL_ATTR_WEBNAME = "SiteWebName";
        /// <summary>
        /// Holds the node index, which is written as its decimal ToString text.
        /// </summary>
        private const string SL_ATTR_NODEINDEX = "SiteNodeIndex";

        #endregion

        #region private variable

        /// <summary>
        /// Stays null until OpenXmlFile succeeds; the null checks in every write method turn calls
        /// made before opening into no-ops instead of exceptions.
        /// </summary>
        private System.Xml.XmlTextWriter _XmlWriter;

        #endregion

        #region publick method

        //Constructur
        public XmlDataWriter()
        {
        }

        #region Open/FlushXmlFile
        /// <summary>
        /// bUTF8 selects between two encoding names taken from CommonValues; WriteStartDocument
        /// then emits an XML declaration for that encoding.
        /// </summary>
        public void OpenXmlFile(string strXmlName, bool bUTF8)
        {
            Encoding encoding = null;
            Stream fileStream = null;

            if (bUTF8)
            {
                encoding = Encoding.GetEncoding(CommonValues.ENCODE_UTF8);
            }
            else
            {
                encoding = Encoding.GetEncoding(CommonValues.ENCODE_SJIS);
            }

            try
            {
                // FileMode.Create truncates an existing file of the same name or creates a new
                // one.
                fileStream = new FileStream(strXmlName, FileMode.Create, FileAccess.Write);

                _XmlWriter = new System.Xml.XmlTextWriter(fileStream, encoding);
                // Indented output with one tab per nesting level.
                _XmlWriter.Formatting = System.Xml.Formatting.Indented;
                _XmlWriter.IndentChar = '\t';
                _XmlWriter.Indentation = 1;
                // The XML declaration must be written before any element, so this runs before the
                // caller can start a root.
                _XmlWriter.WriteStartDocument();
            }
            catch (Exception e)
            {
                // Any failure while creating the file or the writer is rethrown as an IOException
                // carrying only the original message; the original exception type is not kept.
                throw new System.IO.IOException(e.Message);
            }
        }

        /// <summary>
        /// Pushes buffered output to the file without closing any open element.
        /// </summary>
        public void FlushXmlFile()
        {
            if (_XmlWriter != null)
            {
                _XmlWriter.Flush();
            }
        }

        public void CloseXmlFile()
        {
            if (_XmlWriter != null)
            {
                _XmlWriter.Close();
            }
        }
        #endregion

        #region write Application List Method

        /// <summary>
        /// Flushing right after the start tag puts the partial document on disk before any child is
        /// written.
        /// </summary>
        public void WriteALRootElementStart()
        {
            if (_XmlWriter != null)
            {
                _XmlWriter.WriteStartElement(AL_ELEMENT_ROOT);
                _XmlWriter.Flush();
            }
        }

        /// <summary>
        /// Unlike the other write methods this does not flush; the end tag reaches disk on the next
        /// Flush or Close.
        /// </summary>
        public void WriteALRootElementEnd()
        {
            if (_XmlWriter != null)
            {
                _XmlWriter.WriteEndElement();
            }
        }

        /// <summary>
        /// Writes a complete, self-closed webApp element. For example, ("App1", "/app1", "")
        /// produces a webApp element with appName="App1", appUrl="/app1" and appDesc="".
        /// </summary>
        public void WriteALChildElement(string strAppName, string strUrl, string strDesc)
        {

            if (_XmlWriter != null)
            {
                _XmlWriter.WriteStartElement(AL_ELEMENT_WAPP);
                _XmlWriter.WriteAttributeString(AL_ATTR_WAPP_NAME, strAppName);
                _XmlWriter.WriteAttributeString(AL_ATTR_WAPP_URL, strUrl);
                _XmlWriter.WriteAttributeString(AL_ATTR_WAPP_DESC, strDesc);
                _XmlWriter.WriteEndElement();
                _XmlWriter.Flush();
            }
        }
        #endregion

        #region write SiteList Method

        public void WriteSLRootElementStart(string strAppName)
        {
            if (_XmlWriter != null)
            {
                // The appName attribute must be written straight after WriteStartElement, before
                // any child element, or the writer cannot attach it to the root.
                _XmlWriter.WriteStartElement(SL_ELEMENT_ROOT);
                _XmlWriter.WriteAttributeString(SL_ATTR_WAPP_NAME, strAppName);
                _XmlWriter.Flush();
            }
        }
        /// <summary>
        /// SiteListファイルにルート要素を終了させる。
        /// </summary>
        public void WriteSLRootElementEnd()
        {
            // Call this only after every siteData has been ended; otherwise it closes an open
            // siteData instead of the root.
            if (_XmlWriter != null)
            {
                _XmlWriter.WriteEndElement();
                _XmlWriter.Flush();
            }
        }

        /// <summary>
        /// SiteListファイルに子要素の開始を書き込む
        /// この子要素にはsitemapを入れる
        /// </summary>
        public void WriteSLChildElementStart(string strTitle, string strTemplate, string strUrl, string strDesc, string strWebName, int nNodeIndex)
        {
            // The element is left open so the caller can nest content before
            // WriteSLChildElementEnd. For example, nNodeIndex 3 is written as SiteNodeIndex="3".
            if (_XmlWriter != null)
            {
                _XmlWriter.WriteStartElement(SL_ELEMENT_SITE);
                _XmlWriter.WriteAttributeString(SL_ATTR_TITLE, strTitle);
                _XmlWriter.WriteAttributeString(SL_ATTR_TEMPLATE, strTemplate);
                _XmlWriter.WriteAttributeString(SL_ATTR_URL, strUrl);
                _XmlWriter.WriteAttributeString(SL_ATTR_DESC, strDesc);
                _XmlWriter.WriteAttributeString(SL_ATTR_WEBNAME, strWebName);
                _XmlWriter.WriteAttributeString(SL_ATTR_NODEINDEX, nNodeIndex.ToString());
                _XmlWriter.Flush();
            }
        }

        /// <summary>
        /// サイトマップを要素に挿入されているSiteListファイルに子要素を終了させる
        /// </summary>
        public void WriteSLChildElementEnd()
        {
            if (_XmlWriter != null)
            {
                _XmlWriter.WriteEndElement();
                _XmlWriter.Flush();
            }
        }
        #endregion



        #endregion
    }

    /// <summary>
    /// 例外,エラーの処理を実施する
    /// </summary>
    public class ExceptionControl
    {
        /// <summary>
        /// 例外発生レベル:メッセージボックスのアイコンに対応。
        /// </summary>
        public enum ExceptionLevelEnum
        {

            /// <summary>
            /// Each value equals the matching MessageBoxIcon, so the casts in UIException and
            /// UIMessage need no mapping. LevelDefault is 0, which is MessageBoxIcon.None, so no
            /// icon is shown.
            /// </summary>
            LevelError = MessageBoxIcon.Error,             //エラー
            LevelWarning = MessageBoxIcon.Warning,         //警告   
            LevelInformation = MessageBoxIcon.Information, //通知メッセージ
            LevelDefault = 0
        }

        /// <summary>
        /// メッセージボックスのボタンに対応。
        /// </summary>
        public enum MessageButtonTypeEnum
        {

            TypeAbortRetryIgnore = MessageBoxButtons.AbortRetryIgnore,   //中止する（Abort）、再試行する（Retry）、無視する（Ignore）
            TypeOKOnly = MessageBoxButtons.OK,                           //OK
            TypeOKCancel = MessageBoxButtons.OKCancel,                   //OK、キャンセル
            TypeRetryCancel = MessageBoxButtons.RetryCancel,             //再試行する（Retry）、キャンセル
            TypeYesNo = MessageBoxButtons.YesNo,                         //はい、いいえ
            TypeYesNoCancel = MessageBoxButtons.YesNoCancel,             //はい、しない（いいえ）、キャンセル
            /// <summary>
            /// TypeDefault is 0, which is also the value of MessageBoxButtons.OK, so TypeDefault
            /// and TypeOKOnly compare equal and both show a single OK button.
            /// </summary>
            TypeDefault = 0
        }

        /// <summary>
        /// 例外メッセージをダイアログで表示する。
        /// </summary>
        /// <param name="exLevel">発生した例外レベル</param>
        /// <param name="objEx">発生した例外</param>
        /// <param name="strMsgTitle">ダイアログタイトル</param>
        /// <param name="strMsgBody">ダイアログメッセージ本文</param>
        public static void UIException(ExceptionLevelEnum exLevel, Exception objEx, string strMsgTitle, string strMsgBody)
        {
            StringBuilder objSBTemp = null;

            // Any exception thrown while building or showing the dialog is swallowed, so this
            // method never fails its caller.
            try
            {
                objSBTemp = new StringBuilder();

                // With no exception object, no message box appears; only the text in objSBTemp is
                // assembled.
                if (objEx == null)
                {
                    objSBTemp.Append("-- Exception (").Append(exLevel.ToString()).Append(")\n");
                    objSBTemp.Append(strMsgTitle).Append(" :\n");
                    objSBTemp.Append(strMsgBody).Append("-- Exception");

                }
                else
                {

                    // A non-null body takes priority over the exception's own message. The dialog
                    // always has a single OK button, whatever the level.
                    if (strMsgBody != null)
                    {
                        MessageBox.Show(strMsgBody, strMsgTitle, MessageBoxButtons.OK, (MessageBoxIcon)exLevel);
                    }
                    else
                    {
                        MessageBox.Show(objEx.Message, strMsgTitle, MessageBoxButtons.OK, (MessageBoxIcon)exLevel);
                    }

                    objSBTemp.Append("-- Exception (").Append(exLevel.ToString()).Append(")\n");
                    objSBTemp.Append(strMsgTitle).Append(" :\n");
                    objSBTemp.Append(strMsgBody).Append("-- Exception");
                }
            }
            catch
            {
            }
        }

        public static void UIException(ExceptionLevelEnum exLevel, Exception objEx)
        {
            // Body is null, so the dialog shows objEx.Message with a null title.
            UIException(exLevel, objEx, null, null);
        }

        public static void UIException(ExceptionLevelEnum exLevel, Exception objEx, string strMsgTitle)
        {
            UIException(exLevel, objEx, strMsgTitle, null);
        }

        public static void UIException(ExceptionLevelEnum exLevel, string strMsgTitle, string strMsgBody)
        {
            // objEx is null, so this overload reaches the branch that shows no dialog.
            UIException(exLevel, null, strMsgTitle, strMsgBody);
        }




        /// <summary>
        /// ダイアログを出力する。
        /// </summary>
        /// <param name="strMsgTitle">ダイアログタイトル</param>
        /// <param name="strMsgBody">ダイアログメッセージ本文</param>
        /// <param name="btnType">ボタン種別</param>
        /// <param name="exLevel">通知レベル</param>
        /// <returns></returns>
        public static DialogResult UIMessage(string strMsgTitle,
                                            string strMsgBody,
                                            MessageButtonTypeEnum btnType,
                                            ExceptionLevelEnum exLevel)
        {
            // Returns the button the user pressed, or DialogResult.None if showing the dialog
            // threw.
            DialogResult drselected;
            StringBuilder objSBTemp = null;

            try
            {
                // Both enums are cast directly to the WinForms types, so their numeric values must
                // stay in step with MessageBoxButtons and MessageBoxIcon.
                drselected = MessageBox.Show(strMsgBody, strMsgTitle, (MessageBoxButtons)btnType, (MessageBoxIcon)exLevel);

                objSBTemp = new StringBuilder();
                // Because TypeDefault equals TypeOKOnly, the first branch also covers callers that
                // passed TypeDefault. The else-if branch covers other button types at the default
                // level; non-default levels get no prefix.
                if (btnType == MessageButtonTypeEnum.TypeOKOnly && exLevel == ExceptionLevelEnum.LevelDefault)
                {
                    objSBTemp.Append("-- MsgBox ");
                }
                else if (exLevel == ExceptionLevelEnum.LevelDefault)
                {
                    objSBTemp.Append("-- MsgBox (通常)\n");
                }
                objSBTemp.Append(strMsgTitle).Append(" :\n");
                objSBTemp.Append(strMsgBody).Append("-- MsgBox\n");
                objSBTemp.Append("-- MsgBox ").Append(drselected.ToString());

            }
            catch
            {
                drselected = DialogResult.None;

            }


            return drselected;
        }

        public static DialogResult UIMessage(string strMsgTitle,
                                    string strMsgBody,
                                    MessageButtonTypeEnum btnType)
        {
            // Uses the default level, which shows no icon.
            return UIMessage(strMsgTitle, strMsgBody, btnType, ExceptionLevelEnum.LevelDefault);
        }

        public static DialogResult UIMessage(string strMsgTitle, string strMsgBody)
        {
            // Gives a plain OK-only box with no icon; its result is normally DialogResult.OK.
            return UIMessage(strMsgTitle, strMsgBody, MessageButtonTypeEnum.TypeOKOnly, ExceptionLevelEnum.LevelDefault);
        }

    }
}

/*
 * Converts like the picture-library class in every respect except the extension test, which goes
 * to CommonFunctions.CheckDocLibFileExtension with the inherited _IsDocLibExtCheck flag.
 */
using MOSSConverter.ConverterUtilities;

namespace MOSSConverter.MOSSAccessors.Documents
{
    /// <summary>
    /// 文書の添付ファイル・イメージをドキュメントライブラリのファイルとして登録するクラス。
    /// 画像ライブラリと同じ変換で、拡張子はドキュメントライブラリ用のチェックを行う。
    /// </summary>
    public class ConvertDocumentToDocLib : ConvertDocumentToPicLib
    {
        protected override bool CheckFileExtension(string strFileName)
        {
            return CommonFunctions.CheckDocLibFileExtension(_IsDocLibExtCheck, strFileName);
        }
    }
}

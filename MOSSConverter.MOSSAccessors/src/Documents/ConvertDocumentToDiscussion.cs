namespace MOSSConverter.MOSSAccessors.Documents
{
    /// <summary>
    /// 文書をディスカッション掲示板のアイテムとして登録するクラス。
    /// スレッド(返答文書)は親子にせずフラットなアイテムとし、汎用リストと同じ変換を行う。
    /// 複数フォームのマージ時は、文書ごとに呼び出し元が一致したフォームの変換設定を渡す。
    /// </summary>
    public class ConvertDocumentToDiscussion : ConvertDocumentToGeneric
    {
    }
}

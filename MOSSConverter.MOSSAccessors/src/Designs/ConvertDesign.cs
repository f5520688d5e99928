/*
 * Holds the shared settings, counters and counting logic for a design conversion; the Notes
 * conversion comes from the subclass that NewInstance creates. A caller fills the write-only
 * properties: entry row, form table, site accessor, logger, database info and flags. The abstract
 * InitDesignConvert and ExecuteDesignConvert do the subclass's work. DesignDataCount reads the
 * entry row and the form table to work out how many lists, fields and views will be produced, and
 * stores them for the read-only count properties. Subclasses report progress through
 * ProgressDetailStepup, which raises ProgressDetailStep.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Web;
using MOSSConverter.ConverterUtilities;
using MOSSConverter.ConverterSchemas;
using MOSSConverter.MOSSAccessors.Beans;

namespace MOSSConverter.MOSSAccessors.Designs
{
    public abstract class ConvertDesign
    {
        public enum DesignDataTypeEnum
        {
            NOTES = 0
        }
        public enum DesignConvertStatus
        {
            CONVERT_SUCCESS = -1,
            CONVERT_ERROR = -2,
            CONVERT_WARNING = -3,
            CONVERT_NOP = -4
        }
        #region Properties

        /// <summary>
        /// The three path fields start as empty strings, not null, so reading one before its setter
        /// runs gives an empty path.
        /// </summary>
        protected string _ConvertProfilePath = "";
        /// <summary>
        /// コンバートプロフィールパス
        /// </summary>
        public virtual string ConvertProfilePath { set { _ConvertProfilePath = value; } }

        protected string _ConvertFormFolder = "";
        /// <summary>
        /// コンバートフォーム定義ファイルフォルダー
        /// </summary>
        public virtual string ConvertFormFolder { set { _ConvertFormFolder = value; } }

        protected string _ConvertViewFolder = "";
        /// <summary>
        /// コンバートビュー定義ファイルフォルダー
        /// </summary>
        public virtual string ConvertViewFolder { set { _ConvertViewFolder = value; } }

        /// <summary>
        /// _TargetEntry and _TargetFormTable have no default. They must be set before
        /// DesignDataCount or GetDefaultFormProfile runs, since both dereference them.
        /// </summary>
        protected MOSSConverter.ConverterSchemas.OSSConvertEntryDataSet.ConvertEntryListRow _TargetEntry;
        /// <summary>
        /// コンバートエントリー
        /// </summary>
        public virtual MOSSConverter.ConverterSchemas.OSSConvertEntryDataSet.ConvertEntryListRow TargetEntry { set { _TargetEntry = value; } }

        protected MOSSConverter.ConverterSchemas.OSSConvertEntryDataSet.ConvertFormListDataTable _TargetFormTable;
        /// <summary>
        /// コンバートフォーム
        /// </summary>
        public virtual MOSSConverter.ConverterSchemas.OSSConvertEntryDataSet.ConvertFormListDataTable TargetFormTable { set { _TargetFormTable = value; } }

        protected SiteAccessor _AccOSSSite;
        /// <summary>
        /// サイトアクセサ
        /// </summary>
        public virtual SiteAccessor OSSSiteAccessor { set { _AccOSSSite = value; } }

        /// <summary>
        /// _AccOSSList has no public setter, so only derived code assigns it.
        /// </summary>
        protected ListAccessor _AccOSSList;

        /// <summary>
        /// DesignDataCount's catch block calls this logger. If it is null, that logging call itself
        /// throws out of the method.
        /// </summary>
        protected MOSSConverter.ConverterSchemas.LogWriter _Logger;
        /// <summary>
        /// ロガー
        /// </summary>
        public virtual MOSSConverter.ConverterSchemas.LogWriter Logger { set { _Logger = value; } }

        protected MOSSConverter.MOSSAccessors.Beans.NotesDatabaseInfoBean _DbInfoBean;
        /// <summary>
        /// データベース情報
        /// </summary>
        public virtual MOSSConverter.MOSSAccessors.Beans.NotesDatabaseInfoBean NotesDBInfo { set { _DbInfoBean = value; } }

        /// <summary>
        /// _IsCreatedListNow likewise has no property and is left to subclasses.
        /// </summary>
        protected bool _IsCreatedListNow;

        protected bool _IsCreateUniqueRole;
        /// <summary>
        /// ユニークロールフラグ
        /// </summary>
        public virtual bool IsCreateUniqueRole { set { _IsCreateUniqueRole = value; } }

        protected bool _IsConvertACL;
        /// <summary>
        /// ACLコンバートフラグ
        /// </summary>
        public virtual bool IsConvertACL { set { _IsConvertACL = value; } }

        protected bool _IsConvertDefaultACL;
        /// <summary>
        /// デフォルトACLコンバートフラグ
        /// </summary>
        public virtual bool IsConvertDefaultACL { set { _IsConvertDefaultACL = value; } }

        /// <summary>
        /// The three counts are written in this class only by DesignDataCount and are read back
        /// through these getters.
        /// </summary>
        protected int _DesignListCount;
        /// <summary>
        /// コンバートデザイン件数
        /// </summary>
        public virtual int DesignListCount { get { return _DesignListCount; } }

        protected int _DesignViewCount;
        /// <summary>
        /// コンバートビュー件数
        /// </summary>
        public virtual int DesignViewCount { get { return _DesignViewCount; } }

        protected int _DesignFieldCount;
        /// <summary>
        /// コンバートフィールド件数
        /// </summary>
        public virtual int DesignFieldCount { get { return _DesignFieldCount; } }

        /// <summary>
        /// After DisposeIndex this field is null, so DesignIndex returns null until a subclass
        /// builds a new table.
        /// </summary>
        protected Hashtable _DesignIndex;
        /// <summary>
        /// コンバートインデックス
        /// </summary>
        public virtual Hashtable DesignIndex { get { return _DesignIndex; } }

        /// <summary>
        /// ビューインデックス
        /// </summary>
        protected SortedList _ViewIndex;
        /// <summary>
        /// カウント(総カウント)
        /// </summary>
        protected int _Total;
        /// <summary>
        /// 警告カウント
        /// </summary>
        protected int _Warning;
        /// <summary>
        /// エラーカウント
        /// </summary>
        protected int _Error;
        #endregion




        #region Events
        // 進捗ステップを知らせるイベント
        public event DetailStep ProgressDetailStep;
        #endregion




        #region Static Functions
        /// <summary>
        /// インスタンス作成
        /// </summary>
        public static ConvertDesign NewInstance(DesignDataTypeEnum designDataType)
        {
            ConvertDesign ret = null;

            switch (designDataType)
            {
                case DesignDataTypeEnum.NOTES:
                    ret = new NotesConvertDesign();
                    break;
                // Any value other than NOTES leaves the result null, so callers check it before
                // use.
                default:
                    break;
            }

            return ret;
        }
        #endregion




        #region Functions
        public abstract void InitDesignConvert();
        public abstract void ExecuteDesignConvert();

        /// <summary>
        /// インデックスクリア
        /// </summary>
        protected virtual void DisposeIndex()
        {
            // The null check makes a repeated call do nothing.
            if (_DesignIndex != null)
            {
                // Clearing before dropping the reference also empties the table for any caller
                // that kept it from DesignIndex.
                _DesignIndex.Clear();
                _DesignIndex = null;
            }
        }
        /// <summary>
        /// ビューインデックスクリア
        /// </summary>
        protected virtual void DisposeViewIndex()
        {
            if (_ViewIndex != null)
            {
                // Emptied before release for the same reason as the design index; a second call
                // finds null and does nothing.
                _ViewIndex.Clear();
                _ViewIndex = null;
            }
        }

        /// <summary>
        /// エントリに登録された標準フォーム取得
        /// </summary>
        /// <returns>取得レコード</returns>
        protected OSSConvertEntryDataSet.ConvertFormListRow GetDefaultFormProfile()
        {
            OSSConvertEntryDataSet.ConvertFormListRow tmpRow = null;


            // Rows are scanned in table order and the first with DefaultForm set wins. ConvertForm
            // is not checked, and with no such row the result is null.
            foreach (OSSConvertEntryDataSet.ConvertFormListRow row in _TargetFormTable)
            {
                if (row.DefaultForm)
                {
                    tmpRow = row;
                    break;
                }
            }

            return tmpRow;
        }

        /// <summary>
        /// データ件数カウント
        /// </summary>
        public virtual void DesignDataCount()
        {
            int tmpdlistCount = 0;
            int tmpFieldCount = 0;
            int tmpViewCount = 0;
            bool IsDefDefault = false;

            // Counts are reset first and copied from the locals only after every loop ends, so if
            // anything throws all three stay 0.
            _DesignListCount = 0;
            _DesignFieldCount = 0;
            _DesignViewCount = 0;

            // Example table: form A is DefaultForm and ConvertForm with 3 flagged fields and 2
            // flagged views; form B is ConvertForm with 4 fields and 1 view flagged; form C lacks
            // ConvertForm. SeparateForm gives 2 lists, 7 fields, 3 views. Without it, entry
            // DefaultForm false gives 2 lists, 7 fields, 2 views, and entry DefaultForm true gives
            // 1 list, 3 fields, 2 views.
            try
            {
                //フォーム別の場合
                if (_TargetEntry.SeparateForm)
                {
                    //サブフォームを除く、フォーム定義を行ったフォームの数をコンバート数として計算
                    foreach (OSSConvertEntryDataSet.ConvertFormListRow row in _TargetFormTable)
                    {
                        //作成対象を持つフォームの数をカウント
                        //フォーム変換フラグを持つものだけをカウント
                        if (row.ConvertForm)
                        {
                            // Each converted form becomes its own list here, so the fields and
                            // views of every such form add up.
                            tmpdlistCount++;
                            //フィールドの数をカウント（全フォームから）
                            foreach (OSSConvertEntryDataSet.ConvertDocumentFieldListRow frow in row.GetConvertDocumentFieldListRows())
                            {
                                // Only rows flagged ConvertField count; the rest are left out of
                                // the total.
                                if (frow.ConvertField)
                                {
                                    tmpFieldCount++;
                                }
                            }
                            //ビューの数をカウント（全フォームから）
                            foreach (OSSConvertEntryDataSet.ConvertViewListRow vrow in row.GetConvertViewListRows())
                            {
                                if (vrow.ConvertView)
                                {
                                    tmpViewCount++;
                                }
                            }
                        }
                    }
                }
                else
                {
                    //デフォルトフォームのみの場合
                    if (_TargetEntry.DefaultForm == false)
                    {
                        //サブフォームを除く、フォーム定義を行ったフォームの数をコンバート数として計算
                        foreach (OSSConvertEntryDataSet.ConvertFormListRow row in _TargetFormTable)
                        {
                            // Forms without ConvertForm add nothing in this branch either.
                            if (row.ConvertForm)
                            {
                                //標準フォーム定義がある場合は１アイテムを作成対象とする
                                if (row.DefaultForm)
                                {
                                    IsDefDefault = true;
                                    // The default form adds one list, and in this branch it is the
                                    // only source of views.
                                    tmpdlistCount++;
                                    //フィールドの数をカウント（全フォームから）
                                    foreach (OSSConvertEntryDataSet.ConvertDocumentFieldListRow frow in row.GetConvertDocumentFieldListRows())
                                    {
                                        if (frow.ConvertField)
                                        {
                                            tmpFieldCount++;
                                        }
                                    }
                                    //ビューの数をカウント（全フォームから）
                                    foreach (OSSConvertEntryDataSet.ConvertViewListRow vrow in row.GetConvertViewListRows())
                                    {
                                        if (vrow.ConvertView)
                                        {
                                            tmpViewCount++;
                                        }
                                    }

                                }
                                else
                                {
                                    //標準フォーム以外

                                    //フィールドの数をカウント（全フォームから）
                                    tmpdlistCount++;
                                    // Non-default forms still add a list and their fields, but
                                    // their views are not counted.
                                    foreach (OSSConvertEntryDataSet.ConvertDocumentFieldListRow frow in row.GetConvertDocumentFieldListRows())
                                    {
                                        if (frow.ConvertField)
                                        {
                                            tmpFieldCount++;
                                        }
                                    }
                                }
                            }
                        }
                        if (IsDefDefault && tmpdlistCount == 0)
                        {
                            tmpdlistCount++;
                        }
                    }
                    else
                    {
                        //標準フォームを標準フォームに
                        tmpdlistCount = 1;
                        // With the list count fixed at one above, only rows that are both default
                        // and converted add fields and views. If several rows qualify, each of
                        // them adds.
                        foreach (OSSConvertEntryDataSet.ConvertFormListRow row in _TargetFormTable)
                        {
                            if (row.DefaultForm && row.ConvertForm)
                            {
                                //フィールドの数をカウント（全フォームから）
                                foreach (OSSConvertEntryDataSet.ConvertDocumentFieldListRow frow in row.GetConvertDocumentFieldListRows())
                                {
                                    if (frow.ConvertField)
                                    {
                                        tmpFieldCount++;
                                    }
                                }
                                //ビューの数をカウント（全フォームから）
                                foreach (OSSConvertEntryDataSet.ConvertViewListRow vrow in row.GetConvertViewListRows())
                                {
                                    if (vrow.ConvertView)
                                    {
                                        tmpViewCount++;
                                    }
                                }

                            }
                        }
                    }
                }
                _DesignListCount = tmpdlistCount;
                _DesignViewCount = tmpViewCount;
                _DesignFieldCount = tmpFieldCount;
            }
            catch (Exception e)
            {
                // The error is logged and swallowed, so the caller sees counts of 0 rather than an
                // exception.
                this._Logger.WriteException(MOSSConverter.ConverterSchemas.LogWriter.LogLevel.Simple, MOSSConverter.ConverterSchemas.LogWriter.LogMessageType.Others, "データ件数カウント", "データ件数カウント", MOSSConverter.ConverterSchemas.LogWriter.MessageLevel.Error, "DesignDataCount()", e);
            }
        }
        /// <summary>
        /// コンバート詳細ステップ進捗
        /// </summary>
        protected virtual void ProgressDetailStepup()
        {
            // With no subscribers the event is null, and this check keeps the call from throwing
            // NullReferenceException.
            if (ProgressDetailStep != null)
                ProgressDetailStep();
        }

        #endregion
    }
}

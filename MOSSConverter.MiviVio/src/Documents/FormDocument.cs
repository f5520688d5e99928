using System;
using System.Collections.Generic;

using MOSSConverter.MiviVio.CDRecords;
using MOSSConverter.MiviVio.Databases;
using MOSSConverter.MiviVio.Items;
using MOSSConverter.MiviVio.Native;
using MOSSConverter.ConverterSchemas;

namespace MOSSConverter.MiviVio.Documents
{
	/// <summary>
	/// フォーム（データ収集形式）定義文書のクラスです。
	/// </summary>
	public class FormDocument : DesignDocument
	{
		#region Construction

		/// <summary>
		/// FormDocument クラスのインスタンスを初期化します。
		/// </summary>
		/// <param name="db">文書が含まれているデータベース</param>
		/// <param name="hNote">文書のハンドル</param>
		/// <param name="wType">文書の種類。（DesignDocument を参照してください）</param>
		/// <param name="sDesignFlags">デザインフラグ</param>
		internal FormDocument(Database db,
							  IntPtr hNote,
							  DocumentType wType,
							  string sDesignFlags) : base(db, hNote, wType, sDesignFlags)
		{
		}

		#endregion

		#region Properties

		/// <summary>
		/// フォーム（データ収集）文書かどうかを調べます。
		/// </summary>
		/// <value>
		/// フォーム文書の場合は true を、サブフォーム文書の場合は false を
		/// 返します。
		/// </value>
		public virtual bool IsForm
		{
			// Anything without one of the subclass design flags counts as a form. So IsForm and
			// IsSubForm are not just opposites: they test different flag sets.
			get { return !HasDesignFlagsAny(DesignFlags, DESIGN_FLAGS_SUBCLASS); }
		}

		/// <summary>
		/// サブフォーム文書かどうかを調べます。
		/// </summary>
		/// <value>
		/// サブフォーム文書の場合は true を、フォーム文書の場合は false を
		/// 返します。
		/// </value>
		public virtual bool IsSubForm
		{
			get { return HasDesignFlag(DesignFlags, DESIGN_FLAG_SUBFORM); }
		}

		#endregion

		#region Fields

		/// <summary>
		/// 文書で使用されているフィールドの一覧を返します。
		/// </summary>
		/// <value>フィールドの一覧</value>
		public virtual IList<CDField> Fields
		{
			// Scanned lazily the first time and then cached, so changes to the body made later
			// don't show up in this list.
			get
			{
				// 本文をスキャンしていなければスキャン
				if (lstField == null)
				{
					ScanCDFields();
				}
				return lstField;
			}
		}

		private void ScanCDFields()
		{
			// フィールドの一覧を初期化
			lstField = new List<CDField>();

			// 本文アイテムを取得してCDレコードを走査
			CompositeItem itemBody = (CompositeItem)GetItem("$Body");
			// A form without a $Body item gives an empty list, never null. The empty list is
			// cached too, so it isn't scanned again.
			if (itemBody == null)
			{
				return;
			}
			foreach (CDRecord record in itemBody.CDRecords)
			{
				// フィールドの場合
				if (record is CDField)
				{
					// フィールドの一覧に登録
					lstField.Add((CDField)record);
				}
			}
		}

		/// <summary>
		/// 文書で使用されているフィールドの一覧です。
		/// </summary>
		private List<CDField> lstField;

		#endregion

		#region SubForms

		/// <summary>
		/// フォームで使用されているサブフォームの名前を含む配列を返します。
		/// </summary>
		/// <value>サブフォーム名の一覧</value>
		public virtual string[] SubFormNames
		{
			get
			{
				List<string> lstName = new List<string>();

				// 名前一覧を作成
				Item itemSubForms = GetItem("$SubForms");
				if (itemSubForms != null)
				{
					foreach (string sName in itemSubForms.Values)
					{
						// Each value may have the form "name|alias". Only the trimmed part before
						// the first '|' is kept, so "Addr | a" gives "Addr". A value with no '|'
						// is used whole.
						lstName.Add(sName.Split('|')[0].Trim());
					}
				}

				// 名前一覧を返す
				return lstName.ToArray();
			}
		}

		#endregion

	}
}

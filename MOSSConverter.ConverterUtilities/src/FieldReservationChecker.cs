/*
 * Flags proposed column names that clash with a list template's built-in columns. The constructor
 * picks the template's reserved-name array once, and ExecuteCheck marks each clashing row of a
 * field table.
 */
using System;
using System.Data;

namespace MOSSConverter.ConverterUtilities
{
	/// <summary>
	/// 新しく作成する列の名前が、リストテンプレートに既定で存在する列の名前と重ならないかをチェックする
	/// </summary>
	public class FieldReservationChecker
	{
		//テンプレートに既定で存在する列の名前
		private string[] _ReservedFieldNames = null;

		/// <summary>
		/// チェックするリストテンプレートを指定します。
		/// </summary>
		/// <param name="strListTemplateType">リストテンプレートの種類(CommonValues.ListTemplateTypeのいずれか)</param>
		public FieldReservationChecker(string strListTemplateType)
		{
			// ListTemplateType and ListTemplateFieldName are parallel arrays, so the same index
			// gives that template's reserved names. An unknown type returns -1 and leads to the
			// exception below.
			int nPos = Array.IndexOf(CommonValues.ListTemplateType, strListTemplateType);

			if (nPos < 0)
			{
				throw new ArgumentException("リストテンプレートの種類(" + strListTemplateType + ")が正しくありません。");
			}
			_ReservedFieldNames = CommonValues.ListTemplateFieldName[nPos];
		}

		/// <summary>
		/// SpsListFieldがテンプレートの既定の列名と同じ行のErrorResultをtrueにした表を返します。行の数と順序は変えません。
		/// </summary>
		/// <param name="fieldList">SpsListField列とErrorResult列を持つフィールド一覧</param>
		/// <returns>チェック結果のフィールド一覧</returns>
		public DataTable ExecuteCheck(DataTable fieldList)
		{
			// Works on a copy and leaves the caller's table unchanged. Every row is overwritten
			// with true or false, and names match only exactly and case-sensitively.
			DataTable resultTable = fieldList.Copy();

			foreach (DataRow row in resultTable.Rows)
			{
				row["ErrorResult"] = Array.IndexOf(_ReservedFieldNames, row["SpsListField"].ToString()) >= 0;
			}
			return resultTable;
		}
	}
}

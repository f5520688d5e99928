/*
 * Keeps a map from UNID strings to DocumentRecord entries, each a modified time and a document
 * number. The map is saved as a comma-separated text file, DocumentTable.txt, in the output
 * directory. Load clears the map, rebuilds it from the file and returns the highest document
 * number, or -1 when the file is missing or has no data lines. Save rewrites the whole file from
 * the current entries, starting with a header line that begins with '#', which Load skips as a
 * comment.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace MOSSConverter.MiviVio.Convert
{
	/// <summary>
	/// ドキュメント変換情報を管理するクラスです。
	/// </summary>
	public class DocumentTable : Dictionary<string, DocumentRecord>
	{
		#region Constants

		/// <summary>
		/// タグファイルの名前を表わす定数です。
		/// </summary>
		private const string FILE_NAME = "DocumentTable.txt";

		#endregion

		#region Construction

		/// <summary>
		/// DocumentTable クラスのインスタンスを初期化します。
		/// </summary>
		///  <param name="sOutputDirectory">出力ディレクトリ</param>
		internal DocumentTable(string sOutputDirectory)
		{
			// The path is fixed here; the directory is not checked until Load or Save touches the
			// file.
			this.sPath = Path.Combine(sOutputDirectory, FILE_NAME);
		}

		#endregion

		#region File I/O

		/// <summary>
		/// ドキュメント変換情報を読み込みます。
		/// </summary>
		/// <returns>
		/// 読み込んだエントリの DocumentNo 列のうちの最大値を返します。
		/// </returns>
		internal int Load()
		{
			// 返り値を初期化
			int iMaxDocNo = -1;

			// ドキュメントテーブルをクリア
			Clear();

			// ファイルがなかったら抜ける
			if (!File.Exists(sPath))
			{
				return iMaxDocNo;
			}
			
			// ファイルを開く
			using (StreamReader reader = new StreamReader(sPath))
			{
				string	sLine;
				int		iLineNo = 0;
				while ((sLine = reader.ReadLine()) != null)
				{
					++iLineNo;

					// 空行とコメント行は飛ばす
					if (sLine == string.Empty || sLine.StartsWith("#"))
					{
						continue;
					}

					// 行を分割
					string[] arrItem = sLine.Split(Separators);
					// Each line must split into exactly three fields. A UNID or date containing a
					// comma gives four fields and throws, naming the 1-based line number.
					if (arrItem.Length != 3)
					{
						string sMessage = string.Format("{0}({1})に不正な行が存在します。", FILE_NAME, iLineNo);
						throw new ApplicationException(sMessage);
					}

					// エントリに登録
					string			sUNID	 = arrItem[0];
					DocumentRecord	entry	 = new DocumentRecord();
					// DateTime.Parse and int.Parse use the current culture, as does the default
					// formatting in Save. A file written under one culture may fail to load under
					// another.
					entry.Modified			 = DateTime.Parse(arrItem[1]);
					entry.DocumentNo		 = int.Parse(arrItem[2]);
					// Add throws ArgumentException if the file repeats a UNID.
					Add(sUNID, entry);

					// 最大値の計算
					iMaxDocNo = Math.Max(iMaxDocNo, entry.DocumentNo);
				}
			}

			// 読み込んだエントリの DocumentNo 列のうちの最大値を返す
			return iMaxDocNo;
		}

		/// <summary>
		/// ドキュメント変換情報を書き出します。
		/// </summary>
		internal void Save()
		{
			// ファイルを作成
			using (StreamWriter writer = new StreamWriter(sPath, false))
			{
				writer.WriteLine("#UNID,Modified,DocumentNo");
				foreach(KeyValuePair<string, DocumentRecord> entry in this)
				{
					string sLine = string.Format("{0},{1},{2}", entry.Key, entry.Value.Modified, entry.Value.DocumentNo);
					writer.WriteLine(sLine);
				}
			}
		}

		#endregion


		#region Fields

		/// <summary>
		/// ファイル名の区切り文字を表わす定数です。
		/// </summary>
		private static readonly char[] Separators = {','};

		/// <summary>
		/// ドキュメント変換情報のファイルへのパスです。
		/// </summary>
		private string sPath;

		#endregion

	}
}

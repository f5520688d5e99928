/*
 * Keeps a set of user names in a dictionary whose keys are the names and whose values are all
 * null, backed by a text file in the output directory. Load replaces the contents with the file's
 * lines, and Update adds names without duplicates. Save rewrites the file with a header line
 * followed by every key.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace MOSSConverter.MiviVio.Convert
{
    /// <summary>
    /// ユーザ名の一覧を格納するハッシュテーブル
    /// </summary>
    public class UserNameTable : Dictionary<string, object>
    {
        /// <summary>
        /// ユーザ名一覧ファイルのファイル名 
        /// </summary>
        private const string FILE_NAME = "UserNameTable.txt";

        /// <summary>
        /// ユーザ名一覧ファイルの格納パス
        /// </summary>
        private string sPath;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        internal UserNameTable(string sOutputDirectory)
        {
            sPath = Path.Combine(sOutputDirectory, FILE_NAME);
        }

        /// <summary>
        /// ユーザ名一覧をファイルから読み込む
        /// </summary>
        internal void Load()
        {
            // Clearing first means a missing file leaves an empty table rather than the previous
            // contents.
            this.Clear();

            if (!File.Exists(sPath))
            {
                return;
            }

            using (StreamReader sr = new StreamReader(sPath))
            {
                while (true)
                {
                    string sLine = sr.ReadLine();
                    if (sLine == null)
                    {
                        break;
                    }
                    // Blank lines and lines starting with # are skipped, which also drops the
                    // header line that Save writes; other lines are kept exactly as read, without
                    // trimming.
                    if (sLine == string.Empty || sLine.StartsWith("#"))
                    {
                        continue;
                    }

                    this.Update(sLine);
                }
            }
        }

        /// <summary>
        /// ユーザ名一覧をファイルに保存する
        /// </summary>
        internal void Save()
        {
            // The file is overwritten, not appended to, and the names come out in the dictionary's
            // enumeration order.
            using (StreamWriter sw = new StreamWriter(sPath, false))
            {
                sw.WriteLine("#UserName");
                foreach (string sUser in this.Keys)
                {
                    sw.WriteLine(sUser);
                }
            }
        }

        /// <summary>
        /// 指定されたアイテムの値のユーザ名の一覧を登録する
        /// </summary>
        internal void Update(IList<string> sUserNames)
        {
            foreach (string sUserName in sUserNames)
            {
                Update(sUserName);
            }
        }

        /// <summary>
        /// ユーザ名の一覧にユーザ名を登録する
        /// </summary>
        internal void Update(string sUserName)
        {
            // A name already present is ignored, so adding "a", "b", "a" leaves two keys.
            if (!this.ContainsKey(sUserName))
            {
                this.Add(sUserName, null);
            }
        }
    }
}

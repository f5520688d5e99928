/*
 * Holds the state of one conversion job as plain properties: the profile it runs, a status code
 * that starts as "00", the IConvertProcess that does the work, log-file settings, a skip flag, and
 * two-level progress counters. Category and detail progress each have a maximum and a current
 * value. Nothing here checks that a current value stays within its maximum.
 */
using MOSSConverter.ConverterSchemas;

namespace MOSSConverter.MOSSConverterForms
{
	class ProcessItem
	{
		private string sProfileId;
		private string sStatus = "00";
		private IConvertProcess cp;

		private long LFileSize;
		private string LFileName;
		private string LFilePath;
		private LogWriter.LogLevel LLevel;
		/// <summary>
		/// Defaults to true, so XML output stays on unless a caller turns it off.
		/// </summary>
		private bool LflgXML = true;
		/// <summary>
		/// Has no public setter; only Skip() changes it.
		/// </summary>
		private bool fSkip;
		private int iCategoryMax;
		private int iCategoryCurrent;
		/// <summary>
		/// Starts empty, so CategoryMessage shows the waiting text until a category message is set.
		/// </summary>
		private string sCategory = string.Empty;
		private int iDetailMax;
		private int iDetailCurrent;

		internal ProcessItem()
		{
		}

		public virtual string ProfileId
		{
			get
			{
				return this.sProfileId;
			}
			set
			{
				this.sProfileId = value;
			}
		}

		/// <summary>
		/// One-way: IsSkip has no setter and nothing here resets the flag, so a skipped item stays
		/// skipped.
		/// </summary>
		public virtual void Skip()
		{
			this.fSkip = true;
		}

		public virtual string LogFileName
		{
			get
			{
				return this.LFileName;
			}
			set
			{
				this.LFileName = value;
			}
		}

		public virtual string LogFilePath
		{
			get
			{
				return this.LFilePath;
			}
			set
			{
				this.LFilePath = value;
			}
		}

		public virtual long LogFileSize
		{
			get
			{
				return this.LFileSize;
			}
			set
			{
				this.LFileSize = value;
			}
		}

		public virtual LogWriter.LogLevel LogLevel
		{
			get
			{
				return this.LLevel;
			}
			set
			{
				this.LLevel = value;
			}
		}

		public virtual bool flgXML
		{
			get
			{
				return this.LflgXML;
			}
			set
			{
				this.LflgXML = value;
			}
		}

		public virtual bool IsSkip
		{
			get
			{
				return this.fSkip;
			}
		}

		public virtual string Status
		{
			get
			{
				return this.sStatus;
			}
			set
			{
				this.sStatus = value;
			}
		}

		public virtual int CategoryMax
		{
			get
			{
				return this.iCategoryMax;
			}
			set
			{
				this.iCategoryMax = value;
			}
		}

		public virtual int CategoryCurrent
		{
			get
			{
				return this.iCategoryCurrent;
			}
			set
			{
				this.iCategoryCurrent = value;
			}
		}

		/// <summary>
		/// Only the empty string is replaced by the fixed waiting message; a null value set here is
		/// returned as null.
		/// </summary>
		public virtual string CategoryMessage
		{
			get
			{
				string s;
				s = this.sCategory;
				if (s == "")
				{
					return "処理実行を待機しています。";
				}
				else
				{
					return s;
				}
			}
			set
			{
				this.sCategory = value;
			}
		}

		public virtual int DetailMax
		{
			get
			{
				return this.iDetailMax;
			}
			set
			{
				this.iDetailMax = value;
			}
		}

		public virtual int DetailCurrent
		{
			get
			{
				return this.iDetailCurrent;
			}
			set
			{
				this.iDetailCurrent = value;
			}
		}

		public virtual IConvertProcess ConvertProcess
		{
			get
			{
				return this.cp;
			}
			set
			{
				this.cp = value;
			}
		}
	}
}

/*
 * Declares P/Invoke bindings for a native library, grouped into environment, database, design
 * lookup, document collection, document, item, CD record, font and ACL calls. All entry points and
 * both callback delegate types share the Cdecl convention through the CC constant. Handles flow
 * from one group to the next: OpenDatabase yields a database handle used by the design lookups,
 * collections and OpenDocument, which in turn yield note IDs and note handles. Item lookups return
 * BLOCKID values that the item value, value block and CD record calls take. Enumerations report
 * their results through the delegates during the call.
 */
using System;
using System.Runtime.InteropServices;

using MOSSConverter.ConverterSchemas;

namespace MOSSConverter.MiviVio.Native {
	/// <summary>
	/// Entry points of the native Notes helper library (libObtaNix.so / ObtaNix.dll), which wraps the
	/// Notes C API. Every function returns a STATUS (0 = OK) unless it says otherwise. Strings go in
	/// as ANSI (UTF-8 on Mono); text results are malloc'd char* that the marshaller frees.
	/// </summary>
	internal static class ObtaNixNative {
		/// <summary>
		/// No extension or prefix is given, so the runtime probes platform-specific file names;
		/// changing this string changes the library for every declaration below.
		/// </summary>
		const string DLL = "ObtaNix";
		/// <summary>
		/// With Cdecl the caller pops the arguments; it has to match how the native exports and the
		/// callbacks they invoke are compiled, or the stack is unbalanced on 32-bit x86.
		/// </summary>
		const CallingConvention CC = CallingConvention.Cdecl;

		/// <summary>
		/// Invoked from within EnumCDRecordList; lpvRecord is the pointer that the GetCDRecord
		/// readers take, and dwRecordLen bounds the offsets worth passing to them.
		/// </summary>
		[UnmanagedFunctionPointer(CC)]
		internal delegate void EnumCDRecordListCallBackDelegate(IntPtr lpvRecord, CDRecordType wRecordType, UInt32 dwRecordLen);
		/// <summary>
		/// sName is marshalled as an ANSI string and copied into a managed string before the
		/// callback body runs, while lpPrivileges stays a raw pointer for managed code to read with
		/// Marshal.
		/// </summary>
		[UnmanagedFunctionPointer(CC)]
		internal delegate void EnumAccessControlListCallBackDelegate(string sName, UInt16 wLevel, IntPtr lpPrivileges, UInt16 wFlags);

		// 初期化・環境
		[DllImport(DLL, CallingConvention = CC)] internal static extern UInt16 Initialize();
		/// <summary>
		/// Counterpart of Initialize; the process-wide setup and teardown bracket every other call
		/// here.
		/// </summary>
		[DllImport(DLL, CallingConvention = CC)] internal static extern void Terminate();
		/// <summary>
		/// Per-thread counterpart of Initialize and Terminate; pair each InitThread with TermThread
		/// on the same thread.
		/// </summary>
		[DllImport(DLL, CallingConvention = CC)] internal static extern UInt16 InitThread();
		[DllImport(DLL, CallingConvention = CC)] internal static extern void TermThread();
		/// <summary>
		/// A string return is converted from a char* into a managed string, and a null pointer
		/// comes back as null.
		/// </summary>
		[DllImport(DLL, CallingConvention = CC)] internal static extern string GetEnvironmentString(string sKey);
		[DllImport(DLL, CallingConvention = CC)] internal static extern void SetEnvironmentString(string sKey, string sValue);
		/// <summary>
		/// Takes the raw STATUS returned by any call here, and its text result is converted like
		/// other string returns.
		/// </summary>
		[DllImport(DLL, CallingConvention = CC)] internal static extern string STATUS2BSTR(UInt16 wStatus);
		[DllImport(DLL, CallingConvention = CC)] internal static extern UInt16 GetErrorCode(UInt16 wStatus);

		// データベース
		[DllImport(DLL, CallingConvention = CC)] internal static extern UInt16 OpenDatabase(string sServer, string sPath, out IntPtr hDB);
		[DllImport(DLL, CallingConvention = CC)] internal static extern UInt16 CloseDatabase(IntPtr hDB);
		/// <summary>
		/// The out string exists only after the call returns, when the marshaller converts the
		/// native char* written to it, and a null pointer becomes null.
		/// </summary>
		[DllImport(DLL, CallingConvention = CC)] internal static extern UInt16 GetDatabaseTitle(IntPtr hDB, [MarshalAs(UnmanagedType.LPStr)] out string s);
		[DllImport(DLL, CallingConvention = CC)] internal static extern UInt16 GetDatabaseCategories(IntPtr hDB, [MarshalAs(UnmanagedType.LPStr)] out string s);
		[DllImport(DLL, CallingConvention = CC)] internal static extern UInt16 GetDatabaseClass(IntPtr hDB, [MarshalAs(UnmanagedType.LPStr)] out string s);
		[DllImport(DLL, CallingConvention = CC)] internal static extern UInt16 GetDatabaseDesignClass(IntPtr hDB, [MarshalAs(UnmanagedType.LPStr)] out string s);
		[DllImport(DLL, CallingConvention = CC)] internal static extern UInt16 GetDatabaseFullPath(IntPtr hDB, [MarshalAs(UnmanagedType.LPStr)] out string s);
		[DllImport(DLL, CallingConvention = CC)] internal static extern UInt16 GetDatabaseReplicaID(IntPtr hDB, [MarshalAs(UnmanagedType.LPStr)] out string s);
		[DllImport(DLL, CallingConvention = CC)] internal static extern UInt16 GetDatabaseCreated(IntPtr hDB, [MarshalAs(UnmanagedType.LPStr)] out string s);
		[DllImport(DLL, CallingConvention = CC)] internal static extern UInt16 GetDatabaseModified(IntPtr hDB, [MarshalAs(UnmanagedType.LPStr)] out string s);
		/// <summary>
		/// Numeric results come back through out parameters so that the return value stays free for
		/// the STATUS.
		/// </summary>
		[DllImport(DLL, CallingConvention = CC)] internal static extern UInt16 GetDatabaseBuildVersion(IntPtr hDB, out UInt16 w);
		[DllImport(DLL, CallingConvention = CC)] internal static extern UInt16 GetDatabaseODSVersion(IntPtr hDB, out UInt16 w);
		[DllImport(DLL, CallingConvention = CC)] internal static extern UInt16 GetDatabaseCurrentSize(IntPtr hDB, out UInt32 dw);
		[DllImport(DLL, CallingConvention = CC)] internal static extern UInt16 GetDatabaseAllocatedSize(IntPtr hDB, out UInt32 dw);

		// 設計文書の検索
		[DllImport(DLL, CallingConvention = CC)] internal static extern UInt16 GetDesignView(IntPtr hDB, out UInt32 nidView);
		[DllImport(DLL, CallingConvention = CC)] internal static extern UInt16 FindView(IntPtr hDB, string sViewName, out UInt32 nidView);
		[DllImport(DLL, CallingConvention = CC)] internal static extern UInt16 FindFormDesignDocument(IntPtr hDB, string sFormName, out UInt32 nid);
		[DllImport(DLL, CallingConvention = CC)] internal static extern UInt16 GetHelpAboutDocument(IntPtr hDB, out UInt32 nid);
		[DllImport(DLL, CallingConvention = CC)] internal static extern UInt16 GetHelpUsingDocument(IntPtr hDB, out UInt32 nid);

		// 文書コレクション
		[DllImport(DLL, CallingConvention = CC)] internal static extern UInt16 OpenDocumentCollection(IntPtr hDataDB, IntPtr hViewDB, UInt32 nidView, bool fFlag, out UInt16 hCol);
		[DllImport(DLL, CallingConvention = CC)] internal static extern UInt16 CloseDocumentCollection(UInt16 hCol);
		[DllImport(DLL, CallingConvention = CC)] internal static extern UInt16 GetDocumentCollectionCount(UInt16 hCol, out UInt32 dwCount);
		/// <summary>
		/// pos is passed by ref so native code can update it. Reuse one COLLECTIONPOSITION across
		/// calls so each call continues from the last, and check fFound, also a 4-byte BOOL, before
		/// using nid.
		/// </summary>
		[DllImport(DLL, CallingConvention = CC)] internal static extern UInt16 NextDocumentCollectionEntry(UInt16 hCol, ref COLLECTIONPOSITION pos, out UInt32 nid, out bool fFound);

		// 文書
		[DllImport(DLL, CallingConvention = CC)] internal static extern UInt16 OpenDocument(IntPtr hDB, UInt32 nid, out IntPtr hNote);
		[DllImport(DLL, CallingConvention = CC)] internal static extern UInt16 CloseDocument(IntPtr hNote);
		[DllImport(DLL, CallingConvention = CC)] internal static extern UInt16 GetDocumentClass(IntPtr hNote, out UInt16 wClass);
		[DllImport(DLL, CallingConvention = CC)] internal static extern UInt16 GetDocumentDesignFlags(IntPtr hNote, [MarshalAs(UnmanagedType.LPStr)] out string s);
		[DllImport(DLL, CallingConvention = CC)] internal static extern UInt16 GetDocumentUNID(IntPtr hNote, [MarshalAs(UnmanagedType.LPStr)] out string s);
		[DllImport(DLL, CallingConvention = CC)] internal static extern UInt16 GetDocumentAuthor(IntPtr hNote, [MarshalAs(UnmanagedType.LPStr)] out string s);
		[DllImport(DLL, CallingConvention = CC)] internal static extern UInt16 GetDocumentCreated(IntPtr hNote, [MarshalAs(UnmanagedType.LPStr)] out string s);
		[DllImport(DLL, CallingConvention = CC)] internal static extern UInt16 GetDocumentModified(IntPtr hNote, [MarshalAs(UnmanagedType.LPStr)] out string s);
		[DllImport(DLL, CallingConvention = CC)] internal static extern UInt16 GetDocumentAccessed(IntPtr hNote, [MarshalAs(UnmanagedType.LPStr)] out string s);

		// アイテム
		[DllImport(DLL, CallingConvention = CC)] internal static extern UInt16 GetItemInfoFirst(IntPtr hNote, string sName, out BLOCKID bidItem, out ItemType wType);
		[DllImport(DLL, CallingConvention = CC)] internal static extern UInt16 GetItemInfoNext(IntPtr hNote, BLOCKID bidPrev, string sName, out BLOCKID bidItem, out ItemType wType);
		/// <summary>
		/// Turns an item BLOCKID into the value BLOCKID and length that the item value, count,
		/// value block and CD record calls below take; those calls need no note handle.
		/// </summary>
		[DllImport(DLL, CallingConvention = CC)] internal static extern UInt16 GetItemInfoDetail(IntPtr hNote, BLOCKID bidItem, [MarshalAs(UnmanagedType.LPStr)] out string sName, out ItemFlag wFlags, out BLOCKID bidValue, out UInt32 dwValueLen);
		[DllImport(DLL, CallingConvention = CC)] internal static extern UInt16 GetItemConvertedText(ItemType wType, BLOCKID bidValue, UInt32 dwValueLen, [MarshalAs(UnmanagedType.LPStr)] out string s);
		[DllImport(DLL, CallingConvention = CC)] internal static extern UInt16 GetItemTextValue(BLOCKID bidValue, UInt32 dwValueLen, [MarshalAs(UnmanagedType.LPStr)] out string s);
		/// <summary>
		/// List and range reads take two steps: first get the count n, then call the matching Value
		/// function with an index i.
		/// </summary>
		[DllImport(DLL, CallingConvention = CC)] internal static extern UInt16 GetItemTextListCount(BLOCKID bidValue, out UInt16 n);
		[DllImport(DLL, CallingConvention = CC)] internal static extern UInt16 GetItemTextListValue(BLOCKID bidValue, UInt16 i, [MarshalAs(UnmanagedType.LPStr)] out string s);
		[DllImport(DLL, CallingConvention = CC)] internal static extern UInt16 GetItemNumberValue(BLOCKID bidValue, out double d);
		[DllImport(DLL, CallingConvention = CC)] internal static extern UInt16 GetItemNumberRangeCount(BLOCKID bidValue, out UInt16 n);
		[DllImport(DLL, CallingConvention = CC)] internal static extern UInt16 GetItemNumberRangeValue(BLOCKID bidValue, UInt16 i, out double d);
		[DllImport(DLL, CallingConvention = CC)] internal static extern UInt16 GetItemTimeValue(BLOCKID bidValue, [MarshalAs(UnmanagedType.LPStr)] out string s);
		[DllImport(DLL, CallingConvention = CC)] internal static extern UInt16 GetItemTimeRangeCount(BLOCKID bidValue, out UInt16 n);
		[DllImport(DLL, CallingConvention = CC)] internal static extern UInt16 GetItemTimeRangeValue(BLOCKID bidValue, UInt16 i, [MarshalAs(UnmanagedType.LPStr)] out string s);
		[DllImport(DLL, CallingConvention = CC)] internal static extern UInt16 GetItemRefListCount(BLOCKID bidValue, out UInt16 n);
		[DllImport(DLL, CallingConvention = CC)] internal static extern UInt16 GetItemRefListValue(BLOCKID bidValue, UInt16 i, [MarshalAs(UnmanagedType.LPStr)] out string s);
		[DllImport(DLL, CallingConvention = CC)] internal static extern UInt16 GetItemLinkListCount(BLOCKID bidValue, out UInt16 n);
		[DllImport(DLL, CallingConvention = CC)] internal static extern UInt16 GetItemLinkListValue(BLOCKID bidValue, UInt16 i, [MarshalAs(UnmanagedType.LPStr)] out string s);
		[DllImport(DLL, CallingConvention = CC)] internal static extern UInt16 GetItemFormulaValue(BLOCKID bidValue, [MarshalAs(UnmanagedType.LPStr)] out string s);
		[DllImport(DLL, CallingConvention = CC)] internal static extern UInt16 GetItemUserDataName(BLOCKID bidValue, [MarshalAs(UnmanagedType.LPStr)] out string s);
		/// <summary>
		/// Returns a raw pointer instead of a STATUS, so there is no error code to check; pair it
		/// with UnlockItemValueBlock on the same BLOCKID.
		/// </summary>
		[DllImport(DLL, CallingConvention = CC)] internal static extern IntPtr LockItemValueBlock(BLOCKID bidValue, UInt32 dwOffset);
		[DllImport(DLL, CallingConvention = CC)] internal static extern void UnlockItemValueBlock(BLOCKID bidValue);
		[DllImport(DLL, CallingConvention = CC)] internal static extern UInt16 GetItemOffsetString(BLOCKID bidValue, UInt32 dwOffset, UInt16 wLength, [MarshalAs(UnmanagedType.LPStr)] out string s);
		[DllImport(DLL, CallingConvention = CC)] internal static extern UInt16 GetItemOffsetFormula(BLOCKID bidValue, UInt32 dwOffset, [MarshalAs(UnmanagedType.LPStr)] out string s);
		/// <summary>
		/// Unlike the value readers, this takes the note handle and the item BLOCKID (bidItem), not
		/// the value BLOCKID.
		/// </summary>
		[DllImport(DLL, CallingConvention = CC)] internal static extern UInt16 ExtractItemObjectValue(IntPtr hNote, BLOCKID bidItem, string sPath);
		[DllImport(DLL, CallingConvention = CC)] internal static extern UInt16 ExtractItemOleObjectValue(IntPtr hNote, string sFileName, string sPath);

		// CDレコード (lpvRecord はコールバック中のみ有効)
		[DllImport(DLL, CallingConvention = CC)] internal static extern UInt16 EnumCDRecordList(BLOCKID bidValue, UInt32 dwValueLen, EnumCDRecordListCallBackDelegate callBack);
		/// <summary>
		/// Unlike the other CD record readers, the out string is marshalled as a BSTR, so the
		/// native side must return a BSTR, which the marshaller frees with SysFreeString; dwLength
		/// is an exact length, while GetCDRecordSZString takes a maximum.
		/// </summary>
		[DllImport(DLL, CallingConvention = CC)] internal static extern UInt16 GetCDRecordString(IntPtr lpvRecord, UInt32 dwOffset, UInt32 dwLength, [MarshalAs(UnmanagedType.BStr)] out string s);
		[DllImport(DLL, CallingConvention = CC)] internal static extern UInt16 GetCDRecordSZString(IntPtr lpvRecord, UInt32 dwOffset, UInt32 dwMaxLength, [MarshalAs(UnmanagedType.LPStr)] out string s);
		[DllImport(DLL, CallingConvention = CC)] internal static extern UInt16 GetCDRecordFormula(IntPtr lpvRecord, UInt32 dwOffset, [MarshalAs(UnmanagedType.LPStr)] out string s);
		[DllImport(DLL, CallingConvention = CC)] internal static extern UInt16 GetCDRecordWord(IntPtr lpvRecord, UInt32 dwOffset, out UInt16 w);
		/// <summary>
		/// dwOffset is a byte offset into the record at lpvRecord; keep the offset plus the field
		/// size within the dwRecordLen given to the callback.
		/// </summary>
		[DllImport(DLL, CallingConvention = CC)] internal static extern UInt16 GetCDRecordByte(IntPtr lpvRecord, UInt32 dwOffset, out byte b);

		// フォント (FONTID)。値を直接返す
		[DllImport(DLL, CallingConvention = CC)] internal static extern byte GetFontColor(UInt32 fid);
		[DllImport(DLL, CallingConvention = CC)] internal static extern byte GetFontFaceID(UInt32 fid);
		[DllImport(DLL, CallingConvention = CC)] internal static extern byte GetFontSize(UInt32 fid);
		/// <summary>
		/// A bool return uses the default 4-byte BOOL marshalling, so the native function must
		/// return an int-sized value.
		/// </summary>
		[DllImport(DLL, CallingConvention = CC)] internal static extern bool IsFontBold(UInt32 fid);
		[DllImport(DLL, CallingConvention = CC)] internal static extern bool IsFontEffect(UInt32 fid);
		[DllImport(DLL, CallingConvention = CC)] internal static extern bool IsFontEmboss(UInt32 fid);
		[DllImport(DLL, CallingConvention = CC)] internal static extern bool IsFontExtrude(UInt32 fid);
		[DllImport(DLL, CallingConvention = CC)] internal static extern bool IsFontItalic(UInt32 fid);
		[DllImport(DLL, CallingConvention = CC)] internal static extern bool IsFontPlain(UInt32 fid);
		[DllImport(DLL, CallingConvention = CC)] internal static extern bool IsFontStrikeOut(UInt32 fid);
		[DllImport(DLL, CallingConvention = CC)] internal static extern bool IsFontSubScript(UInt32 fid);
		[DllImport(DLL, CallingConvention = CC)] internal static extern bool IsFontSuperScript(UInt32 fid);
		[DllImport(DLL, CallingConvention = CC)] internal static extern bool IsFontUnderline(UInt32 fid);

		// ACL
		[DllImport(DLL, CallingConvention = CC)] internal static extern UInt16 EnumAccessControlList(IntPtr hDB, EnumAccessControlListCallBackDelegate callBack);
	}
}

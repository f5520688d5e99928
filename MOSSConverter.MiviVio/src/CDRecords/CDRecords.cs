/*
 * Turns a raw record in memory into a typed object: NewInstance looks at the record type and
 * builds the matching subclass. It falls back to the plain base class for hotspot ends, paragraphs
 * and any type it does not list. Every subclass gets the same four arguments. The base constructor
 * keeps the owning item, the type and the length, but not the pointer, so a subclass that needs
 * field values must read them in its own constructor. CDTableBegin does this: it copies a packed
 * header struct from the record address and exposes the table's option flags.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;

using MOSSConverter.MiviVio.Items;
using MOSSConverter.MiviVio.Native;

namespace MOSSConverter.MiviVio.CDRecords
{
	#region CDRecord クラス

	/// <summary>
	/// CDレコードを表わすクラスです。
	/// </summary>
	public class CDRecord
	{
		/// <summary>
		/// Several record types share one subclass, for example the plain and nested table markers,
		/// or the four hotspot-begin variants. The original wRecordType is still passed through, so
		/// Type tells the variants apart. For example, CD_NESTEDTABLECELL yields a CDTableCell
		/// whose Type is CD_NESTEDTABLECELL.
		/// </summary>
		internal static CDRecord NewInstance(Item item, IntPtr lpvRecord, CDRecordType wRecordType, UInt32 dwRecordLen)
		{
			// 各サブクラスのインスタンスを返す
			switch (wRecordType)
			{
				// 表
				case CDRecordType.CD_TABLEBEGIN:
				// Plain and nested table starts both go to CDTableBegin, which reads the same Tag
				// layout for either type.
				case CDRecordType.CD_NESTEDTABLEBEGIN:
					return new CDTableBegin(item, lpvRecord, wRecordType, dwRecordLen);

				case CDRecordType.CD_TABLECELL:
				// Plain and nested cells share CDTableCell; only Type tells them apart afterwards.
				case CDRecordType.CD_NESTEDTABLECELL:
					return new CDTableCell(item, lpvRecord, wRecordType, dwRecordLen);

				case CDRecordType.CD_TABLEEND:
				// Plain and nested table ends share CDTableEnd, in the same way as the starts and
				// cells above.
				case CDRecordType.CD_NESTEDTABLEEND:
					return new CDTableEnd(item, lpvRecord, wRecordType, dwRecordLen);

				// バー（CD_BLOCKEND）
				case CDRecordType.CD_BAR:
					return new CDBar(item, lpvRecord, wRecordType, dwRecordLen);

				// 開始ボックス
				case CDRecordType.CD_BEGIN:
					return new CDBegin(item, lpvRecord, wRecordType, dwRecordLen);

				// 終了ボックス
				case CDRecordType.CD_END:
					return new CDEnd(item, lpvRecord, wRecordType, dwRecordLen);

				// ホットスポット（無効ボタンｒ）開始
				case CDRecordType.CD_V5HOTSPOTBEGIN:
				// The V4, V5 and generic hotspot begins all go to CDHotSpotBegin, and so does the
				// V6 continuation record.
				case CDRecordType.CD_V6HOTSPOTBEGIN_CONTINUATION:
				case CDRecordType.CD_V4HOTSPOTBEGIN:
				case CDRecordType.CD_HOTSPOTBEGIN:
					return new CDHotSpotBegin(item, lpvRecord, wRecordType, dwRecordLen);

				// ホットスポット終了
				case CDRecordType.CD_V5HOTSPOTEND:
				case CDRecordType.CD_HOTSPOTEND:
				case CDRecordType.CD_V4HOTSPOTEND:
					// Hotspot ends have no subclass, so a test such as "record is CDHotSpotBegin"
					// never matches them. Callers must check Type to find where a hotspot closes.
					return new CDRecord(item, lpvRecord, wRecordType, dwRecordLen);

				// 段落レコード
				case CDRecordType.CD_PARAGRAPH:
					// Paragraph records also stay as plain CDRecord instances, identified only by
					// Type.
					return new CDRecord(item, lpvRecord, wRecordType, dwRecordLen);

				// 段落定義式ラベル
				case CDRecordType.CD_PABDEFINITION:
					return new CDPabDefinition(item, lpvRecord, wRecordType, dwRecordLen);

				// 段落定義式拡張ラベル
				case CDRecordType.CD_PABREFERENCE:
					return new CDPabReference(item, lpvRecord, wRecordType, dwRecordLen);

				// フォントテーブル
				case CDRecordType.CD_FONTTABLE:
					return new CDFontTable(item, lpvRecord, wRecordType, dwRecordLen);

				// Windows Metafileヘッダ
				case CDRecordType.CD_WINMETAHEADER:
					return new CDWinMetaHeader(item, lpvRecord, wRecordType, dwRecordLen);

				// Windows Metafileデータ
				case CDRecordType.CD_WINMETASEG:
					return new CDWinMetaSegment(item, lpvRecord, wRecordType, dwRecordLen);

				// GIFヘッダ
				case CDRecordType.CD_IMAGEHEADER:
					return new CDImageHeader(item, lpvRecord, wRecordType, dwRecordLen);

				// GIFデータ
				case CDRecordType.CD_IMAGESEGMENT:
					return new CDImageSegment(item, lpvRecord, wRecordType, dwRecordLen);

				// Windowsビットマップヘッダ
				case CDRecordType.CD_BITMAPHEADER:
					return new CDBitmapHeader(item, lpvRecord, wRecordType, dwRecordLen);

				// Windowsビットマップデータ
				case CDRecordType.CD_BITMAPSEGMENT:
					return new CDBitmapSegment(item, lpvRecord, wRecordType, dwRecordLen);

				//　カラーテーブル
				case CDRecordType.CD_COLORTABLE:
					return new CDColorTable(item, lpvRecord, wRecordType, dwRecordLen);

				// パターンテーブル
				case CDRecordType.CD_PATTERNTABLE:
					return new CDPatternTable(item, lpvRecord, wRecordType, dwRecordLen);

				// 図形
				case CDRecordType.CD_GRAPHIC:
					return new CDGraphic(item, lpvRecord, wRecordType, dwRecordLen);

				// フィールド
				case CDRecordType.CD_FIELD:
					return new CDField(item, lpvRecord, wRecordType, dwRecordLen);

				// 新スタイルのドキュメントリンク
				case CDRecordType.CD_LINK2:
					return new CDLink2(item, lpvRecord, wRecordType, dwRecordLen);

				case CDRecordType.CD_BIDI_TEXTEFFECT:
				// Bidirectional text and text-effect variants share CDText with ordinary text, so
				// a scan for text by class catches all four types.
				case CDRecordType.CD_BIDI_TEXT:
				case CDRecordType.CD_TEXT:
				case CDRecordType.CD_TEXTEFFECT:
					return new CDText(item, lpvRecord, wRecordType, dwRecordLen);

				case CDRecordType.CD_HORIZONTALRULE:
					return new CDHRule(item, lpvRecord, wRecordType, dwRecordLen);

				//　アクションボタン
				case CDRecordType.CD_BUTTON:
					return new CDButton(item, lpvRecord, wRecordType, dwRecordLen);
			}
			// Any type that no case above lists ends up here, so the factory never returns null.
			// Unknown records still keep their type and length.
			return new CDRecord(item, lpvRecord, wRecordType, dwRecordLen);
		}

		/// <summary>
		/// Each entry is a Color whose alpha is 0, so only the red, green and blue parts differ.
		/// Subclasses look up colors by position. Some colors repeat, for example white at
		/// positions 1, 16 and 31, so a color does not map back to a single index. This is an
		/// instance field, so its initializer runs for every record built and each CDRecord holds
		/// its own array. readonly fixes only the array reference; the elements can still be
		/// assigned.
		/// </summary>
		protected readonly Color[] ColorPallet =
		{
			Color.FromArgb(0, 0, 0, 0),
			Color.FromArgb(0, 255, 255, 255),
			Color.FromArgb(0, 255, 0, 0),
			Color.FromArgb(0, 0, 255, 0),
			Color.FromArgb(0, 0, 0, 255),
			Color.FromArgb(0, 255, 0, 255),
			Color.FromArgb(0, 255, 255, 0),
			Color.FromArgb(0, 0, 255, 255),
			Color.FromArgb(0, 128, 0, 0),
			Color.FromArgb(0, 0, 128, 0),
			Color.FromArgb(0, 0, 0, 128),
			Color.FromArgb(0, 128, 0, 128),
			Color.FromArgb(0, 128, 128, 0),
			Color.FromArgb(0, 0, 128, 128),
			Color.FromArgb(0, 128, 128, 128),
			Color.FromArgb(0, 192, 192, 192),
			Color.FromArgb(0, 255, 255, 255),
			Color.FromArgb(0, 255, 239, 206),
			Color.FromArgb(0, 255, 255, 194),
			Color.FromArgb(0, 255, 255, 208),
			Color.FromArgb(0, 224, 255, 191),
			Color.FromArgb(0, 224, 255, 223),
			Color.FromArgb(0, 224, 255, 255),
			Color.FromArgb(0, 194, 239, 255),
			Color.FromArgb(0, 224, 241, 255),
			Color.FromArgb(0, 224, 224, 255),
			Color.FromArgb(0, 232, 224, 255),
			Color.FromArgb(0, 241, 224, 255),
			Color.FromArgb(0, 255, 224, 255),
			Color.FromArgb(0, 255, 224, 245),
			Color.FromArgb(0, 255, 224, 230),
			Color.FromArgb(0, 255, 255, 255),
			Color.FromArgb(0, 255, 225, 220),
			Color.FromArgb(0, 255, 225, 176),
			Color.FromArgb(0, 255, 255, 127),
			Color.FromArgb(0, 241, 241, 180),
			Color.FromArgb(0, 194, 255, 145),
			Color.FromArgb(0, 193, 255, 213),
			Color.FromArgb(0, 164, 255, 255),
			Color.FromArgb(0, 161, 226, 255),
			Color.FromArgb(0, 192, 225, 255),
			Color.FromArgb(0, 191, 191, 255),
			Color.FromArgb(0, 210, 191, 255),
			Color.FromArgb(0, 225, 191, 255),
			Color.FromArgb(0, 255, 193, 253),
			Color.FromArgb(0, 255, 192, 228),
			Color.FromArgb(0, 255, 192, 206),
			Color.FromArgb(0, 247, 247, 247),
			Color.FromArgb(0, 255, 192, 182),
			Color.FromArgb(0, 255, 194, 129),
			Color.FromArgb(0, 255, 255, 53),
			Color.FromArgb(0, 241, 241, 128),
			Color.FromArgb(0, 127, 255, 127),
			Color.FromArgb(0, 130, 255, 202),
			Color.FromArgb(0, 127, 255, 255),
			Color.FromArgb(0, 130, 224, 255),
			Color.FromArgb(0, 130, 192, 255),
			Color.FromArgb(0, 159, 159, 255),
			Color.FromArgb(0, 194, 159, 255),
			Color.FromArgb(0, 226, 159, 255),
			Color.FromArgb(0, 255, 159, 255),
			Color.FromArgb(0, 255, 159, 207),
			Color.FromArgb(0, 255, 159, 169),
			Color.FromArgb(0, 239, 239, 239),
			Color.FromArgb(0, 255, 159, 159),
			Color.FromArgb(0, 255, 159, 113),
			Color.FromArgb(0, 255, 255, 0),
			Color.FromArgb(0, 224, 224, 116),
			Color.FromArgb(0, 65, 255, 50),
			Color.FromArgb(0, 66, 255, 199),
			Color.FromArgb(0, 66, 255, 255),
			Color.FromArgb(0, 0, 191, 255),
			Color.FromArgb(0, 82, 145, 239),
			Color.FromArgb(0, 128, 128, 255),
			Color.FromArgb(0, 192, 130, 255),
			Color.FromArgb(0, 224, 129, 255),
			Color.FromArgb(0, 255, 127, 255),
			Color.FromArgb(0, 255, 130, 194),
			Color.FromArgb(0, 255, 130, 160),
			Color.FromArgb(0, 225, 225, 225),
			Color.FromArgb(0, 255, 128, 128),
			Color.FromArgb(0, 255, 129, 65),
			Color.FromArgb(0, 255, 225, 24),
			Color.FromArgb(0, 225, 225, 64),
			Color.FromArgb(0, 0, 255, 0),
			Color.FromArgb(0, 0, 255, 178),
			Color.FromArgb(0, 0, 255, 255),
			Color.FromArgb(0, 0, 161, 224),
			Color.FromArgb(0, 33, 129, 255),
			Color.FromArgb(0, 97, 129, 255),
			Color.FromArgb(0, 161, 96, 255),
			Color.FromArgb(0, 192, 98, 255),
			Color.FromArgb(0, 255, 95, 255),
			Color.FromArgb(0, 255, 96, 175),
			Color.FromArgb(0, 255, 96, 136),
			Color.FromArgb(0, 210, 210, 210),
			Color.FromArgb(0, 255, 64, 64),
			Color.FromArgb(0, 255, 66, 30),
			Color.FromArgb(0, 255, 191, 24),
			Color.FromArgb(0, 225, 225, 0),
			Color.FromArgb(0, 0, 225, 0),
			Color.FromArgb(0, 0, 225, 173),
			Color.FromArgb(0, 0, 224, 224),
			Color.FromArgb(0, 0, 130, 191),
			Color.FromArgb(0, 0, 128, 255),
			Color.FromArgb(0, 65, 129, 255),
			Color.FromArgb(0, 130, 66, 255),
			Color.FromArgb(0, 193, 64, 255),
			Color.FromArgb(0, 255, 66, 249),
			Color.FromArgb(0, 255, 64, 160),
			Color.FromArgb(0, 255, 64, 112),
			Color.FromArgb(0, 192, 192, 192),
			Color.FromArgb(0, 255, 31, 53),
			Color.FromArgb(0, 255, 31, 16),
			Color.FromArgb(0, 255, 129, 0),
			Color.FromArgb(0, 191, 191, 0),
			Color.FromArgb(0, 0, 194, 0),
			Color.FromArgb(0, 0, 193, 150),
			Color.FromArgb(0, 0, 193, 194),
			Color.FromArgb(0, 65, 129, 192),
			Color.FromArgb(0, 0, 98, 225),
			Color.FromArgb(0, 65, 65, 255),
			Color.FromArgb(0, 66, 0, 255),
			Color.FromArgb(0, 194, 0, 255),
			Color.FromArgb(0, 255, 34, 255),
			Color.FromArgb(0, 245, 43, 151),
			Color.FromArgb(0, 255, 34, 89),
			Color.FromArgb(0, 178, 178, 178),
			Color.FromArgb(0, 224, 31, 37),
			Color.FromArgb(0, 225, 32, 0),
			Color.FromArgb(0, 226, 98, 0),
			Color.FromArgb(0, 161, 161, 0),
			Color.FromArgb(0, 0, 160, 0),
			Color.FromArgb(0, 0, 159, 130),
			Color.FromArgb(0, 63, 128, 128),
			Color.FromArgb(0, 0, 96, 160),
			Color.FromArgb(0, 0, 65, 194),
			Color.FromArgb(0, 0, 33, 191),
			Color.FromArgb(0, 65, 0, 194),
			Color.FromArgb(0, 129, 0, 255),
			Color.FromArgb(0, 255, 0, 255),
			Color.FromArgb(0, 255, 0, 128),
			Color.FromArgb(0, 255, 0, 65),
			Color.FromArgb(0, 162, 162, 162),
			Color.FromArgb(0, 194, 0, 0),
			Color.FromArgb(0, 255, 0, 0),
			Color.FromArgb(0, 191, 65, 0),
			Color.FromArgb(0, 128, 128, 63),
			Color.FromArgb(0, 63, 128, 63),
			Color.FromArgb(0, 0, 130, 80),
			Color.FromArgb(0, 0, 96, 98),
			Color.FromArgb(0, 0, 64, 128),
			Color.FromArgb(0, 0, 31, 226),
			Color.FromArgb(0, 64, 64, 194),
			Color.FromArgb(0, 64, 0, 162),
			Color.FromArgb(0, 96, 0, 161),
			Color.FromArgb(0, 224, 0, 224),
			Color.FromArgb(0, 223, 0, 127),
			Color.FromArgb(0, 194, 0, 65),
			Color.FromArgb(0, 143, 143, 143),
			Color.FromArgb(0, 160, 0, 0),
			Color.FromArgb(0, 225, 0, 0),
			Color.FromArgb(0, 161, 63, 0),
			Color.FromArgb(0, 98, 98, 0),
			Color.FromArgb(0, 0, 96, 0),
			Color.FromArgb(0, 0, 96, 60),
			Color.FromArgb(0, 0, 64, 65),
			Color.FromArgb(0, 0, 47, 128),
			Color.FromArgb(0, 0, 0, 255),
			Color.FromArgb(0, 32, 32, 160),
			Color.FromArgb(0, 34, 0, 161),
			Color.FromArgb(0, 64, 0, 128),
			Color.FromArgb(0, 161, 0, 159),
			Color.FromArgb(0, 192, 0, 127),
			Color.FromArgb(0, 159, 0, 15),
			Color.FromArgb(0, 128, 128, 128),
			Color.FromArgb(0, 96, 0, 0),
			Color.FromArgb(0, 194, 18, 18),
			Color.FromArgb(0, 130, 66, 0),
			Color.FromArgb(0, 66, 66, 0),
			Color.FromArgb(0, 0, 66, 0),
			Color.FromArgb(0, 0, 64, 35),
			Color.FromArgb(0, 0, 50, 63),
			Color.FromArgb(0, 0, 32, 96),
			Color.FromArgb(0, 0, 32, 194),
			Color.FromArgb(0, 34, 34, 192),
			Color.FromArgb(0, 0, 0, 128),
			Color.FromArgb(0, 31, 0, 127),
			Color.FromArgb(0, 128, 0, 128),
			Color.FromArgb(0, 130, 0, 64),
			Color.FromArgb(0, 128, 0, 0),
			Color.FromArgb(0, 95, 95, 95),
			Color.FromArgb(0, 64, 0, 0),
			Color.FromArgb(0, 161, 31, 18),
			Color.FromArgb(0, 96, 66, 0),
			Color.FromArgb(0, 33, 33, 0),
			Color.FromArgb(0, 0, 33, 0),
			Color.FromArgb(0, 0, 32, 31),
			Color.FromArgb(0, 0, 32, 65),
			Color.FromArgb(0, 0, 32, 79),
			Color.FromArgb(0, 0, 0, 224),
			Color.FromArgb(0, 0, 0, 161),
			Color.FromArgb(0, 0, 0, 97),
			Color.FromArgb(0, 31, 0, 98),
			Color.FromArgb(0, 64, 0, 95),
			Color.FromArgb(0, 98, 0, 66),
			Color.FromArgb(0, 98, 0, 18),
			Color.FromArgb(0, 79, 79, 79),
			Color.FromArgb(0, 208, 177, 161),
			Color.FromArgb(0, 224, 161, 117),
			Color.FromArgb(0, 210, 176, 106),
			Color.FromArgb(0, 192, 194, 124),
			Color.FromArgb(0, 130, 193, 104),
			Color.FromArgb(0, 129, 192, 151),
			Color.FromArgb(0, 127, 194, 188),
			Color.FromArgb(0, 113, 178, 207),
			Color.FromArgb(0, 177, 177, 210),
			Color.FromArgb(0, 159, 159, 224),
			Color.FromArgb(0, 192, 161, 224),
			Color.FromArgb(0, 226, 159, 222),
			Color.FromArgb(0, 239, 145, 235),
			Color.FromArgb(0, 226, 159, 200),
			Color.FromArgb(0, 241, 143, 188),
			Color.FromArgb(0, 47, 47, 47),
			Color.FromArgb(0, 127, 96, 79),
			Color.FromArgb(0, 161, 98, 82),
			Color.FromArgb(0, 128, 98, 16),
			Color.FromArgb(0, 130, 130, 63),
			Color.FromArgb(0, 63, 98, 31),
			Color.FromArgb(0, 60, 97, 62),
			Color.FromArgb(0, 55, 96, 94),
			Color.FromArgb(0, 16, 65, 96),
			Color.FromArgb(0, 66, 66, 130),
			Color.FromArgb(0, 98, 96, 161),
			Color.FromArgb(0, 98, 65, 129),
			Color.FromArgb(0, 96, 49, 129),
			Color.FromArgb(0, 96, 33, 98),
			Color.FromArgb(0, 98, 33, 82),
			Color.FromArgb(0, 129, 63, 98),
			Color.FromArgb(0, 0, 0, 0)
		};

		#region Construction

		/// <summary>
		/// CDRecord クラスのインスタンスを初期化します。
		/// </summary>
		/// <param name="item">レコードが含まれているアイテム</param>
		/// <param name="lpvRecord">レコードのアドレス</param>
		/// <param name="wRecordType">レコードのタイプ</param>
		/// <param name="dwRecordLen">レコードの長さ</param>
		internal CDRecord(Item item, IntPtr lpvRecord, CDRecordType wRecordType, UInt32 dwRecordLen)
		{
			// lpvRecord is not stored here. Only subclass constructors read through it, so any
			// record data needed later must be copied during construction.
			this.item = item;
			this.wRecordType = wRecordType;
			this.dwRecordLen = dwRecordLen;
		}

		#endregion

		#region Properties
		
		/// <summary>
		/// このレコードが含まれているアイテムを取得します。
		/// </summary>
		internal Item Item
		{
			get { return item;	}
		}

		/// <summary>
		/// レコードの種類を取得します。
		/// </summary>
		public CDRecordType Type
		{
			// Returns the type the factory was called with. For classes shared by several types,
			// this is the only way to tell, say, a nested table start from a plain one.
			get { return wRecordType; }
		}

		#endregion
		
		#region Fields
		
		/// <summary>
		/// item, wRecordType and dwRecordLen are set only in the constructor and have no setters,
		/// so they do not change after a record is built.
		/// </summary>
		private Item				item;					// レコードが含まれているアイテム
		private CDRecordType		wRecordType;			// レコードの種類
		private UInt32				dwRecordLen;			// レコードの長さ
		
		#endregion
	}

	#endregion

	#region CDTableBegin クラス

	/// <summary>
	/// 表の開始を表わすクラスです。
	/// </summary>
	public class CDTableBegin : CDRecord
	{
		// <summary>
		// 表のオプションを表わす定数です。
		// </summary>
		[Flags]
		public enum FlagEnum : ushort
		{
			/// <summary>
			/// Each named bit is a power of two from 1 to 32768, so together they use all 16 bits
			/// of the ushort; SOLID and TEMPLATEBITS are combinations of them.
			/// </summary>
			AUTO_CELL_WIDTH		=	1,			// 自動的にセルの幅を調節する
			V4_BORDERS			=	2,			// ボーダを表示する
			_3D_BORDER_EMBOSS	=	4,			// 3D（エンボス加工）ボーダを表示する
			_3D_BORDER_EXTRUDE	=	8,			// 3D（押し出し加工）ボーダを表示する
			BIDI_RTLTABLE		=	16,			// 右から左へ（ヘブライ語・アラビア語）
			ALIGNED_RIGHT		=	32,			// 右詰め
			COLLAPSIBLE			=	64,			// 表の折りたたみ
			LEFTTOP				=	128,		// 枠線（左上）
			TOP					=	256,		// 枠線（上）
			LEFT				=	512,		// 枠線（左）
			ALTERNATINGCOLS		=	1024,		// 交互に陰影を付ける（列）
			ALTERNATINGROWS		=	2048,		// 交互に陰影を付ける（行）
			RIGHTTOP			=	8192,		// 枠線（右上）
			RIGHT				=	16384,		// 枠線（右）
			/// <summary>
			/// 0x6F80 = 28544, the OR of LEFTTOP, TOP, LEFT, ALTERNATINGCOLS, ALTERNATINGROWS,
			/// RIGHTTOP and RIGHT (128+256+512+1024+2048+8192+16384). A HasFlag(SOLID) test
			/// therefore needs all seven bits, including both alternating-shading bits.
			/// </summary>
			SOLID				=	0x6F80,		// 枠線（全体）
			/// <summary>
			/// Same value as SOLID. When a value contains exactly these bits, which of the two
			/// names ToString prints is not fixed by the value.
			/// </summary>
			TEMPLATEBITS		=	0x6F80,		// 枠線（全体）
			/// <summary>
			/// Bit 4096 is declared out of numeric order, between ALTERNATINGROWS (2048) and
			/// RIGHTTOP (8192). It lies outside the 0x6F80 mask, so SOLID tests ignore it.
			/// </summary>
			ALIGNED_CENTER		=	4096,		// 中央揃え（Old: Hide if SuppressTable View）
			TEXTFLOWS			=	32768		// テキスト回り込み
		}

		/// <summary>
		/// オプションフラグを取得します。
		/// </summary>
		/// <returns>オプションフラグ</returns>
		public FlagEnum Flags
		{
			// Returns the flags copied into tag when the record was built; later changes to the
			// record memory are not seen.
			get { return tag.Flags;	}
		}



		#region CDタグ

		/// <summary>
		/// Pack=1 removes padding, so the fields follow each other byte for byte in declaration
		/// order. The field order and sizes must match the record's layout exactly, or every field
		/// after a mismatch reads the wrong bytes.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack=1)]
		internal struct Tag
		{
			/// <summary>
			/// The header is the first field, so lpvRecord must point at the start of the record,
			/// header included, not at its body.
			/// </summary>
			public Native.BSIG			Header;
			public ushort				LeftMargin;
			public ushort				HorizInterCellSpace;
			public ushort				VertInterCellSpace;
			public ushort				V4HorizInterCellSpace;
			public ushort				V4VertInterCellSpace;
			/// <summary>
			/// FlagEnum is based on ushort, so this field takes two bytes. Changing the enum's base
			/// type would change the struct size and where Flags is read from.
			/// </summary>
			public FlagEnum				Flags;
		}

		/// <summary>
		/// Holds a value copy of the record header, made once in the constructor.
		/// </summary>
		private Tag tag;

		#endregion

		internal CDTableBegin(Item item, IntPtr lpvRecord, CDRecordType wRecordType, UInt32 dwRecordLen) : 
			base(item, lpvRecord, wRecordType, dwRecordLen)
		{
			// Marshal.PtrToStructure copies Marshal.SizeOf(typeof(Tag)) bytes starting at
			// lpvRecord. dwRecordLen is not consulted here, so the memory must already hold a
			// whole Tag.
			tag = (Tag)Marshal.PtrToStructure(lpvRecord, typeof(Tag));
		}

	}

	#endregion
}

/*
 * Declares the native reader call and the exact byte layouts of the buffer it fills, so managed
 * code can read the sheet header and the shape, text, image, metafile and group blocks straight
 * from unmanaged memory. Field order and type widths are the contract with the native side, and
 * changing either shifts every later offset. No CharSet is given on the import, so the path string
 * is passed as ANSI. MetaFileHeader is not read from the buffer; it derives the computed fields of
 * a placeable metafile header.
 */
using System;
using System.Runtime.InteropServices;

namespace NEO_Converter
{
	/// <summary>
	/// 読み込みライブラリの呼び出しと、そのデータのレコード配置です。
	/// データは SheetData、Int32 のブロック数、ブロック（DataBlock と種類ごとの構造体）の順に並びます。
	/// DataSize はブロックのヘッダの先頭から次のブロックまでのバイト数です。
	/// </summary>
	public class Win32
	{
		/// <summary>
		/// Used by every StructLayout below. With 4, each field aligns to the smaller of 4 and its
		/// own size, so a ushort followed by a uint leaves 2 padding bytes.
		/// </summary>
		private const int Pack = 4;

		// size 0 と null ではデータのバイト数を、2回目の呼び出しでは書き込んだバイト数を返します。
		[DllImport("PstyleReader")]
		public static extern int GetPstyleData(string path, int size, IntPtr data);

		/// <summary>
		/// Members are numbered 0 to 7 by position (Data_Text is 3, Data_Group is 7). The stored
		/// kind fields are plain ints, so reordering members changes how every stored number reads.
		/// </summary>
		public enum DataKnd
		{
			Data_FigRect, Data_FigFree, Data_FigPoly, Data_Text, Data_Typal, Data_Image, Data_Wmf, Data_Group
		}

		/// <summary>
		/// Also 0 to 7 by position (rectangle 1, ellipse 4, arc 7), matched against the int
		/// ObjRect.RectShape.
		/// </summary>
		public enum RectShape
		{
			line, rectangle, roundRectangle, regpoly, ellipse, pie, chord, arc
		}

		[StructLayout(LayoutKind.Sequential, Pack = Pack)]
		public struct Point
		{
			public int x;
			public int y;
		}

		[StructLayout(LayoutKind.Sequential, Pack = Pack)]
		public struct Size
		{
			public int cx;
			public int cy;
		}

		[StructLayout(LayoutKind.Sequential, Pack = Pack)]
		public struct Rect
		{
			public int left;
			public int top;
			public int right;
			public int bottom;
		}

		[StructLayout(LayoutKind.Sequential, Pack = Pack)]
		public struct Small_Rect
		{
			public short left;
			public short top;
			public short right;
			public short bottom;
		}

		// COLORREF（0x00BBGGRR）
		[StructLayout(LayoutKind.Sequential, Pack = Pack)]
		public struct ColorRef
		{
			/// <summary>
			/// Red is the low byte, so a col of 0x000080FF gives R 255, G 128 and B 0.
			/// </summary>
			public uint col;
		}

		/// <summary>
		/// SheetType is at 0 and SheetName at 4, as 64 inline UTF-16 characters (128 bytes).
		/// SheetBase is at 132 and Orientation at 140, for 144 bytes in all.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = Pack, CharSet = CharSet.Unicode)]
		public struct SheetData
		{
			public int SheetType;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
			public string SheetName;
			public Size SheetBase;
			public int Orientation;
		}

		[StructLayout(LayoutKind.Sequential, Pack = Pack)]
		public struct DataBlock
		{
			public int DataKind;
			/// <summary>
			/// The header is 8 bytes. A header at offset 200 with DataSize 96 has its per-kind
			/// struct at 208 and the next header at 296.
			/// </summary>
			public int DataSize;
		}

		/// <summary>
		/// 28 bytes long. Every per-kind object struct here starts with it, so the first 28 bytes
		/// after any block header read as ObjBase whatever the kind.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = Pack)]
		public struct ObjBase
		{
			public Rect Position;
			public int Radian;
			public int TurnFlag;
			public int Locked;
		}

		[StructLayout(LayoutKind.Sequential, Pack = Pack)]
		public struct ObjRect
		{
			public int RectShape;
			public Rect RegularPosition;
			public Size Arcstart;
			public Size Arcend;
		}

		[StructLayout(LayoutKind.Sequential, Pack = Pack)]
		public struct PenStyle
		{
			public int Pattern;
			public ColorRef Color;
			public int Width;
		}

		[StructLayout(LayoutKind.Sequential, Pack = Pack)]
		public struct ColorPos
		{
			public int data0, data1, data2, data3, data4, data5, data6, data7;
		}

		[StructLayout(LayoutKind.Sequential, Pack = Pack)]
		public struct ColorTbl
		{
			public ColorRef col0, col1, col2, col3, col4, col5, col6, col7;
		}

		[StructLayout(LayoutKind.Sequential, Pack = Pack)]
		public struct GradStyle
		{
			public int Shape;
			public int Angle;
			public Point Offset;
			public int ColorNum;
			public ColorPos ColorPos;
			public ColorTbl ColorTbl;
		}

		[StructLayout(LayoutKind.Sequential, Pack = Pack)]
		public struct FillStyle
		{
			public int Mode;
			public int Hatch;
			public ColorRef FaceColor;
			public ColorRef BackColor;
			public GradStyle Grad;
			public Point Roundness;
		}

		[StructLayout(LayoutKind.Sequential, Pack = Pack)]
		public struct ShapeStyle
		{
			public int PolyType;
			public int PolyNum;
			public int PolyRatio;
			public int ArcType;
			public int fClose;
		}

		[StructLayout(LayoutKind.Sequential, Pack = Pack)]
		public struct FigDeco
		{
			public PenStyle Pen;
			public FillStyle Fill;
			public ShapeStyle Shape;
		}

		[StructLayout(LayoutKind.Sequential, Pack = Pack)]
		public struct ObjPoints
		{
			public int Points;
		}

		[StructLayout(LayoutKind.Sequential, Pack = Pack)]
		public struct RectObjData
		{
			public ObjBase ObjBase;
			public ObjRect ObjRect;
			public FigDeco FigDeco;
		}

		// 後ろに Win32.Point が ObjPoints.Points 個続きます。
		[StructLayout(LayoutKind.Sequential, Pack = Pack)]
		public struct FreeObjData
		{
			public ObjBase ObjBase;
			public FigDeco FigDeco;
			/// <summary>
			/// Points is the count n of Win32.Point records that start right after this struct, 8
			/// bytes each, so 5 points take 40 bytes.
			/// </summary>
			public ObjPoints ObjPoints;
		}

		[StructLayout(LayoutKind.Sequential, Pack = Pack)]
		public struct PolyObjData
		{
			public ObjBase ObjBase;
			public FigDeco FigDeco;
			public ObjPoints ObjPoints;
		}

		[StructLayout(LayoutKind.Sequential, Pack = Pack)]
		public struct TextFontStyle
		{
			public int Height;
			public int Width;
			public int Flags;
		}

		[StructLayout(LayoutKind.Sequential, Pack = Pack)]
		public struct TextDecoStyle
		{
			public int fOutLine;
			public ColorRef OtlColor;
			public int OtlWidth;
			public int OtlWidthValue;
			public int Mode;
			public int Hatch;
			public ColorRef FaceColor;
			public ColorRef BackColor;
			public GradStyle Grad;
		}

		[StructLayout(LayoutKind.Sequential, Pack = Pack)]
		public struct TextShadowStyle
		{
			public int Shadow;
			public int HorOffset;
			public int VerOffset;
			public int Mode;
			public int Hatch;
			public ColorRef FaceColor;
			public ColorRef BackColor;
		}

		[StructLayout(LayoutKind.Sequential, Pack = Pack)]
		public struct TextStyleTbl
		{
			public TextFontStyle Font;
			public TextDecoStyle Deco;
			public TextShadowStyle Shadow;
		}

		/// <summary>
		/// Text occupies 1024 inline UTF-16 characters (2048 bytes) ahead of StyleTbl.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = Pack, CharSet = CharSet.Unicode)]
		public struct TextEdit
		{
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 1024)]
			public string Text;
			public TextStyleTbl StyleTbl;
		}

		[StructLayout(LayoutKind.Sequential, Pack = Pack)]
		public struct TextFrame
		{
			public int Direction;
			public int Align;
			public int ColumnSpacing;
			public int LineSpacing;
		}

		[StructLayout(LayoutKind.Sequential, Pack = Pack, CharSet = CharSet.Unicode)]
		public struct TextObjData
		{
			public ObjBase ObjBase;
			public Rect RegularPosition;
			public TextFrame TextFrame;
			public TextEdit TextEdit;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
			public string FontName;
		}

		/// <summary>
		/// 128 bytes: FontSize and Flags take 8 and PenStyle 12. FillStyle takes 108, made of 16
		/// bytes of ints and colours, the 84-byte GradStyle and the 8-byte Roundness.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = Pack)]
		public struct TextAttr
		{
			public int FontSize;
			public int Flags;
			public PenStyle Pen;
			public FillStyle Fill;
		}

		[StructLayout(LayoutKind.Sequential, Pack = Pack)]
		public struct TextAttr8
		{
			public TextAttr textAttr0, textAttr1, textAttr2, textAttr3, textAttr4, textAttr5, textAttr6, textAttr7;
		}

		/// <summary>
		/// Eight TextAttr8 of eight TextAttr each give 64 records back to back, 64 × 128 = 8192
		/// bytes, the same bytes as an inline array of 64.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = Pack)]
		public struct TextAttr64
		{
			public TextAttr8 textAttr0, textAttr1, textAttr2, textAttr3, textAttr4, textAttr5, textAttr6, textAttr7;
		}

		[StructLayout(LayoutKind.Sequential, Pack = Pack)]
		public struct TextLine
		{
			public int Attr;
		}

		[StructLayout(LayoutKind.Sequential, Pack = Pack)]
		public struct TextLine32
		{
			public TextLine textLine00, textLine01, textLine02, textLine03, textLine04, textLine05, textLine06, textLine07,
				textLine08, textLine09, textLine10, textLine11, textLine12, textLine13, textLine14, textLine15,
				textLine16, textLine17, textLine18, textLine19, textLine20, textLine21, textLine22, textLine23,
				textLine24, textLine25, textLine26, textLine27, textLine28, textLine29, textLine30, textLine31;
		}

		[StructLayout(LayoutKind.Sequential, Pack = Pack)]
		public struct TextLine512
		{
			public TextLine32 textLine00, textLine01, textLine02, textLine03, textLine04, textLine05, textLine06, textLine07,
				textLine08, textLine09, textLine10, textLine11, textLine12, textLine13, textLine14, textLine15;
		}

		[StructLayout(LayoutKind.Sequential, Pack = Pack, CharSet = CharSet.Unicode)]
		public struct TypalText
		{
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
			public string TextBuff;
			public TextAttr64 StyleTbl;
		}

		[StructLayout(LayoutKind.Sequential, Pack = Pack)]
		public struct TypalPoints
		{
			public Point pnt0, pnt1, pnt2, pnt3;
		}

		[StructLayout(LayoutKind.Sequential, Pack = Pack, CharSet = CharSet.Unicode)]
		public struct ObjTypal
		{
			public int BaseShape;
			public int AlignStyle;
			public int CharDirection;
			public Size Offset;
			public Rect Position;
			public Size Arcstart;
			public Size Arcend;
			public TypalPoints Points;
			public TypalText TextData;
		}

		[StructLayout(LayoutKind.Sequential, Pack = Pack, CharSet = CharSet.Unicode)]
		public struct TypalObjData
		{
			public ObjBase ObjBase;
			public Rect RegularPosition;
			public ObjTypal ObjTypal;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
			public string FontName;
		}

		[StructLayout(LayoutKind.Sequential, Pack = Pack)]
		public struct DibStyle
		{
			public int Transparent;
			public ColorRef TransColor;
			public int MonoTone;
			public ColorRef MonoColor;
		}

		// 後ろに BitmapInfoheader と stride × 高さ バイトの画素が続きます。
		[StructLayout(LayoutKind.Sequential, Pack = Pack)]
		public struct ImageObjData
		{
			public ObjBase ObjBase;
			public Rect RegularPosition;
			public DibStyle DibStyle;
		}

		// BITMAPINFOHEADER
		[StructLayout(LayoutKind.Sequential, Pack = Pack)]
		public struct BitmapInfoheader
		{
			/// <summary>
			/// The struct is 40 bytes with no padding, because the two ushort fields pair up into
			/// one 4-byte slot. In the standard header, biSize holds this 40.
			/// </summary>
			public uint biSize;
			public int biWidth;
			public int biHeight;
			public ushort biPlanes;
			public ushort biBitCount;
			public uint biCompression;
			public uint biSizeImage;
			public int biXPelsPerMeter;
			public int biYPelsPerMeter;
			public uint biClrUsed;
			public uint biClrImportant;
		}

		[StructLayout(LayoutKind.Sequential, Pack = Pack)]
		public struct ObjWmf
		{
			public Rect RectWMF;
			public ushort UnitWMF;
			/// <summary>
			/// With 4-byte packing this uint sits at offset 20, not 18: two padding bytes follow
			/// UnitWMF, and the struct is 24 bytes.
			/// </summary>
			public uint BytesWMF;
		}

		// 後ろに BytesWMF バイトのメタファイルが続きます。
		[StructLayout(LayoutKind.Sequential, Pack = Pack)]
		public struct WmfObjData
		{
			public ObjBase ObjBase;
			public ObjWmf ObjWmf;
		}

		// 後ろにブロック数とブロックの並びが続きます。
		[StructLayout(LayoutKind.Sequential, Pack = Pack)]
		public struct GroupObjData
		{
			/// <summary>
			/// Holds only the common header. The members follow as a count and blocks in the
			/// top-level form, so groups can nest as deep as the data goes.
			/// </summary>
			public ObjBase ObjBase;
		}

		// プレースブルメタファイルのヘッダ。Key と Checksum は他の値から決まります。
		public struct MetaFileHeader
		{
			/// <summary>
			/// Key and Checksum are properties and take no space here, so the 22-byte placeable
			/// header must be written field by field in the order Key, hMF, BBox, Inch, Reserved,
			/// Checksum.
			/// </summary>
			public ushort hMF;
			public Small_Rect BBox;
			public ushort Inch;
			public uint Reserved;

			public uint Key
			{
				get { return 0x9AC6CDD7; }
			}

			// 前にある10個の16ビット値の排他的論理和
			public ushort Checksum
			{
				get
				{
					// Combines ten 16-bit words: Key's low and high halves, hMF, the four BBox
					// edges, Inch, and Reserved's two halves. Each short edge is cast to ushort
					// first, so a left of -1 adds 0xFFFF, and the final cast keeps the low 16
					// bits.
					return (ushort)( ( Key & 0xFFFF ) ^ ( Key >> 16 ) ^ hMF ^ (ushort)BBox.left ^ (ushort)BBox.top
						^ (ushort)BBox.right ^ (ushort)BBox.bottom ^ Inch ^ ( Reserved & 0xFFFF ) ^ ( Reserved >> 16 ) );
				}
			}
		}
	}
}

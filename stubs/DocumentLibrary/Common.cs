// Stand-in for the document library's common values and drawing module (outside code that can't
// be had): only the members the converter uses.
using System;
using System.IO;
using System.Xml.Serialization;

namespace GrapeSystems.Core.Common
{
	public struct PointD
	{
		public static readonly PointD Empty = new PointD();
		public double X;
		public double Y;

		public PointD( double x, double y )
		{
			X = x;
			Y = y;
		}

		public void Offset( PointD offset )
		{
			X += offset.X;
			Y += offset.Y;
		}
	}

	public struct RectD
	{
		public static readonly RectD Empty = new RectD();
		public double X;
		public double Y;
		public double Width;
		public double Height;

		// 2つの角から作ります。
		public RectD( PointD corner1, PointD corner2 )
		{
			X = Math.Min( corner1.X, corner2.X );
			Y = Math.Min( corner1.Y, corner2.Y );
			Width = Math.Abs( corner2.X - corner1.X );
			Height = Math.Abs( corner2.Y - corner1.Y );
		}

		public PointD Location { get { return new PointD( X, Y ); } }
		public PointD TopLeft { get { return Location; } }
		public PointD BottomRight { get { return new PointD( X + Width, Y + Height ); } }
		public PointD Center { get { return new PointD( X + Width / 2, Y + Height / 2 ); } }

		public void Offset( PointD offset )
		{
			X += offset.X;
			Y += offset.Y;
		}
	}

	public static class Angles
	{
		// from から to への方向（度、0以上360未満）。y軸が下向きのページで、x軸の正から左回り。
		public static double CalculateLineDegree( PointD from, PointD to )
		{
			double degree = Math.Atan2( from.Y - to.Y, to.X - from.X ) * 180.0 / Math.PI;
			return degree < 0 ? degree + 360.0 : degree;
		}
	}

	public struct Color
	{
		public byte A;
		public byte R;
		public byte G;
		public byte B;

		public static Color FromArgb( int red, int green, int blue )
		{
			Color color = new Color();
			color.A = 255;
			color.R = (byte)red;
			color.G = (byte)green;
			color.B = (byte)blue;
			return color;
		}
	}

	public static class Colors
	{
		public static readonly Color Transparent = new Color();
	}

	public enum FlipType { None, Vertical, Horizontal, Both }
	public enum DashStyle { Solid, AnotherDot, DashDot, DashDotDot, Dash }
	public enum LineCap { Flat, Round }
	public enum LineJoin { MiterClipped }
	[Flags]
	public enum FontStyle { Regular = 0, Bold = 1, Italic = 2, Underline = 4 }
	public enum HatchBrushStyle { Cross, DiagonalCross, Vertical, Horizontal, ForwardDiagonal, BackwardDiagonal }
	public enum GradientBrushStyle { Linear, Radial, Conical, Block }
	public enum TextDirection { Horizontal, Vertical }
	public enum TextAlignment { Leading, Center, Trailing, Fit }
	public enum LineAlignment { Near }
	public enum TextShadowType { None, Text }

	[XmlInclude(typeof(SolidBrush)), XmlInclude(typeof(HatchBrush)), XmlInclude(typeof(GradientBrush))]
	public abstract class Brush
	{
	}

	public class SolidBrush : Brush
	{
		public Color Color;

		private SolidBrush()
		{
		}

		public SolidBrush( Color color )
		{
			Color = color;
		}
	}

	public class HatchBrush : Brush
	{
		public HatchBrushStyle Style;
		public Color ForeColor;
		public Color BackColor;

		private HatchBrush()
		{
		}

		public HatchBrush( HatchBrushStyle style, Color foreColor, Color backColor )
		{
			Style = style;
			ForeColor = foreColor;
			BackColor = backColor;
		}
	}

	public class GradientColor
	{
		public Color Color;
		public double Position;

		private GradientColor()
		{
		}

		public GradientColor( Color color, double position )
		{
			Color = color;
			Position = position;
		}
	}

	public class GradientBrush : Brush
	{
		public GradientBrushStyle Style;
		public GradientColor[] Colors;
		public double OffsetX;
		public double OffsetY;
		public double Angle;
	}

	public class Pen
	{
		public Brush Brush;
		public double Width;
		public DashStyle DashStyle;
		public LineCap StartCap;
		public LineCap EndCap;
		public LineCap DashCap;
		public LineJoin LineJoin;
	}

	public class TextFrame
	{
		public TextDirection Direction;
		public TextAlignment TextAlignment;
		public LineAlignment LineAlignment;
		public double CharacterSpacing;
		public double LineSpacing;
	}

	public class TextShadow
	{
		public TextShadowType Type;
		public double OffsetX;
		public double OffsetY;
		public Brush Fill;
	}

	public class ImageSource
	{
		public byte[] Data;

		private ImageSource()
		{
		}

		// ファイル全体をメモリに読み込みます（呼び出し側はこの後ファイルを削除します）。
		public ImageSource( string path )
		{
			Data = File.ReadAllBytes( path );
		}
	}
}

namespace GrapeSystems.Core.Drawing.Fx20
{
	public static class Drawing
	{
		// 描画モジュールは再現しません。登録するものはありません。
		public static void Register()
		{
		}
	}
}

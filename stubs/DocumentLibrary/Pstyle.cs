// Stand-in for the document library's text and image parts (outside code that can't be had): only
// the members the converter uses. Layout and rendering are not rebuilt; the parts keep the values
// they are given.
using System;
using GrapeSystems.Core.Common;
using GrapeSystems.Core.Parts;
using GrapeSystems.Core.Parts.Text;
using GrapeSystems.Pstyle.Common;

namespace GrapeSystems.Pstyle.Common
{
	public enum EffectType { None, TypeAlign }
	public enum AlignStyle { Upper1, Upper2, Left1, Left2, Lower1, Lower2, Right1 }
	public enum TypeAlignCharacterDirection { Standard, Rotation }
	public enum MonotoneType { None, Monotone, InverseMonotone, OneColorMonotone }

	public class TextEffect
	{
		public EffectType Type;
		public AlignStyle AlignStyle;
		public TypeAlignCharacterDirection CharDir;
	}

	public class ImageEffect
	{
		public bool Transparent;
		public Color TransparentColor;
		public MonotoneType MonotoneType;
		public Color MonotoneColor;
	}
}

namespace GrapeSystems.Pstyle.Parts.Images
{
	public class ImageBase : PartsBase
	{
		public ImageEffect Effect = new ImageEffect();
		public ImageSource Source;

		// 描画用のデータは作りません。
		public void UpdateData()
		{
		}
	}
}

namespace GrapeSystems.Pstyle.Parts.Text
{
	public class TextBase : PartsBase
	{
		public TextFont Font = new TextFont();
		public TextFrame Frame = new TextFrame();
		public TextShadow Shadow = new TextShadow();
		public TextText TextText = new TextText();

		// 行と文字の数、フォントの大きさと拡大率、フレームの送りと方向から、先に設定したバウンドの位置に
		// バウンドを計算します。keepWidth、keepHeight では先のバウンドの幅、高さを残します。
		public RectD GetInitBounds( TextFont font, bool keepWidth, bool keepHeight )
		{
			string[] lines = ( TextText.Text ?? "" ).Split( new string[]{ "\r\n" }, StringSplitOptions.None );
			int characters = 0;
			foreach( string line in lines )
			{
				characters = Math.Max( characters, line.Length );
			}
			double charWidth = font.Size * font.StretchX / 100.0;
			double charHeight = font.Size * font.StretchY / 100.0;
			double along = Math.Max( characters - 1, 0 ) * Frame.CharacterSpacing;
			double across = ( lines.Length - 1 ) * Frame.LineSpacing;
			RectD bounds = Bounds;
			if( Frame.Direction == TextDirection.Horizontal )
			{
				if( !keepWidth ){ bounds.Width = along + charWidth; }
				if( !keepHeight ){ bounds.Height = across + charHeight; }
			}
			else
			{
				if( !keepWidth ){ bounds.Width = across + charWidth; }
				if( !keepHeight ){ bounds.Height = along + charHeight; }
			}
			return bounds;
		}
	}

	public class TypeAlign : PartsBase
	{
		public TextFont Font = new TextFont();
		public TextEffect Effect = new TextEffect();
		public bool Empty = true;
		public string Text;
		public PointD BasePoint;
		public PointD[] AlignData;

		// 文字の配置は計算しません。
		public void UpdateCharacterInfo()
		{
		}

		// 配置の計算がないので、バウンドは設定されたままです。
		public void UpdatePartsBounds( TypeAlignCharacterDirection charDir )
		{
		}
	}
}

// Stand-in for the document library's parts (outside code that can't be had): only the members
// the converter uses. The renderer is not rebuilt; the parts keep the values they are given.
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using GrapeSystems.Core.Common;

namespace GrapeSystems.Core.Parts
{
	[XmlInclude(typeof(GrapeSystems.Core.Parts.Figures.Line)), XmlInclude(typeof(GrapeSystems.Core.Parts.Figures.Rectangle))]
	[XmlInclude(typeof(GrapeSystems.Core.Parts.Figures.Polygon)), XmlInclude(typeof(GrapeSystems.Core.Parts.Figures.Ellipse))]
	[XmlInclude(typeof(GrapeSystems.Core.Parts.Figures.Arc)), XmlInclude(typeof(GrapeSystems.Core.Parts.Figures.PolyLine))]
	[XmlInclude(typeof(GrapeSystems.Core.Parts.Group.GroupBase)), XmlInclude(typeof(GrapeSystems.Pstyle.Parts.Text.TextBase))]
	[XmlInclude(typeof(GrapeSystems.Pstyle.Parts.Text.TypeAlign)), XmlInclude(typeof(GrapeSystems.Pstyle.Parts.Images.ImageBase))]
	public abstract class PartsBase : IDisposable
	{
		public RectD Bounds;
		public double RotationAngle;
		public FlipType FlipType;
		public bool Editable = true;

		// 解放する資源はありません。
		public void Dispose()
		{
		}
	}

	public class PartsCollection : List<PartsBase>
	{
	}
}

namespace GrapeSystems.Core.Parts.Figures
{
	public abstract class Figure : PartsBase
	{
		public Pen Stroke = new Pen();
		public Brush Fill;
	}

	public class Line : Figure
	{
		public List<PointD> Points = new List<PointD>();
	}

	public class Rectangle : Figure
	{
		public double RadiusX;
		public double RadiusY;
	}

	public enum PolygonShape { Star, Regular }

	public class Polygon : Figure
	{
		public PolygonShape Shape;
		public int Corner;
		public double Ratio;
	}

	public class Ellipse : Figure
	{
	}

	public enum ArcShape { Pie, Chord, Arc }

	public class Arc : Figure
	{
		public ArcShape Shape;
		public bool Closed;
		public double StartAngle;
		public double EndAngle;
		public bool IsClockwise;
	}

	public class PolyLine : Figure
	{
		public List<PointD> Points = new List<PointD>();
		public bool Closed;
	}
}

namespace GrapeSystems.Core.Parts.Group
{
	public class GroupBase : PartsBase
	{
		public PartsCollection PartsList = new PartsCollection();

		// バウンドを部品のバウンドの和にします。
		public void CalculateBounds()
		{
			if( PartsList.Count == 0 ){ return; }
			double left = double.MaxValue, top = double.MaxValue, right = double.MinValue, bottom = double.MinValue;
			foreach( PartsBase parts in PartsList )
			{
				left = Math.Min( left, parts.Bounds.X );
				top = Math.Min( top, parts.Bounds.Y );
				right = Math.Max( right, parts.Bounds.X + parts.Bounds.Width );
				bottom = Math.Max( bottom, parts.Bounds.Y + parts.Bounds.Height );
			}
			Bounds = new RectD( new PointD( left, top ), new PointD( right, bottom ) );
		}
	}
}

namespace GrapeSystems.Core.Parts.Text
{
	public class TextFont
	{
		public string Name;
		public double Size;
		public FontStyle Style;
		public double StretchX = 100;
		public double StretchY = 100;
		public Pen Stroke = new Pen();
		public Brush Fill;

		public void SetFontName( string name )
		{
			Name = name;
		}
	}

	public class TextText
	{
		public string Text;
	}
}

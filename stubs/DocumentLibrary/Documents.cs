// Stand-in for the document library's papers, documents and file saving (outside code that can't
// be had): only the members the converter uses. A document is saved as XML of these classes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using GrapeSystems.Core.Papers;
using GrapeSystems.Core.Parts;

namespace GrapeSystems.Core.Papers
{
	public class Paper
	{
		public string GroupName;
		public string CompanyName;
		public string ProductName;
		public double Width = 210;
		public double Height = 297;

		// 毎回新しい用紙を返します。
		public static Paper DefaultPaper
		{
			get { return new Paper(); }
		}
	}
}

namespace GrapeSystems.Documents
{
	public class FormData
	{
		public Paper Paper = Paper.DefaultPaper;
		public bool Landscape;
	}

	public class Page
	{
		public string Name;
		public FormData FormData = new FormData();
		public PartsCollection PartsList = new PartsCollection();

		private Page()
		{
		}

		public Page( bool empty )
		{
		}
	}

	public class Document
	{
		public string PathName;
		public string Name;
		public List<Page> Pages = new List<Page>();
	}

	public class SupportedFile
	{
		public string Extension;
		public int Format;

		public SupportedFile( string extension, int format )
		{
			Extension = extension;
			Format = format;
		}
	}

	public static class Files
	{
		private static readonly XmlSerializer _serializer = new XmlSerializer( typeof(Document) );

		public static SupportedFile[] DocumentFiles;

		// 拡張子が DocumentFiles にない場合や書き込めない場合は何も書かずに false を返します。
		public static bool SaveDocumentFile( string pathName, Document document )
		{
			string extension = Path.GetExtension( pathName );
			if( DocumentFiles == null || !Array.Exists( DocumentFiles,
				file => string.Equals( file.Extension, extension, StringComparison.OrdinalIgnoreCase ) ) )
			{
				return false;
			}
			try
			{
				MemoryStream stream = new MemoryStream();
				_serializer.Serialize( stream, document );
				File.WriteAllBytes( pathName, stream.ToArray() );
				return true;
			}
			catch( Exception )
			{
				return false;
			}
		}
	}
}

/*
 * Holds one article's data and builds it either empty or from a data row whose columns arrive in a
 * fixed positional order.
 */
using System.Data;


namespace Prinovan.NET
{
	public class Article
	{
		public string title;
		public string body;	
		public string cat;
		public string origin;
		public string date;
		public long id;
		public int read;
		public int feedback;
		public bool hasImage;
		public string flags;
		public int issid;

		public int type;
		public string kffile;
		public string mainfile;
		public int dur;
		public int size;
		public int imp;
		public string img;

		/// <summary>
		/// Feedback starts at -1 here, while the row constructor leaves it at 0.
		/// </summary>
		public Article() 
		{ title = ""; body = ""; cat=""; origin=""; id=0; read=0; feedback=-1;}

		public Article(DataRow dr)
		{
			// Columns 0 to 13 are read by position, so a reordered query shifts every field. Each
			// cast fails if a column's stored type differs; id is read as int, then widened to
			// long.
			id = (int)dr[0];
			flags = (string)dr[1];
			issid = (int)dr[2];
			title = (string)dr[3];
			origin = (string)dr[4];
			date = (string)dr[5];
			type = (int)dr[6];
			kffile = (string)dr[7];
			mainfile = (string)dr[8];
			dur = (int)dr[9];
			size = (int)dr[10];
			imp = (int)dr[11];
			cat = (string)dr[12];
			read = (int)dr[13];
		}
	}
}

namespace Prinovan.NET
{
	/// <summary>
	/// Attachment to an article.
	/// </summary>
    public class Attachment
    {
		public string title;
		public string fn;
		public long id;
		public long artid;
		public int pos;
		public int type;
		public int dur;
		public int size;

		/// <summary>
		/// Every field keeps its default: null strings and zero numbers.
		/// </summary>
		public Attachment() {}
    }
}

/*
 * Checks that Article takes its fourteen fields from a DataRow by column position, converting the
 * boxed cell values, and that a DBNull in a numeric column makes the constructor throw.
 */
using System;
using System.Data;
using Prinovan.NET;
using Xunit;

namespace Tests
{
	public class ArticleTests
	{
		[Fact]
		public void ArticleReadsTheFourteenColumnsByPosition()
		{
			DataTable t = new DataTable();
			foreach (string c in "id flags issid title origin date type kffile mainfile dur size imp cat read".Split(' '))
				t.Columns.Add(c, typeof(object));
			DataRow dr = t.Rows.Add(7, "N", 12, "Заголовок", "Источник", "2026-12-01", 2, "kf.jpg", "main.html", 180, 4096, 3, "Новости", 1);

			Article a = new Article(dr);
			// The cell holds an int 7, so comparing with 7L shows that id is a long converted from
			// it.
			Assert.Equal(7L, a.id);
			Assert.Equal("N", a.flags);
			Assert.Equal(12, a.issid);
			Assert.Equal("Заголовок", a.title);
			Assert.Equal("Источник", a.origin);
			Assert.Equal("2026-12-01", a.date);
			Assert.Equal(2, a.type);
			Assert.Equal("kf.jpg", a.kffile);
			Assert.Equal("main.html", a.mainfile);
			Assert.Equal(180, a.dur);
			Assert.Equal(4096, a.size);
			Assert.Equal(3, a.imp);
			Assert.Equal("Новости", a.cat);
			Assert.Equal(1, a.read);

			// Column 9 is dur; DBNull cannot be cast to a number there.
			dr[9] = DBNull.Value;
			Assert.Throws<InvalidCastException>(() => new Article(dr));
		}
	}
}

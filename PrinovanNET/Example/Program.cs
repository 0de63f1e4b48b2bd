/*
 * Fills a fourteen-column DataTable with two article rows, turns each row into an Article and
 * prints all its fields, so the example needs no database, only a plain DataRow.
 */
using System;
using System.Data;
using Prinovan.NET;

namespace Prinovan.NET.Example
{
	/// <summary>
	/// Builds two Articles from rows in the column order that Article(DataRow) reads and prints
	/// them, then prints a new Attachment.
	/// </summary>
	class Program
	{
		static void Main()
		{
			// Article reads cells by position, as ArticleTests checks, so the order of these Add
			// calls decides which field each value lands in; the names are not used.
			DataTable t = new DataTable("articles");
			t.Columns.Add("id", typeof(int));
			t.Columns.Add("flags", typeof(string));
			t.Columns.Add("issid", typeof(int));
			t.Columns.Add("title", typeof(string));
			t.Columns.Add("origin", typeof(string));
			t.Columns.Add("date", typeof(string));
			t.Columns.Add("type", typeof(int));
			t.Columns.Add("kffile", typeof(string));
			t.Columns.Add("mainfile", typeof(string));
			t.Columns.Add("dur", typeof(int));
			t.Columns.Add("size", typeof(int));
			t.Columns.Add("imp", typeof(int));
			t.Columns.Add("cat", typeof(string));
			t.Columns.Add("read", typeof(int));
			// Every cell is filled, because a DBNull in the dur column makes the Article
			// constructor throw InvalidCastException, as ArticleTests shows.
			t.Rows.Add(1, "N", 101, "Новый выпуск", "Редакция", "2026-12-01", 0, "kf1.jpg", "main1.html", 0, 2048, 1, "Новости", 0);
			t.Rows.Add(2, "AV", 101, "Интервью", "Радио", "2026-12-02", 2, "kf2.jpg", "main2.mp3", 180, 734003, 2, "Аудио", 1);

			foreach (DataRow dr in t.Rows)
			{
				Article a = new Article(dr);
				Console.WriteLine("Article: id={0} flags={1} issid={2} title={3} origin={4} date={5} type={6} kffile={7} mainfile={8} dur={9} size={10} imp={11} cat={12} read={13}",
					a.id, a.flags, a.issid, a.title, a.origin, a.date, a.type, a.kffile, a.mainfile, a.dur, a.size, a.imp, a.cat, a.read);
			}

			Attachment at = new Attachment();
			// string.Format prints a null argument as an empty string, so the checks make an unset
			// title or fn visible as the word null.
			Console.WriteLine("Attachment: title={0} fn={1} id={2} artid={3} pos={4} type={5} dur={6} size={7}",
				at.title == null ? "null" : at.title, at.fn == null ? "null" : at.fn, at.id, at.artid, at.pos, at.type, at.dur, at.size);
		}
	}
}

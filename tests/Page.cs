using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Tests
{
	/// <summary>
	/// Finds the controls that a form's HTML view shows.
	/// </summary>
	static class Page
	{
		public static T Find<T>(Form form, string text) where T : Control
		{
			foreach (Control c in All(form))
				if (c is T && c.Text == text)
					return (T)c;
			throw new InvalidOperationException("\"" + text + "\" is not shown on " + form.Text);
		}

		public static List<Control> All(Control parent)
		{
			List<Control> all = new List<Control>();
			foreach (Control c in parent.Controls)
			{
				all.Add(c);
				all.AddRange(All(c));
			}
			return all;
		}
	}
}

// Stand-in for OpenNETCF.Windows.Forms.WebBrowser, the device's HTML view. It renders no HTML: it
// shows a page's text and its form inputs as plain controls, one under the other, and raises
// Navigating for the page's buttons with the URL that a browser would ask for.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace OpenNETCF.Windows.Forms
{
	public delegate void WebBrowserNavigatingEventHandler(object sender, WebBrowserNavigatingEventArgs e);

	public delegate void WebBrowserDocumentCompletedEventHandler(object sender, WebBrowserDocumentCompletedEventArgs e);

	public class WebBrowserNavigatingEventArgs : EventArgs
	{
		public string Url;

		public WebBrowserNavigatingEventArgs(string url)
		{
			Url = url;
		}
	}

	public class WebBrowserDocumentCompletedEventArgs : EventArgs
	{
	}

	public class WebBrowser : Panel
	{
		public Uri Url;
		public bool EnableScripting;
		public bool EnableShrink;
		public event WebBrowserNavigatingEventHandler Navigating;
		public event WebBrowserDocumentCompletedEventHandler DocumentCompleted;

		// Tags after which the text goes on at a new line.
		static readonly string[] Breaks = { "br", "p", "li", "tr", "div", "center", "blockquote", "ol", "ul", "table", "form", "h1", "h2", "h3" };

		string documentText = "";
		string action;
		// The check boxes and radio buttons of the page, in page order.
		List<ButtonBase> fields = new List<ButtonBase>();
		StringBuilder text = new StringBuilder();
		// A check box or radio button that waits for the text that follows it.
		ButtonBase pending;
		int y;

		public WebBrowser()
		{
			AutoScroll = true;
			BackColor = Color.White;
		}

		public string DocumentText
		{
			get { return documentText; }
			set
			{
				documentText = value;
				Clear();
				foreach (Match m in Regex.Matches(value, @"<(/?)(\w+)([^>]*)>|[^<]+"))
				{
					if (!m.Groups[2].Success)
					{
						text.Append(WebUtility.HtmlDecode(Regex.Replace(m.Value, @"\s+", " ")));
						continue;
					}
					string tag = m.Groups[2].Value.ToLower();
					string attrs = m.Groups[3].Value;
					if (tag == "form" && m.Groups[1].Value == "")
						action = Attribute(attrs, "action");
					if (tag == "input")
						AddInput(Attribute(attrs, "type"), Attribute(attrs, "name"), Attribute(attrs, "value"));
					else if (Array.IndexOf(Breaks, tag) >= 0)
						Flush();
				}
				Flush();
				if (DocumentCompleted != null)
					DocumentCompleted(this, new WebBrowserDocumentCompletedEventArgs());
			}
		}

		public void Clear()
		{
			Controls.Clear();
			AutoScrollPosition = Point.Empty;
			fields.Clear();
			text.Length = 0;
			pending = null;
			action = "";
			y = 0;
		}

		static string Attribute(string attrs, string name)
		{
			Match m = Regex.Match(attrs, @"(?:^|\s)" + name + @"\s*=\s*(?:""([^""]*)""|'([^']*)'|([^\s>]+))", RegexOptions.IgnoreCase);
			if (!m.Success)
				return null;
			return WebUtility.HtmlDecode(m.Groups[1].Value + m.Groups[2].Value + m.Groups[3].Value);
		}

		void AddInput(string type, string name, string value)
		{
			Flush();
			type = (type == null) ? "text" : type.ToLower();
			if (type == "checkbox" || type == "radio")
			{
				pending = (type == "checkbox") ? (ButtonBase)new CheckBox() : new RadioButton();
				pending.Tag = name + "=" + value;
				fields.Add(pending);
			}
			else if (type == "submit" || type == "button")
			{
				Button b = new Button();
				b.Text = value;
				b.Click += delegate { Navigate(type == "submit" ? Submission() : name); };
				Place(b);
			}
		}

		// The form's action, "?" and the name=value pairs of the ticked boxes and the chosen radio.
		string Submission()
		{
			List<string> pairs = new List<string>();
			foreach (ButtonBase f in fields)
			{
				if ((f is CheckBox) ? ((CheckBox)f).Checked : ((RadioButton)f).Checked)
					pairs.Add((string)f.Tag);
			}
			return action + "?" + string.Join("&", pairs.ToArray());
		}

		void Navigate(string url)
		{
			if (Navigating != null)
				Navigating(this, new WebBrowserNavigatingEventArgs(url));
		}

		// Ends the current line: its text goes to the waiting check box or radio button, or into a
		// label of its own.
		void Flush()
		{
			string s = text.ToString().Trim();
			text.Length = 0;
			if (pending != null)
			{
				pending.Text = s;
				Place(pending);
				pending = null;
			}
			else if (s != "")
			{
				Label l = new Label();
				l.Text = s;
				Place(l);
			}
		}

		void Place(Control c)
		{
			int width = ClientSize.Width - SystemInformation.VerticalScrollBarWidth;
			int margin = (c is Label) ? 0 : 24;
			if (c is Label)
				((Label)c).UseMnemonic = false;
			else
				((ButtonBase)c).UseMnemonic = false;
			Size size = TextRenderer.MeasureText(c.Text, Font, new Size(width - margin, 10000), TextFormatFlags.WordBreak);
			c.SetBounds(0, y, (c is Button) ? size.Width + margin : width, size.Height + margin / 3);
			Controls.Add(c);
			y += c.Height;
		}
	}
}

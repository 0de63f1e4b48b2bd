using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;

namespace Tests
{
	/// <summary>
	/// Answers the program's message boxes from a timer while they are shown, as a user would: a
	/// Yes/No box gets the next of the given answers, any other box OK. Keeps the texts shown.
	/// </summary>
	class MessageBoxes : IDisposable
	{
		public readonly List<string> Texts = new List<string>();
		readonly Queue<DialogResult> answers;
		readonly Timer timer = new Timer();

		public MessageBoxes(params DialogResult[] answers)
		{
			this.answers = new Queue<DialogResult>(answers);
			timer.Interval = 50;
			timer.Tick += Answer;
			timer.Start();
		}

		void Answer(object sender, EventArgs e)
		{
			foreach (Form f in new ArrayList(Application.OpenForms))
			{
				if (f.GetType().Name != "MessageBoxForm" || f.DialogResult != DialogResult.None)
					continue;
				Texts.Add((string)Field(f, "msgbox_text"));
				bool yesNo = (MessageBoxButtons)Field(f, "msgbox_buttons") == MessageBoxButtons.YesNo;
				f.DialogResult = yesNo ? answers.Dequeue() : DialogResult.OK;
			}
		}

		static object Field(Form f, string name)
		{
			return f.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(f);
		}

		public void Dispose()
		{
			timer.Dispose();
		}
	}
}

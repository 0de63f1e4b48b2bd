using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;

namespace Tests
{
	/// <summary>
	/// Answers the program's message boxes while they are shown, as a user would: a Yes/No box gets
	/// the next of the given answers, any other box OK. Keeps the texts shown.
	/// </summary>
	class MessageBoxes
	{
		public readonly List<string> Texts = new List<string>();
		readonly Queue<DialogResult> answers;

		public MessageBoxes(params DialogResult[] answers)
		{
			this.answers = new Queue<DialogResult>(answers);
		}

		// Called by a timer of the program's thread.
		public void Answer(object sender, EventArgs e)
		{
			foreach (Form f in new ArrayList(Application.OpenForms))
			{
				if (f.GetType().Name != "MessageBoxForm" || f.DialogResult != DialogResult.None)
					continue;
				Texts.Add((string)Field(f, "msgbox_text"));
				bool yesNo = (MessageBoxButtons)Field(f, "msgbox_buttons") == MessageBoxButtons.YesNo;
				// A question that the test did not expect is cancelled.
				f.DialogResult = !yesNo ? DialogResult.OK : (answers.Count > 0) ? answers.Dequeue() : DialogResult.Cancel;
			}
		}

		static object Field(Form f, string name)
		{
			return f.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(f);
		}
	}
}

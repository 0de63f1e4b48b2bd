using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using Timer = System.Windows.Forms.Timer;
using Profile.NET;
using Xunit;

// The forms share one Application: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	/// <summary>
	/// Starts the program's forms as LicenseForm.Main does and finds the controls that they show.
	/// </summary>
	static class Page
	{
		/// <summary>
		/// Puts the licence in place as the device's \windows\license.txt: Mono opens it by that
		/// name in the working folder. LicenseForm leaves it open, so this is done once.
		/// </summary>
		static Page()
		{
			Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
			File.Copy("license.txt", "\\windows\\license.txt", true);
		}

		/// <summary>
		/// Runs the program once on a thread of its own, as a program has (Application.Exit ends a
		/// thread's message boxes for good), with the message boxes answered; rethrows what it threw.
		/// The forms that the run leaves are let go.
		/// </summary>
		public static void Run(MessageBoxes boxes, Action run)
		{
			Exception error = null;
			Thread thread = new Thread(delegate()
			{
				using (Timer timer = new Timer())
				{
					timer.Interval = 50;
					timer.Tick += boxes.Answer;
					timer.Start();
					try
					{
						run();
					}
					catch (Exception e)
					{
						error = e;
					}
					foreach (Form f in new ArrayList(Application.OpenForms))
						f.Dispose();
				}
			});
			thread.SetApartmentState(ApartmentState.STA);
			thread.Start();
			thread.Join();
			if (error != null)
				ExceptionDispatchInfo.Capture(error).Throw();
		}

		public static LicenseForm Licence()
		{
			LicenseForm form = new LicenseForm();
			form.Show();
			return form;
		}

		/// <summary>
		/// Accepts the licence on a device with the given IMEI and returns the phone form.
		/// </summary>
		public static NumberForm Accept(string imei)
		{
			Environment.SetEnvironmentVariable("DEVICE_IMEI", imei);
			LicenseForm licence = Licence();
			Find<Button>(licence, "Принимаю").PerformClick();
			return licence.Number_Form;
		}

		/// <summary>
		/// Does what a user's click or key does to the control: raises its protected event method.
		/// </summary>
		public static void Raise(Control c, string method, EventArgs e)
		{
			typeof(Control).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(c, new object[] { e });
		}

		/// <summary>
		/// Accepts the licence and fills the phone form: Украина, +38 912 3456789, user@example.org.
		/// </summary>
		public static NumberForm Filled(string imei)
		{
			NumberForm form = Accept(imei);
			form.StateBox.SelectedIndex = 1;
			foreach (Control c in All(form))
			{
				TextBox box = c as TextBox;
				if (box != null && !box.ReadOnly)
					box.Text = (box.MaxLength == 3) ? "912" : (box.MaxLength == 7) ? "3456789" : "user@example.org";
			}
			return form;
		}

		/// <summary>
		/// The registration that a click on "Продолжить" builds from the filled form, in a run of
		/// its own: the replacement refuses, and that run ends.
		/// </summary>
		public static string RegUrl(string imei)
		{
			string url = null;
			Run(new MessageBoxes(), delegate
			{
				NumberForm refused = Filled(imei);
				Click(refused, "Продолжить");
				url = refused.RegUrl;
			});
			return url;
		}

		/// <summary>
		/// The phone form as dtnNext_Click leaves it when the server grants the mode.
		/// </summary>
		public static NumberForm Granted(string imei, int action, string regUrl)
		{
			NumberForm form = Filled(imei);
			form.RegUrl = regUrl;
			form.Action = action;
			return form;
		}

		/// <summary>
		/// The groups form as dtnNext_Click shows it for the modes 2 and 3.
		/// </summary>
		public static GroupsForm Groups(NumberForm number, int count)
		{
			GroupsForm form = new GroupsForm();
			form.IMEI = number.IMEI;
			form.GrCnt = count;
			form.PForm = number;
			form.Show();
			number.Hide();
			return form;
		}

		/// <summary>
		/// The questions form as dtnNext_Click shows it for the mode 1.
		/// </summary>
		public static QuestionsForm Questions(NumberForm number)
		{
			QuestionsForm form = new QuestionsForm();
			form.IMEI = number.IMEI;
			form.PForm = number;
			form.Show();
			number.Hide();
			return form;
		}

		public static void Click(Control form, string text)
		{
			Find<Button>(form, text).PerformClick();
		}

		/// <summary>
		/// Ticks or unticks a check box, or chooses a radio button, of an HTML view.
		/// </summary>
		public static void Tick(Control form, string text)
		{
			Raise(Find<ButtonBase>(form, text), "OnClick", EventArgs.Empty);
		}

		public static T Find<T>(Control form, string text) where T : Control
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

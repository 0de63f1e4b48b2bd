using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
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
		/// Starts the program afresh: the forms that an earlier test left are let go first.
		/// </summary>
		public static LicenseForm Licence()
		{
			foreach (Form f in new ArrayList(Application.OpenForms))
				f.Dispose();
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

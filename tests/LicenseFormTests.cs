using System;
using System.IO;
using System.Windows.Forms;
using Profile.NET;
using Xunit;

namespace Tests
{
	public class LicenseFormTests
	{
		public LicenseFormTests()
		{
			// The program reads the device's \windows\license.txt; Mono opens it by that name in the
			// working folder.
			Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
			File.Copy("license.txt", "\\windows\\license.txt", true);
		}

		[Fact]
		public void LicenceIsShownAndDeclineEndsOnlyAfterYes()
		{
			using (MessageBoxes boxes = new MessageBoxes(DialogResult.No, DialogResult.Yes))
			{
				LicenseForm form = new LicenseForm();
				form.Show();
				Assert.Equal("Договор", form.Text);
				Assert.StartsWith("Лицензионный договор", Page.All(form)[1].Text);
				Page.Find<Button>(form, "Принимаю");

				Page.Find<Button>(form, "Не принимаю").PerformClick();
				Assert.True(form.Visible);
				Page.Find<Button>(form, "Не принимаю").PerformClick();
				Assert.True(form.IsDisposed);
				Assert.Equal(new[] { "Регистрация не может быть продолжена. Вы уверены?", "Регистрация не может быть продолжена. Вы уверены?" }, boxes.Texts);
			}
		}
	}
}

using System;
using System.Windows.Forms;
using Profile.NET;
using Xunit;

namespace Tests
{
	public class LicenseFormTests
	{
		[Fact]
		public void LicenceIsShownAndDeclineEndsOnlyAfterYes()
		{
			MessageBoxes boxes = new MessageBoxes(DialogResult.No, DialogResult.Yes);
			Page.Run(boxes, delegate
			{
				LicenseForm form = Page.Licence();
				Assert.Equal("Договор", form.Text);
				Assert.StartsWith("Лицензионный договор", Page.All(form)[1].Text);
				Page.Find<Button>(form, "Принимаю");

				Page.Click(form, "Не принимаю");
				Assert.True(form.Visible);
				Page.Click(form, "Не принимаю");
				Assert.True(form.IsDisposed);
			});
			Assert.Equal(new[] { "Регистрация не может быть продолжена. Вы уверены?", "Регистрация не может быть продолжена. Вы уверены?" }, boxes.Texts);
		}

		[Fact]
		public void AcceptReadsTheImeiOrElseTheDeviceId()
		{
			Page.Run(new MessageBoxes(), delegate
			{
				Environment.SetEnvironmentVariable("DEVICE_ID", "0102030405060708090A0B0C0D0E0F10");
				NumberForm number = Page.Accept("356938035643809");
				Assert.Equal("356938035643809", number.IMEI);
				Assert.Equal("Номер телефона", number.Text);
				Assert.True(number.Visible);
				Assert.False(number.MForm.Visible);

				// No phone line: the id that KernelIoControl gives, its first 10 bytes as the dashed prefix.
				number = Page.Accept(null);
				Assert.Equal("04030201-0605-0807-0A09-0B0C0D0E0F10", number.IMEI);
				Assert.True(number.Visible);

				// A serial number too long for the buffer: the line gives none, so the device id is read.
				number = Page.Accept(new string('3', 300));
				Assert.Equal("04030201-0605-0807-0A09-0B0C0D0E0F10", number.IMEI);

				Environment.SetEnvironmentVariable("DEVICE_ID", null);
				number = Page.Accept(null);
				Assert.Null(number.IMEI);
			});
		}
	}
}

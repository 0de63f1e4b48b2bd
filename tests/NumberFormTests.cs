using System;
using System.Windows.Forms;
using Profile.NET;
using Xunit;

namespace Tests
{
	public class NumberFormTests
	{
		[Fact]
		public void CountrySetsThePrefixAndTheNumberIsChecked()
		{
			using (MessageBoxes boxes = new MessageBoxes())
			{
				NumberForm form = Page.Accept("356938035643809");
				TextBox prefix = Page.Find<TextBox>(form, "+7");
				form.StateBox.SelectedIndex = 1;
				Assert.Equal("+38", prefix.Text);
				form.StateBox.SelectedIndex = 2;
				Assert.Equal("+44", prefix.Text);
				form.StateBox.SelectedIndex = 0;
				Assert.Equal("+7", prefix.Text);

				TextBox area = null, number = null;
				foreach (Control c in Page.All(form))
				{
					if (c is TextBox && ((TextBox)c).MaxLength == 3) area = (TextBox)c;
					if (c is TextBox && ((TextBox)c).MaxLength == 7) number = (TextBox)c;
				}
				CheckBox phone = Page.Find<CheckBox>(form, "Указать номер сотового телефона");
				Page.Raise(phone, "OnClick", EventArgs.Empty);
				Assert.False(number.Enabled);
				Page.Raise(phone, "OnClick", EventArgs.Empty);
				Assert.True(number.Enabled);

				Assert.True(KeyPress(number, 'a'));
				Assert.False(KeyPress(number, '5'));
				Assert.False(KeyPress(number, (char)8));

				area.Text = "91";
				number.Text = "1234567";
				Page.Find<Button>(form, "Продолжить").PerformClick();
				Assert.Equal(new[] { "Неправильный номер. Проверьте правильность ввода номера." }, boxes.Texts);
				Assert.True(form.Visible);
			}
		}

		// Whether the field turns the typed key away.
		static bool KeyPress(TextBox box, char key)
		{
			KeyPressEventArgs e = new KeyPressEventArgs(key);
			Page.Raise(box, "OnKeyPress", e);
			return e.Handled;
		}
	}
}

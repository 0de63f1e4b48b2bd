/*
 * Drives the phone form that follows the licence: the country list sets the dialling prefix, the
 * number field refuses letters, and an incomplete number is refused. It also checks that each
 * server refusal ends the form, that leaving asks first, and that mode 3 goes through groups and
 * questions before registering.
 */
using System;
using System.Windows.Forms;
using Profile.NET;
using Xunit;

namespace Tests
{
	public class NumberFormTests
	{
		const string Imei = "356938035643809";
		const string Leave = "Вы уверены, что хотите выйти? Регистрация не завершена.";
		const string CannotGoOn = "Невозможно продолжить регистрацию. Нажмите \"ok\" для выхода.";

		[Fact]
		public void CountrySetsThePrefixAndTheNumberIsChecked()
		{
			MessageBoxes boxes = new MessageBoxes();
			Page.Run(boxes, delegate
			{
				NumberForm form = Page.Accept(Imei);
				// StateBox index 1 gives +38, 2 gives +44 and 0 gives +7 again; the prefix box is
				// found by its text +7 before the index changes.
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
				// Each Tick toggles the box: the first disables the number field, the second
				// enables it again.
				Page.Tick(form, "Указать номер сотового телефона");
				Assert.False(number.Enabled);
				Page.Tick(form, "Указать номер сотового телефона");
				Assert.True(number.Enabled);

				// Handled true means the key was turned away: a letter is, while a digit and
				// backspace (char 8) get through.
				Assert.True(KeyPress(number, 'a'));
				Assert.False(KeyPress(number, '5'));
				Assert.False(KeyPress(number, (char)8));

				// Area 91 fills only two of its three places, so Продолжить shows the single
				// wrong-number box and the form stays open.
				area.Text = "91";
				number.Text = "1234567";
				Page.Click(form, "Продолжить");
				Assert.True(form.Visible);
			});
			Assert.Equal(new[] { "Неправильный номер. Проверьте правильность ввода номера." }, boxes.Texts);
		}

		// Whether the field turns the typed key away.
		static bool KeyPress(TextBox box, char key)
		{
			KeyPressEventArgs e = new KeyPressEventArgs(key);
			Page.Raise(box, "OnKeyPress", e);
			return e.Handled;
		}

		[Fact]
		public void ContinueShowsTheServersRefusalAndEnds()
		{
			// With DEVICE_ID cleared, the device without an IMEI keeps a null IMEI, which the
			// server answers with refusal 3.
			Environment.SetEnvironmentVariable("DEVICE_ID", null);
			// Not listed, expired, registered, and a device with no identity.
			string[] devices = { Imei, "353918050123456", "490154203237518", null };
			string[] refusals = { "Ваш коммуникатор не имеет права на бесплатный 30-дневный сервис", "Ваша оплаченная подписка истекла", "Вы уже зарегистрированы.", "Произошла внутренняя ошибка сервера." };
			using (Servers servers = new Servers(null))
			{
				for (int i = 0; i < devices.Length; i++)
				{
					MessageBoxes boxes = new MessageBoxes();
					Page.Run(boxes, delegate
					{
						NumberForm form = Page.Filled(devices[i]);
						Page.Click(form, "Продолжить");
						Assert.True(form.IsDisposed);
					});
					Assert.Single(boxes.Texts);
					Assert.StartsWith(refusals[i], boxes.Texts[0]);
				}
			}
		}

		[Fact]
		public void LeavingAsksOnce()
		{
			// Four answers for two runs: in each, No keeps the form open and the following Yes
			// lets it close.
			MessageBoxes boxes = new MessageBoxes(DialogResult.No, DialogResult.Yes, DialogResult.No, DialogResult.Yes);
			Page.Run(boxes, delegate
			{
				NumberForm form = Page.Accept(Imei);
				Page.Click(form, "Выход");
				Assert.True(form.Visible);
				Page.Click(form, "Выход");
				Assert.True(form.IsDisposed);
			});
			// The close box
			Page.Run(boxes, delegate
			{
				NumberForm form = Page.Accept(Imei);
				// Close asks the same question as Выход.
				form.Close();
				Assert.True(form.Visible);
				form.Close();
				Assert.True(form.IsDisposed);
			});
			Assert.Equal(new[] { Leave, Leave, Leave, Leave }, boxes.Texts);
		}

		[Fact]
		public void ModeThreeGoesFromGroupsToQuestionsThenRegisters()
		{
			MessageBoxes boxes = new MessageBoxes();
			using (Servers servers = new Servers(null))
			{
				string regUrl = Page.RegUrl(Imei);
				Page.Run(boxes, delegate
				{
					// Mode 3 with a limit of one: Технологии is recorded as group 9, the questions
					// form opens, and its answers 2 and 6 are recorded before the registration
					// carries the filled country +38, phone and e-mail.
					NumberForm number = Page.Granted(Imei, 3, regUrl);
					GroupsForm groups = Page.Groups(number, 1);
					Page.Click(groups, "Продолжить");
					Page.Tick(groups, "Технологии");
					Page.Click(groups, "Отправить");

					QuestionsForm questions = number.Questions_Form;
					Assert.True(questions.Visible);
					Page.Tick(questions, "Иногда");
					Page.Click(questions, "Продолжить");
					Page.Tick(questions, "Нет");
					Page.Click(questions, "Продолжить");
					Assert.True(number.IsDisposed);
				});

				Assert.Equal(1, servers.Printed("recorded groups of " + Imei + ": 9"));
				Assert.Equal(1, servers.Printed("recorded answers of " + Imei + ": 2,6"));
				Assert.Equal(1, servers.Printed("action=registration&ver=w2.01&imei=" + Imei + "&country=+38&phone=9123456789&email=user@example.org"));
				// The server refuses this device, so the last two boxes are that refusal and the
				// cannot-continue notice.
				Assert.Equal(5, boxes.Texts.Count);
				Assert.Equal("Выбранные группы были отправлены на сервер.", boxes.Texts[0]);
				Assert.StartsWith("Для настройки системы", boxes.Texts[1]);
				Assert.Equal("Ваши ответы были отправлены на сервер.", boxes.Texts[2]);
				Assert.StartsWith("Ваш коммуникатор не имеет права", boxes.Texts[3]);
				Assert.Equal(CannotGoOn, boxes.Texts[4]);
			}
		}
	}
}

/*
 * Drives the survey form against the server that Servers runs. Each chosen answer picks the next
 * question, Назад returns to the previous one, and the answers of the final path go back in one
 * request. Also checks that a failed send keeps the last question open and that each form reports
 * a missing server or a reply that is not survey XML.
 */
using System;
using System.IO;
using System.Net;
using System.Windows.Forms;
using Profile.NET;
using Xunit;

namespace Tests
{
	public class QuestionsFormTests
	{
		const string Imei = "356938035643809";

		[Fact]
		public void QuestionsFollowTheChosenAnswersAndTheAnswersGoBack()
		{
			MessageBoxes boxes = new MessageBoxes();
			using (Servers servers = new Servers(null))
			{
				string regUrl = Page.RegUrl(Imei);
				Page.Run(boxes, delegate
				{
					NumberForm number = Page.Granted(Imei, 1, regUrl);
					QuestionsForm form = Page.Questions(number);
					// Продолжить with nothing chosen shows the choose-an-answer box and stays on
					// this question.
					Page.Find<Label>(form, "Как часто Вы читаете новости?");
					Page.Click(form, "Продолжить");
					Page.Tick(form, "Каждый день");
					// Каждый день leads to the question about kinds of news, Иногда to the screen
					// question, so going back and changing the answer changes the path.
					Page.Click(form, "Продолжить");
					Page.Find<Label>(form, "Какие новости Вам интереснее?");
					Page.Click(form, "Назад");
					Page.Tick(form, "Иногда");
					Page.Click(form, "Продолжить");
					Page.Find<Label>(form, "Удобно ли Вам читать с экрана коммуникатора?");
					Page.Click(form, "Назад");
					Page.Tick(form, "Каждый день");
					Page.Click(form, "Продолжить");
					Page.Tick(form, "Технологические");
					Page.Click(form, "Продолжить");
					Page.Tick(form, "Да");
					Page.Click(form, "Продолжить");
					Assert.True(form.IsDisposed);
				});

				// Only the answers of the path finally taken are sent: 1, 4 and 5.
				Assert.Equal(1, servers.Printed("recorded answers of " + Imei + ": 1,4,5"));
				Assert.Equal(5, boxes.Texts.Count);
				Assert.StartsWith("Для настройки системы", boxes.Texts[0]);
				Assert.Equal("Пожалуйста, выберите ответ", boxes.Texts[1]);
				Assert.Equal("Ваши ответы были отправлены на сервер.", boxes.Texts[2]);
				Assert.StartsWith("Ваш коммуникатор не имеет права", boxes.Texts[3]);

				// The answers cannot be sent: the last question stays until they can, and each answer goes once.
				boxes = new MessageBoxes();
				Page.Run(boxes, delegate
				{
					QuestionsForm form = Page.Questions(Page.Granted(Imei, 1, regUrl));
					Page.Tick(form, "Иногда");
					Page.Click(form, "Продолжить");
					Page.Tick(form, "Нет");
					// The proxy is saved and pointed at a closed port, so the send fails with the
					// connection error and the form stays; restoring it lets the same click
					// succeed.
					IWebProxy server = WebRequest.DefaultWebProxy;
					Servers.Stopped();
					Page.Click(form, "Продолжить");
					Assert.True(form.Visible);
					WebRequest.DefaultWebProxy = server;
					Page.Click(form, "Продолжить");
					Assert.True(form.IsDisposed);
				});
				// The answers go as a:1 and a:2 in one query, and that request reaches the server
				// once.
				Assert.Equal(1, servers.Printed("imei=" + Imei + "&a:1=2&a:2=6 HTTP"));
				Assert.Equal("Ошибка при соединении с сервером", boxes.Texts[1]);
				Assert.Equal("Ваши ответы были отправлены на сервер.", boxes.Texts[2]);
			}
		}

		[Fact]
		public void WithoutAServerOrWithABadReplyEachFormSaysSo()
		{
			MessageBoxes boxes = new MessageBoxes();
			// With nothing listening, the number form closes after its error, whose text ends with
			// a full stop; the groups and questions forms show theirs without one.
			Servers.Stopped();
			Page.Run(boxes, delegate
			{
				NumberForm number = Page.Filled(Imei);
				Page.Click(number, "Продолжить");
				Assert.True(number.IsDisposed);
			});
			Page.Run(boxes, delegate
			{
				NumberForm number = Page.Accept(Imei);
				Page.Click(Page.Groups(number, 2), "Продолжить");
				Page.Questions(number);
			});
			Assert.Equal(new[] { "Ошибка при соединении с сервером.", "Ошибка при соединении с сервером", "Ошибка при соединении с сервером" }, boxes.Texts);

			string data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "bad-survey");
			Directory.CreateDirectory(data);
			// A questions.xml that is not XML makes the questions form show the bad-format box.
			File.WriteAllText(Path.Combine(data, "questions.xml"), "Service unavailable");
			using (Servers servers = new Servers(data))
				Page.Run(boxes, delegate { Page.Questions(Page.Accept(Imei)); });
			Assert.Equal("Неверный формат данных. Возможно, ошибка на сервере.", boxes.Texts[3]);
		}
	}
}

/*
 * Walks the groups form with a limit of two groups against the server that Servers runs. Sending
 * with nothing ticked is refused, and so is sending three groups. After Спорт is unticked,
 * Экономика and Технологии reach the server as ids 5 and 9. The registration that follows is then
 * refused.
 */
using Profile.NET;
using Xunit;

namespace Tests
{
	public class GroupsFormTests
	{
		[Fact]
		public void GroupsComeFromTheServerAndTheTickedOnesGoBack()
		{
			MessageBoxes boxes = new MessageBoxes();
			using (Servers servers = new Servers(null))
			{
				string regUrl = Page.RegUrl("356938035643809");
				Page.Run(boxes, delegate
				{
					NumberForm number = Page.Granted("356938035643809", 2, regUrl);
					GroupsForm form = Page.Groups(number, 2);
					Page.Click(form, "Продолжить");
					Page.Find<System.Windows.Forms.Label>(form, "Новости рынков, курсы валют и аналитика");
					Page.Click(form, "Отправить");
					Page.Tick(form, "Экономика");
					Page.Tick(form, "Технологии");
					Page.Tick(form, "Спорт");
					Page.Click(form, "Отправить");
					Page.Tick(form, "Спорт");
					Page.Click(form, "Отправить");
					Assert.True(form.IsDisposed);
				});

				// Printed counts the server's log lines, so exactly one set_groups request shows
				// that the two refused sends never left the form.
				Assert.Equal(1, servers.Printed("action=set_groups"));
				Assert.Equal(1, servers.Printed("recorded groups of 356938035643809: 5,9"));
				Assert.Equal(5, boxes.Texts.Count);
				Assert.Equal("Пожалуйста, выберите хотя бы одну группу.", boxes.Texts[0]);
				Assert.Equal("Вам разрешено выбрать не более 2 групп(ы).", boxes.Texts[1]);
				Assert.Equal("Выбранные группы были отправлены на сервер.", boxes.Texts[2]);
				Assert.StartsWith("Ваш коммуникатор не имеет права", boxes.Texts[3]);
			}
		}
	}
}

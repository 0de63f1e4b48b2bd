using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using System.Net;
using System.IO;
using System.Text;

namespace Profile.NET
{
	/// <summary>
	/// Summary description for Questions.
	/// </summary>
	public class QuestionsForm : System.Windows.Forms.Form
	{
		// Элемент, получаемый по сети, содержащий вопросы
		public XmlDocument Questions;

		// Указатель на форму с заказом номеров
		public NumberForm PForm;

		// Текущий вопрос
		public int CurInd = 0;

		public int NextId = 0;
		public int PrevId = 0;
		public Question CurQuest = null;
		public string IMEI;

		private OpenNETCF.Windows.Forms.WebBrowser QBox;
		private ArrayList QuestList = null;

		/// <summary>
		/// Set to true only after the answers have been sent and the form hidden.
		/// </summary>
		public bool CanCancel = false;

		public QuestionsForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			CanCancel = false;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			QBox = new OpenNETCF.Windows.Forms.WebBrowser();
			QBox.Size = new System.Drawing.Size(240, 272);
			QBox.Text = "webBrowser1";
			QBox.Url = null;
			QBox.DocumentCompleted += new OpenNETCF.Windows.Forms.WebBrowserDocumentCompletedEventHandler(this.QBox_DocumentCompleted);
			QBox.Navigating += new OpenNETCF.Windows.Forms.WebBrowserNavigatingEventHandler(this.QBox_Navigating);


			// Размещение браузера на форме
			this.Controls.Add(this.QBox);

			// Заголовок окна
			this.Text = "Вопросы";
			// Хэндлеры
			this.Closing += new CancelEventHandler(this.QuestionsForm_Closing);
			this.Load += new System.EventHandler(this.QuestionsForm_Load);
			this.Closed += new System.EventHandler(this.QuestionsForm_Closed);
		}
		#endregion

		private void panel1_GotFocus(object sender, EventArgs e)
		{
		}

		// При загрузке формы, посылаем запрос о вопросах на сервер
		private void QuestionsForm_Load(object sender, System.EventArgs e)
		{

			// Пытаемся подключиться
			try
			{
				Questions = new XmlDocument();
				QuestList = new ArrayList();

				// A null IMEI adds nothing to the query string.
				WebRequest request = WebRequest.Create("http://www.survey-gate.example/pnw/pnwgate?action=get_questions&ver=w2.01&imei=" + IMEI);
				// Timeout in milliseconds: 20000 is 20 seconds.
				request.Timeout = 20000;

				// Читаем ответ от сервера
				WebResponse response = request.GetResponse();
				Stream strmResponse = response.GetResponseStream();
				StreamReader responseReader = new StreamReader(strmResponse, System.Text.Encoding.UTF8);
				
				try
				{
					// Размечаем полученную строку с помощь XmlDoc
					Questions.Load(responseReader);
				}
				catch(Exception)
				{
					MessageBox.Show("Неверный формат данных. Возможно, ошибка на сервере.");
					// Returning here skips ShowNextQuestion, so the browser shows no question.
					return;
				}
				finally
				{
					response.Close();
				}
			}
			catch(Exception)
			{
				MessageBox.Show("Ошибка при соединении с сервером");
				return;
			}

			// Выводим первый вопрос
			ShowNextQuestion(-1);

			// Выводим подсказку о выборе ответов
			MessageBox.Show("Для настройки системы на область ваших интересов, выберите один ответ на каждый из следующих вопросов.");
		}

		// Выводить поочередно вопросы
		private bool ShowNextQuestion(int NextId)
		{
			// NextId values: -1 means start from the first question, -2 means the survey ends, and
			// any other value is a question id. Returning false tells the caller to send the
			// answers.
			if(NextId == -2)
			{
				return false;
			}

			// The search starts at CurInd, not 0, so it finds only questions at or after the
			// current one. Reaching the end returns false.
			if(NextId != -1)
			{
				// Если следующий вопрос задан, быстро ищем его
				for(; CurInd < Questions.DocumentElement.ChildNodes.Count; CurInd++)
				{
					// Every question element needs an integer "id" attribute, otherwise int.Parse
					// throws.
					if(NextId == int.Parse(Questions.DocumentElement.ChildNodes.Item(CurInd).Attributes.GetNamedItem("id").Value))
					{
						break;
					}
				}

				// Если кончились вопросы, возвращаем false
				if(CurInd == Questions.DocumentElement.ChildNodes.Count)
				{
					return false;
				}
			}
			else
			{
				// Переходим к началу
				CurInd = 0;
			}

			// Получаем текущий элемент и его потомков
			System.Xml.XmlNode n = Questions.DocumentElement.ChildNodes.Item(CurInd);
			CurQuest = new Question();
			CurQuest.id = int.Parse(n.Attributes.GetNamedItem("id").Value);

			// Ответы на вопрос
			string s;

			// Таблица
			s =  "<form method=GET action=\"next\">";

			// Полученные атрибуты вопроса
			s += "<b>" + HtmlEncode(n.Attributes.GetNamedItem("text").Value) + "</b><br><br>";
			s += "<table width=\"100%\" border=\"0\">";

			//Добавляем ответ
			for(int i = 0; i < n.ChildNodes.Count; i++)
			{
				System.Xml.XmlNode Answer = n.ChildNodes.Item(i);

				s += "<tr><td width=\"12\">";
				// The radio value joins the answer id and the next question id with "nqid", for
				// example "7nqid12" or "7nqidend". QBox_Navigating splits the value on "nqid".
				s += "<input type=radio name=answer value=\"" + HtmlEncode(Answer.Attributes.GetNamedItem("id").Value) + "nqid" + HtmlEncode(Answer.Attributes.GetNamedItem("nqid").Value) + "\">";
				s += "</td><td>" + HtmlEncode(Answer.Attributes.GetNamedItem("text").Value) + "<br>";
				s += "</td></tr>";
			}

			// Конец таблицы
			s += "</table>";

			// Кнопки. Следующий вопрос или конец
			if(NextId != -2)
			{
				s += "<br><p align=center><input type=submit value=\"Продолжить\">";
			}
			else
			{
				s += "<br><p align=center><input type=submit value=\"Finish\">";
			}

			// Назад
			if(NextId != -1)
			{
				// The Back button appears on every question except the first.
				s += "<input type=button name=back value=\"Назад\">";
			}
			s += "</p>";
			s += "</form>";

			// Передаем HTMl
			QBox.Clear();
			QBox.DocumentText = s;

			return true;
		}

		// Экранирование текста для вывода в HTML
		private static string HtmlEncode(string text)
		{
			if(text == null)
			{
				return "";
			}
			// "&" is replaced first so the entities added afterwards are not encoded a second
			// time.
			return text.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("\"", "&quot;").Replace("'", "&#39;");
		}

		private void QBox_DocumentCompleted(object sender, OpenNETCF.Windows.Forms.WebBrowserDocumentCompletedEventArgs e)
		{
		}

		private void QBox_Navigating(object sender, OpenNETCF.Windows.Forms.WebBrowserNavigatingEventArgs e)
		{
			if(e.Url != null)
			{
				// Обработка кнопки Продолжить
				if(e.Url.StartsWith("next"))
				{
					// Если пользователь не выбрал ответ, скажем ему об этом
					if(e.Url.Length <= 5)
					{
						MessageBox.Show("Пожалуйста, выберите ответ");
					}
					else
					{
						// Добавляем ответ в список просмотренных страниц
						if(e.Url.Substring(e.Url.IndexOf("nqid") + 4) == "end") CurQuest.next = -2;
						else	CurQuest.next = int.Parse(e.Url.Substring(e.Url.IndexOf("nqid") + 4));
		
						// Takes the text between "answer=" and "nqid": "next?answer=7nqid12" gives
						// answer 7 and next question 12.
						CurQuest.answer = int.Parse(e.Url.Substring(e.Url.IndexOf("answer=") + 7, e.Url.IndexOf("nqid") - e.Url.IndexOf("answer=") - 7));
						// QuestList keeps answered questions in order, and SendAnswers numbers
						// them by position.
						QuestList.Add(CurQuest);

						// Если возможный следующий вопрос задан
						if(!ShowNextQuestion(CurQuest.next))
						{
							// Посылаем отбор на сервер для зерна
							if(!SendAnswers())
							{
								// The answer is taken again when the user presses Продолжить once more.
								QuestList.RemoveAt(QuestList.Count - 1);
								return;
							}

							MessageBox.Show("Ваши ответы были отправлены на сервер.");

							// Запускаем коллбэк
							CanCancel = true;
							this.Hide();
							// Hides the form first, then tells the owning form that the questions
							// are done.
							PForm.CallBack("Questions");
						}
					}

				}

				// Обработка кнопки назад
				if(e.Url.StartsWith("back"))
				{
					// Переходим в начало
					CurInd = 0;

					// Если список просмотренных страниц пуст, выводим первый вопрос
					if(QuestList.Count == 1)
						ShowNextQuestion(-1);
					else
						ShowNextQuestion(((Question)QuestList[QuestList.Count - 1]).id);

					// The last entry is removed after its question is shown again, so that
					// question can be answered anew.
					QuestList.RemoveAt(QuestList.Count - 1);
				}
			}
		}

		private void QuestionsForm_Closed(object sender, System.EventArgs e)
		{
		}

		// Посылаем зерно фильтра
		private bool SendAnswers()
		{

			// По списку рассмотренных страниц создаем строку запроса
			string s = "";
			for(int i = 0; i < QuestList.Count; i ++)
			{
				// Builds pairs numbered from 1, for example "&a:1=7&a:2=3".
				s += "&a:" + (i + 1).ToString() + "=" + ((Question)QuestList[i]).answer.ToString();
			}
			s = "http://www.survey-gate.example/pnw/pnwgate?action=answers&ver=w2.01&imei=" + IMEI + s;

			// Пытаемся передать запрос на сервер
			try
			{
				WebRequest request = WebRequest.Create(s);
				request.Timeout = 20000;

				// Читаем ответ от сервера
				WebResponse response = request.GetResponse();
				response.Close();
			}
			catch(Exception)
			{
				MessageBox.Show("Ошибка при соединении с сервером");
				return false;
			}
			return true;
		}

		private void QuestionsForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{

		}
	}
}

/*
 * Collects the details needed to register a device: a phone number made of country code, area code
 * and number, which the check box can turn off, and an e-mail address. Pressing Продолжить builds
 * RegUrl and asks the server for a registration mode, which it stores in Action. Depending on that
 * mode it exits or opens QuestionsForm or GroupsForm, keeping this form hidden but alive. Those
 * forms call CallBack when they finish, and CallBack either opens the next form or sends RegUrl
 * through TryRegistrate and exits. MForm must be set before CallBack runs, because CallBack shows
 * it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.WindowsCE.Forms;
using System.Net;
using System.IO;

namespace Profile.NET
{
	public class NumberForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button dtnNext;
		private System.Windows.Forms.MainMenu mainMenu1;
		private Microsoft.WindowsCE.Forms.InputPanel inputPanel1;
		public QuestionsForm Questions_Form;
		public GroupsForm Groups_Form;
		private System.Windows.Forms.TextBox textBox1;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label3;
		public System.Windows.Forms.ComboBox StateBox;
		private System.Windows.Forms.TextBox textBox2;
		private System.Windows.Forms.TextBox AreaBox;
		private System.Windows.Forms.TextBox NumberBox;
		private System.Windows.Forms.Panel panel;
		private System.Windows.Forms.CheckBox NumberCheck;
		public string IMEI;
		private System.Windows.Forms.Button button1;
		public LicenseForm MForm;
		/// <summary>
		/// Stays empty until dtnNext_Click builds it, and is only sent later by Registrate after
		/// the child forms call back.
		/// </summary>
		public string RegUrl="";
		private System.Windows.Forms.Label label2;
		/// <summary>
		/// Mode byte read from the server reply in dtnNext_Click; CallBack branches on it, so it
		/// must be set before any child form calls back.
		/// </summary>
		public int Action;

		public NumberForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			AreaBox.Focus();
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
			this.dtnNext = new System.Windows.Forms.Button();
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.inputPanel1 = new Microsoft.WindowsCE.Forms.InputPanel();
			this.label4 = new System.Windows.Forms.Label();
			this.button1 = new System.Windows.Forms.Button();
			this.panel = new System.Windows.Forms.Panel();
			this.textBox1 = new System.Windows.Forms.TextBox();
			this.label3 = new System.Windows.Forms.Label();
			this.StateBox = new System.Windows.Forms.ComboBox();
			this.label2 = new System.Windows.Forms.Label();
			this.textBox2 = new System.Windows.Forms.TextBox();
			this.AreaBox = new System.Windows.Forms.TextBox();
			this.NumberBox = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.NumberCheck = new System.Windows.Forms.CheckBox();
			// 
			// dtnNext
			// 
			this.dtnNext.Location = new System.Drawing.Point(32, 240);
			this.dtnNext.Size = new System.Drawing.Size(96, 20);
			this.dtnNext.Text = "Продолжить";
			this.dtnNext.Click += new System.EventHandler(this.dtnNext_Click);
			// 
			// label4
			// 
			this.label4.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular);
			this.label4.ForeColor = System.Drawing.Color.DarkGreen;
			this.label4.Location = new System.Drawing.Point(3, 176);
			this.label4.Size = new System.Drawing.Size(237, 56);
			this.label4.Text = "    При введении своего номера телефона или адреса Вы сможете легко продлевать " +
				"подписку и переносить сервис на другие смартфоны и коммуникаторы.";
			// 
			// button1
			// 
			this.button1.Location = new System.Drawing.Point(136, 240);
			this.button1.Size = new System.Drawing.Size(72, 20);
			this.button1.Text = "Выход";
			this.button1.Click += new System.EventHandler(this.button1_Click);
			// 
			// panel
			// 
			this.panel.Controls.Add(this.label3);
			this.panel.Controls.Add(this.StateBox);
			this.panel.Controls.Add(this.textBox2);
			this.panel.Controls.Add(this.AreaBox);
			this.panel.Controls.Add(this.NumberBox);
			this.panel.Controls.Add(this.label1);
			this.panel.Location = new System.Drawing.Point(0, 32);
			this.panel.Size = new System.Drawing.Size(240, 95);
			// 
			// textBox1
			// 
			this.textBox1.Location = new System.Drawing.Point(14, 152);
			this.textBox1.Size = new System.Drawing.Size(152, 21);
			// 
			// label3
			// 
			this.label3.Font = new System.Drawing.Font("Tahoma", 7F, System.Drawing.FontStyle.Bold);
			this.label3.Location = new System.Drawing.Point(6, 12);
			this.label3.Size = new System.Drawing.Size(76, 16);
			this.label3.Text = "Ваша страна:";
			// 
			// StateBox
			// 
			this.StateBox.Items.Add("Россия");
			this.StateBox.Items.Add("Украина");
			this.StateBox.Items.Add("Великобритания");
			this.StateBox.Location = new System.Drawing.Point(82, 8);
			this.StateBox.Size = new System.Drawing.Size(144, 22);
			this.StateBox.SelectedIndexChanged += new System.EventHandler(this.comboBox1_SelectedIndexChanged);
			// 
			// label2
			// 
			this.label2.Font = new System.Drawing.Font("Tahoma", 7F, System.Drawing.FontStyle.Bold);
			this.label2.Location = new System.Drawing.Point(0, 130);
			this.label2.Size = new System.Drawing.Size(178, 22);
			this.label2.Text = "Пожалуйста, введите свой e-mail:";
			// 
			// textBox2
			// 
			this.textBox2.Location = new System.Drawing.Point(44, 66);
			this.textBox2.ReadOnly = true;
			this.textBox2.Size = new System.Drawing.Size(32, 21);
			this.textBox2.Text = "+7";
			// 
			// AreaBox
			// 
			this.AreaBox.Location = new System.Drawing.Point(78, 66);
			this.AreaBox.MaxLength = 3;
			this.AreaBox.Size = new System.Drawing.Size(30, 21);
			// 
			// NumberBox
			// 
			this.NumberBox.Location = new System.Drawing.Point(110, 66);
			this.NumberBox.MaxLength = 7;
			this.NumberBox.Size = new System.Drawing.Size(56, 21);
			this.NumberBox.WordWrap = false;
			this.NumberBox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.NumberBox_KeyPress_1);
			this.NumberBox.GotFocus += new System.EventHandler(this.NumberBox_GotFocus);
			// 
			// label1
			// 
			this.label1.Font = new System.Drawing.Font("Tahoma", 7F, System.Drawing.FontStyle.Bold);
			this.label1.Location = new System.Drawing.Point(14, 34);
			this.label1.Size = new System.Drawing.Size(168, 24);
			this.label1.Text = "Пожалуйста, введите свой телефонный номер:";
			// 
			// NumberCheck
			// 
			this.NumberCheck.Checked = true;
			this.NumberCheck.CheckState = System.Windows.Forms.CheckState.Checked;
			this.NumberCheck.Font = new System.Drawing.Font("Tahoma", 7F, System.Drawing.FontStyle.Bold);
			this.NumberCheck.Location = new System.Drawing.Point(6, 8);
			this.NumberCheck.Size = new System.Drawing.Size(248, 20);
			this.NumberCheck.Text = "Указать номер сотового телефона";
			this.NumberCheck.CheckStateChanged += new System.EventHandler(this.NumberCheck_CheckStateChanged);
			// 
			// NumberForm
			// 
			this.ClientSize = new System.Drawing.Size(240, 268);
			this.Controls.Add(this.textBox1);
			this.Controls.Add(this.NumberCheck);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.panel);
			this.Controls.Add(this.button1);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.dtnNext);
			this.Menu = this.mainMenu1;
			this.Text = "Номер телефона";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.NumberForm_Closing);
			this.Load += new System.EventHandler(this.NumberForm_Load);

		}
		#endregion

		/// <summary>
		/// The phone check runs only while NumberCheck is ticked; MaxLength caps the fields at 3
		/// and 7 characters, so this demands both are full, e.g. area "91" is rejected.
		/// </summary>
		private void dtnNext_Click(object sender, System.EventArgs e)
		{
			if(NumberCheck.Checked == true)
			{
				if ((NumberBox.Text.Length < 7)||(AreaBox.Text.Length < 3)) 
				{ 
					MessageBox.Show("Неправильный номер. Проверьте правильность ввода номера."); 
					return;
				} 
				// The phone value joins area and number, e.g. "495" and "1234567" give
				// "4951234567"; country carries the dialing code from textBox2, e.g. "+7".
				RegUrl = 
					"http://www.alnevex.com/pnw/pnwgate?action=registration"+
					"&ver=w2.01"+
					"&imei=" + IMEI +
					"&country=" + textBox2.Text +
					"&phone=" + AreaBox.Text + NumberBox.Text +
					"&email=" + textBox1.Text 
					;
			}
			else
			{
				RegUrl = 
					"http://www.alnevex.com/pnw/pnwgate?action=registration"+
					"&ver=w2.01"+
					"&imei=" + IMEI +
					"&email=" + textBox1.Text 
					;
			} 

			try
			{

				WebRequest req;
				// This mode request carries only IMEI; RegUrl is kept for Registrate once the
				// child forms are done.
				req = WebRequest.Create("http://www.alnevex.com/pnw/pnwgate?action=get_registration_mode&ver=w2.01&imei=" + IMEI );
				req.Timeout = 20000;
				// Read the response
				WebResponse r = req.GetResponse();
				Stream rs = r.GetResponseStream();
			
			// A reply longer than one byte is a mode reply: the first byte is skipped, the second
			// becomes Action, and an optional third gives the group count. A reply of one byte or
			// less takes the status branch below.
			if(r.ContentLength>1)
			{
				rs.ReadByte();
				Action = rs.ReadByte();
				// 0 - redirect to "Спасибо"
				// 1 - redirect to QuestionsForm
				// 2 - redirect to GroupsForm
				// 3 - redirect to GroupsForm
				int GrCnt=0;
				// With a reply of exactly two bytes, GrCnt stays 0.
				if(r.ContentLength>2)
				{
					GrCnt=rs.ReadByte();
				}
				// Modes 2 and 3 open the same form here; they differ only in CallBack, where mode
				// 3 goes on to the questions after the groups.
				switch(Action)
				{
					case 0:
						MessageBox.Show("Спасибо за регистрацию");
						Application.Exit();
						break;
					case 1:
						Questions_Form = new QuestionsForm();
						Questions_Form.IMEI = IMEI;
						Questions_Form.PForm = this;
						Questions_Form.Show();
						// Hide rather than Close keeps this instance, and its Action and RegUrl,
						// alive for the child form's CallBack.
						Hide();
						break;
					case 2:
						Groups_Form = new GroupsForm();
						Groups_Form.IMEI = IMEI;
						Groups_Form.GrCnt = GrCnt;
						Groups_Form.PForm = this;
						Groups_Form.Show();
						Hide();
						break;
					case 3:
						Groups_Form = new GroupsForm();
						Groups_Form.IMEI = IMEI;
						Groups_Form.GrCnt = GrCnt;
						Groups_Form.PForm = this;
						Groups_Form.Show();
						Hide();
						break;
					default:
						MessageBox.Show("Произошла неизвестная ошибка.");
						Application.Exit();
						break;
				}
			}
			else
			{
				// The single byte is a status code; every case, including unknown codes, shows a
				// message and exits.
				switch(rs.ReadByte())
				{
					case 2:
						MessageBox.Show("Ваш коммуникатор не имеет права на бесплатный 30-дневный сервис Alnevex. Нажмите \"ok\" для выхода.");
						Application.Exit();
						break;
					case 1:
						MessageBox.Show("Ваша оплаченная подписка истекла, условия продления на www.alnevex.com.");
						Application.Exit();
						break;
					case 3:
						MessageBox.Show("Произошла внутренняя ошибка сервера.");
						Application.Exit();
						break;
					case 9:
						MessageBox.Show("Вы уже зарегистрированы. Нажмите \"ок\" для выхода");
						Application.Exit();
						break;
					default:
						MessageBox.Show("Произошла неизвестная ошибка.");
						Application.Exit();
						break;
				}
			}
			r.Close();

			}
			catch(Exception)
			{
				MessageBox.Show("Ошибка при соединении с сервером."); 
				Application.Exit();
			}
		}

		/// <summary>
		/// Sends RegUrl. A reply longer than 2 bytes is read as UTF-8 text and counts as success; a
		/// shorter one is a status byte that is reported and returns false. Connection errors also
		/// return false.
		/// </summary>
		private bool Registrate() {
			try
			{
				WebRequest req;
				req = WebRequest.Create(RegUrl);
				req.Timeout = 20000;
				// Read the response
				WebResponse r = req.GetResponse();
				Stream rs = r.GetResponseStream();
				StreamReader sr = new StreamReader(rs, System.Text.Encoding.UTF8);
			
				string st = "";
				if(r.ContentLength>2)
				{
					st = sr.ReadToEnd();
				}
				else
				{
					int b = rs.ReadByte();
					switch (b)
					{
						case 2:
							MessageBox.Show("Ваш коммуникатор не имеет права на бесплатный 30-дневный сервис Alnevex. Нажмите \"ok\" для выхода.");
							break;
						case 1:
							MessageBox.Show("Ваша оплаченная подписка истекла, условия продления на www.alnevex.com.");
							break;
						case 3:
							MessageBox.Show("Произошла внутренняя ошибка сервера.");
							break;
						case 9:
							MessageBox.Show("Вы уже зарегистрированы.");
							break;
						default:
							MessageBox.Show("Произошла неизвестная ошибка.");
							break;
					}
					return false;
				}

				r.Close();

				// The access message appears only when the text has more than 2 characters, but
				// success is returned either way.
				if(st.Length > 2)
				{ MessageBox.Show("Вам предоставлен доступ к персонализированному информационному сервису"); }

				return true;
			}
			catch(Exception)
			{
				MessageBox.Show("Ошибка при соединении с сервером."); 
				return false;
			}
		}

		/// <summary>
		/// The loop body returns on its first pass, so a single failed attempt shows the extra
		/// message and returns false; there is no retry.
		/// </summary>
		private bool TryRegistrate()
		{
			while(!Registrate())
			{
				MessageBox.Show("Невозможно продолжить регистрацию. Нажмите \"ok\" для выхода.");
				return false;
			}
			return true;
		}
		
		/// <summary>
		/// From names the reporting form, "Groups" or "Questions". In modes 1 and 2, any callback
		/// completes registration. In mode 3, "Groups" opens the questions, and "Questions"
		/// completes registration.
		/// </summary>
		public void CallBack(string From)
		{
			if((Action==1)||(Action==2))
			{
				Hide();
				MForm.Show();
				if(TryRegistrate())
				{
					MessageBox.Show("Спасибо за регистрацию");
				}
				// Exits whether registration succeeded or not.
				Application.Exit();
			}
			if(Action==3)
			{
				if(From == "Groups")
				{
					MForm.Show();
					// PForm is set to this form, so the new form's callback comes back here with
					// "Questions".
					Questions_Form = new QuestionsForm();
					Questions_Form.IMEI = IMEI;
					Questions_Form.PForm = this;
					Questions_Form.Show();
					MForm.Hide();
				}

				if(From == "Questions")
				{
					Hide();
					MForm.Show();
					if(TryRegistrate())
					{
						MessageBox.Show("Спасибо за регистрацию");
					}
					Application.Exit();
				}
			}
			
		}

		private void NumberForm_Load(object sender, System.EventArgs e)
		{
			// Setting index 0 raises SelectedIndexChanged, which fills textBox2 with "+7".
			StateBox.SelectedIndex = 0;
		}

		private void NumberBox_GotFocus(object sender, System.EventArgs e)
		{
			inputPanel1.Enabled = true;
		}

		/// <summary>
		/// Lets only digits and backspace (char 8) through; every other key is marked handled, so
		/// it is not typed.
		/// </summary>
		private void NumberBox_KeyPress_1(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			if ((e.KeyChar >= '0' && e.KeyChar <= '9')||(e.KeyChar==(char)8))
			{ return; }
			e.Handled=true;
		}

		private void textBox1_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			if ((e.KeyChar >= '0' && e.KeyChar <= '9')||(e.KeyChar==(char)8))
			{ return; }
			e.Handled=true;
		}

		private void Cont3_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			if ((e.KeyChar >= '0' && e.KeyChar <= '9')||(e.KeyChar==(char)8))
			{ return; }
			e.Handled=true;
		}

		private void Cont2_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			if ((e.KeyChar >= '0' && e.KeyChar <= '9')||(e.KeyChar==(char)8))
			{ return; }
			e.Handled=true;
		}

		private void NumberForm_Closing(object sender, System.Windows.Forms.FormClosingEventArgs e)
		{
				// Application.Exit() closes every form: the program ends, the user is not asked.
				if(e.CloseReason == CloseReason.ApplicationExitCall) return;
				// The default button is No. On No the close is cancelled. On Yes, Application.Exit
				// closes the form again with reason ApplicationExitCall, and the check above stops
				// a second prompt.
				DialogResult dr = MessageBox.Show("Вы уверены, что хотите выйти? Регистрация не завершена.",
					"",
					MessageBoxButtons.YesNo,
					MessageBoxIcon.Question,
					MessageBoxDefaultButton.Button2);
				if(dr == DialogResult.No)
				{ e.Cancel = true; return; }
				Application.Exit();
		}

		private void Cont2_GotFocus(object sender, System.EventArgs e)
		{
			
			inputPanel1.Enabled = true;
		}

		/// <summary>
		/// Maps the chosen country to its dialing code. Text matching none of the three leaves the
		/// code unchanged.
		/// </summary>
		private void comboBox1_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if(StateBox.Text == "Россия") {textBox2.Text = "+7";}
			if(StateBox.Text == "Украина") {textBox2.Text = "+38";}
			if(StateBox.Text == "Великобритания") {textBox2.Text = "+44";}
		}

		private void button1_Click(object sender, System.EventArgs e)
		{
			DialogResult dr = MessageBox.Show("Вы уверены, что хотите выйти? Регистрация не завершена.",
				"",
				MessageBoxButtons.YesNo,
				MessageBoxIcon.Question,
				MessageBoxDefaultButton.Button2);
			if(dr == DialogResult.Yes)
			{ Application.Exit();  }
		}

		private void NumberCheck_CheckStateChanged(object sender, System.EventArgs e)
		{
			// Toggles rather than reading Checked. The box starts ticked and the panel enabled, so
			// they stay in step only while nothing else changes panel.Enabled.
			panel.Enabled = !panel.Enabled;
		}

	}
}

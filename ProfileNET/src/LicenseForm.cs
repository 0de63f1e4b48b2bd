using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.IO;
using System.Text;
using OpenNETCF.Tapi;

namespace Profile.NET
{
	/// <summary>
	/// Summary description for LicenseForm.
	/// </summary>
	public class LicenseForm : System.Windows.Forms.Form
	{
		private OpenNETCF.Windows.Forms.WebBrowser LicenseBox;

		// Указатель на NumberForm
		public NumberForm Number_Form;

		// Элемент полученный из файла разметки с переводами стрингов
		public System.Xml.XmlNode Translate;

		public string IMEI;
		public LicenseForm MForm;
		//добавил по требованию
		static int FILE_DEVICE_HAL = 0x00000101;
		static int FILE_ANY_ACCESS = 0;
		static int METHOD_BUFFERED = 0;
		/// <summary>
		/// The control code packs device type, access, function and method into one value: 0x101
		/// &lt;&lt; 16 gives 0x01010000, and 21 &lt;&lt; 2 gives 0x54, so the result is 0x01010054.
		/// </summary>
		static int IOCTL_HAL_GET_DEVICEID = ((FILE_DEVICE_HAL) << 16) | ((FILE_ANY_ACCESS) << 14) | ((21) << 2) | (METHOD_BUFFERED);


		/// <summary>
		/// The kernel fills OutputBuffer up to OutputBufferSize bytes and reports the count written
		/// in BytesReturned.
		/// </summary>
		[DllImport("coredll.dll")] 
		static extern bool KernelIoControl( 
			int IoControlCode, 
			IntPtr InputBuffer, 
			int InputBufferSize, 
			byte[] OutputBuffer,
			int OutputBufferSize, 
			ref int BytesReturned); 

		// Функция, взятая из WinCEDevHelp
		[DllImport("cellcore.dll")]
		static extern int lineGetGeneralInfo(IntPtr hLine ,byte[] lpLineGeneralInfo);

		public LicenseForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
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
			this.LicenseBox = new OpenNETCF.Windows.Forms.WebBrowser();
			this.LicenseBox.EnableScripting = false;
			this.LicenseBox.EnableShrink = false;
			this.LicenseBox.Font = new System.Drawing.Font("Times New Roman", 14.25F, System.Drawing.FontStyle.Bold);

			// Положение, размеры и отступы
			this.LicenseBox.Size = new System.Drawing.Size(241, 296);

			this.LicenseBox.Url = null;
			// Хэндлер
			this.LicenseBox.DocumentCompleted += new OpenNETCF.Windows.Forms.WebBrowserDocumentCompletedEventHandler(this.LicenseBox_DocumentCompleted);
			this.LicenseBox.Navigating += new OpenNETCF.Windows.Forms.WebBrowserNavigatingEventHandler(this.LicenseBox_Navigating);


			// Размещение браузера на форме
			this.Controls.Add(this.LicenseBox);
			// Заголовок окна
			this.Text = "Договор";
			// Хэндлеры
			this.Closing += new CancelEventHandler(this.LicenseForm_Closing);
			this.Load += new System.EventHandler(this.LicenceForm_Load);
			this.LostFocus += new EventHandler(LicenseForm_LostFocus);
			this.Deactivate += new EventHandler(LicenseForm_Deactivate);
		}
		#endregion

		private void LicenceForm_Load(object sender, System.EventArgs e)
		{
			// Загружаем договор
			StreamReader reader = new StreamReader("\\windows\\license.txt", System.Text.Encoding.UTF8);
			string s = reader.ReadToEnd();
			// The buttons go after the licence text so they appear at its end. Their names must
			// match the prefixes checked in LicenseBox_Navigating.
			s += "<br>";
			s += "<center><input type=button name=accept value=\"Принимаю\">";
			s += "<input type=button name=decline value=\"Не принимаю\"></center>";

			LicenseBox.DocumentText = s;
		}
		private void LicenseBox_TextChanged(object sender, EventArgs e)
		{

		}

		// Переход к следующей форме
		private void buttonEx2_Click(object sender, EventArgs e)
		{

		}

		// Закрывает программу
		private void buttonEx1_Click(object sender, EventArgs e)
		{
		}

		// On application startup
		private static void Main()
		{
			// Displays a new form
			Application.Run(new LicenseForm());
		}

		private void LicenseBox_DocumentCompleted(object sender, OpenNETCF.Windows.Forms.WebBrowserDocumentCompletedEventArgs e)
		{
		}

		/// <summary>
		/// Returns "11" when anything fails. The caller treats "11" as the signal to fall back to
		/// GetDeviceID.
		/// </summary>
		private static string GetIMEI()
		{
			// The outer catch also covers failures in the Tapi constructor and in Shutdown.
			try
			{
				// Инициализируем OpenNetCF.TAPI
				Tapi tapi = new Tapi();
				string s = "11";

				// Если не получили IMEI пишем 11
				try
				{
					// If Initialize or CreateLine throws, s keeps "11" and Shutdown still runs.
					tapi.Initialize();

					// и создаем request на передачу качественного IMEI
					Line line = tapi.CreateLine(0, LINEMEDIAMODE.INTERACTIVEVOICE, LINECALLPRIVILEGE.MONITOR);

					// The first four bytes carry the total buffer size, because the native call
					// reads it to know how much it may fill.
					byte[] buf = new byte[512];
					// Добавляем размер в буфер
					BitConverter.GetBytes(512).CopyTo(buf, 0);
						
					// Выполняем request
					lineGetGeneralInfo(line.hLine,buf);

					// Получаем смещение
					int err = (int)BitConverter.ToInt32(buf, 36);

					// Опять пишущая чехарда
					int ans = (int)BitConverter.ToInt32(buf, 40);
					// Reads the UTF-16 text at the offset and length stored in the buffer, then
					// cuts it at the first NUL character; s keeps "11" when either step fails.
					string text = System.Text.Encoding.Unicode.GetString(buf, ans, err);
					s = text.Substring(0,text.IndexOf('\0'));
					// Закрываем line
					line.Dispose();
				}
				catch(Exception)
				{
				}

				// Закрываем TAPI
				tapi.Shutdown();

				return s;
			}
			catch(Exception)
			{
				return "11";
			}
		}

		/// <summary>
		/// Returns null if the ioctl fails. Otherwise it returns a hex string: four groups read
		/// from the structure at offset istruct, then each preset ID byte.
		/// </summary>
		public static string GetDeviceID() 
		{ 
			// запрос DeviceID 
			byte[] outputBuffer = new byte[256];
			int outLength = outputBuffer.Length;
			// IOCTL_HAL_GET_DEVICEID is defined in Platform.h
			int bytesReturned = 0;

			bool success = KernelIoControl(
				IOCTL_HAL_GET_DEVICEID,
				IntPtr.Zero,
				0,
				outputBuffer, 
				outLength,
				ref bytesReturned); 

			if (!success) 
				return null; 

			int istruct = BitConverter.ToInt32(outputBuffer, 4);
			// Get the offset to the preset device id. OEM can override this. If this member is zero, it means that there is
			// no preset Device ID. In this case, a device id will be created by TAPI.
			int preset_in = BitConverter.ToInt32(outputBuffer, 12);
			// Get the length of the preset device id.
			int precount = BitConverter.ToInt32(outputBuffer, 16);

			// Возвращаем строку для записи в файл
			StringBuilder sb = new StringBuilder();

			// First, dump the DEVICE_ID structure
			sb.Append(string.Format("{0:X8}-{1:X4}-{2:X4}-{3:X4}-",
				BitConverter.ToInt32(outputBuffer, istruct),
				BitConverter.ToInt16(outputBuffer, istruct + 4),
				BitConverter.ToInt16(outputBuffer, istruct + 6),
				BitConverter.ToInt16(outputBuffer, istruct + 8)));

			// Now the preset device id
			for (int i = preset_in; i < preset_in + precount; i++) 
			{
				// Each byte becomes two uppercase hex digits, so 0x0A, 0xFF gives "0AFF". A zero
				// length leaves only the dashed prefix.
				sb.Append(string.Format("{0:X2}", outputBuffer[i]));
			}
			return sb.ToString();
		} 

		/// <summary>
		/// This relies on a click on a page button producing a URL that begins with that button's
		/// name.
		/// </summary>
		private void LicenseBox_Navigating(object sender, OpenNETCF.Windows.Forms.WebBrowserNavigatingEventArgs e)
		{

			// Пользователь нажал "Принимаю"
			if(e.Url.StartsWith("accept"))
			{
				// Получаем IMEI
				// При попытке получить IMEI в IPAQ 38xx appuse вызывает Exception
				if((IMEI = LicenseForm.GetIMEI()).Equals("11"))
				{
					// The result may be null if the ioctl fails.
					IMEI = LicenseForm.GetDeviceID();
				};
				// NumberForm receives this form so it can reach back to it while it is hidden.
				MForm = this;
				Number_Form = new NumberForm();
				Number_Form.IMEI = this.IMEI;
				Number_Form.MForm = this.MForm;

				// Выводим форму для ввода номера
				Number_Form.Show();

				// Убираем текущую форму
				this.Hide();

			}

			// Пользователь нажал "Не принимаю"
			if(e.Url.StartsWith("decline"))
			{
				// Спрашиваем, уверен ли пользователь?
				DialogResult res = MessageBox.Show(

					"Регистрация не может быть продолжена. Вы уверены?",
					"",
					MessageBoxButtons.YesNo,
					MessageBoxIcon.Question,
					MessageBoxDefaultButton.Button2
					
					);

				// Да, пользователь уверен. Закрываем программу.
				if(res == DialogResult.Yes)
				{
					// Answering "No" leaves the licence form open so the user can still accept.
					Application.Exit();
				}

			}
		}

		private void LicenseForm_Deactivate(object sender, EventArgs e)
		{
		}

		private void LicenseForm_Closing(object sender, CancelEventArgs e)
		{
		}

		private void LicenseForm_LostFocus(object sender, EventArgs e)
		{

		}
	}
}

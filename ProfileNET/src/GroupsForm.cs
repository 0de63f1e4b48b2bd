/*
 * Runs a two-page group-selection dialog inside an embedded web browser, catching the pages' form
 * submissions as they navigate. Load shows an intro page whose form navigates to "start".
 * Groups_Navigating catches that, downloads the semicolon-separated group list for IMEI, fills
 * GroupsList and renders a checkbox form that navigates to "next". Catching "next" renames the
 * checked values into numbered g1, g2… parameters, checks their count against GrCnt and sends them
 * to the server. Only after a successful send is CanCancel set, the form hidden and
 * PForm.CallBack("Groups") invoked.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Drawing;
using System.IO;
using System.Net;
using System.Text;

namespace Profile.NET
{
	/// <summary>
	/// Summary description for GroupsForm.
	/// </summary>
	public class GroupsForm : System.Windows.Forms.Form
	{
		
        private OpenNETCF.Windows.Forms.WebBrowser Groups;
        /// <summary>
        /// Appended unescaped as the imei parameter of both server queries, so it must be set
        /// before the intro page is submitted.
        /// </summary>
        public string IMEI;
        public NumberForm PForm;
        /// <summary>
        /// Rebuilt from scratch on each group-list download; each entry holds one group's id and
        /// name, in server order.
        /// </summary>
        public ArrayList GroupsList;
        /// <summary>
        /// Starts false and becomes true only after the chosen groups have reached the server.
        /// </summary>
        public bool CanCancel;
        /// <summary>
        /// Upper limit checked on submit; checking more groups than this blocks the send.
        /// </summary>
        public int GrCnt;//число групп доступных для выбора

		public GroupsForm()
		{
			
			// Required for Windows Form Designer support
			InitializeComponent();
            CanCancel = false;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.Groups = new OpenNETCF.Windows.Forms.WebBrowser();
			this.Groups.Location = new System.Drawing.Point(8, 0);
			this.Groups.Size = new System.Drawing.Size(232, 296);
			this.Groups.Url = null;
			this.Groups.DocumentCompleted += new OpenNETCF.Windows.Forms.WebBrowserDocumentCompletedEventHandler(this.Groups_DocumentCompleted);
			this.Groups.Navigating += new OpenNETCF.Windows.Forms.WebBrowserNavigatingEventHandler(this.Groups_Navigating);
			this.Controls.Add(this.Groups);
			this.Text = "Выберите группы";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.GroupsForm_Closing);
			this.Load += new System.EventHandler(this.GroupsForm_Load);

		}
		#endregion

        private void webBrowser2_DocumentCompleted(object sender, OpenNETCF.Windows.Forms.WebBrowserDocumentCompletedEventArgs e)
        {
        
        }

        private void GroupsForm_Load(object sender, System.EventArgs e)
        {
            // Submitting this page's form navigates to a URL starting with "start", which
            // Groups_Navigating intercepts to download and show the group list.
            Groups.DocumentText="<form method=GET action=\"start\"><font face=\"Times New Roman\" size=2><p align=justify>Каждый информационный выпуск может включать в себя:<ol><li>Статьи и информационные сообщения, отражающие главные новости дня и рассылаемые всем подписчикам Информационного Сервиса;<li>Документы, направляемые всем членам Вашей пользовательской группы;<li>Информационные материалы, отобранные в соответствии с Вашими индивидуальными интересами.</ol>На следующей странице Вам будет предложено выбрать группы, к которым Вы хотели бы себя отнести.</p></font><p align=center><input type=submit value=\"Продолжить\"></form>";
        }

        private void Groups_Navigating(object sender, OpenNETCF.Windows.Forms.WebBrowserNavigatingEventArgs e)
        {
            // Base query for saving the selection; the numbered group parameters are appended
            // before sending.
            string lnk="http://www.newsgate.example/pnw/pnwgate?action=set_groups&ver=w2.01&imei="+IMEI;
            if (e.Url!=null)//выбор групп - отправка
            {
                if (e.Url.StartsWith("next"))
                {
                    //Обработка ошибки при оставлении пустых полей
                    if (e.Url.Length<=7)
                    {
                        MessageBox.Show("Пожалуйста, выберите хотя бы одну группу.");
                        return;
                    }
                    
                    string URLString = e.Url;
                    URLString = URLString.Remove(0, 7);
                    string groupsAdd = "";//добавка в запрос (для групп)
                    int gCount = 0;
                    // Each pass moves the value before the next "&g" into a numbered parameter,
                    // then drops that value plus the following "&g=" (three characters). Example:
                    // remainder "5&g=9" gives "&g1=5" and leaves "9", which the lines after the
                    // loop turn into "&g2=9" with gCount 2.
                    while (URLString.IndexOf("&g")!=-1)
                    {

                        gCount++;
                        groupsAdd = groupsAdd+"&g"+gCount.ToString()+"=";
                        groupsAdd = groupsAdd+URLString.Substring(0,URLString.IndexOf("&g"));
                        URLString = URLString.Remove(0,URLString.IndexOf("&g")+3);
                    }
                    gCount++;
                    groupsAdd = groupsAdd+"&g"+gCount.ToString()+"=";
                    groupsAdd = groupsAdd+URLString;
                    // gCount now equals the number of checked groups.
                    if (gCount>GrCnt)
                    {
                        MessageBox.Show("Вам разрешено выбрать не более "+GrCnt.ToString()+" групп(ы).");
                        return;
                    }

                    lnk = lnk+groupsAdd;
                    //send to server
                    try
                    {
                        // Only success matters: the response is closed unread, and any failure,
                        // including the five-second timeout, shows an error and leaves the form
                        // open.
                        System.Net.WebRequest req = System.Net.WebRequest.Create(lnk);

                        req.Timeout = 5000;
                        System.Net.WebResponse resp = req.GetResponse();
                        resp.Close();

                    }
                    catch (Exception)
                    {
                        MessageBox.Show("Ошибка при соединении с сервером");
                        return;
                    }
                    MessageBox.Show("Выбранные группы были отправлены на сервер.");
                    //Hide form
                    CanCancel=true;
                    this.Hide();
                    this.PForm.CallBack("Groups");
                    return;
                }
                //--------------------------------receive data from server----------------
                if (e.Url.StartsWith("start"))
                {
                    try
                    {
                        // Replaced on every download, so groups from an earlier attempt do not
                        // accumulate.
                        this.GroupsList=new ArrayList();
                        System.IO.StreamReader sr;
                        {

                            System.Net.WebRequest req = System.Net.WebRequest.Create("http://www.newsgate.example/pnw/pnwgate?action=get_groups&ver=w2.01&imei="+IMEI);
                            req.Timeout = 20000;
                            System.Net.WebResponse resp = req.GetResponse();
                            System.IO.Stream stream = resp.GetResponseStream();
                            sr = new System.IO.StreamReader(stream, System.Text.Encoding.UTF8);
                            string line_read;
                            // Closing in finally releases the connection even if reading fails.
                            try
                            {
                                line_read = sr.ReadToEnd();
                            }
                            finally
                            {
                                resp.Close();
                            }
                            // The trailing ';' gives the last field a terminator, so every field
                            // can be cut at IndexOf(";").
                            line_read = line_read+";";
                            this.Groups.Clear();
                            string html = "<font size=2><form method=GET action=\"next\">";
                            int count=0;
                            // Each pass consumes one id;name;description record. Example:
                            // "1;News;null;2;Sport;Daily;" yields group 1 News without
                            // description, then group 2 Sport with description Daily, leaving "".
                            // A malformed record makes Substring throw, which the outer catch
                            // reports as a connection error.
                            while (line_read.Length>3)
                            {
                                count++;
                                string id=line_read.Substring(0,line_read.IndexOf(";"));
                                line_read=line_read.Remove(0,line_read.IndexOf(";")+1);
                                Group g = new Group();
                                g.id=id;
                                // Server values are HTML-encoded so quotes and angle brackets stay
                                // literal inside the attribute and text.
                                html=html+"<p><b><input type=checkbox name=\"g\" value=\""+HtmlEncode(id)+"\">";
                                html=html+HtmlEncode(line_read.Substring(0,line_read.IndexOf(";")))+"</b><br>";
                                g.Name=line_read.Substring(0,line_read.IndexOf(";"));
                                line_read=line_read.Remove(0,line_read.IndexOf(";")+1);
                                GroupsList.Add(g);
                                // "null" marks a group without description; the field is still
                                // removed at the end of the pass.
                                if (line_read.Substring(0,line_read.IndexOf(";"))!="null")
                                {
                                    html=html+"<blockquote>"+HtmlEncode(line_read.Substring(0,line_read.IndexOf(";")))+"</blockquote>";

                                }
                                html=html+"<br></p>";
                                line_read = line_read.Remove(0, line_read.IndexOf(";") + 1);
                            }
                            html=html+"<br><p align=center><input type=submit value=\"Отправить\"></font></form>";
                            Groups.DocumentText=html;
                        }

                    }

                    catch (Exception)
                    {
                        MessageBox.Show("Ошибка при соединении с сервером");
                    }

                }

            }
        
        }

        private void Groups_DocumentCompleted(object sender, OpenNETCF.Windows.Forms.WebBrowserDocumentCompletedEventArgs e)
        {
        
        }

        /// <summary>
        /// Replaces the five HTML-special characters with entities and copies every other character
        /// unchanged; text must not be null, since its Length is read first.
        /// </summary>
        private static string HtmlEncode(string text)
        {
            StringBuilder sb = new StringBuilder(text.Length);
            foreach (char c in text)
            {
                switch (c)
                {
                    case '&': sb.Append("&amp;"); break;
                    case '<': sb.Append("&lt;"); break;
                    case '>': sb.Append("&gt;"); break;
                    case '"': sb.Append("&quot;"); break;
                    case '\'': sb.Append("&#39;"); break;
                    default: sb.Append(c); break;
                }
            }
            return sb.ToString();
        }

        private void GroupsForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
        }
 
	}
}

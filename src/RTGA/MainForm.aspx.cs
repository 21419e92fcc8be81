/*
 * Shows the input form and, once results arrive, the computed values and how they changed since
 * the previous result. The two buttons write a script that opens DrawingForm.aspx in the "main"
 * frame with the inputs in its query string. DrawingForm then reopens this page in "contents" with
 * the results in the query string. Page_Load sets the culture and localized texts on every
 * request, and Page_PreRender runs after it and after the button handlers to fill the result
 * fields. The previous tt and suprareglaj texts are kept in session state so that the differences
 * can be shown.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Resources;
using System.Threading;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Globalization;
using System.Xml;

namespace RTGA
{
	/// <summary>
	/// Summary description for MainForm.
	/// </summary>
	public class MainForm : System.Web.UI.Page
	{
		/// <summary>
		/// Control fields bound to the page markup; the result text boxes and their labels are made
		/// visible only when a request brings results.
		/// </summary>
		protected System.Web.UI.WebControls.Label Label3;
		protected System.Web.UI.WebControls.Label Label4;
		protected System.Web.UI.WebControls.Label Label6;
		protected System.Web.UI.WebControls.Label Label8;
		protected System.Web.UI.WebControls.TextBox TextBoxA;
		protected System.Web.UI.WebControls.Label Label10;
		protected System.Web.UI.WebControls.TextBox TextBoxB; 
		protected System.Web.UI.WebControls.Label Label11;
		protected System.Web.UI.WebControls.Label Label12;
		protected System.Web.UI.WebControls.Label Label13;
		protected System.Web.UI.WebControls.TextBox TextBoxC;
        protected System.Web.UI.WebControls.TextBox TextBoxKp;
		protected System.Web.UI.WebControls.Label Label14;
		protected System.Web.UI.WebControls.Label Label15;
		protected System.Web.UI.WebControls.Label Label16;
		protected System.Web.UI.WebControls.TextBox TextBoxKr;
		protected System.Web.UI.WebControls.TextBox TextBoxTi;
		protected System.Web.UI.WebControls.TextBox TextBoxTd;
		protected System.Web.UI.WebControls.TextBox TextBoxTt;
		protected System.Web.UI.WebControls.TextBox TextBoxSreg;
		protected System.Web.UI.WebControls.Label Label21;
		protected System.Web.UI.WebControls.Image Image1;
		protected System.Web.UI.WebControls.TextBox TextBoxMAXGEN;
		protected System.Web.UI.WebControls.Label LabelDTt;
		protected System.Web.UI.WebControls.Label LabelDSreg;
        /// <summary>
        /// Hidden input whose value is sent as CTt; DrawingForm derives CSreg from it.
        /// </summary>
        protected System.Web.UI.HtmlControls.HtmlInputHidden slider1;
		protected System.Web.UI.HtmlControls.HtmlInputButton ButtonCalculeaza;
		protected System.Web.UI.WebControls.LinkButton LinkButton1;
		protected System.Web.UI.WebControls.HyperLink HyperLink1;
		protected System.Web.UI.WebControls.TextBox TextBoxMaxTd;
		protected System.Web.UI.WebControls.TextBox TextBoxMinTd;
		protected System.Web.UI.WebControls.TextBox TextBoxMaxTi;
		protected System.Web.UI.WebControls.TextBox TextBoxMinTi;
		protected System.Web.UI.WebControls.TextBox TextBoxMaxKr;
		protected System.Web.UI.WebControls.Label Label24;
		protected System.Web.UI.WebControls.Label Label25;
		protected System.Web.UI.WebControls.Label Label26;
		protected System.Web.UI.WebControls.Label Label27;
		protected System.Web.UI.WebControls.Label Label28;
		protected System.Web.UI.WebControls.TextBox TextBoxMinKr;
		protected System.Web.UI.WebControls.Label lblParamProc;
		protected System.Web.UI.WebControls.Label lblIndOshot;
		protected System.Web.UI.WebControls.Label lblIndTime;
		protected System.Web.UI.WebControls.Label lblParam;
		protected System.Web.UI.WebControls.Label lblIndPerf;
		protected System.Web.UI.WebControls.Label lblSec;
		protected System.Web.UI.WebControls.Label lblNoGen;
		protected System.Web.UI.WebControls.Label lblBestOshot;
		protected System.Web.UI.WebControls.Label lblBestTime;
		protected System.Web.UI.WebControls.Label lblPerf;
		protected System.Web.UI.WebControls.Label lblRestr;
		protected System.Web.UI.WebControls.Button ButtonDisplay;
		protected System.Web.UI.WebControls.HyperLink lnkHelp;
		/// <summary>
		/// Its state is sent as NoChromIn in lowercase, "true" or "false", which is the form
		/// DrawingForm tests for.
		/// </summary>
		protected System.Web.UI.WebControls.CheckBox CheckBoxNoChromIn;

		/// <summary>
		/// Kept as a field because Page_PreRender reads the difference texts from it after
		/// ApplyLocaleStrings sets it during Page_Load.
		/// </summary>
		private ResourceManager resMan;

		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.ButtonDisplay.Click += new System.EventHandler(this.ButtonAfiseaza_Click);
			this.ButtonCalculeaza.ServerClick += new System.EventHandler(this.ButtonCalculeaza_ServerClick);
			this.Load += new System.EventHandler(this.Page_Load);		
			this.PreRender += new System.EventHandler(this.Page_PreRender);
		}
		#endregion

		/// <summary>
		/// Load runs before the button handlers and PreRender, so the labels and resMan are ready
		/// for them.
		/// </summary>
		private void Page_Load(object sender, System.EventArgs e)
		{
			// Culture
			if (Request.UserLanguages != null)
			{
				// Culture is set on every request, button postbacks included, unless the browser
				// lists no language. ApplyLocaleStrings then uses the thread's UI culture.
				string strUserLang = Request.UserLanguages[0]; 
				CultureInfo ci = CultureInfo.CreateSpecificCulture(strUserLang);
				Thread.CurrentThread.CurrentCulture = ci;
				Thread.CurrentThread.CurrentUICulture = new CultureInfo(strUserLang);
			}

			ApplyLocaleStrings();
		}

		/// <summary>
		/// A request without tt leaves the result controls as the markup sets them; DrawingForm
		/// adds tt when it opens this page with results.
		/// </summary>
		private void Page_PreRender(object sender, System.EventArgs e)
		{
			if(Request.QueryString["tt"]!=null)
			{
				//show the results
				lblParam.Visible=true;
				Label14.Visible=true;
				Label15.Visible=true;
				Label16.Visible=true;
				lblIndPerf.Visible=true;
				lblIndTime.Visible=true;
				lblSec.Visible=true;
				lblIndOshot.Visible=true;
				Label21.Visible=true;
				TextBoxKr.Visible=true;
				TextBoxTi.Visible=true;
				TextBoxTd.Visible=true;
				TextBoxTt.Visible=true;
				TextBoxSreg.Visible=true;
				//enabled button for display the result
				ButtonDisplay.Enabled=true;

				// When an earlier tt text is stored and differs, the signed difference is shown
				// with a resource suffix. A previous value of 3.5 and a new value of 3 give -0.5;
				// a new value of 4 gives 0.5, which gets a "+" prefix. On the first result nothing
				// is stored yet, so neither text is set.
				if((Session["tt"]!=null)&(Request.QueryString["tt"]!=(string)Session["tt"]))
				{
					LabelDTt.Text=(XmlConvert.ToSingle(Request.QueryString["tt"])-XmlConvert.ToSingle((string)Session["tt"])).ToString()+resMan.GetString("TxtThanTt");
					if(LabelDTt.Text.StartsWith("-")==false)
						LabelDTt.Text="+"+LabelDTt.Text;
				}
				else if(Request.QueryString["tt"]==(string)Session["tt"])
					LabelDTt.Text=resMan.GetString("TxtSameTt");
				
				// The same comparison is made for suprareglaj, which DrawingForm sends already
				// multiplied by 100.
				if((Session["suprareglaj"]!=null)&(Request.QueryString["suprareglaj"]!=(string)Session["suprareglaj"]))
				{
					LabelDSreg.Text=(XmlConvert.ToSingle(Request.QueryString["suprareglaj"])-XmlConvert.ToSingle((string)Session["suprareglaj"])).ToString()+resMan.GetString("TxtThanOshot");
					if(LabelDSreg.Text.StartsWith("-")==false)
						LabelDSreg.Text="+"+LabelDSreg.Text;
				}
				else if(Request.QueryString["suprareglaj"]==(string)Session["suprareglaj"])
					LabelDSreg.Text=resMan.GetString("TxtSameOshot");

				// The result and input boxes are refilled from the query string, so the next
				// compute or display sends the same inputs again.
				TextBoxTt.Text=Request.QueryString["tt"];
				TextBoxSreg.Text=Request.QueryString["suprareglaj"];
				TextBoxTd.Text=Request.QueryString["Td"];
				TextBoxTi.Text=Request.QueryString["Ti"];
				TextBoxKr.Text=Request.QueryString["Kr"];

				TextBoxA.Text=Request.QueryString["a"];
				TextBoxB.Text=Request.QueryString["b"];
				TextBoxC.Text=Request.QueryString["c"];
				TextBoxKp.Text=Request.QueryString["Kp"];
				TextBoxMAXGEN.Text=Request.QueryString["MAXGEN"];
				TextBoxMinKr.Text=Request.QueryString["minKr"];
				TextBoxMinTi.Text=Request.QueryString["minTi"];
				TextBoxMinTd.Text=Request.QueryString["minTd"];
				TextBoxMaxKr.Text=Request.QueryString["maxKr"];
				TextBoxMaxTi.Text=Request.QueryString["maxTi"];
				TextBoxMaxTd.Text=Request.QueryString["maxTd"];
                // Convert.ToBoolean accepts "true" or "false" in any letter case, and a missing
                // value gives false.
                CheckBoxNoChromIn.Checked = Convert.ToBoolean(Request.QueryString["NoChromIn"]);

				// Stored as text so that the next result is compared with this one; these keys are
				// separate from the tt2 value DrawingForm keeps for drawing.
				Session["tt"]=TextBoxTt.Text;
				Session["suprareglaj"]=TextBoxSreg.Text;
			}

		}
		/// <summary>
		/// Picks the wait page from the first two letters of the browser's first language, such as
		/// "fr" from "fr-FR", with "en" when none is listed. All three branches send the same
		/// inputs with inKr, inTi and inTd set to 0. The wait page fills "contents" until
		/// DrawingForm replaces it with this page.
		/// </summary>
		private void ButtonCalculeaza_ServerClick(object sender, System.EventArgs e)
		{
			string culture = Request.UserLanguages != null ? Request.UserLanguages[0] : "en"; 
			culture = culture.Substring(0, 2);
			switch(culture)
            {  
                case "fr":
					Response.Write("<SCRIPT>window.open('DrawingForm.aspx?a="+HttpUtility.UrlEncode(TextBoxA.Text)+"&b="+HttpUtility.UrlEncode(TextBoxB.Text)+"&c="+HttpUtility.UrlEncode(TextBoxC.Text)+"&Kp="+HttpUtility.UrlEncode(TextBoxKp.Text)+"&MAXGEN="+HttpUtility.UrlEncode(TextBoxMAXGEN.Text)+"&NoChromIn="+CheckBoxNoChromIn.Checked.ToString().ToLower()+"&ticks="+DateTime.Now.Ticks.ToString()+"&CTt="+HttpUtility.UrlEncode(slider1.Value)+"&minKr="+HttpUtility.UrlEncode(TextBoxMinKr.Text)+"&minTi="+HttpUtility.UrlEncode(TextBoxMinTi.Text)+"&minTd="+HttpUtility.UrlEncode(TextBoxMinTd.Text)+"&maxKr="+HttpUtility.UrlEncode(TextBoxMaxKr.Text)+"&maxTi="+HttpUtility.UrlEncode(TextBoxMaxTi.Text)+"&maxTd="+HttpUtility.UrlEncode(TextBoxMaxTd.Text)+"&inKr=0&inTi=0&inTd=0','main');window.open('PleaseWait_fr.htm','contents');</SCRIPT>");
					break; 
                case "ro":
					Response.Write("<SCRIPT>window.open('DrawingForm.aspx?a="+HttpUtility.UrlEncode(TextBoxA.Text)+"&b="+HttpUtility.UrlEncode(TextBoxB.Text)+"&c="+HttpUtility.UrlEncode(TextBoxC.Text)+"&Kp="+HttpUtility.UrlEncode(TextBoxKp.Text)+"&MAXGEN="+HttpUtility.UrlEncode(TextBoxMAXGEN.Text)+"&NoChromIn="+CheckBoxNoChromIn.Checked.ToString().ToLower()+"&ticks="+DateTime.Now.Ticks.ToString()+"&CTt="+HttpUtility.UrlEncode(slider1.Value)+"&minKr="+HttpUtility.UrlEncode(TextBoxMinKr.Text)+"&minTi="+HttpUtility.UrlEncode(TextBoxMinTi.Text)+"&minTd="+HttpUtility.UrlEncode(TextBoxMinTd.Text)+"&maxKr="+HttpUtility.UrlEncode(TextBoxMaxKr.Text)+"&maxTi="+HttpUtility.UrlEncode(TextBoxMaxTi.Text)+"&maxTd="+HttpUtility.UrlEncode(TextBoxMaxTd.Text)+"&inKr=0&inTi=0&inTd=0','main');window.open('PleaseWait_ro.htm','contents');</SCRIPT>");
					break; 
                default: //en
					Response.Write("<SCRIPT>window.open('DrawingForm.aspx?a="+HttpUtility.UrlEncode(TextBoxA.Text)+"&b="+HttpUtility.UrlEncode(TextBoxB.Text)+"&c="+HttpUtility.UrlEncode(TextBoxC.Text)+"&Kp="+HttpUtility.UrlEncode(TextBoxKp.Text)+"&MAXGEN="+HttpUtility.UrlEncode(TextBoxMAXGEN.Text)+"&NoChromIn="+CheckBoxNoChromIn.Checked.ToString().ToLower()+"&ticks="+DateTime.Now.Ticks.ToString()+"&CTt="+HttpUtility.UrlEncode(slider1.Value)+"&minKr="+HttpUtility.UrlEncode(TextBoxMinKr.Text)+"&minTi="+HttpUtility.UrlEncode(TextBoxMinTi.Text)+"&minTd="+HttpUtility.UrlEncode(TextBoxMinTd.Text)+"&maxKr="+HttpUtility.UrlEncode(TextBoxMaxKr.Text)+"&maxTi="+HttpUtility.UrlEncode(TextBoxMaxTi.Text)+"&maxTd="+HttpUtility.UrlEncode(TextBoxMaxTd.Text)+"&inKr=0&inTi=0&inTd=0','main');window.open('PleaseWait_en.htm','contents');</SCRIPT>");
					break; 
			}
		}
		/// <summary>
		/// Sends the same inputs, but with the current Kr, Ti and Td boxes as inKr, inTi and inTd,
		/// and opens no wait page; DrawingForm still recomputes because "a" is present.
		/// </summary>
		private void ButtonAfiseaza_Click(object sender, System.EventArgs e)
		{
			Response.Write("<SCRIPT>window.open('DrawingForm.aspx?a="+HttpUtility.UrlEncode(TextBoxA.Text)+"&b="+HttpUtility.UrlEncode(TextBoxB.Text)+"&c="+HttpUtility.UrlEncode(TextBoxC.Text)+"&Kp="+HttpUtility.UrlEncode(TextBoxKp.Text)+"&MAXGEN="+HttpUtility.UrlEncode(TextBoxMAXGEN.Text)+"&NoChromIn="+CheckBoxNoChromIn.Checked.ToString().ToLower()+"&CTt="+HttpUtility.UrlEncode(slider1.Value)+"&minKr="+HttpUtility.UrlEncode(TextBoxMinKr.Text)+"&minTi="+HttpUtility.UrlEncode(TextBoxMinTi.Text)+"&minTd="+HttpUtility.UrlEncode(TextBoxMinTd.Text)+"&maxKr="+HttpUtility.UrlEncode(TextBoxMaxKr.Text)+"&maxTi="+HttpUtility.UrlEncode(TextBoxMaxTi.Text)+"&maxTd="+HttpUtility.UrlEncode(TextBoxMaxTd.Text)+"&inKr="+HttpUtility.UrlEncode(TextBoxKr.Text)+"&inTi="+HttpUtility.UrlEncode(TextBoxTi.Text)+"&inTd="+HttpUtility.UrlEncode(TextBoxTd.Text)+"&ticks="+DateTime.Now.Ticks.ToString()+"','main');</SCRIPT>");
		}
		/// <summary>
		/// Strings are looked up for the thread's UI culture, so this must run after the culture
		/// setup in Page_Load; a missing resource gives null text.
		/// </summary>
		private void ApplyLocaleStrings()
		{
			// Get strings from resources
			resMan = new ResourceManager("RTGA.MainForm", Assembly.GetExecutingAssembly());
			lblParamProc.Text=resMan.GetString("LblParamProc");
			lblRestr.Text=resMan.GetString("LblRestr");
			lblPerf.Text=resMan.GetString("LblPerf");
			lblBestOshot.Text=resMan.GetString("LblBestOshot");
			lblBestTime.Text=resMan.GetString("LblBestTt");
			lblNoGen.Text=resMan.GetString("LblNoGen");
			ButtonDisplay.Text=resMan.GetString("LblShowResp");
			ButtonDisplay.ToolTip=resMan.GetString("InfoShowResp");
			// ButtonCalculeaza is an HTML input control, so its caption is set through Value.
			ButtonCalculeaza.Value=resMan.GetString("LblCompResp");
			CheckBoxNoChromIn.Text=resMan.GetString("LblNoChromIn");
			
			lblParam.Text=resMan.GetString("LblParam");
			lblIndPerf.Text=resMan.GetString("LblIndPerf");
			lblIndTime.Text=resMan.GetString("LblIndTime");
			lblIndOshot.Text=resMan.GetString("LblIndOshot");
			lblSec.Text=resMan.GetString("LblSec");
			lnkHelp.Text=resMan.GetString("TxtHelp");
		}
		}
}

using System;
using System.ComponentModel;
using System.Reflection;
using System.Resources;
using System.Threading;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Globalization;

namespace RTGA
{
	/// <summary>
	/// Summary description for banner.
	/// </summary>
	public class banner : System.Web.UI.Page
	{
        protected System.Web.UI.WebControls.Label Label2;
        protected System.Web.UI.WebControls.Label Label1;
        string strTitle;

		private void Page_Load(object sender, System.EventArgs e)
		{
			// Culture
			if (Request.UserLanguages != null)
			{
				// Each request sets the culture from the browser's first listed language; one that
				// lists none keeps the server's.
				string strUserLang = Request.UserLanguages[0]; 
				CultureInfo ci = CultureInfo.CreateSpecificCulture(strUserLang);
				Thread.CurrentThread.CurrentCulture = ci;
				// CurrentCulture needs a specific culture, so "fr" becomes fr-FR. The UI culture
				// keeps the browser's tag for resource lookup.
				Thread.CurrentThread.CurrentUICulture = new CultureInfo(strUserLang);
			}

			GetLocaleStrings();
			Label1.Text = strTitle;
		}

		private void GetLocaleStrings()
		{
			// Get strings from resources
			ResourceManager resMan = new ResourceManager("RTGA.banner", Assembly.GetExecutingAssembly());
			// GetString uses the current UI culture, so this call must come after the culture is
			// set.
			strTitle = resMan.GetString("Title");
		}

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
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	}
}

/*
 * Runs a computation on the parameters in the query string and draws the resulting responses as a
 * JPEG. A request carrying "a" parses the parameters and stores most of them in session state. It
 * passes them as 1x1 matrices to multarg.csMultArg and saves the returned curves back into the
 * session. It then writes a script that opens MainForm.aspx with the results and reopens this page
 * with draw=true. That second request renders from those session values in DrawResponse, so it
 * depends on an earlier computing request in the same session.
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
using System.Drawing.Imaging;
using System.Xml;
using System.Globalization;

namespace RTGA
{
	/// <summary>
	/// Summary description for DrawingForm.
	/// </summary>
	public class DrawingForm : System.Web.UI.Page
	{

		// parameters
		/// <summary>
		/// Every parameter is a 1x1 matrix because csMultArg takes double[,] arguments.
		/// </summary>
		double[,] a=new double[1,1];
		double[,] b=new double[1,1];
		double[,] c=new double[1,1];
		double[,] Kp=new double[1,1];
		double[,] MAXGEN=new double[1,1];
		double[,] Chrom_in=new double[1,1];
		double[,] CSreg=new double[1,1];
		double[,] CTt=new double[1,1];

		double[,] minKr =new double[1,1];
		double[,] minTi =new double[1,1];
		double[,] minTd =new double[1,1];

		double[,] maxKr =new double[1,1];
		double[,] maxTi =new double[1,1];
		double[,] maxTd =new double[1,1];

		/// <summary>
		/// inTd, inTi and inKr are filled straight from the query string, not through session state
		/// like the other parameters.
		/// </summary>
		double[,] inTd =new double[1,1];
		double[,] inTi =new double[1,1];
		double[,] inKr =new double[1,1];
        string strErrorQueryString;
        string strTitleDrawing;
        string strTitleGenetic;
        string strTitleKessler;

		private void GetLocaleStrings()
		{
			// Get strings from resources
			
			ResourceManager resMan = new ResourceManager("RTGA.DrawingForm", Assembly.GetExecutingAssembly());
			strErrorQueryString = resMan.GetString("ErrorQueryString");
			strTitleDrawing = resMan.GetString("TitleDrawing");
			strTitleGenetic = resMan.GetString("TitleGeneticResponse");
			strTitleKessler = resMan.GetString("TitleKesslerResponse");
		}

		void DrawResponse()
		{
			// The white 420x420 plot area starts at (30,30), so its bottom edge is at y=450 and
			// its right edge at x=450; the space below holds the axis labels, title and legend.
			int width=480;
			int height=620;
			int plotWidth=420;
			int plotHeight=420;

			Bitmap bmp = new Bitmap(width,height);
			
			Graphics graph = Graphics.FromImage(bmp);

			graph.FillRectangle(Brushes.LightGray, 0, 0, width, height);
			graph.FillRectangle(Brushes.White, 30, 30, plotWidth, plotHeight);

			double[,] y=(double [,])Session["y"];
			double[,] yKessler=(double [,])Session["yKessler"];
			double[,] t=(double [,])Session["t"];
			double[,] tKessler=(double [,])Session["tKessler"];
			// Each array has one column, so Length equals the row count and [m-1,0] is the last
			// time sample.
			int m=t.Length;
            double tmax=t[m-1,0];
			m=tKessler.Length;
			double tmaxKessler=tKessler[m-1,0];
			double Sreg=(double)Session["c2"];
			double tt=(double)Session["tt2"];
			// The time span shown is the larger of 4*tt and 32*Sreg, capped by the last time of
			// each curve: tt=2 and Sreg=0.5 give 8 and 16, so maxt=16, and a last time of 12
			// lowers it to 12.
			double maxt=4*tt;
			if(32*Sreg>maxt)
				maxt=32*Sreg;
			if(maxt>tmax)
				maxt=tmax;
			if(maxt>tmaxKessler)
				maxt=tmaxKessler;
			Font drawFont = new Font("Arial", 10);
			SolidBrush redBrush = new SolidBrush(Color.Red);
			SolidBrush blackBrush = new SolidBrush(Color.Black);
			SolidBrush greenBrush = new SolidBrush(Color.Green);
			Pen redPen=new Pen(redBrush, 1);
			Pen blackPen=new Pen(blackBrush, 1);
			Pen greenPen=new Pen(greenBrush, 1);

			// Five ticks split the time axis evenly; time maps to x = 30 + plotWidth*time/maxt, so
			// tick l always lands at 84*l+30 pixels, from 114 to 450.
			for(int l=1;l<=5;l++)
			{
				string value="";
				// When a tick step is under 1, the label is rounded to one decimal, so
				// 1.2000000000000002 shows as 1.2.
				if((int)(maxt/5)<1)
					try
					{
						value=Convert.ToString(Math.Round(l*(maxt/5),1));
					}
					catch
					{
						Page.RegisterClientScriptBlock("key1","<SCRIPT>alert('"+Convert.ToString(l*(maxt/5))+"');</SCRIPT>");
					}
				else
					value=Convert.ToString(l*(int)(maxt/5));
				graph.DrawString(value, drawFont, blackBrush, (float)((plotWidth/maxt)*l*maxt/5+25), 455);

				graph.DrawLine(blackPen, (float)((plotWidth/maxt)*l*maxt/5+30), 450, (float)((plotWidth/maxt)*l*maxt/5+30), 445);
			}

			// Values map to y = 450 - 200*value, so 0 is the bottom edge, 1.0 is at 250 and 2.0 is
			// at 50. A segment is drawn only when its end time is below maxt, so each curve stops
			// short of the right edge.
			for(int i=0;i<y.Length-1;i++)
			{
				if(t[i+1,0]<maxt)	
				graph.DrawLine(redPen, (float)(30+plotWidth*t[i,0]/maxt), (float)(450-(y[i,0]*200)), (float)(30+plotWidth*t[i+1,0]/maxt), (float)(450-(y[i+1,0]*200)));
			}
			for(int i=0;i<yKessler.Length-1;i++)
			{
				if(tKessler[i+1,0]<maxt)
				graph.DrawLine(greenPen, (float)(30+plotWidth*tKessler[i,0]/maxt), (float)(450-(yKessler[i,0]*200)), (float)(30+plotWidth*tKessler[i+1,0]/maxt), (float)(450-(yKessler[i+1,0]*200)));
			}

			//y
			graph.DrawString("1.0", drawFont, blackBrush, 5, 243);
			// These ticks at 250, 350, 150 and 50 match the 200-pixels-per-unit scale of the
			// curves.
			graph.DrawLine(blackPen, (float)30, (float)250, (float)33, (float)250);

			graph.DrawString("0.5", drawFont, blackBrush, 5, 343);
			graph.DrawLine(blackPen, (float)30, (float)350, (float)33, (float)350);

			graph.DrawString("1.5", drawFont, blackBrush, 5, 143);
			graph.DrawLine(blackPen, (float)30, (float)150, (float)33, (float)150);

			graph.DrawString("2.0", drawFont, blackBrush, 5, 43);
			graph.DrawLine(blackPen, (float)30, (float)50, (float)33, (float)50);

			//title
			Font titleFont = new Font("Arial", 12, FontStyle.Bold);
			graph.DrawString(strTitleDrawing, titleFont, blackBrush, 85, 500);
	
			// The red and green legend lines use the same pens as the two curves.
			graph.DrawLine(redPen, (float)100, (float)550, (float)125, (float)550);
			
			graph.DrawString(strTitleGenetic, drawFont, blackBrush, 135, 543);	
			graph.DrawLine(greenPen, (float)100, (float)570, (float)125, (float)570);
			
			graph.DrawString(strTitleKessler, drawFont, blackBrush, 135, 563);


			// The image is the whole response body; all the GDI+ objects created above are
			// disposed after it is written.
			Response.ContentType="image/JPEG";
			bmp.Save(Response.OutputStream,ImageFormat.Jpeg);
			foreach(IDisposable drawn in new IDisposable[]{redPen, blackPen, greenPen, redBrush, blackBrush, greenBrush, drawFont, titleFont, graph, bmp})
				drawn.Dispose();

		}
		/// <summary>
		/// Handles two kinds of request: one with "a" computes and stores results, and one with
		/// draw=true renders the chart.
		/// </summary>
		private void Page_Load(object sender, System.EventArgs e)
		{
			// Culture
			if (Request.UserLanguages != null)
			{
				string strUserLang = Request.UserLanguages[0]; 
				CultureInfo ci = CultureInfo.CreateSpecificCulture(strUserLang);
				Thread.CurrentThread.CurrentCulture = ci;
				Thread.CurrentThread.CurrentUICulture = new CultureInfo(strUserLang);
			}

			GetLocaleStrings();

		 if(Request.QueryString["a"]!=null)
			{
			// If a value fails to parse, the error is alerted and nothing is computed.
			try
			{
				// XmlConvert reads culture-independent number text, so "." is the decimal point
				// whatever culture was set above; text such as "1,5" lands in the catch.
				Session["a"]=XmlConvert.ToDouble(Request.QueryString["a"]);
				Session["b"]=XmlConvert.ToDouble(Request.QueryString["b"]);
				Session["c"]=XmlConvert.ToDouble(Request.QueryString["c"]);
				Session["Kp"]=XmlConvert.ToDouble(Request.QueryString["Kp"]);
				Session["MAXGEN"]=XmlConvert.ToDouble(Request.QueryString["MAXGEN"]);			
				Session["CTt"]=XmlConvert.ToDouble(Request.QueryString["CTt"]);
				Session["minKr"]=XmlConvert.ToDouble(Request.QueryString["minKr"]);
				Session["minTi"]=XmlConvert.ToDouble(Request.QueryString["minTi"]);
				Session["minTd"]=XmlConvert.ToDouble(Request.QueryString["minTd"]);
				Session["maxKr"]=XmlConvert.ToDouble(Request.QueryString["maxKr"]);
				Session["maxTi"]=XmlConvert.ToDouble(Request.QueryString["maxTi"]);
				Session["maxTd"]=XmlConvert.ToDouble(Request.QueryString["maxTd"]);
				inKr[0,0]=XmlConvert.ToDouble(Request.QueryString["inKr"]);
				inTi[0,0]=XmlConvert.ToDouble(Request.QueryString["inTi"]);
				inTd[0,0]=XmlConvert.ToDouble(Request.QueryString["inTd"]);
			}
			catch
			{
               Page.RegisterClientScriptBlock("key2","<SCRIPT>alert('"+strErrorQueryString+"');</SCRIPT>");
				return;
			}
				// CSreg is derived rather than sent: CTt=4 gives 14-4=10.
				Session["CSreg"]=14-XmlConvert.ToDouble(Request.QueryString["CTt"]);

				a[0,0]=(double)Session["a"];
				b[0,0]=(double)Session["b"];
				c[0,0]=(double)Session["c"];
				Kp[0,0]=(double)Session["Kp"];
				CSreg[0,0]=(double)Session["CSreg"];
				CTt[0,0]=(double)Session["CTt"];
				MAXGEN[0,0]=(double)Session["MAXGEN"];
				minKr[0,0]=(double)Session["minKr"];
				minTi[0,0]=(double)Session["minTi"];
				minTd[0,0]=(double)Session["minTd"];
				maxKr[0,0]=(double)Session["maxKr"];
				maxTi[0,0]=(double)Session["maxTi"];
				maxTd[0,0]=(double)Session["maxTd"];
                

				// The chromosome from the previous run is reused only when NoChromIn is exactly
				// "false", as MainForm sends it; otherwise a 1x1 matrix holding 9 is passed.
				if((Session["Chrom"]!=null)&(Request.QueryString["NoChromIn"] == "false"))
                    Chrom_in = (double[,])Session["Chrom"];
				else
					Chrom_in[0,0]=9;
				multarg m=new multarg();

				double[,] tt=new double[1,1];
				double[,] suprareglaj=new double[1,1];
				double[,] Kr=new double[1,1];
				double[,] Ti=new double[1,1];
				double[,] Td=new double[1,1];
				double[,] y=new double[1,1];
				double[,] t=new double[1,1];
				double[,] Chrom_out=new double[1,1];
				double[,] yKessler=new double[1,1];
				double[,] tKessler=new double[1,1];

				m.csMultArg(ref tt,ref suprareglaj, ref Kr, ref Ti, ref Td, ref Chrom_out,ref y,ref t, ref yKessler,ref tKessler , a, b, c, Kp, MAXGEN, Chrom_in, CSreg, CTt,minKr,minTi,minTd,maxKr,maxTi,maxTd,inKr,inTi,inTd);
				// Chrom_out becomes the input chromosome of the next run in this session, and the
				// curves, tt2 and c2 are kept for the draw=true request.
				Session["Chrom"]=Chrom_out;
				Session["y"]=y;
				Session["t"]=t;
				Session["yKessler"]=yKessler;
				Session["tKessler"]=tKessler;
				Session["tt2"]=tt[0,0];
				Session["c2"]=c[0,0];
				// suprareglaj is sent multiplied by 100, and the ticks value makes each URL differ
				// from the previous one. MainForm opens in "contents" and this page opens in
				// "main" with draw=true, rendering from the session values set just above.
				Response.Write("<SCRIPT>window.open('MainForm.aspx?tt="+XmlConvert.ToString(tt[0,0])+"&suprareglaj="+XmlConvert.ToString(suprareglaj[0,0]*100)+"&Kr="+XmlConvert.ToString(Kr[0,0])+"&Ti="+XmlConvert.ToString(Ti[0,0])+"&Td="+XmlConvert.ToString(Td[0,0])+"&a="+XmlConvert.ToString(a[0,0])+"&b="+XmlConvert.ToString(b[0,0])+"&c="+XmlConvert.ToString(c[0,0])+"&Kp="+XmlConvert.ToString(Kp[0,0])+"&MAXGEN="+XmlConvert.ToString(MAXGEN[0,0])+"&minKr="+XmlConvert.ToString(minKr[0,0])+"&minTi="+XmlConvert.ToString(minTi[0,0])+"&minTd="+XmlConvert.ToString(minTd[0,0])+"&maxKr="+XmlConvert.ToString(maxKr[0,0])+"&maxTi="+XmlConvert.ToString(maxTi[0,0])+"&maxTd="+XmlConvert.ToString(maxTd[0,0])+"&NoChromIn="+HttpUtility.UrlEncode(Request.QueryString["NoChromIn"])+"&ticks="+DateTime.Now.Ticks.ToString()+"','contents'); window.open('DrawingForm.aspx?draw=true&ticks="+DateTime.Now.Ticks.ToString()+"','main');</SCRIPT>");
			}

			// A draw request carries no "a", so it skips the computation and only renders.
			if(Request.QueryString["draw"]=="true")
				DrawResponse();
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

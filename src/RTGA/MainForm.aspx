<%@ Page language="c#" Codebehind="MainForm.aspx.cs" AutoEventWireup="false" Inherits="RTGA.MainForm" %>
<html>
<head><title>RTGA</title></head>
<body onload="document.getElementById('range').value=document.getElementById('slider1').value">
<form id="Form1" method="post" runat="server">
<p><b><asp:Label id="lblParamProc" runat="server" /></b></p>
<table>
<tr><td><asp:Label id="Label3" runat="server" Text="a" /></td><td><asp:TextBox id="TextBoxA" runat="server" Text="10" /></td></tr>
<tr><td><asp:Label id="Label4" runat="server" Text="b" /></td><td><asp:TextBox id="TextBoxB" runat="server" Text="5" /></td></tr>
<tr><td><asp:Label id="Label6" runat="server" Text="c" /></td><td><asp:TextBox id="TextBoxC" runat="server" Text="1" /></td></tr>
<tr><td><asp:Label id="Label8" runat="server" Text="Kp" /></td><td><asp:TextBox id="TextBoxKp" runat="server" Text="2" /></td></tr>
</table>
<p><b><asp:Label id="lblRestr" runat="server" /></b></p>
<table>
<tr><td></td><td><asp:Label id="Label24" runat="server" Text="min" /></td><td><asp:Label id="Label25" runat="server" Text="max" /></td></tr>
<tr><td><asp:Label id="Label26" runat="server" Text="Kr" /></td><td><asp:TextBox id="TextBoxMinKr" runat="server" Text="0.1" /></td><td><asp:TextBox id="TextBoxMaxKr" runat="server" Text="20" /></td></tr>
<tr><td><asp:Label id="Label27" runat="server" Text="Ti" /></td><td><asp:TextBox id="TextBoxMinTi" runat="server" Text="1" /></td><td><asp:TextBox id="TextBoxMaxTi" runat="server" Text="20" /></td></tr>
<tr><td><asp:Label id="Label28" runat="server" Text="Td" /></td><td><asp:TextBox id="TextBoxMinTd" runat="server" Text="1" /></td><td><asp:TextBox id="TextBoxMaxTd" runat="server" Text="20" /></td></tr>
</table>
<p><b><asp:Label id="lblPerf" runat="server" /></b><br>
<asp:Label id="lblBestOshot" runat="server" />
<input type="range" id="range" min="0" max="14" value="7" oninput="document.getElementById('slider1').value=this.value">
<asp:Label id="lblBestTime" runat="server" />
<input type="hidden" id="slider1" runat="server" value="7"></p>
<p><asp:Label id="lblNoGen" runat="server" /> <asp:TextBox id="TextBoxMAXGEN" runat="server" Text="20" /><br>
<asp:CheckBox id="CheckBoxNoChromIn" runat="server" Checked="true" /></p>
<p><input type="submit" id="ButtonCalculeaza" runat="server">
<asp:Button id="ButtonDisplay" runat="server" Enabled="false" />
<asp:HyperLink id="lnkHelp" runat="server" NavigateUrl="Help.htm" Target="main" /></p>
<p><b><asp:Label id="lblParam" runat="server" Visible="false" /></b></p>
<table>
<tr><td><asp:Label id="Label14" runat="server" Text="Kr" Visible="false" /></td><td><asp:TextBox id="TextBoxKr" runat="server" Visible="false" /></td></tr>
<tr><td><asp:Label id="Label15" runat="server" Text="Ti" Visible="false" /></td><td><asp:TextBox id="TextBoxTi" runat="server" Visible="false" /></td></tr>
<tr><td><asp:Label id="Label16" runat="server" Text="Td" Visible="false" /></td><td><asp:TextBox id="TextBoxTd" runat="server" Visible="false" /></td></tr>
</table>
<p><b><asp:Label id="lblIndPerf" runat="server" Visible="false" /></b></p>
<table>
<tr><td><asp:Label id="lblIndTime" runat="server" Visible="false" /></td><td><asp:TextBox id="TextBoxTt" runat="server" Visible="false" /> <asp:Label id="lblSec" runat="server" Visible="false" /></td><td><asp:Label id="LabelDTt" runat="server" /></td></tr>
<tr><td><asp:Label id="lblIndOshot" runat="server" Visible="false" /></td><td><asp:TextBox id="TextBoxSreg" runat="server" Visible="false" /> <asp:Label id="Label21" runat="server" Text="%" Visible="false" /></td><td><asp:Label id="LabelDSreg" runat="server" /></td></tr>
</table>
</form>
</body>
</html>

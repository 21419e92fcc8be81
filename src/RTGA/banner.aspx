<%@ Page language="c#" Codebehind="banner.aspx.cs" AutoEventWireup="false" Inherits="RTGA.banner" %>
<html>
<body>
<h2><asp:Label id="Label1" runat="server" /></h2>
</body>
</html>

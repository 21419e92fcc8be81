<%@ Page language="c#" Codebehind="DrawingForm.aspx.cs" AutoEventWireup="false" Inherits="RTGA.DrawingForm" %>
<html>
<body>
<form id="Form1" method="post" runat="server"></form>
</body>
</html>

<%@ Application Codebehind="Global.asax.cs" Inherits="RTGA.Global" %>

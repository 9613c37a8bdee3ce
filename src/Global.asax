<%@ Application Codebehind="Global.asax.cs" Inherits="Project4Geeks.MvcApplication" Language="C#" %>

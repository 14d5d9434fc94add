<%@ Application Inherits="Site.SiteApplication" Language="C#" %>

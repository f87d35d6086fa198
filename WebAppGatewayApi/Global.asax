<%@ Application Inherits="WebAppGatewayApi.WebApiApplication" Language="C#" %>

<%@ Application Codebehind="WebApiApplication.cs" Inherits="IndicatorGatewayApi.WebApiApplication" Language="C#" %>

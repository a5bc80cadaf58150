<%@ Page Language="C#" AutoEventWireup="true" ValidateRequest="false" Inherits="QQRobotInterface._Default" %>

<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="MainpageSettings.aspx.cs" Inherits="MainpageSettings" %>

<%@ Control Language="C#" AutoEventWireup="true" CodeBehind="UserControl_UniquePageIdControl.ascx.cs" Inherits="UserControl_UniquePageIdControl" %>

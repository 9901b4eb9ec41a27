<%@ Control Language="C#" AutoEventWireup="true" CodeBehind="UniquePageIdControl.ascx.cs" Inherits="UserControl_UniquePageIdControl" %>

<%@ Page Language="C#" AutoEventWireup="true" CodeFile="senddata.aspx.cs" Inherits="PaymentGateway_SendData" %>

<%@ Page Language="C#" %>
<%@ Register Assembly="SimpleControls.Web" Namespace="SimpleControls.Web" TagPrefix="sc" %>
<html>
<head><title>SimplePopup</title></head>
<body>
  <form runat="server">
    <h1><%= new SimpleControls.SimpleAppSettings(SimpleControls.SimpleAppSettings.ConfigTypes.WebConfig).GetValue("PopupTitle") %></h1>
    <sc:SimplePopup ID="popup1" runat="server" />
    <a href="#" onclick="popup1.show(120, 80, 'Hello from <b>SimplePopup</b>'); return false;">Show</a>
    <a href="#" onclick="popup1.hide(); return false;">Hide</a>
  </form>
</body>
</html>

/*
 * Renders the sample site's Default.aspx through PageHost and checks that the page contains the
 * hidden popup div, its script object and the title. It then requests the page's WebResource.axd
 * script through the same host and checks that the served script defines SimplePopup.
 */
using System;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;
using PopupHost;
using Xunit;

namespace SimpleControls.Tests
{
    public class WebTests
    {
        [Fact]
        public void PopupPageCarriesTheBoxAndServesItsScript()
        {
            PageHost host = PageHost.Create(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "site"));
            string html = host.Process("Default.aspx", "");

            Assert.Contains("<div id=\"popup1\" name=\"popup1\" style=\"display:none;", html);
            Assert.Contains("var popup1=new SimplePopup('popup1');", html);
            // The title comes from the site's web.config, read through SimpleAppSettings.
            Assert.Contains("<h1>SimplePopup example</h1>", html);

            // Group 1 is the handler path without its leading slash and group 2 the query; the
            // query is HTML-encoded inside the attribute, so it is decoded before the request.
            Match include = Regex.Match(html, "<script src=\"/(WebResource\\.axd)\\?([^\"]+)\"");
            Assert.True(include.Success);
            string script = host.Process(include.Groups[1].Value, WebUtility.HtmlDecode(include.Groups[2].Value));
            Assert.Contains("function SimplePopup(id)", script);
            Assert.Contains("SimplePopup.prototype.hide", script);
        }
    }
}

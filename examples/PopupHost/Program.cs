// Example host: serves the site folder over HTTP on 127.0.0.1 through ASP.NET hosted in process.
// It does the web server's part and no more.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Web;
using System.Web.Hosting;

namespace PopupHost
{
    /// <summary>
    /// Lives in the ASP.NET application's domain and renders one request there.
    /// </summary>
    public class PageHost : MarshalByRefObject
    {
        /// <summary>
        /// Copies the assemblies of this host and of the SimpleControls types into the site's bin
        /// folder, overwriting older copies, because ASP.NET loads the application's assemblies
        /// from there; then starts the application at virtual path / and returns a proxy to a
        /// PageHost living in that application's domain.
        /// </summary>
        public static PageHost Create(string siteFolder)
        {
            string bin = Path.Combine(siteFolder, "bin");
            Directory.CreateDirectory(bin);
            foreach (Type type in new[] { typeof(PageHost), typeof(SimpleControls.Web.SimplePopup), typeof(SimpleControls.SimpleAppSettings) })
                File.Copy(type.Assembly.Location, Path.Combine(bin, Path.GetFileName(type.Assembly.Location)), true);
            return (PageHost)ApplicationHost.CreateApplicationHost(typeof(PageHost), "/", siteFolder);
        }

        /// <summary>
        /// Runs one request for the page and query string through the ASP.NET pipeline and returns
        /// all the page wrote, as text.
        /// </summary>
        public string Process(string page, string query)
        {
            StringWriter writer = new StringWriter();
            HttpRuntime.ProcessRequest(new SimpleWorkerRequest(page, query, writer));
            return writer.ToString();
        }
    }

    public static class Program
    {
        public static void Main(string[] args)
        {
            // The port comes from the first argument, else 8080; int.Parse throws on an argument
            // that isn't a number.
            int port = args.Length > 0 ? int.Parse(args[0]) : 8080;
            PageHost host = PageHost.Create(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "site"));
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", port));
            listener.Start();
            Console.WriteLine("Serving http://127.0.0.1:{0}/Default.aspx", port);
            // Requests are served one at a time, in arrival order, until the process is stopped.
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                // The page name is the URL path without its leading slash; the site root gives an
                // empty name and so falls back to Default.aspx.
                string page = context.Request.Url.AbsolutePath.TrimStart('/');
                if (page.Length == 0)
                    page = "Default.aspx";
                byte[] body = Encoding.UTF8.GetBytes(host.Process(page, context.Request.Url.Query.TrimStart('?')));
                // Requests for .axd handlers are sent as JavaScript, everything else as HTML in
                // UTF-8, matching how body was encoded.
                context.Response.ContentType = page.EndsWith(".axd") ? "text/javascript" : "text/html; charset=utf-8";
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        }
    }
}

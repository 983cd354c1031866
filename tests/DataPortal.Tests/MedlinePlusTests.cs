/*
 * Checks MedlinePlusHelper.HttpPost against an HttpListener on loopback that serves one request. A
 * background task records the method, content type and body it receives. It then answers with text
 * padded by spaces and a CRLF, and the test expects HttpPost to return that text trimmed.
 */
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Xunit;

namespace DataPortal.Tests
{
    public class MedlinePlusTests
    {
        [Fact]
        public async Task HttpPost_PostsTheFormAndReturnsTheTrimmedAnswer()
        {
            // Binding a TcpListener to port 0 lets the system pick a free port. That port is then
            // released and reused for the HttpListener prefix.
            TcpListener tl = new TcpListener(IPAddress.Loopback, 0);
            tl.Start();
            int nPort = ((IPEndPoint)tl.LocalEndpoint).Port;
            tl.Stop();
            string sPrefix = "http://127.0.0.1:" + nPort + "/";
            HttpListener hl = new HttpListener();
            hl.Prefixes.Add(sPrefix);
            hl.Start();
            try
            {
                string sMethod = null, sType = null, sBody = null;
                Task t = Task.Run(() =>
                {
                    HttpListenerContext ctx = hl.GetContext();
                    sMethod = ctx.Request.HttpMethod;
                    sType = ctx.Request.ContentType;
                    sBody = new StreamReader(ctx.Request.InputStream).ReadToEnd();
                    byte[] b = Encoding.UTF8.GetBytes("  <feed xmlns=\"http://www.w3.org/2005/Atom\"/>\r\n");
                    ctx.Response.OutputStream.Write(b, 0, b.Length);
                    ctx.Response.Close();
                });

                Assert.Equal("<feed xmlns=\"http://www.w3.org/2005/Atom\"/>", MedlinePlusHelper.HttpPost(sPrefix + "service?x=1", "a=1&b=2"));
                // Awaiting the task makes the values it captured visible to the asserts below, and
                // rethrows anything the task failed on.
                await t;
                Assert.Equal("POST", sMethod);
                Assert.Equal("application/x-www-form-urlencoded", sType);
                Assert.Equal("a=1&b=2", sBody);
            }
            finally
            {
                hl.Close();
            }
        }
    }
}

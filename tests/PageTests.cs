using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Windows.Forms;
using Xunit;

namespace ZoomCtrl.Tests
{
    [Collection("Program")]
    public class PageTests
    {
        // Closing the window is checked when the tests end (ProgramCollection).
        [Fact]
        public void Start_ShowsTheAddressAsTextAndQRCode()
        {
            App.Start();
            string strText = null;
            Image image = null;
            App.OnUI(() =>
            {
                strText = App.Form.Controls["label1"].Text;
                image = ((PictureBox)App.Form.Controls["pictureBox1"]).Image;
            });
            Assert.Matches(@"^http://\d+\.\d+\.\d+\.\d+:8080/$", strText);
            Assert.Equal(PngBytes(new QRCodeUtil().generateQrCode(strText)), PngBytes(image));
        }

        [Fact]
        public void Page_ServesItsHtmlStyleScriptAndIcons()
        {
            App.Start();
            Assert.Equal(HTTPProxy.HTMLInitial, App.Get("/"));
            Assert.Equal(HTTPProxy.HTMLCSSStyle, App.Get("/css/change.css"));
            Assert.Equal(HTTPProxy.HTMLJScript, App.Get("/jscommon/change.js"));
            using (var apple = Image.FromStream(App.client.GetStreamAsync("/apple-touch-icon.png").Result))
            using (var android = Image.FromStream(App.client.GetStreamAsync("/android-chrome-256x256.png").Result))
            {
                Assert.Equal(new Size(180, 180), apple.Size);
                Assert.Equal(new Size(256, 256), android.Size);
                Assert.Equal(ImageFormat.Png, apple.RawFormat);
                Assert.Equal(ImageFormat.Png, android.RawFormat);
            }
        }

        [Fact]
        public void Post_AnswersWithTheRequestsHeaders()
        {
            App.Start();
            var request = new HttpRequestMessage(HttpMethod.Post, "/") { Content = new StringContent("x") };
            request.Headers.Add("X-Remote", "phone");
            var strText = App.client.SendAsync(request).Result.Content.ReadAsStringAsync().Result;
            Assert.Contains("you have sent headers:", strText);
            Assert.Contains("X-Remote: phone", strText);
            // A method that neither GET nor POST takes is still answered, not left hanging.
            Assert.True(App.client.SendAsync(new HttpRequestMessage(HttpMethod.Delete, "/")).Result.IsSuccessStatusCode);
        }

        // A browser polls on one keep-alive connection: each answer must be closed.
        [Fact]
        public void KeepAlive_EachRequestOnOneConnectionIsAnswered()
        {
            App.Start();
            using (var tcp = new TcpClient("127.0.0.1", 8080) { ReceiveTimeout = 10000 })
            {
                var stream = tcp.GetStream();
                var reader = new StreamReader(stream, Encoding.ASCII);
                foreach (var strPath in new[] { "/css/change.css", "/?stat=1", "/css/change.css" })
                {
                    var buf = Encoding.ASCII.GetBytes("GET " + strPath + " HTTP/1.1\r\nHost: 127.0.0.1:8080\r\n\r\n");
                    stream.Write(buf, 0, buf.Length);
                    Assert.Equal("HTTP/1.1 200 OK", reader.ReadLine());
                    int length = 0;
                    for (var strLine = reader.ReadLine(); strLine != ""; strLine = reader.ReadLine())
                    {
                        if (strLine.StartsWith("Content-Length:"))
                        {
                            length = int.Parse(strLine.Substring(15));
                        }
                    }
                    reader.ReadBlock(new char[length], 0, length);
                }
            }
        }

        private static byte[] PngBytes(Image image)
        {
            var ms = new MemoryStream();
            image.Save(ms, ImageFormat.Png);
            return ms.ToArray();
        }
    }
}

/*
 * Serves a small browser remote-control page over HTTP and passes its button presses to the
 * hosting form. HTTPProxy starts a background thread that runs a SimpleServer on portNumber and
 * checks a stop flag until stopProxy sets it. SimpleServer routes each GET by substrings of the
 * raw URL: to the embedded page, CSS and script, to resized icon PNGs, or to query handlers that
 * call Form1 and answer with a comma-separated status line. The embedded script polls that status
 * every 200 ms and uses it to recolor and relabel buttons and to open confirmation dialogs. The
 * form instance reaches SimpleServer through static fields, so the HTTPProxy constructor must set
 * it before the server is created.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Web;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Drawing;

namespace ZoomCtrl
{
    /// <summary>
    /// Owns the listener thread and holds the page, stylesheet and script text that SimpleServer
    /// serves.
    /// </summary>
    public class HTTPProxy
    {
        /// <summary>
        /// Created and started in the constructor; stopProxy waits on it and then aborts it.
        /// </summary>
        private Thread proxyThread;
        /// <summary>
        /// Kept as a string because it is concatenated both into the listener prefix and into the
        /// address returned by getServerURL, so one change moves both.
        /// </summary>
        public static string portNumber = "8080";
        /// <summary>
        /// Static so the SimpleServer constructor, running on the new thread, can copy it without
        /// being passed the form.
        /// </summary>
        public static Form1 callerFormInst;
        /// <summary>
        /// Each button's name and value become the query "sckey=value" that the script sends on
        /// click; KeyC's empty value still yields a non-null, empty sckey on the server, so it
        /// takes the shortcut branch with an empty string. The stylesheet and script links must
        /// match the substrings ProcessGetRequest looks for.
        /// </summary>
        public static string HTMLInitial = @"
<html>
<head>
<META http-equiv='Content-Type' content='text/html; charset=utf-8'>
<title>ZOOMリモートWEBサービス</title>
<link rel='stylesheet' type='text/css' href='css/change.css' media='all'>
<link rel='apple-touch-icon' href='/apple-touch-icon.png'>
<link rel='icon' type='image/png' href='/android-chrome-256x256.png'>
</head>
<body>
<h3 id='KeyH3' >ZOOMリモートWEBサービス</h3>
<button id='KeyA' name='sckey' value='%A'>マイクON/OFF</button>
<button id='KeyV' name='sckey' value='%V'>ビデオON/OFF</button>
<button id='KeyY' name='sckey' value='%Y'>挙手ボタンON/OFF</button>
<button id='KeyQ' name='sckey' value='%Q'>退出ウインドウON/OFF</button>
<button id='KeyU' name='sckey' value='%U'>参加者一覧ON/OFF</button>
<button id='KeyD' name='sckey' value='%D'>2ndスクリーン利用ON/OFF</button>
<button id='KeyS' name='sckey' value='%S'>スピーカー表示</button>
<button id='KeyG' name='sckey' value='%G'>ギャラリー表示</button>
<button id='KeyC' name='sckey' value=''>ステータス再表示</button>
<script type='text/javascript' src='jscommon/change.js'></script>
</body>
</html>";

        /// <summary>
        /// Served at /css/change.css; portrait orientation doubles text size to 48pt against 24pt
        /// in landscape, with wider margins and padding.
        /// </summary>
        public static string HTMLCSSStyle = @"
body {
  -webkit-text-size-adjust: 100%;
}
h3 {
  width: 95%;
  text-align: center;
  color: #000000;
}
button {
  width: 95%;
  align: center;
  text-align: center;
  display: block;
  color: #000000;
}
#iHeader.blink {
  animation: blinkEffect 1s ease infinite;
}
@media screen and (orientation: landscape) {
  h3 {
    margin: 15px;
    padding: 10px;
    font-size: 24pt;
  }
  button {
    margin: 15px;
    padding: 10px;
    font-size: 24pt;
  }
}
@media screen and (orientation: portrait) {
  h3 {
    margin: 25px;
    padding: 15px;
    font-size: 48pt;
  }
  button {
    margin: 25px;
    padding: 15px;
    font-size: 48pt;
  }
}";

        /// <summary>
        /// Served at /jscommon/change.js and loaded at the end of the body, so the buttons exist
        /// when initializeButtons runs. CBZoomButton reads the eight status fields by index in the
        /// order OutputStatusResponse writes them; an empty response is ignored. The third field is
        /// inverted: when it is not 'True' the KeyQ color flips and, on polls or clicks, the quit
        /// confirmation opens. bQuitConfirmed, bAlertConfirmed and bAlertDialogOn stop the 200 ms
        /// poll from reopening a dialog that is already showing; they are cleared 100 ms after the
        /// dialog's own request, which passes bDialog false.
        /// </summary>
        public static string HTMLJScript = @"
const AButtonON = '#80ff80';
const VButtonON = '#9090ff';
const QButtonON = '#ff8080';
const UButtonON = '#ff80ff';
const AButtonOFF = '#407f40';
const VButtonOFF = '#48487f';
const QButtonOFF = '#7f4040';
const UButtonOFF = '#7f407f';
const YButtonGRAY = '#d3d3d3';
const SButtonGRAY = '#d3d3d3';
const GButtonGRAY = '#d3d3d3';
const CButtonGRAY = '#d3d3d3';
initializeButtons();
const strQuitConfirmJP = '本当に退出しますか？OKボタンをタップするとすぐに会議から退出します。';
const strQuitConfirmEN = 'Do you want to exit now? Press OK button to exit now.';
var bQuitConfirmed = false;
async function QuitConfirmDialog( bDialog, bSupportJP )
{
  let href;
  let strQuitConfirm = strQuitConfirmJP;
  if (!bSupportJP) {
    strQuitConfirm = strQuitConfirmEN;
  }
  bQuitConfirmed = true
  if (!window.confirm(strQuitConfirm)) {
    let oButton = document.getElementById('KeyQ');
    href = location.protocol + '//' + location.host + '/?' + oButton.name + '=' + oButton.value;
  } else {
    href = location.protocol + '//' + location.host + '/?quit=1';
  }
  let responseText = await httpGetAsync( href, 'text/plain;charset=UTF-8');
  CBZoomButton(responseText, 1, false);
  setTimeout(
    function() {
      bQuitConfirmed = false
    }, 100 );
}
const strRequestConfirmJP = 'ホストがマイクONの状態を求めています。実行しますか？';
const strProhibitConfirmJP = 'ホストがマイクONの状態を許可していません。';
const strRequestConfirmEN = 'Zoom Host is now requesting your MIC unmute. Is it OK?';
const strProhibitConfirmEN = 'Zoom Host would not permit to unmute your MIC by yourself.';
var bAlertConfirmed = false;
var bAlertDialogOn = false;
async function AlertConfirmDialog( bAlertProhibit, bSupportJP )
{
  let href;
  let strRequestConfirm = strRequestConfirmJP;
  let strProhibitConfirm = strProhibitConfirmJP;
  if (!bSupportJP) {
    strRequestConfirm = strRequestConfirmEN;
    strProhibitConfirm = strProhibitConfirmEN;
  }
  if (bAlertProhibit) {
    bAlertDialogOn = true;
    window.alert(strProhibitConfirm);
    href = location.protocol + '//' + location.host + '/?resp=1';
  } else {
    bAlertConfirmed = true;
    if (!window.confirm(strRequestConfirm)) {
      href = location.protocol + '//' + location.host + '/?resp=0';
    } else {
      href = location.protocol + '//' + location.host + '/?resp=1';
    }
  }
  let responseText = await httpGetAsync( href, 'text/plain;charset=UTF-8');
  CBZoomButton(responseText, 1, false);
  setTimeout(
    function() {
      bAlertConfirmed = false;
      bAlertDialogOn = false;
    }, 100 );
}
function CBZoomButton( responseText, depth, bDialog )
{
  if (responseText=='') return;
  let oButton;
  oButton = document.getElementById('KeyA');
  oButton.style.backgroundColor = AButtonON;
  oButton = document.getElementById('KeyV');
  oButton.style.backgroundColor = VButtonON;
  oButton = document.getElementById('KeyQ');
  oButton.style.backgroundColor = QButtonON;
  oButton = document.getElementById('KeyU');
  oButton.style.backgroundColor = UButtonON;
  oButton = document.getElementById('KeyY');
  oButton.style.backgroundColor = YButtonGRAY;
  oButton = document.getElementById('KeyD');
  oButton.style.backgroundColor = SButtonGRAY;
  oButton = document.getElementById('KeyS');
  oButton.style.backgroundColor = SButtonGRAY;
  oButton = document.getElementById('KeyG');
  oButton.style.backgroundColor = GButtonGRAY;
  oButton = document.getElementById('KeyC');
  oButton.style.backgroundColor = CButtonGRAY;
  let dataArray = responseText.split(',')
  let valA = dataArray[0];
  let valV = dataArray[1];
  let valQ = dataArray[2];
  let valU = dataArray[3];
  let valP = dataArray[4];
  let valR = dataArray[5];
  let valJ = dataArray[6];
  let valC = dataArray[7];
  oButton = document.getElementById('KeyA');
  oButton.style.backgroundColor = (valA == 'True') ? AButtonON : AButtonOFF;
  oButton = document.getElementById('KeyV');
  oButton.style.backgroundColor = (valV == 'True') ? VButtonON : VButtonOFF;
  oButton = document.getElementById('KeyQ');
  oButton.style.backgroundColor = (valQ == 'True') ? QButtonOFF : QButtonON;
  oButton = document.getElementById('KeyU');
  oButton.style.backgroundColor = (valU == 'True') ? UButtonOFF : UButtonON;
  oButton = document.getElementById('KeyY');
  oButton.style.backgroundColor = YButtonGRAY;
  oButton = document.getElementById('KeyD');
  oButton.style.backgroundColor = SButtonGRAY;
  oButton = document.getElementById('KeyS');
  oButton.style.backgroundColor = SButtonGRAY;
  oButton = document.getElementById('KeyG');
  oButton.style.backgroundColor = GButtonGRAY;
  oButton = document.getElementById('KeyC');
  oButton.style.backgroundColor = CButtonGRAY;
  let bSupportJP = (valJ == 'True');
  changeHTMLLanguage( bSupportJP );
  if (bDialog) {
    if (!bQuitConfirmed && valQ != 'True') {
      QuitConfirmDialog( bDialog, bSupportJP );
    }
    if (!bAlertConfirmed && !bAlertDialogOn && valP == 'True') {
      AlertConfirmDialog( true, bSupportJP );
    }
    if (!bAlertConfirmed && !bAlertDialogOn && valR == 'True') {
      AlertConfirmDialog( false, bSupportJP );
    }
  }
}
async function httpGetAsync( strUrl, MIMEType, mainCB = null, arg1 = null, arg2 = null ) {
  let href = strUrl;
  let myHeaders = new Headers();
  myHeaders.append('pragma', 'no-cache');
  myHeaders.append('cache-control', 'no-cache');
  myHeaders.append('Content-type', MIMEType);
  let res = await fetch(href, {
    method: 'GET',
    headers: myHeaders,
  });
  let text = await res.text();
  if (mainCB == null) return text;
  return await mainCB( text, arg1, arg2 );
}
function addButtonHandler(strButton)
{
  let oButton = document.getElementById(strButton);
  oButton.addEventListener('click', async (event) => {
    let href = location.protocol + '//' + location.host + '/?' + oButton.name + '=' + oButton.value;
    let responseText = await httpGetAsync( href, 'text/plain;charset=UTF-8');
    CBZoomButton(responseText, 1, true);
  });
}
function initializeButtons()
{
  addButtonHandler('KeyA');
  addButtonHandler('KeyV');
  addButtonHandler('KeyQ');
  addButtonHandler('KeyU');
  addButtonHandler('KeyY');
  addButtonHandler('KeyD');
  addButtonHandler('KeyS');
  addButtonHandler('KeyG');
  addButtonHandler('KeyC');
  let href = location.protocol + '//' + location.host + '/?stat=1';
  setInterval(
    async function() {
      let responseText = await httpGetAsync( href, 'text/plain;charset=UTF-8');
      CBZoomButton(responseText, 1, true);
    }, 200 );
}
function changeHTMLLanguage( bSupportJP )
{
  if (bSupportJP) {
    document.title = 'ZOOMリモートWEBサービス';
    let oTag = document.getElementById('KeyH3');
    oTag.innerText = 'ZOOMリモートWEBサービス';
    oTag = document.getElementById('KeyA');
    oTag.innerText = 'マイクON/OFF';
    oTag = document.getElementById('KeyV');
    oTag.innerText = 'ビデオON/OFF';
    oTag = document.getElementById('KeyQ');
    oTag.innerText = '退出ウインドウON/OFF';
    oTag = document.getElementById('KeyU');
    oTag.innerText = '参加者一覧ON/OFF';
    oTag = document.getElementById('KeyY');
    oTag.innerText = '挙手ボタンON/OFF';
    oTag = document.getElementById('KeyD');
    oTag.innerText = '2ndスクリーン表示ON/OFF';
    oTag = document.getElementById('KeyS');
    oTag.innerText = 'スピーカー表示';
    oTag = document.getElementById('KeyG');
    oTag.innerText = 'ギャラリー表示';
    oTag = document.getElementById('KeyC');
    oTag.innerText = 'ステータス再表示';
  } else {
    document.title = 'ZOOM Remote Web Service';
    let oTag = document.getElementById('KeyH3');
    oTag.innerText = 'ZOOM Remote Web Service';
    oTag = document.getElementById('KeyA');
    oTag.innerText = 'Microphone ON/OFF';
    oTag = document.getElementById('KeyV');
    oTag.innerText = 'Video ON/OFF';
    oTag = document.getElementById('KeyQ');
    oTag.innerText = 'Exit Window ON/OFF';
    oTag = document.getElementById('KeyU');
    oTag.innerText = 'Participants List ON/OFF';
    oTag = document.getElementById('KeyY');
    oTag.innerText = 'Raise Hand ON/OFF';
    oTag = document.getElementById('KeyD');
    oTag.innerText = '2ndScreen Use ON/OFF';
    oTag = document.getElementById('KeyS');
    oTag.innerText = 'Speaker View';
    oTag = document.getElementById('KeyG');
    oTag.innerText = 'Gallery View';
    oTag = document.getElementById('KeyC');
    oTag.innerText = 'Status Panel Update';
  }
}";

        /// <summary>
        /// Set by stopProxy; the server thread checks it every 100 ms.
        /// </summary>
        public bool bExitRequest;
        /// <summary>
        /// Set by the server thread only after the listener is stopped; stopProxy waits on it.
        /// </summary>
        public bool bThreadExit;

        /// <summary>
        /// The form is stored in the static field before the thread starts, so SimpleServer,
        /// constructed on that thread, sees it.
        /// </summary>
        public HTTPProxy(Form1 callerForm)
        {
            this.bExitRequest = false;
            this.bThreadExit = false;
            callerFormInst = callerForm;
            proxyThread = new Thread(new ThreadStart(proxyThreadFunction));
            proxyThread.Start();
        }

        /// <summary>
        /// Requests shutdown and waits at most 10 rounds of 100 ms, about one second, ending early
        /// once bThreadExit is set; the thread is then aborted either way, and any exception from
        /// that is written to standard error.
        /// </summary>
        public void stopProxy()
        {
            this.bExitRequest = true;
            for (int i = 10; !this.bThreadExit && i > 0; i--)
            {
                Thread.Sleep(100);
            }
            try
            {
                proxyThread.Abort();
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e);
            }
        }

        public string getServerURL()
        {
            IPAddress[] addrs = Dns.GetHostAddresses(Dns.GetHostName());

            foreach (var addr in addrs)
            {
                if (addr.ToString().IndexOf(".") >= 0)
                {
                    return "http://" + addr.ToString() + ":" + portNumber + "/";
                }
            }
            return null;
        }

        /// <summary>
        /// The "+" prefix makes HttpListener accept every host name on the port. Requests are
        /// handled in listener callbacks, so this thread only holds the listener's lifetime and
        /// reports when it has stopped.
        /// </summary>
        private void proxyThreadFunction()
        {
            var server = new SimpleServer();
            server.Start(new string[] { "http://+:" + portNumber + "/" });
            while (!this.bExitRequest)
            {
                Thread.Sleep(100);
            }
            server.Stop();
            this.bThreadExit = true;
        }
    }

    /// <summary>
    /// Wraps an HttpListener with a chain of asynchronous accepts, in which each callback queues
    /// the next one before handling its own request.
    /// </summary>
    public class SimpleServer
    {
        private HttpListener listener;
        /// <summary>
        /// Also used as a switch case in OutputImageResponse to pick the 180-pixel size.
        /// </summary>
        private const string png4apple = "/apple-touch-icon.png";
        /// <summary>
        /// Also used as a switch case in OutputImageResponse to pick the 256-pixel size.
        /// </summary>
        private const string png4google = "/android-chrome-256x256.png";
        /// <summary>
        /// Copied from HTTPProxy at construction and read by the static request handlers.
        /// </summary>
        public static Form1 callerFormInst;

        public SimpleServer()
        {
            callerFormInst = HTTPProxy.callerFormInst;
        }

        /// <summary>
        /// Only the first accept is queued here; OnRequested queues each following one.
        /// </summary>
        public void Start(params string[] prefixes)
        {
            listener = new HttpListener();
            foreach (var prefix in prefixes)
                listener.Prefixes.Add(prefix);

            listener.Start();
            listener.BeginGetContext(OnRequested, null);
        }

        /// <summary>
        /// Runs for each accepted connection, and still once after Stop, when the IsListening check
        /// returns before EndGetContext is reached.
        /// </summary>
        private void OnRequested(IAsyncResult ar)
        {
            if (!listener.IsListening)
            {
                return;
            }
            var context = listener.EndGetContext(ar);
            // Queued before handling so that the next request can be accepted while this one is
            // processed; the state argument is not read.
            listener.BeginGetContext(OnRequested, listener);

            try
            {
                // ProcessGetRequest answers and closes every GET except WebSocket requests, so
                // only other methods reach the POST check.
                if (ProcessGetRequest(context))
                {
                    return;
                }
                // Neither GET nor POST: the response is closed with its default status and no
                // body.
                if (!ProcessPostRequest(context))
                {
                    context.Response.Close();
                }
            }
            catch (Exception cause)
            {
                // Any exception from the handlers becomes a 500 response carrying the exception
                // text.
                ReturnInternalError(context.Response, cause);
            }
        }

        /// <summary>
        /// Compares the method name case-insensitively under the current culture, so "get" and
        /// "GET" both match HttpMethod.Get.
        /// </summary>
        private static bool CanAccept(HttpMethod expected, string requested)
        {
            return string.Equals(expected.Method, requested,
                StringComparison.CurrentCultureIgnoreCase);
        }
        /// <summary>
        /// Loads the logo from a resource embedded in Form1's assembly, resizes it to a square PNG
        /// chosen by the path, and writes it with its byte length.
        /// </summary>
        private static void OutputImageResponse(HttpListenerResponse response, Form1 callerForm, string strPngPath )
        {
            // The Bitmap(Type, string) constructor reads a manifest resource from the type's
            // assembly, named relative to the type's namespace.
            var logoImage = new Bitmap(callerForm.GetType(), "zoom-icon-logo256.png");
            var ms = new MemoryStream();
            // A path matching neither case leaves the stream empty, so the response is a
            // zero-length image.
            switch (strPngPath)
            {
            case png4apple:
                var appleImage = new Bitmap(logoImage, 180, 180);
                appleImage.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                appleImage.Dispose();
                break;
            case png4google:
                var googleImage = new Bitmap(logoImage, 256, 256);
                googleImage.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                googleImage.Dispose();
                break;
            }
            // Copied out before the stream and source bitmap are disposed; the length header is
            // taken from this array.
            var buf = ms.ToArray();
            ms.Dispose();
            logoImage.Dispose();
            response.ContentType = "image/png";
            response.ContentLength64 = buf.Length;
            // The "r" format gives the RFC 1123 layout HTTP date headers use.
            response.AddHeader("Date", DateTime.Now.ToString("r"));
            response.AddHeader("Last-Modified", DateTime.Now.ToString("r"));
            response.OutputStream.Write(buf, 0, buf.Length);
            response.OutputStream.Flush();
        }

        /// <summary>
        /// The script is encoded once per request; ContentLength64 counts UTF-8 bytes, not
        /// characters, which matters for the Japanese text.
        /// </summary>
        private static void OutputJScriptResponse(HttpListenerResponse response, Form1 callerForm )
        {
            var buf = Encoding.UTF8.GetBytes(HTTPProxy.HTMLJScript);
            response.ContentType = "text/javascript";
            response.ContentLength64 = buf.Length;
            response.OutputStream.Write(buf, 0, buf.Length);
        }

        /// <summary>
        /// bSearch is passed to GetZoomStatus unchanged: plain stat polls pass false, while
        /// shortcut, quit and resp requests pass true.
        /// </summary>
        private static void OutputStatusResponse(HttpListenerResponse response, Form1 callerForm, bool bSearch )
        {
            var zstat = callerForm.GetZoomStatus(bSearch);
            // Field order is the contract with CBZoomButton's indices 0 to 7, and bool.ToString
            // gives "True" or "False", which the script compares with 'True'; for example
            // "True,False,True,True,False,False,True,True" shows the first button as on and opens
            // no dialog.
            string strStatus = zstat.bMICUnmute.ToString() + ","
                + zstat.bVideoOn.ToString() + ","
                + zstat.bLeaveNotExist.ToString() + ","
                + zstat.bPlistNotExist.ToString() + ","
                + zstat.bDlgProhibit.ToString() + ","
                + zstat.bDlgRequest.ToString() + ","
                + zstat.bSupportJP.ToString() + ","
                + zstat.bConnected.ToString();
            var buf = Encoding.UTF8.GetBytes(strStatus);
            response.ContentType = "text/plain";
            response.ContentLength64 = buf.Length;
            response.OutputStream.Write(buf, 0, buf.Length);
        }

        /// <summary>
        /// The page is sent as UTF-8 bytes; no ContentType is set here, unlike the stylesheet,
        /// script and status responses.
        /// </summary>
        private static void OutputHTMLResponse(HttpListenerResponse response)
        {
            var buf = Encoding.UTF8.GetBytes(HTTPProxy.HTMLInitial);
            response.ContentLength64 = buf.Length;
            response.OutputStream.Write(buf, 0, buf.Length);
        }

        /// <summary>
        /// Byte length again differs from character length only if non-ASCII text is added to the
        /// stylesheet.
        /// </summary>
        private static void OutputCSSStyleResponse(HttpListenerResponse response)
        {
            var buf = Encoding.UTF8.GetBytes(HTTPProxy.HTMLCSSStyle);
            response.ContentType = "text/css";
            response.ContentLength64 = buf.Length;
            response.OutputStream.Write(buf, 0, buf.Length);
        }

        /// <summary>
        /// Returns false only for non-GET or WebSocket requests; every other GET is answered, and
        /// any URL that matches no rule gets the page shell.
        /// </summary>
        private static bool ProcessGetRequest(HttpListenerContext context)
        {
            var request = context.Request;
            var response = context.Response;
            if (!CanAccept(HttpMethod.Get, request.HttpMethod) ||
                request.IsWebSocketRequest)
            {
                return false;
            }
            // Matches anywhere in the raw URL, so the asset checks run before the query checks and
            // take precedence.
            if ( request.RawUrl.IndexOf(png4apple) >= 0 )
            {
                response.StatusCode = 200;
                OutputImageResponse(response, callerFormInst, png4apple);
                response.Close();
                return true;
            }
            if ( request.RawUrl.IndexOf(png4google) >= 0 )
            {
                response.StatusCode = 200;
                OutputImageResponse(response, callerFormInst, png4google);
                response.Close();
                return true;
            }
            if ( request.RawUrl.IndexOf("/jscommon/change.js") >= 0 )
            {
                response.StatusCode = 200;
                OutputJScriptResponse(response, callerFormInst);
                response.Close();
                return true;
            }
            if ( request.RawUrl.IndexOf("/css/change.css") >= 0 )
            {
                response.StatusCode = 200;
                OutputCSSStyleResponse(response);
                response.Close();
                return true;
            }
            if (request.RawUrl.IndexOf("?") >= 0)
            {
                // Takes the text between the first and any second '?' as the query.
                var strParam = request.RawUrl.Split('?')[1];
                // Get returns null for an absent key and an empty string for a key with no value.
                var queryShortcut = HttpUtility.ParseQueryString(strParam).Get("sckey");
                var queryStat = HttpUtility.ParseQueryString(strParam).Get("stat");
                var queryQuit = HttpUtility.ParseQueryString(strParam).Get("quit");
                var queryResp = HttpUtility.ParseQueryString(strParam).Get("resp");
                // sckey and stat take precedence over quit, which takes precedence over resp; a
                // query with none of them falls through to the page.
                if ((queryShortcut != null) || (queryStat != null))
                {
                    bool bSearch = false;
                    if (queryShortcut != null)
                    {
                        callerFormInst.SendShortcutToZoom(queryShortcut);
                        // A shortcut request asks the form for a searched status, while a plain
                        // stat poll does not.
                        bSearch = true;
                    }
                    response.StatusCode = 200;
                    OutputStatusResponse(response, callerFormInst, bSearch);
                    response.Close();
                    return true;
                }
                else if ( queryQuit != null )
                {
                    // Answered with a fresh status so the script can recolor immediately after
                    // leaving.
                    callerFormInst.QuitFromZoomConnection();
                    response.StatusCode = 200;
                    OutputStatusResponse(response, callerFormInst, true);
                    response.Close();
                    return true;
                }
                else if ( queryResp != null )
                {
                    // The script sends "0" when the request dialog is declined and "1" when it is
                    // accepted or after the prohibit alert; the string is passed through
                    // unchanged.
                    callerFormInst.HandleAlertDialog(queryResp);
                    response.StatusCode = 200;
                    OutputStatusResponse(response, callerFormInst, true);
                    response.Close();
                    return true;
                }
            }
            // Fallback for the bare root and any unrecognized GET.
            response.StatusCode = 200;
            OutputHTMLResponse(response);
            response.Close();
            return true;
        }

        /// <summary>
        /// Writes the request headers back as text; other methods return false so OnRequested
        /// closes the response.
        /// </summary>
        private static bool ProcessPostRequest(HttpListenerContext context)
        {
            var request = context.Request;
            var response = context.Response;
            if (!CanAccept(HttpMethod.Post, request.HttpMethod))
            {
                return false;
            }
            response.StatusCode = 200;
            // Disposing the writer flushes it and closes the output stream before response.Close.
            using (var sw = new StreamWriter(response.OutputStream, Encoding.UTF8))
            {
                sw.WriteLine(string.Format("you have sent headers:\n{0}", request.Headers));
            }
            response.Close();
            return true;
        }

        /// <summary>
        /// Logs the cause, sets status 500 and writes the exception text; if writing or closing
        /// throws, that error is logged and the connection is aborted.
        /// </summary>
        private static void ReturnInternalError(HttpListenerResponse response,
            Exception cause)
        {
            Console.Error.WriteLine(cause);
            response.StatusCode = 500;
            response.ContentType = "text/plain";
            try
            {
                using (var output = new StreamWriter(response.OutputStream, Encoding.UTF8))
                {
                    output.Write(cause.ToString());
                }
                response.Close();
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e);
                response.Abort();
            }
        }


        /// <summary>
        /// A pending accept callback that fires afterwards returns at the IsListening check in
        /// OnRequested.
        /// </summary>
        public void Stop()
        {
            listener.Stop();
            listener.Close();
        }
    }
}

using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;
using ZoomCtrl.Stubs;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ZoomCtrl.Tests
{
    // One program for all the tests, closed at their end: Mono's WinForms takes no second
    // UI thread well. Closing it is the start test's second half: the port must be free then.
    [CollectionDefinition("Program")]
    public class ProgramCollection : ICollectionFixture<ProgramCollection>, IDisposable
    {
        public void Dispose()
        {
            App.Stop();
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:8080/");
            listener.Start();
            listener.Close();
        }
    }

    /// <summary>
    /// Starts the program through its entry point on a thread of its own and talks to its page.
    /// </summary>
    internal static class App
    {
        public static readonly HttpClient client = new HttpClient
        {
            BaseAddress = new Uri("http://127.0.0.1:8080"),
            Timeout = TimeSpan.FromSeconds(20),
        };
        private static Thread threadUI;

        public static Form1 Form
        {
            get { return HTTPProxy.callerFormInst; }
        }

        public static void Start()
        {
            if (threadUI != null)
            {
                return;
            }
            threadUI = new Thread(() => typeof(Form1).Assembly.EntryPoint.Invoke(null, null));
            threadUI.SetApartmentState(ApartmentState.STA);
            threadUI.Start();
            for (int i = 0; ; i++)
            {
                try
                {
                    Get("/css/change.css");
                    return;
                }
                catch (AggregateException) when (i < 100)
                {
                    Thread.Sleep(100);
                }
            }
        }

        // Closes the window as its user would, after the meetings that its thread opened;
        // the program's thread must end.
        public static void Stop()
        {
            if (threadUI != null)
            {
                OnUI(() =>
                {
                    CloseMeetings();
                    Form.Close();
                });
                Assert.True(threadUI.Join(10000), "the program did not end");
            }
        }

        public static string Get(string strPath)
        {
            return client.GetStringAsync(strPath).Result;
        }

        public static void OnUI(Action action)
        {
            Form.Invoke(action);
        }

        // A new meeting in the language given, in place of any other; the desktop is read
        // first, so that the stand-in's own first meeting is among those closed.
        public static ZoomMeeting NewMeeting(bool bJapanese)
        {
            Start();
            Registry.SetValue(@"HKEY_CURRENT_USER\Control Panel\International", "LocaleName", bJapanese ? "ja-JP" : "en-US");
            Get("/?stat=1");
            ZoomMeeting meeting = null;
            OnUI(() =>
            {
                CloseMeetings();
                meeting = new ZoomMeeting();
                meeting.Show();
            });
            return meeting;
        }

        private static void CloseMeetings()
        {
            foreach (var meeting in Application.OpenForms.OfType<ZoomMeeting>().ToList())
            {
                meeting.Close();
            }
        }

        // The host's side of the stand-in: a button of the meeting window.
        public static void ClickHost(ZoomMeeting meeting, string strButton)
        {
            OnUI(() => meeting.Controls[0].Controls.OfType<Button>().Single(b => b.Text == strButton).PerformClick());
        }
    }
}

using System;
using System.Collections.Generic;
using System.Windows.Automation;
using System.Windows.Forms;

namespace ZoomCtrl
{
    public partial class Form1 : Form
    {
        private const string strMeetingClassName = "ZPContentViewWndClass";
        private const string strLocaleJP = "ja-JP";

        // Zoom の画面に出る名前: 英語, 日本語
        private static readonly Dictionary<string, string> dicZoomNamesJP = new Dictionary<string, string>
        {
            { "Mute", "ミュート" },
            { "Unmute", "ミュート解除" },
            { "Stop Video", "ビデオの停止" },
            { "Start Video", "ビデオの開始" },
            { "Participants", "参加者" },
            { "Leave Meeting", "ミーティングを退出" },
            { "The host would like you to unmute", "ホストがミュート解除を求めています" },
            { "Stay Muted", "ミュートのまま" },
            { "You cannot unmute yourself", "自分でミュートを解除できません" },
            { "OK", "OK" },
        };

        private HTTPProxy proxy;
        private MyRegistry myRegistry = new MyRegistry();
        private AutomationElement elemMeeting;
        private AutomationElement elemMIC;
        private AutomationElement elemVideo;

        public Form1()
        {
            InitializeComponent();
        }

        private void Form1_Load(object sender, EventArgs e)
        {
            proxy = new HTTPProxy(this);
            var strURL = proxy.getServerURL();
            label1.Text = strURL;
            pictureBox1.Image = new QRCodeUtil().generateQrCode(strURL);
        }

        private void Form1_FormClosing(object sender, FormClosingEventArgs e)
        {
            proxy.stopProxy();
        }

        // HTTPProxy calls these four from its listener threads: the work is done on this form's thread.
        public ZoomStatus GetZoomStatus(bool bSearch)
        {
            return (ZoomStatus)this.Invoke(new Func<ZoomStatus>(() => ReadZoomStatus(bSearch)));
        }

        public void SendShortcutToZoom(string strShortcut)
        {
            this.Invoke(new MethodInvoker(() =>
            {
                var elemWindow = (strShortcut.Length == 0) ? null : FindMeetingWindow();
                if (elemWindow == null)
                {
                    return;
                }
                elemWindow.SetFocus();
                // the keys must not ring the default beep
                var strBeep = myRegistry.GetHotkeyBeepCurrent();
                bool bBeep = (strBeep != null) && (strBeep != myRegistry.GetNoKeyString());
                if (bBeep)
                {
                    myRegistry.SetHotKeyBeepCurrent("");
                }
                SendKeys.SendWait(strShortcut);
                if (bBeep)
                {
                    myRegistry.SetHotKeyBeepCurrent(strBeep);
                }
            }));
        }

        public void QuitFromZoomConnection()
        {
            this.Invoke(new MethodInvoker(() =>
            {
                PressButton(FindZoomWindow("Leave Meeting"), "Leave Meeting");
            }));
        }

        public void HandleAlertDialog(string strResp)
        {
            this.Invoke(new MethodInvoker(() =>
            {
                bool bAccept = (strResp == "1");
                PressButton(FindZoomWindow("The host would like you to unmute"), bAccept ? "Unmute" : "Stay Muted");
                if (bAccept)
                {
                    PressButton(FindZoomWindow("You cannot unmute yourself"), "OK");
                }
            }));
        }

        private ZoomStatus ReadZoomStatus(bool bSearch)
        {
            var zstat = new ZoomStatus();
            if (bSearch || elemMeeting == null)
            {
                SearchMeetingWindow();
            }
            try
            {
                zstat.bConnected = (elemMeeting != null) && (elemMeeting.Current.ClassName == strMeetingClassName);
                zstat.bMICUnmute = (elemMIC != null) && (elemMIC.Current.Name == ZoomName("Mute"));
                zstat.bVideoOn = (elemVideo != null) && (elemVideo.Current.Name == ZoomName("Stop Video"));
            }
            catch (ElementNotAvailableException)
            {
                // Zoom has closed the meeting window since it was searched
                return ReadZoomStatus(true);
            }
            // Zoom opens its dialogs by itself: they are looked for on every call
            zstat.bLeaveNotExist = (FindZoomWindow("Leave Meeting") == null);
            zstat.bPlistNotExist = (FindZoomWindow("Participants") == null);
            zstat.bDlgProhibit = (FindZoomWindow("You cannot unmute yourself") != null);
            zstat.bDlgRequest = (FindZoomWindow("The host would like you to unmute") != null);
            zstat.bSupportJP = IsSupportJP();
            return zstat;
        }

        private void SearchMeetingWindow()
        {
            elemMeeting = FindMeetingWindow();
            elemMIC = null;
            elemVideo = null;
            if (elemMeeting != null)
            {
                elemMIC = FindByName(elemMeeting, "Mute") ?? FindByName(elemMeeting, "Unmute");
                elemVideo = FindByName(elemMeeting, "Stop Video") ?? FindByName(elemMeeting, "Start Video");
            }
        }

        private AutomationElement FindMeetingWindow()
        {
            return AutomationElement.RootElement.FindFirst(TreeScope.Children,
                new PropertyCondition(AutomationElement.ClassNameProperty, strMeetingClassName));
        }

        private AutomationElement FindZoomWindow(string strName)
        {
            return AutomationElement.RootElement.FindFirst(TreeScope.Children,
                new PropertyCondition(AutomationElement.NameProperty, ZoomName(strName)));
        }

        private AutomationElement FindByName(AutomationElement elemWindow, string strName)
        {
            return elemWindow.FindFirst(TreeScope.Descendants,
                new PropertyCondition(AutomationElement.NameProperty, ZoomName(strName)));
        }

        private void PressButton(AutomationElement elemWindow, string strName)
        {
            var elemButton = (elemWindow == null) ? null : FindByName(elemWindow, strName);
            if (elemButton != null)
            {
                ((InvokePattern)elemButton.GetCurrentPattern(InvokePattern.Pattern)).Invoke();
            }
        }

        private bool IsSupportJP()
        {
            return myRegistry.GetSystemLocaleName() == strLocaleJP;
        }

        private string ZoomName(string strName)
        {
            return IsSupportJP() ? dicZoomNamesJP[strName] : strName;
        }
    }
}

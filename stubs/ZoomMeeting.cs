// Stand-in for Zoom, which this machine lacks: its meeting window and popups as plain WinForms
// forms, with the names that Form1 looks for, in Japanese when LocaleName is "ja-JP". The mic
// and video buttons toggle on click; the keys A, V, U and Q act as Zoom's Alt shortcuts do
// (Mono's SendKeys drops the Alt); two host buttons let whoever tries it play the host.
// The meeting opens, muted and with video off, the first time the desktop is read.
using System;
using System.Windows.Forms;

namespace ZoomCtrl.Stubs
{
    public class ZoomMeeting : Form
    {
        private static bool bOpened;
        private readonly bool bSupportJP = (new MyRegistry().GetSystemLocaleName() == "ja-JP");
        private readonly string strMute;
        private readonly string strUnmute;
        private readonly string strStopVideo;
        private readonly string strStartVideo;
        private readonly Button btnMIC;
        private readonly Button btnVideo;
        private Form frmParticipants;
        private Form frmLeave;

        public static void OpenOnce()
        {
            if (!bOpened)
            {
                bOpened = true;
                new ZoomMeeting().Show();
            }
        }

        public ZoomMeeting()
        {
            Name = "ZPContentViewWndClass";
            Text = ZoomName("Zoom Meeting", "Zoom ミーティング");
            KeyPreview = true;
            KeyDown += ZoomMeeting_KeyDown;
            strMute = ZoomName("Mute", "ミュート");
            strUnmute = ZoomName("Unmute", "ミュート解除");
            strStopVideo = ZoomName("Stop Video", "ビデオの停止");
            strStartVideo = ZoomName("Start Video", "ビデオの開始");
            btnMIC = NewButton(strUnmute, (s, e) => SetMIC(btnMIC.Text == strUnmute));
            btnVideo = NewButton(strStartVideo, (s, e) => btnVideo.Text = (btnVideo.Text == strStopVideo) ? strStartVideo : strStopVideo);
            var btnHostRequest = NewButton("Host: ask to unmute", (s, e) => ShowPopup(ZoomName("The host would like you to unmute", "ホストがミュート解除を求めています"),
                NewButton(strUnmute, (s2, e2) => SetMIC(true)),
                NewButton(ZoomName("Stay Muted", "ミュートのまま"), null)));
            var btnHostMute = NewButton("Host: mute", (s, e) =>
            {
                SetMIC(false);
                ShowPopup(ZoomName("You cannot unmute yourself", "自分でミュートを解除できません"), NewButton("OK", null));
            });
            var panel = new FlowLayoutPanel { Dock = DockStyle.Fill };
            panel.Controls.AddRange(new Control[] { btnMIC, btnVideo, btnHostRequest, btnHostMute });
            Controls.Add(panel);
        }

        private void ZoomMeeting_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
            case Keys.A:
                btnMIC.PerformClick();
                break;
            case Keys.V:
                btnVideo.PerformClick();
                break;
            case Keys.U:
                frmParticipants = TogglePopup(frmParticipants, ZoomName("Participants", "参加者"));
                break;
            case Keys.Q:
                frmLeave = TogglePopup(frmLeave, ZoomName("Leave Meeting", "ミーティングを退出"),
                    NewButton(ZoomName("Leave Meeting", "ミーティングを退出"), (s, e2) => Close()));
                break;
            }
        }

        // Leaving the meeting closes its popups too.
        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            foreach (var frmPopup in OwnedForms)
            {
                frmPopup.Close();
            }
            base.OnFormClosed(e);
        }

        private void SetMIC(bool bUnmute)
        {
            btnMIC.Text = bUnmute ? strMute : strUnmute;
        }

        private string ZoomName(string strEnglish, string strJapanese)
        {
            return bSupportJP ? strJapanese : strEnglish;
        }

        private Form TogglePopup(Form frmPopup, string strTitle, params Button[] buttons)
        {
            if (frmPopup != null && !frmPopup.IsDisposed)
            {
                frmPopup.Close();
                return null;
            }
            return ShowPopup(strTitle, buttons);
        }

        // A popup window owned by the meeting: each of its buttons closes it after its own work.
        private Form ShowPopup(string strTitle, params Button[] buttons)
        {
            var frmPopup = new Form { Text = strTitle, Owner = this };
            var panel = new FlowLayoutPanel { Dock = DockStyle.Fill };
            foreach (var button in buttons)
            {
                button.Click += (s, e) => frmPopup.Close();
                panel.Controls.Add(button);
            }
            frmPopup.Controls.Add(panel);
            frmPopup.Show();
            return frmPopup;
        }

        private static Button NewButton(string strText, EventHandler onClick)
        {
            var button = new Button { Text = strText, AutoSize = true };
            if (onClick != null)
            {
                button.Click += onClick;
            }
            return button;
        }
    }
}

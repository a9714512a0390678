using Microsoft.Win32;
using Xunit;

namespace ZoomCtrl.Tests
{
    // Each answer: mic unmuted, video on, no leave window, no participants list,
    // "cannot unmute" dialog, "please unmute" dialog, Japanese, connected.
    [Collection("Program")]
    public class ZoomTests
    {
        [Fact]
        public void Status_ShowsTheMeetingAndTheDialogsThatTheHostOpens()
        {
            var meeting = App.NewMeeting(false);
            Assert.Equal("False,False,True,True,False,False,False,True", App.Get("/?stat=1"));
            App.ClickHost(meeting, "Host: ask to unmute");
            Assert.Equal("False,False,True,True,False,True,False,True", App.Get("/?stat=1"));
            App.ClickHost(meeting, "Host: mute");
            Assert.Equal("False,False,True,True,True,True,False,True", App.Get("/?stat=1"));
        }

        [Fact]
        public void Status_SeesTheMeetingClosedSinceTheLastPoll_AndSendsNothingThen()
        {
            var meeting = App.NewMeeting(false);
            Assert.Equal("False,False,True,True,False,False,False,True", App.Get("/?stat=1"));
            App.OnUI(meeting.Close);
            Assert.Equal("False,False,True,True,False,False,False,False", App.Get("/?stat=1"));
            Assert.Equal("False,False,True,True,False,False,False,False", App.Get("/?sckey=%25A"));
        }

        [Fact]
        public void Shortcut_ReachesTheMeeting_AndPutsTheBeepBack()
        {
            const string strBeepKey = @"HKEY_CURRENT_USER\AppEvents\Schemes\Apps\.Default\.Default\.Current";
            App.NewMeeting(false);
            Registry.SetValue(strBeepKey, "", "beep.wav");
            Assert.Equal("True,False,True,True,False,False,False,True", App.Get("/?sckey=%25A"));
            Assert.Equal("True,True,True,True,False,False,False,True", App.Get("/?sckey=%25V"));
            Assert.Equal("True,True,True,False,False,False,False,True", App.Get("/?sckey=%25U"));
            Assert.Equal("True,True,False,False,False,False,False,True", App.Get("/?sckey=%25Q"));
            Assert.Equal("True,True,False,False,False,False,False,True", App.Get("/?sckey="));
            Assert.Equal("beep.wav", Registry.GetValue(strBeepKey, "", null));
        }

        [Fact]
        public void Leave_PressesLeaveMeeting()
        {
            App.NewMeeting(false);
            Assert.Equal("False,False,False,True,False,False,False,True", App.Get("/?sckey=%25Q"));
            Assert.Equal("False,False,True,True,False,False,False,False", App.Get("/?quit=1"));
        }

        [Fact]
        public void AnswerHost_UnmutesOrStaysMuted_AndClosesCannotUnmute()
        {
            var meeting = App.NewMeeting(false);
            App.ClickHost(meeting, "Host: ask to unmute");
            Assert.Equal("False,False,True,True,False,False,False,True", App.Get("/?resp=0"));
            App.ClickHost(meeting, "Host: ask to unmute");
            Assert.Equal("True,False,True,True,False,False,False,True", App.Get("/?resp=1"));
            App.ClickHost(meeting, "Host: mute");
            Assert.Equal("False,False,True,True,False,False,False,True", App.Get("/?resp=1"));
        }

        [Fact]
        public void Japanese_NamesAreLookedForAndFound()
        {
            var meeting = App.NewMeeting(true);
            Assert.Equal("True,False,True,True,False,False,True,True", App.Get("/?sckey=%25A"));
            Assert.Equal("True,False,True,False,False,False,True,True", App.Get("/?sckey=%25U"));
            App.ClickHost(meeting, "Host: mute");
            Assert.Equal("False,False,True,False,True,False,True,True", App.Get("/?stat=1"));
            Assert.Equal("False,False,True,False,False,False,True,True", App.Get("/?resp=1"));
            App.ClickHost(meeting, "Host: ask to unmute");
            Assert.Equal("False,False,True,False,False,False,True,True", App.Get("/?resp=0"));
            Assert.Equal("False,True,True,False,False,False,True,True", App.Get("/?sckey=%25V"));
            Assert.Equal("False,True,False,False,False,False,True,True", App.Get("/?sckey=%25Q"));
            Assert.Equal("False,False,True,True,False,False,True,False", App.Get("/?quit=1"));
        }
    }
}

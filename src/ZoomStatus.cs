namespace ZoomCtrl
{
    /// <summary>
    /// The meeting's state as Zoom's windows show it, in the order that the remote page reads it.
    /// </summary>
    public class ZoomStatus
    {
        public bool bMICUnmute;
        public bool bVideoOn;
        public bool bLeaveNotExist;
        public bool bPlistNotExist;
        public bool bDlgProhibit;
        public bool bDlgRequest;
        public bool bSupportJP;
        public bool bConnected;
    }
}

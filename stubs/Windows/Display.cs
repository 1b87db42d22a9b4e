// Stand-in for the platform's Windows.System.Display.DisplayRequest: while an app holds an active request the
// phone's display stays on and the screen does not lock. The phone's display is shared by the requests of the
// running app: the first active request prints "display: kept on", the release of the last one prints
// "display: may turn off"; a release without an active request fails, as on the phone.
using System;
using DeviceHub.Stubs;

namespace Windows.System.Display
{
    public sealed class DisplayRequest
    {
        private static readonly object Lock = new object();
        private static int _active;
        private int _own;

        public void RequestActive()
        {
            lock (Lock)
            {
                _own++;
                if (++_active == 1) PhoneRoot.Print("display: kept on");
            }
        }

        public void RequestRelease()
        {
            lock (Lock)
            {
                if (_own == 0) throw new InvalidOperationException("The display request is not active.");
                _own--;
                if (--_active == 0) PhoneRoot.Print("display: may turn off");
            }
        }
    }
}

using System.Threading;

namespace SDK.Events
{
    /// <summary>
    /// Set while the background program stops, so monitors still waiting to start give up. It stays
    /// set until it is reset.
    /// </summary>
    public class CancelStartupEvent : CrossProcessEvent
    {
        public CancelStartupEvent() : base("com.folderagent.events.cancelstartup", EventResetMode.ManualReset)
        {
        }
    }
}

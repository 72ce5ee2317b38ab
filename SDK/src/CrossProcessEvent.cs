using System.Threading;

namespace SDK
{
    /// <summary>
    /// A named event that the programs of Folder Agent signal to each other.
    /// </summary>
    public class CrossProcessEvent : EventWaitHandle
    {
        public CrossProcessEvent(string name, EventResetMode mode = EventResetMode.AutoReset) : base(false, mode, name)
        {
        }

        public bool IsSignalled()
        {
            return WaitOne(0);
        }
    }

    /// <summary>
    /// Set by the background program once its monitors have started.
    /// </summary>
    public class ServiceStartedEvent : CrossProcessEvent
    {
        public ServiceStartedEvent() : base("com.folderagent.events.servicestarted")
        {
        }
    }

    /// <summary>
    /// Set by the background program once its monitors have stopped.
    /// </summary>
    public class ServiceStoppedEvent : CrossProcessEvent
    {
        public ServiceStoppedEvent() : base("com.folderagent.events.servicestopped")
        {
        }
    }
}

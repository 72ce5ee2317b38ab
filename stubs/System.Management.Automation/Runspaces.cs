// Stand-in for System.Management.Automation (not in Mono): a runspace only holds the host and the
// variables; PowerShell.Invoke hands both to pwsh.
using System;
using System.Collections.Generic;
using System.Management.Automation.Host;

namespace System.Management.Automation.Runspaces
{
    public class InitialSessionState
    {
        public List<SessionStateVariableEntry> Variables { get; } = new List<SessionStateVariableEntry>();

        public static InitialSessionState CreateDefault()
        {
            return new InitialSessionState();
        }
    }

    public class SessionStateVariableEntry
    {
        public SessionStateVariableEntry(string name, object value, string description)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; }

        public object Value { get; }
    }

    public static class RunspaceFactory
    {
        public static Runspace CreateRunspace(PSHost host, InitialSessionState initialSessionState)
        {
            return new Runspace(host, initialSessionState);
        }
    }

    public class Runspace : IDisposable
    {
        internal Runspace(PSHost host, InitialSessionState initialSessionState)
        {
            Host = host;
            InitialSessionState = initialSessionState;
        }

        internal PSHost Host { get; }

        public InitialSessionState InitialSessionState { get; }

        // Each Invoke starts its own pwsh, so there is nothing to open or close.
        public void Open()
        {
        }

        public void Dispose()
        {
        }
    }
}

/*
 * Supplies a minimal PowerShell host with a fixed name and version, a per-instance id and the
 * process's current cultures, but no user interface, so host-side requests either do nothing or
 * throw.
 */
using System;
using System.Globalization;
using System.Management.Automation.Host;

namespace PowerShellAction
{
    /// <summary>
    /// The host of the action's runspace. Scripts run unattended, so it has no user interface and
    /// no nested prompts.
    /// </summary>
    public class Host : PSHost
    {
        /// <summary>
        /// Created once per host, so InstanceId stays the same for the host's lifetime.
        /// </summary>
        private readonly Guid instanceId = Guid.NewGuid();

        public override string Name
        {
            get { return "PowerShellAction"; }
        }

        public override Version Version
        {
            get { return new Version(1, 0); }
        }

        public override Guid InstanceId
        {
            get { return instanceId; }
        }

        public override PSHostUserInterface UI
        {
            // Returning null gives the runspace no host interface object at all.
            get { return null; }
        }

        public override CultureInfo CurrentCulture
        {
            get { return CultureInfo.CurrentCulture; }
        }

        public override CultureInfo CurrentUICulture
        {
            get { return CultureInfo.CurrentUICulture; }
        }

        /// <summary>
        /// A script's request to exit is ignored: the host keeps running and records no exit code.
        /// </summary>
        public override void SetShouldExit(int exitCode)
        {
        }

        /// <summary>
        /// Both nested-prompt calls throw, so a script that tries to enter one fails rather than
        /// waiting for input.
        /// </summary>
        public override void EnterNestedPrompt()
        {
            throw new NotSupportedException("Nested prompts are not supported.");
        }

        public override void ExitNestedPrompt()
        {
            throw new NotSupportedException("Nested prompts are not supported.");
        }

        public override void NotifyBeginApplication()
        {
        }

        public override void NotifyEndApplication()
        {
        }
    }
}

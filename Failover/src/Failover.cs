/*
 * Runs its child actions one after another in a child context, stopping at the first one that
 * finishes without reporting failure. Each entry in Children wraps a tree object that is cast to
 * an action and run through the runner. An exception from a child is logged and the next child is
 * tried. If every child fails, the loop simply ends and Run returns without raising anything.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using SDK;
using System.Drawing;
using System.ComponentModel;
using SDK.Attributes;
using Cane;

namespace Failover
{
    [ChildType(TreeObjectChildType.Multiple)]
    [AttachmentPrompt("<-- Click to add a new action to this failover")]
    [TabGroup("Advanced")]
    [DisplayName("Failover"), Description("Try each child action in turn until one succeeds")]
    public class Failover : ITreeObject, IAction
    {
        [DefaultValue("Failover"), Browsable(true), Category("Description"), Description("Change the title to help document your project."), XmlAttribute]
        public string Title { get; set; }
        [Browsable(false)]
        public List<ProxyTreeObject> Children { get; set; }
        [Browsable(false)]
        public Image Icon { get { return Properties.Resources.Failover; } }

        public Failover()
        {
            // Children starts empty, so Run on a fresh instance does nothing.
            Children = new List<ProxyTreeObject>();
            Title = "Failover";
        }

        public void Run(IContext scope)
        {
            // One context is created and shared by all children, so values an earlier child sets
            // stay visible to later ones.
            Context failoverContext = new Context(scope);
            foreach (ProxyTreeObject child in Children)
            {
                try
                {
                    failoverContext.SetValue("success", true);
                    // A wrapped object that is not an IAction throws InvalidCastException here,
                    // which the catch below treats as a failed child.
                    IAction action = (IAction)child.Child;
                    Runner.Run(action, failoverContext);
                    // "success" is set true before each child, so a child that never sets it counts
                    // as succeeded and ends the loop; only an explicit bool false moves on to the
                    // next child.
                    dynamic success = failoverContext.GetValue("success");
                    if (success is bool && !success)
                        continue;
                    break;
                }
                catch (Exception ex)
                {
                    string msg = string.Format("Caught exception: '{0}' while running actions, failing over.", ex.Message);
                    Logger.LogMessage(msg, true);
                }
            }
        }
    }
}

/*
 * Groups child actions under one node: when run, it unwraps each child proxy and hands every
 * wrapped IAction to Runner.Run with the same scope, in list order.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using SDK.Attributes;
using SDK;
using Cane;
using System.Drawing;
using System.Linq;

namespace ActionList
{
    [Description("Group actions together.")]
    [AttachmentPrompt("<-- Click to add a new action to this action list")]
    [TabGroup("Advanced")]
    [ChildType(TreeObjectChildType.Action)]
    [DisplayName("Action List")]
    public class ActionList : IAction
    {
        [DefaultValue("Action List")]
        public string Title { get; set; }
        [Browsable(false)]
        public List<ProxyTreeObject> Children { get; set; }
        [Browsable(false)]
        public Image Icon
        {
            get { return Properties.Resources.ActionList; }
        }

        public ActionList()
        {
            // Starts empty so Run on a new list does nothing instead of failing on null.
            Children = new List<ProxyTreeObject>();
            Title = "Action List";
        }

        public void Run(IContext scope)
        {
            //pass onto each of our children
            var childActions = Children.Select(child => child.Child).OfType<IAction>();

            // Children whose wrapped object is not an IAction were dropped by OfType, so they are
            // skipped without error.
            foreach (var item in childActions)
                Runner.Run(item, scope);
        }
    }
}

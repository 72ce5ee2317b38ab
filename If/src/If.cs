/*
 * Chooses between two child action lists by testing its rules against the run scope. Run checks
 * that there are exactly two children, calls Rules.Test, and hands child 0 (true) or child 1
 * (false) to Runner.Run through RunChild. Initialise creates the Then and Else lists on first use
 * and lets the user edit a clone of the rules in a dialog, keeping the edit only on OK. Edit
 * reuses Initialise and then asks the active property-grid form to refresh. Rules, Title and
 * Children are the state shared by these calls.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Xml.Serialization;
using ActionList;
using Cane;
using SDK;
using SDK.Attributes;


namespace If
{
    /// <summary>
    /// An if-then-else block of statments.
    /// </summary>
    [DisplayName("If")]
    [TabGroup("Advanced")]
    [Description("If rules match then run first child action, otherwise run second.")]
    [ChildType(TreeObjectChildType.Action)]
    [MinimumChildCount(2)]
    [MaximumChildCount(2)]
    public class If : ITreeObject, IAction, IInitialisableTreeObject, IEditableTreeObject
    {
        //serialized
        /// <summary>
        /// The rules to apply when deciding which branch of the tree to run.
        /// </summary>
        [Browsable(false)]
        public Rules Rules { get; set; }

        /// <summary>
        /// Create the if object and initialise the rules.
        /// </summary>
        public If()
        {
            // Children starts empty rather than holding the two branches, so Initialise can tell a
            // fresh step (zero children) from one that already has its branches.
            Children = new List<ProxyTreeObject>();
            Rules = new Rules();
            Title = "If";
            Disposed = null;
        }

        /// <summary>
        /// Run an action.
        /// </summary>
        /// <param name="scope">Where to get/set variables.</param>
        public void Run(IContext scope)
        {
            // The count is checked here as well as by the attributes, so a step with one or three
            // children fails before any branch runs instead of indexing past the list.
            if (Children.Count != 2)
            {
                throw new ApplicationException("If object must have exactly two children.");
            }
            // Index 0 is the Then branch and 1 is the Else branch: for example, Test returning
            // false runs Children[1].
            RunChild(Rules.Test(scope) ? 0 : 1, scope);
        }

        /// <summary>
        /// Dispose event for the tree object.
        /// </summary>
        public event EventHandler Disposed;

        /// <summary>
        /// Get/Set the site that this component is running under.
        /// </summary>
        [XmlIgnore]
        [Browsable(false)]
        public ISite Site
        {
            get
            {
                // A new site is built on every get, and the setter discards its value, so
                // assigning Site has no effect.
                return new HotCommandSite(this, "Edit the If object's rules.");
            }
            set
            {
            }
        }

        /// <summary>
        /// Dispose of this object.
        /// </summary>
        public void Dispose()
        {
            // Dispose only raises the event and releases nothing itself; with no handler attached
            // it does nothing.
            if (Disposed != null)
            {
                Disposed(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Use a form to show this object.
        /// </summary>
        /// <param name="form">The form that is container.</param>
        public void Edit(Form form)
        {
            // The grid is refreshed only when the dialog was accepted; on cancel the rules are
            // unchanged and nothing is redrawn.
            if (Initialise(form))
            {
                //find the form that shows the property
                IFormWithPropertyGrid f = Form.ActiveForm as IFormWithPropertyGrid;
                // Form.ActiveForm may be null or may not implement the interface; the as-cast then
                // yields null and the refresh is skipped.
                if (f != null)
                {
                    //update it
                    f.RefreshPropertyGridSelectedObject();
                }
            }
        }

        /// <summary>
        /// Just set the rules.
        /// </summary>
        /// <param name="form">The form this is add to.</param>
        /// <returns>True if the rules have been set. False if the user cancelled.</returns>
        public bool Initialise(Form form)
        {
            // Branches are added only when there are none, so editing again keeps the existing
            // Then and Else lists and their actions.
            if (Children.Count == 0)
            {
                Children.Add(new ProxyTreeObject(new ActionList.ActionList { Title = "Then" }));
                Children.Add(new ProxyTreeObject(new ActionList.ActionList { Title = "Else" }));
            }
            // The dialog works on a clone, so changes made before Cancel never reach this object's
            // Rules.
            RulesForm editDialog = new RulesForm { Rules = this.Rules.Clone() };
            if (editDialog.ShowDialog(form) == DialogResult.OK)
            {
                // On OK the dialog's rules object replaces the old one outright.
                Rules = editDialog.Rules;
                return true;
            }
            return false;
        }

        //serialized
        /// <summary>
        /// The title of the if object.
        /// </summary>
        [XmlAttribute]
        [Browsable(true)]
        [DefaultValue("If")]
        [Description("Change the title to help document your project.")]
        [Category("Description")]
        public string Title { get; set; }

        /// <summary>
        /// The children in the if object.
        /// </summary>
        [Browsable(false)]
        public List<ProxyTreeObject> Children { get; set; }

        /// <summary>
        /// The icon to show when the if object is in a list.
        /// </summary>
        [Browsable(false)]
        public Image Icon
        {
            get
            {
                return Properties.Resources.If;
            }
        }

        /// <summary>
        /// Run a child.
        /// </summary>
        /// <param name="index">The index of the child.</param>
        /// <param name="scope">Where to find/store variables.</param>
        private void RunChild(int index, IContext scope)
        {
            // Children hold proxies, and the wrapped Child must itself be an action; otherwise the
            // run stops with an exception before Runner.Run is reached.
            IAction action = Children[index].Child as IAction;
            if (action == null)
            {
                throw new ApplicationException("Both children of the If object should be actions.");
            }
            Runner.Run(action, scope);
        }
    }
}

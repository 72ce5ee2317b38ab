/*
 * Runs its child actions only when its rule set passes against the run context, and lets users
 * edit the rules in a modal dialog. Run tests the rules, stores the result in the context under
 * "success", and on a pass hands each child that is an IAction to Runner in list order. Edit
 * reuses Initialise, then refreshes the property grid of the active form.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Serialization;
using Cane;
using Decision.Properties;
using SDK;
using SDK.Attributes;

namespace Decision
{
	[AttachmentPrompt("<-- Click to add a new action to this decision")]
	[Description("Only run child actions if rules match.")]
	[DisplayName("Decision")]
	[ChildType(TreeObjectChildType.Proxy)]
	[TabGroup("Advanced")]
	public class Decision : ITreeObject, IAction, IInitialisableTreeObject, IEditableTreeObject, IComponent, IDisposable
	{
		public Decision()
		{
			// Children and Rules start out non-null so a new decision can be run or edited
			// straight away.
			Children = new List<ProxyTreeObject>();
			Rules = new Rules();
			Title = "Decision";
			_disposedEvent = null;
		}
		[DefaultValue("Decision")]
		[Browsable(true)]
		[XmlAttribute]
		[Category("Description")]
		[Description("Apply rules to the children of this action.")]
		public string Title { get; set; }
		[Browsable(false)]
		public List<ProxyTreeObject> Children { get; set; }

		[Browsable(false)]
		public Image Icon
		{
			get { return Resources.Decision; }
		}

		[Browsable(false)]
		public Rules Rules { get; set; }

		public event EventHandler Disposed
		{
			add
			{
				// Retries with CompareExchange until no other thread has swapped the delegate in
				// between, so concurrent subscriptions are not lost.
				EventHandler eventHandler = _disposedEvent;
				EventHandler attemptedEventHandler;
				do
				{
					attemptedEventHandler = eventHandler;
					EventHandler newEventHandler = (EventHandler)Delegate.Combine(attemptedEventHandler, value);
					eventHandler = System.Threading.Interlocked.CompareExchange(ref _disposedEvent, newEventHandler, attemptedEventHandler);
				}
				while (eventHandler != attemptedEventHandler);
			}
			remove
			{
				EventHandler eventHandler = _disposedEvent;
				EventHandler attemptedEventHandler;
				do
				{
					attemptedEventHandler = eventHandler;
					EventHandler newEventHandler = (EventHandler)Delegate.Remove(attemptedEventHandler, value);
					eventHandler = System.Threading.Interlocked.CompareExchange(ref _disposedEvent, newEventHandler, attemptedEventHandler);
				}
				while (eventHandler != attemptedEventHandler);
			}
		}
		private EventHandler _disposedEvent;
		[XmlIgnore]
		[Browsable(false)]
		public ISite Site
		{
			get
			{
				// A new site is built on every read, and the setter ignores assignments.
				return new HotCommandSite(this, "Edit the Decision object's rules.");
			}
			set
			{
			}
		}
		public void Run(IContext scope)
		{
			bool success = Rules.Test(scope);

			// The result is stored even when it is false, so later steps see this decision's
			// outcome rather than an earlier one.
			scope.SetValue("success", success);

			if(success)
			{
				RunAll(scope);
			}
		}

		private void RunAll(IContext scope)
		{
		    // Children that are not IAction are skipped without error.
		    IEnumerable<ITreeObject> objects = Children.Select(child => child.Child);
            IEnumerable<IAction> children = objects.OfType<IAction>();
            foreach (IAction child in children)
            {
                Runner.Run(child, scope);
            }
		}

		public bool Initialise(Form form)
		{
			// The dialog edits a clone, so Cancel leaves Rules unchanged; on OK the edited copy
			// replaces it.
			RulesForm f = new RulesForm {Rules = Rules.Clone()};
			
			if (f.ShowDialog(form) == DialogResult.OK)
			{
				Rules = f.Rules;
				return true;
			}
			return false;
		}

		public void Dispose()
		{
			if (_disposedEvent != null)
				_disposedEvent(this, EventArgs.Empty);
		}
		public void Edit(Form form)
		{
			if (Initialise(form))
			{
				// Form.ActiveForm is refreshed, not the form passed in; if the active form has no
				// property grid, nothing is refreshed.
				IFormWithPropertyGrid propertyGridForm = Form.ActiveForm as IFormWithPropertyGrid;
				if (propertyGridForm != null)
					propertyGridForm.RefreshPropertyGridSelectedObject();
			}
		}
	}
}

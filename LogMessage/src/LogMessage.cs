/*
 * Turns a tree action's message template into a log entry each time the action runs. Run merges
 * the Message template against the run's context through Cane.Template, then passes the text and
 * the Error flag to the SDK logger. Settings are saved as XML attributes and edited in the
 * property grid, and the action takes no children.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using SDK;
using SDK.Attributes;
using SDK.TypeEditors;
using System.Drawing.Imaging;
using Cane;
using System.Xml;
using System.Xml.Serialization;

namespace LogMessage
{
	[DisplayName("Log Message")]
	[TabGroupAttribute("Advanced")]
	[Description("Log a custom message to the main window and log file.")]
	[MaximumChildCountAttribute(0)]
	public class LogMessage : ITreeObject, IAction
	{
		public LogMessage()
		{
			// This matches Message's DefaultValue text, so the property grid and XML serializer
			// treat a new instance's message as unchanged.
			Message = "The file {{ path  | fileName }} has been {% if is_new %}created{% else %}modified{% endif %}.";
			Title = "Log Message";
		}

		[DefaultValue("The file {{ path  | fileName }} has been {% if is_new %}created{% else %}modified{% endif %}.")]
		[Description("Message to log.")]
		[Category("Settings")]
		[Editor(typeof(SDK.TypeEditors.TemplateTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[XmlAttribute]
		public string Message { get; set; }

		[Category("Settings")]
		[XmlAttribute]
		[Description("Set to true to log an error")]
		[DefaultValue(false)]
		public bool Error { get; set; }

		#region ITreeObject Members

		/// <summary>
		/// This is never assigned here, so it stays null, and it is left out of both XML and the
		/// grid.
		/// </summary>
		[Browsable(false)]
		[XmlIgnore]
		public List<ProxyTreeObject> Children { get; set; }

		[Browsable(false)]
		public Image Icon
		{
			get { return Properties.Resources.LogMessage; }
		}

		[XmlAttribute]
		[Browsable(true)]
		[DefaultValue("Log Message")]
		[Description("Change the title to help document your project.")]
		[Category("Description")]
		public string Title { get; set; }

		#endregion

		#region IAction Members

		public void Run(IContext scope)
		{
			// The template's placeholders are filled from this run's scope, and the merged text is
			// what gets logged, not the raw template.
			var message = Cane.Template.Merge(scope, this.Message);
			// When Error is true, the message is logged as an error.
			SDK.Logger.LogMessage(message, Error);
		}

		#endregion
	}
}

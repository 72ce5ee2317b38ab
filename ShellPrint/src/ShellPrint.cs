/*
 * Prints a file through the operating system shell. Run fills in the Path template from the scope
 * and picks the shell's "printto" verb with the configured printer, or else falls back to "print".
 * It then starts the application registered for the file and waits a bounded time for it to exit.
 * Printer starts as the system default printer when the action is constructed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Printing;
using System.Linq;
using Cane;
using SDK;
using SDK.Attributes;

namespace ShellPrint
{
	[DisplayName("Shell Print")]
	[Description("Print a file to the selected printer.")]
	[TabGroup("Print")]
	public class ShellPrint : ITreeObject, IAction
	{
		/// <summary>
		/// Seconds to wait for the printing application; Run multiplies it by 1000, giving 30000 ms
		/// for WaitForExit.
		/// </summary>
		private const int Timeout = 30;

		public ShellPrint()
		{
			Title = "Print File";
			Path = "{{ path }}";
			// A freshly created PrinterSettings reports the default printer's name.
			Printer = this.GetDefaultPrinter();
		}

		#region Settings

		[TypeConverter(typeof(SDK.TypeConverters.PrinterTypeConverter))]
		[Description("The printer to send the print file to")]
		[DisplayName("Printer")]
		[System.Xml.Serialization.XmlAttribute]
		[Category("Settings")]
		public string Printer { get; set; }

		[System.Xml.Serialization.XmlAttribute]
		[Editor(typeof(SDK.TypeEditors.TemplateTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[DefaultValue("{{ path }}")]
		[Category("Settings")]
		[DisplayName("Path")]
		[Description("The file to print.")]
		public string Path { get; set; }

		[Category("Description")]
		[DefaultValue("Print File")]
		[Description("Change the title to help document your project.")]
		[Browsable(true)]
		[System.Xml.Serialization.XmlAttribute]
		public string Title { get; set; }

		#endregion

		[Browsable(false)]
		public List<ProxyTreeObject> Children { get; set; }

		[Browsable(false)]
		public System.Drawing.Image Icon
		{
			get
			{
				return Properties.Resources.ShellPrint;
			}
		}

		#region Methods

		public void Run(IContext scope)
		{
			var path = Template.Merge(scope, Path);

			var info = new System.Diagnostics.ProcessStartInfo
			{
				FileName = path,
				ErrorDialog = false,
				WindowStyle = System.Diagnostics.ProcessWindowStyle.Minimized,
			};

			// Verbs lists the shell verbs registered for the file's extension, so the choice below
			// depends on the installed applications.
			var verbs = info.Verbs;
			if (verbs.Contains("printto"))
			{
				info.Verb = "printto";
				// Quoting keeps a printer name containing spaces as one argument.
				info.Arguments = "\"" + Printer + "\"";
			}
			else if (verbs.Contains("print"))
			{
				Logger.LogMessage("printto verb unavailable, falling back to print verb.", false);

				// No arguments are set on this path, so the Printer setting is not passed on.
				info.Verb = "print";
			}
			else
			{
				throw new ApplicationException("Unable to print " + path + " install an application capable of printing this file type.");
			}

			using var process = new System.Diagnostics.Process { StartInfo = info };

			Logger.LogMessage("Printing document " + path, false);

			if (!process.Start())
			{
				throw new ApplicationException(string.Format("Unable to print file {0}", path));
			}

			try
			{
				// On timeout the message is only logged; Run returns without stopping the process.
				if (!process.WaitForExit(Timeout * 1000))
				{
					Logger.LogMessage(string.Format("Printing file {0} hasn't exited within {1} seconds.", path, Timeout), true);
				}
			}
			catch(System.Threading.ThreadInterruptedException)
			{
				// The monitor is stopping: the wait ends and the interrupt goes on to the caller.
				throw;
			}
		}

		private string GetDefaultPrinter()
		{
			var settings = new PrinterSettings();
			return settings.PrinterName;
		}
		#endregion
	}
}

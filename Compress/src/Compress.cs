/*
 * Builds a zip archive from the attachments supplied by this node's children and, in Move mode,
 * deletes their source files afterwards. Run merges the destination template against the scope,
 * refuses to replace an existing file unless overwriting is enabled, then adds each attachment as
 * an entry and saves. Validate checks only that a destination was entered.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Cane;
using Ionic.Zip;
using SDK;
using SDK.Attributes;
using SDK.TypeEditors;

namespace Compress
{
	[AttachmentPrompt("<-- Click to add files to compress")]
	[DisplayName("Compress")]
	[Description("Create a zip file.")]
	[TabGroup("Zip")]
	[ChildType(TreeObjectChildType.MustBeAttachment)]
	public class Compress : ITreeObject, IAction, IValidate
	{
		public Compress()
		{
			Children = new List<ProxyTreeObject>();
			Path = "";
			OverwriteDestinationFile = false;
			Title = "Compress";
			Mode = CopyMode.Copy;
		}


		#region Properties

		[XmlAttribute]
		[Description("Copy or move files into zip archive.")]
		[Category("Settings")]
		[DefaultValue(CopyMode.Copy)]
		public CopyMode Mode { get; set; }
		
		[DefaultValue("Compress")]
		public string Title { get; set; }

		[Browsable(false)]
		public List<ProxyTreeObject> Children { get; set; }

		[Browsable(false)]
		public Image Icon
		{
			get { return Properties.Resources.Compress; }
		}

		[DisplayName("Destination File")]
		[Category("Settings")]
		[Description("The destination file name. Use template fields for a dynamic path.")]
		[Editor((typeof(TemplateTypeEditor)), typeof(System.Drawing.Design.UITypeEditor))]
		[XmlAttribute]
		public string Path { get; set; }

		[XmlAttribute]
		[Description("If true then overwrite the destination file. If false and the destination file exists an exception will be thrown.")]
		[DefaultValue(false)]
		[Category("Settings")]
		[DisplayName("Overwrite Destination")]
		public bool OverwriteDestinationFile { get; set; }

		#endregion

		#region IAction Members

		public void Run(IContext scope)
		{
			string path = Template.Merge(scope, Path);

			if (!OverwriteDestinationFile && File.Exists(path))
			{
				throw new ApplicationException("Compress cannot overwrite existing file " + path);
			}

			Logger.LogMessage("Creating zip file " + path, false);

			using ZipFile file = new ZipFile();

			// Children whose Child does not implement IAttachments are skipped. The list is
			// materialized so the Move step deletes the same attachments that were zipped.
			var attachments = Children.Select(proxy => proxy.Child).OfType<IAttachments>().SelectMany(atts => atts.GetAttachments(scope)).ToList();
			
			foreach (AttachmentDetail att in attachments)
			{
				var name = Template.Merge(scope, att.Name);

				var stream = att.Stream;

				// The stream is declared inside the loop, so each entry captures its own. ZipFile
				// reads it during Save and then closes it through the second delegate.
				file.AddEntry(
					name,
					s => stream,
					(s, streamToClose) => { streamToClose.Close(); }
				);
			}

			file.Save(path);

			// Sources are deleted only after Save returns, so if Save throws, no file is removed.
			if (Mode == CopyMode.Move)
			{
				foreach (AttachmentDetail att in attachments)
				{
					System.IO.File.Delete(att.OriginalPath);
				}
			}
		}
		#endregion

		public enum CopyMode
		{
			Copy,
			Move
		}

		#region IValidate Members

		public string Validate()
		{
			// A whitespace-only path counts as missing. Null means the settings are valid.
			if (!string.IsNullOrWhiteSpace(Path)) return null;

			return "You must specify a destination file in the Compress action.";
		}

		#endregion

	}
}

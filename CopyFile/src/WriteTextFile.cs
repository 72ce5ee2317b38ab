using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.IO;
using System.Text;
using System.Xml.Serialization;
using Cane;
using SDK;
using SDK.Attributes;
using SDK.TypeEditors;

namespace CopyFile
{
	/// <summary>
	/// The <see cref="WriteTextFile"/> class writes text to a file.
	/// </summary>
	[DisplayName("Write Text File")]
	[Description("Write text to a file.")]
	[TabGroup("File")]
	public class WriteTextFile : ITreeObject, IAction, IValidate
	{
		/// <summary>
		/// Enum of supported file modification modes.
		/// </summary>
		public enum ModificationType
		{
			Overwrite,
			Append
		}

		/// <summary>
		/// Custom type converter for picking a line ending type
		/// </summary>
		public class LineEndingTypeConverter : TypeConverter
		{
			/// <summary>
			/// Enum of line ending types
			/// </summary>
			public enum EndingType
			{
				Rn,
				N,
				R,
				None
			}

			public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
			{
				return true;
			}

			public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
			{
				return new StandardValuesCollection(new List<EndingType>
				{
					EndingType.Rn,
					EndingType.N,
					EndingType.R,
					EndingType.None
				});
			}

			public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
			{
				return sourceType == typeof(string);
			}

			public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
			{
				return destinationType == typeof(string);
			}

			public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
			{
				switch((string)value)
				{
				case "\\r\\n": return EndingType.Rn;
				case "\\n": return EndingType.N;
				case "\\r": return EndingType.R;
				default: return EndingType.None;
				}
			}

			public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
			{
				switch((EndingType)value)
				{
				case EndingType.Rn: return "\\r\\n";
				case EndingType.N: return "\\n";
				case EndingType.R: return "\\r";
				default: return "None";
				}
			}
		}

		public WriteTextFile()
		{
			Initialiser.InitialisePropertiesFromDefaultValues(this);
		}

		/// <summary>
		/// Gets or sets the title of the object, which is shown on the top of the tree item.
		/// </summary>
		[Browsable(true)]
		[XmlAttribute]
		[Description("Change the title to help document your project.")]
		[Category("Description")]
		[DefaultValue("Write Text File")]
		public string Title
		{
			get; set;
		}

		/// <summary>
		/// Gets or sets the collection of children to this item.
		/// </summary>
		/// <seealso cref="ProxyTreeObject"/>
		[Browsable(false)]
		[XmlIgnore]
		public List<ProxyTreeObject> Children
		{
			get; set;
		}

		/// <summary>
		/// Gets the icon to show in the tree view.
		/// </summary>
		[Browsable(false)]
		public Image Icon
		{
			get { return Properties.Resources.WriteFile; }
		}
		
		/// <summary>
		/// Gets or sets whether to overwrite or append to the file.
		/// </summary>
		[Browsable(true)]
		[XmlAttribute]
		[Description("Select whether the action should overwrite the file or append the text to the end.")]
		[Category("Settings")]
		[DefaultValue(ModificationType.Append)]
		public ModificationType Mode
		{
			get; set;
		}

		/// <summary>
		/// Gets or sets the text to write to the file.
		/// </summary>
		[Browsable(true)]
		[XmlAttribute]
		[Description("The text to write to the file. Use templates for dynamic text.")]
		[Category("Settings")]
		[DefaultValue("Processed {{ path | filename }}")]
		[Editor(typeof(TemplateTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[MultiLine]
		public string Text
		{
			get; set;
		}

		/// <summary>
		/// Gets or sets the output file path.
		/// </summary>
		[Browsable(true)]
		[XmlAttribute]
		[Description("The output file to write the text to.")]
		[Category("Settings")]
		[Editor(typeof(TemplateTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[DisplayName("Output File")]
		public string OutputFile
		{
			get; set;
		}
		
		/// <summary>
		/// Gets or sets the line ending type to use.
		/// </summary>
		[Browsable(true)]
		[XmlAttribute]
		[Description("The style of line ending characters to use.")]
		[Category("Settings")]
		[TypeConverter(typeof(LineEndingTypeConverter))]
		[DefaultValue(LineEndingTypeConverter.EndingType.Rn)]
		[DisplayName("Line Ending")]
		public LineEndingTypeConverter.EndingType LineEnding
		{
			get; set;
		}

		public void Run(IContext scope)
		{
			if(string.IsNullOrWhiteSpace(OutputFile))
				throw new ApplicationException("You must specify an output file to write to.");

			if(string.IsNullOrWhiteSpace(Text))
				throw new ApplicationException("You must specify some text to write to the output file.");

			string ending;
			switch(LineEnding)
			{
				case LineEndingTypeConverter.EndingType.Rn: ending = "\r\n"; break;
				case LineEndingTypeConverter.EndingType.N: ending = "\n"; break;
				case LineEndingTypeConverter.EndingType.R: ending = "\r"; break;
				default: ending = ""; break;
			}

			// Merge the text and replace the line ending tokens with their evaluated values.
			string text = Template.Merge(scope, Text).Replace("\\n", ending) + ending;
			string outputFile = Template.Merge(scope, OutputFile);
			
			using(FileStream writeStream = File.Open(outputFile, Mode == ModificationType.Append ? FileMode.Append : FileMode.Create, FileAccess.Write))
			{
				byte[] fileBytes = Encoding.UTF8.GetBytes(text);
				writeStream.Write(fileBytes, 0, fileBytes.Length);
			}

			Logger.LogMessage((Mode == ModificationType.Append ? "Appended" : "Wrote") + " text to " + outputFile, false);
		}
		
		public string Validate()
		{
			if(string.IsNullOrWhiteSpace(OutputFile))
				return "You must specify an output file to write to.";
			
			if(string.IsNullOrWhiteSpace(Text))
				return "You must specify some text to write to the output file.";
			
			return null;
		}
	}
}

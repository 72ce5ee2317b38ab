/*
 * Converts a PostScript file to PDF by running an external Ghostscript executable with the
 * pdfwrite device. Run reads the executable path, the input path and the destination template from
 * the supplied context. It builds the command line by reflecting over every property marked with
 * GhostscriptParameterAttribute and passing each one to AddParameter, which drops values equal to
 * their DefaultValue and formats the rest through Format and QuoteArgument. Validate checks the
 * encryption, key length and numeric range rules and returns the first failing message, or null.
 * The nested CompatibilityTypeConverter maps the compatibility enum to and from version strings
 * for display.
 */
using Cane;
using GhostScript.Properties;
using SDK;
using SDK.Attributes;
using SDK.TypeEditors;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Design;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Serialization;

namespace GhostScript 
{
    /// <summary>
    /// Only properties carrying GhostscriptParameterAttribute reach the Ghostscript command line.
    /// The rest, such as Title, DestinationFile and OverwriteDestinationFile, are used by Run
    /// itself or only for display and serialization.
    /// </summary>
    [DisplayName("Ghostscript ps2pdf")]
    [TabGroup("Print / PDF")]
    [Description("Convert a postScript file to pdf using Ghostscript.")]
    public class GhostScript : ITreeObject, IAction, IValidate 
    {
        public GhostScript() 
        {
            Initialiser.InitialisePropertiesFromDefaultValues(this);
            // Assigned after the initialiser call, so KeyLength holds 128 whatever that call did,
            // matching its DefaultValue so it is not emitted unless changed.
            KeyLength = 128;
        }

        /// <summary>
        /// Has no GhostscriptParameterAttribute, so it is never passed to Ghostscript.
        /// </summary>
        [Browsable(true)]
        [Category("Description")]
        [Description("Change the title to help document your project.")]
        [DefaultValue("Convert PostScript to PDF")]
        [XmlAttribute]
        public string Title { get; set; }
        
        /// <summary>
        /// Run expands this through Template.Merge against the run context. The default template is
        /// built from the same path variable that Run uses as the input file.
        /// </summary>
        [Category("File Options")]
        [Description("The destination file to write the PDF to. Use template fields for a dynamic path.")]
        [DisplayName("Destination File")]
        [DefaultValue("{{ path | directory }}/{{ path | filenamewithoutextension }}.pdf")]
        [Editor(typeof(TemplateTypeEditor), typeof(UITypeEditor))]
        [XmlAttribute]
        public string DestinationFile { get; set; }

        /// <summary>
        /// Run checks this before starting Ghostscript and throws if the file exists and this is
        /// false; when true, the existing file is left for Ghostscript to write over.
        /// </summary>
        [Category("File Options")]
        [Description("If true then overwrite the destination file. If false and the destination file exists an exception will be thrown.")]
        [DisplayName("Overwrite Destination")]
        [DefaultValue(false)]
        [XmlAttribute]
        public bool OverwriteDestinationFile { get; set; }
        
        /// <summary>
        /// When non-empty it is emitted quoted, for example -sOwnerPassword="secret". Validate
        /// rejects a password while EncryptionRevision is None.
        /// </summary>
        [Category("Ghostscript Options")]
        [Description("Encrypt the PDF document with a password. Accessing the document with this password will give full permissions.")]
        [GhostscriptParameter("sOwnerPassword")]
        [Browsable(true)]
        [DisplayName("Owner Password")]
        [DefaultValue("")]
        [XmlAttribute]
        public string OwnerPassword { get; set; }

        [Category("Ghostscript Options")]
        [Description("Encrypt the PDF document with a password. If the user password is not set the owner password is still required for all permissions.")]
        [GhostscriptParameter("sUserPassword")]
        [Browsable(true)]
        [DisplayName("User Password")]
        [DefaultValue("")]
        [XmlAttribute]
        public string UserPassword { get; set; }

        /// <summary>
        /// Emitted as a plain integer via ToString, for example -dPermissions=-3644. The default of
        /// -4 is never emitted because AddParameter drops default values.
        /// </summary>
        [Category("Ghostscript Options")]
        [Description("Specifies which revision of encryption should be used.")]
        [GhostscriptParameter("dPermissions")]
        [Browsable(true)]
        [DefaultValue(-4)]
        [Editor(typeof(PermissionsTypeEditor), typeof(UITypeEditor))]
        [XmlAttribute]
        public int Permissions { get; set; }

        /// <summary>
        /// None is the default and is therefore never emitted; R2 and R3 become -dEncryptionR=2 and
        /// -dEncryptionR=3 through Format.
        /// </summary>
        [Category("Ghostscript Options")]
        [Description("Specifies which revision of encryption should be used.")]
        [GhostscriptParameter("dEncryptionR")]
        [Browsable(true)]
        [DisplayName("Encryption Type")]
        [DefaultValue(EncryptionRev.None)]
        [XmlAttribute]
        public EncryptionRev EncryptionRevision { get; set; }

        public enum EncryptionRev
        {
            None,
            R2,
            R3
        }

        /// <summary>
        /// Omitted from the command line by Skip while EncryptionRevision is None, and by the
        /// default check when it is 128. Validate requires exactly 40 for R2 and a multiple of 8
        /// from 40 to 128 otherwise.
        /// </summary>
        [Category("Ghostscript Options")]
        [Description("Specifies the key length that should be used for encryption.")]
        [GhostscriptParameter("dKeyLength")]
        [Browsable(true)]
        [DisplayName("Encryption Key Length")]
        [DefaultValue(128)]
        [XmlAttribute]
        public int KeyLength { get; set; }

        [Category("Ghostscript Options (Advanced)")]
        [Description("Sets the color space to be used for device-dependent colors in the output. This does not affect images.")]
        [GhostscriptParameter("dProcessColorModel")]
        [Browsable(true)]
        [DisplayName("Color Model")]
        [DefaultValue(ColorModel.DeviceRGB)]
        [XmlAttribute]
        public ColorModel ProcessColorModel { get; set; }

        public enum ColorModel
        {
            DeviceGray,
            DeviceRGB,
            /// <summary>
            /// XmlEnum changes only the XML form, which is written and read as "DeviceCYMK". Format
            /// uses the member name, so the command line gets -dProcessColorModel=/DeviceCMYK.
            /// </summary>
            [XmlEnum("DeviceCYMK")]
            DeviceCMYK
        }

        [Category("Ghostscript Options (Advanced)")]
        [Description("Set the DPI resolution for pattern fills and fonts.")]
        [GhostscriptParameter("dResolution")]
        [Browsable(true)]
        [DisplayName("Resolution / DPI")]
        [DefaultValue(720)]
        [XmlAttribute]
        public int Resolution { get; set; }

        [Category("Ghostscript Options (Advanced)")]
        [Description("Defines whether embedded fonts will be compressed in the output.")]
        [GhostscriptParameter("dCompressFonts")]
        [Browsable(true)]
        [DisplayName("Compress Fonts")]
        [DefaultValue(true)]
        [XmlAttribute]
        public bool CompressFonts { get; set; }

        /// <summary>
        /// A flag parameter is emitted without a value. Because the false default is dropped first,
        /// it only appears when true, as -dUNROLLFORMS.
        /// </summary>
        [Category("Ghostscript Options (Advanced)")]
        [Description("Specifies if forms should be unrolled and stored in the output with each use, avoiding problems with badly written PostScript.")]
        [GhostscriptParameter("dUNROLLFORMS", flag: true)]
        [Browsable(true)]
        [DisplayName("Unroll Forms")]
        [DefaultValue(false)]
        [XmlAttribute]
        public bool UnrollForms { get; set; }

        [Category("Ghostscript Options (Advanced)")]
        [Description("Specifies that no fonts should be written to the PDF. Instead text is saved as vectors or bitmaps within the content stream.")]
        [GhostscriptParameter("dNoOutputFonts", flag: true)]
        [Browsable(true)]
        [DisplayName("Don't Output Fonts")]
        [DefaultValue(false)]
        [XmlAttribute]
        public bool NoOutputFonts { get; set; }

        [Category("Ghostscript Options (Advanced)")]
        [Description("Specifies the maximum size of an inline image, in bytes. Images larger than this size will use XObject instead of embedding the image into the context stream.")]
        [GhostscriptParameter("dMaxInlineImageSize")]
        [Browsable(true)]
        [DisplayName("Maximum Inline Image Size")]
        [DefaultValue(4000)]
        [XmlAttribute]
        public int MaxInlineImageSize { get; set; }

        /// <summary>
        /// Format lowercases the name and prefixes a slash, so Ebook becomes -dPDFSETTINGS=/ebook.
        /// Default matches the DefaultValue and is never emitted.
        /// </summary>
        [Category("Ghostscript Options (Advanced)")]
        [Description("Presets 'distiller parameters' to predefined settings.")]
        [GhostscriptParameter("dPDFSETTINGS")]
        [Browsable(true)]
        [DisplayName("Document Type")]
        [DefaultValue(PdfSetting.Default)]
        [XmlAttribute]
        public PdfSetting PDFSettings { get; set; }

        public enum PdfSetting
        {
            Screen,
            Ebook,
            Printer,
            Prepress,
            Default
        }

        /// <summary>
        /// Flag parameter: emitted as a bare -dDoNumCopies only when set to true.
        /// </summary>
        [Category("Ghostscript Options (Advanced)")]
        [Description("Specifies that the page device dictionary, using the #copies or /NumCopies entry, should duplicate each page in the output PDF file. Any pdfmark operations which rely on page numbers, such as Link or Outline annotations will not work correctly with multiple copies.")]
        [GhostscriptParameter("dDoNumCopies", flag: true)]
        [Browsable(true)]
        [DisplayName("Enable Multiple Copies")]
        [DefaultValue(false)]
        [XmlAttribute]
        public bool Copies { get; set; }

        [Category("Ghostscript Options (Advanced)")]
        [Description("Preserve separation of color spaces.")]
        [GhostscriptParameter("dPreserveSeparation")]
        [Browsable(true)]
        [DisplayName("Preserve Color Space Separation")]
        [DefaultValue(true)]
        [XmlAttribute]
        public bool PreserveSeparation { get; set; }

        [Category("Ghostscript Options (Advanced)")]
        [Description("Preserve separation of color spaces for device / process color models.")]
        [GhostscriptParameter("dPreserveDeviceN")]
        [Browsable(true)]
        [DisplayName("Preserve Device Color Space Separation")]
        [DefaultValue(true)]
        [XmlAttribute]
        public bool PreserveDeviceSeparation { get; set; }

        [Category("Ghostscript Options (Advanced)")]
        [Description("Specifies whether images should be checked for duplicates to reduce file size. When enabled this can affect performance considerably on files with lots of images.")]
        [GhostscriptParameter("dDetectDuplicateImages")]
        [Browsable(true)]
        [DisplayName("Detect Duplicate Images")]
        [DefaultValue(true)]
        [XmlAttribute]
        public bool DetectDuplicateImages { get; set; }

        [Category("Ghostscript Options (Advanced)")]
        [Description("Reorder the output PDF file to optimise for fast web viewing at the expense of a slightly larger PDF file.")]
        [GhostscriptParameter("dFastWebView")]
        [Browsable(true)]
        [DisplayName("Fast Web View")]
        [DefaultValue(false)]
        [XmlAttribute]
        public bool FastWebView { get; set; }

        [Category("Ghostscript Options (Advanced)")]
        [Description("Specifies whether the target viewer handles ImageMask with a pattern color.")]
        [GhostscriptParameter("dPatternImagemask")]
        [Browsable(true)]
        [DisplayName("Image Mask Pattern Color")]
        [DefaultValue(false)]
        [XmlAttribute]
        public bool PatternImageMask { get; set; }

        /// <summary>
        /// Emitted as a version number through Format, so L13 becomes -dCompatibilityLevel=1.3. L14
        /// is the default and is omitted.
        /// </summary>
        [Category("Ghostscript Options")]
        [Description("Specifies the compatibility level for the output PDF file.")]
        [GhostscriptParameter("dCompatibilityLevel")]
        [Browsable(true)]
        [DisplayName("Compatibility Level")]
        [DefaultValue(CompatibilityTypeConverter.Level.L14)]
        [TypeConverter(typeof (CompatibilityTypeConverter))]
        [XmlAttribute]
        public CompatibilityTypeConverter.Level CompatibilityLevel { get; set; }
        
        /// <summary>
        /// XmlIgnore keeps child nodes out of the serialized settings.
        /// </summary>
        [Browsable(false)]
        [XmlIgnore]
        public List<ProxyTreeObject> Children { get; set; }

        [Browsable(false)]
        public Image Icon { get { return Resources.GhostScript; } }

        /// <summary>
        /// Runs Ghostscript synchronously. It throws ApplicationException for a missing
        /// configuration, a missing input path, an existing destination without overwrite, or a
        /// non-zero exit code.
        /// </summary>
        public void Run(IContext scope) 
        {
            var executable = scope.GetValue("GhostscriptPath") as string;
            
            if (string.IsNullOrWhiteSpace(executable))
                throw new ApplicationException("Ghostscript executable path not configured in options.");

            if (!File.Exists(executable))
                throw new ApplicationException("Ghostscript executable not found at configured path.");

            // Only checked for null here and later converted with ToString; the file it names is
            // not checked for existence before Ghostscript runs.
            var path = scope.GetValue("path");

            if (path == null)
                throw new ApplicationException("No path variable in Ghostscript, check the monitor is set to download files.");

            var destinationPath = Template.Merge(scope, DestinationFile);

            var destinationDirectory = Path.GetDirectoryName(destinationPath);

            // GetDirectoryName returns null for a root path, in which case no directory is
            // created.
            if (destinationDirectory != null && !Directory.Exists(destinationDirectory)) 
            {
                Directory.CreateDirectory(destinationDirectory);
            }

            if (File.Exists(destinationPath) && !OverwriteDestinationFile)
            {
                throw new ApplicationException("Ghostscript action cannot overwrite existing file " + destinationPath);
            }

            // Selects the properties that map to command-line switches. Each switch is
            // independent, so the order reflection returns them in does not change the result.
            var propertiesForCommand = GetType().GetProperties()
                .Where((p) => p.GetCustomAttributes(typeof (GhostscriptParameterAttribute), true).Any()).ToList();

            var args = new StringBuilder();

            // The fixed switches come first: quiet output, -dSAFER file restrictions, no pause
            // between pages, and exit after processing. The output file is quoted so that paths
            // with spaces or quotes survive Windows argument parsing.
            args.Append("-q -dSAFER -dNOPAUSE -dBATCH -sOutputFile=" + QuoteArgument(destinationPath) + " -sDEVICE=pdfwrite");

            // AddParameter returns null for skipped or default-valued properties; these contribute
            // nothing.
            propertiesForCommand.ForEach((info) => { args.Append(AddParameter(info) ?? ""); });
            
            // After all attributes were added, attach to postscript file
            args.Append(" -f " + QuoteArgument(path.ToString())); 

            var process = new Process
            {
                StartInfo = new ProcessStartInfo
                {
                    FileName = executable,
                    Arguments = args.ToString(),
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    // No need to see the default CMD window pop up.
                    CreateNoWindow = true
                }
            };

            process.Start();

            // Standard output is drained before WaitForExit, so Ghostscript cannot block on a full
            // pipe buffer. Standard error is not redirected, so it is not captured or logged here.
            while (!process.StandardOutput.EndOfStream)
            {
                var line = process.StandardOutput.ReadLine();
                Logger.LogMessage("[Ghostscript] " + line, true);
            }

            process.WaitForExit();

            // The failure message carries no detail; any Ghostscript output has already been
            // logged line by line above.
            if (process.ExitCode == 0) 
            {
                Logger.LogMessage("Converted PostScript file '" + path + "' to PDF '" + destinationPath + "'.");   
            }
            else
            {
                throw new ApplicationException("Ghostscript ps2pdf conversion failed.");
            }
        }

        /// <summary>
        /// Returns a switch with a leading space, such as " -dResolution=300", or null when the
        /// property is at its default or excluded by Skip. The property must carry
        /// GhostscriptParameterAttribute, which Run guarantees by filtering.
        /// </summary>
        public string AddParameter(System.Reflection.PropertyInfo info) 
        {
            // Ignore properties that are set to the default value, no need to specify it on the command line.

            var defaultValues = info.GetCustomAttributes(typeof (DefaultValueAttribute), true);

            // A property without DefaultValueAttribute skips this check and is emitted unless Skip
            // excludes it.
            if (defaultValues.Length > 0)
            {
                var defaultValue = (DefaultValueAttribute) defaultValues.First();
                
                // Compares the boxed default with the boxed current value. For example, Resolution
                // 720 equals DefaultValue(720), so nothing is emitted.
                if (defaultValue.Value.Equals(info.GetValue(this, null)))
                    return null;
            }

            // Do some checks to see if the property should be used
            if (Skip(info))
                return null;

            var attribute = (GhostscriptParameterAttribute) info.GetCustomAttributes(typeof (GhostscriptParameterAttribute), true).First();
            
            var value = info.GetValue(this, null);
            
            // Flags ignore the value. This is safe for the shown flag properties because their
            // only non-default value is true.
            if (attribute.Flag)
                return " -" + attribute.ParameterName;
            
            return " -" + attribute.ParameterName + "=" + Format(value);
        }

        /// <summary>
        /// Only KeyLength is ever skipped, and only while encryption is off, so a changed key
        /// length is not sent without encryption.
        /// </summary>
        public bool Skip(System.Reflection.PropertyInfo info) 
        {
            return EncryptionRevision.Equals(EncryptionRev.None) && info.Name.Equals("KeyLength");
        }

        /// <summary>
        /// Turns a property value into Ghostscript syntax. Strings are quoted, bools become
        /// lowercase true/false, and enum names become PostScript names or version numbers.
        /// Anything unmatched falls back to ToString.
        /// </summary>
        public string Format(object value) 
        {
            var type = value.GetType();

            if (type == typeof(string))
                return QuoteArgument((string)value);

            if (type == typeof(bool))
                return value.ToString().ToLower();

            // Produces a PostScript name from the exact member name, for example "/DeviceRGB".
            if (type == typeof(ColorModel))
                return "/" + value;

            if (type == typeof(PdfSetting))
                return "/" + value.ToString().ToLower();

            // None is not matched here and would fall through to "None", but as the default it is
            // filtered out before Format is reached.
            if (type == typeof(EncryptionRev)) 
            {
                if(value.Equals(EncryptionRev.R2))
                    return "2";
                if (value.Equals(EncryptionRev.R3))
                    return "3";
            }

            else if (type == typeof(CompatibilityTypeConverter.Level))
            {
                // The same mapping as CompatibilityTypeConverter.ConvertTo, kept separately here
                // for the command line.
                if (value.Equals(CompatibilityTypeConverter.Level.L12))
                    return "1.2";
                if (value.Equals(CompatibilityTypeConverter.Level.L13))
                    return "1.3";
                if (value.Equals(CompatibilityTypeConverter.Level.L14))
                    return "1.4";
            }

            // Integers, including negative permission values, are written with ToString.
            return value.ToString();
        }

        /// <summary>
        /// Wraps a value in double quotes using the Windows command-line escaping rules. A run of
        /// backslashes is literal unless it comes before a quote or the closing quote. Before a
        /// quote it is doubled and one more is added; at the end it is only doubled. For example,
        /// a"b becomes "a\"b", and C:\dir\ becomes "C:\dir\\".
        /// </summary>
        private static string QuoteArgument(string value)
        {
            var quoted = new StringBuilder("\"");
            var backslashes = 0;

            // Backslashes are only counted here, because how many to write depends on the
            // character that follows them.
            foreach (var c in value)
            {
                if (c == '\\')
                {
                    backslashes++;
                    continue;
                }

                if (c == '"')
                    quoted.Append('\\', backslashes * 2 + 1);
                else
                    quoted.Append('\\', backslashes);

                backslashes = 0;
                quoted.Append(c);
            }

            // Trailing backslashes are doubled so the last one cannot escape the closing quote.
            quoted.Append('\\', backslashes * 2);
            quoted.Append('"');
            return quoted.ToString();
        }

        /// <summary>
        /// Returns the first failing rule's message in the order checked, or null when every rule
        /// passes.
        /// </summary>
        public string Validate() 
        {
            if (EncryptionRevision.Equals(EncryptionRev.R2))
            {
                if (KeyLength != 40)
                    return "Key length must be 40 bits for encryption revision 2.";
            }
            else
            {
                // This branch also runs when encryption is None, so even an unused key length must
                // fall within 40 to 128 and be a multiple of 8. For example, 56 passes and 60
                // fails.
                if (KeyLength > 128 || KeyLength < 40 || KeyLength % 8 != 0)
                    return "Key length must be between 40 and 128 bits inclusive and be a multiple of 8.";
            }

            // Together with the next check, this makes passwords and encryption required together.
            // Either password alone is enough to satisfy the second rule.
            if (!string.IsNullOrEmpty(UserPassword) || !string.IsNullOrEmpty(OwnerPassword))
            {
                if (EncryptionRevision.Equals(EncryptionRev.None))
                    return "Encryption must be enabled if a user or owner password is specified.";
            }

            if (!EncryptionRevision.Equals(EncryptionRev.None))
            {
                if (string.IsNullOrEmpty(UserPassword) && string.IsNullOrEmpty(OwnerPassword))
                    return "A password must be specified if encryption is enabled.";
            }
            
            if (string.IsNullOrWhiteSpace(DestinationFile))
                return "You must specify a destination folder for the Ghostscript ps2pdf action.";

            if (MaxInlineImageSize < 1)
                return "Maximum inline image size must be a number greater than or equal to 1.";

            if (Resolution < 1)
                return "Resolution must be a number greater than or equal to 1.";
            
            return null; // All good!
        }

        /// <summary>
        /// Shows the compatibility level as "1.2", "1.3" or "1.4" instead of the enum names, and
        /// converts only to and from string.
        /// </summary>
        public class CompatibilityTypeConverter : TypeConverter 
        {
            public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) 
            {
                return sourceType == typeof(string);
            }

            public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType) 
            {
                return destinationType == typeof(string);
            }

            public enum Level 
            {
                L12,
                L13,
                L14
            }

            public Level From(object value) 
            {
                // Any string other than "1.2" or "1.3" becomes L14, including null, because a null
                // string goes to the default case.
                switch ((string)value)
                {
                    case "1.2":
                        return Level.L12;
                    case "1.3":
                        return Level.L13;
                    default:
                        return Level.L14;
                }
            }

            public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value) 
            {
                return From(value);
            }

            /// <summary>
            /// destinationType is not examined; any Level other than L12 or L13 is shown as "1.4".
            /// </summary>
            public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType) 
            {
                switch ((Level)value)
                {
                    case Level.L12:
                        return "1.2";
                    case Level.L13:
                        return "1.3";
                    default:
                        return "1.4";
                }
            }
        }
    }
}

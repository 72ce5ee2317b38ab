/*
 * Resizes a JPEG or PNG image as a tree action with no children. Run merges the source and
 * destination path templates against the given scope and picks the output encoding from the
 * destination extension. It then loads the source and gets the target dimensions from
 * CalculateRequiredSize, which fills a zero Width or Height from the source aspect ratio. Finally
 * it makes sure the destination folder exists, logs the operation and saves a scaled bitmap.
 * Validate reports the same both-zero setting that Run rejects.
 */
namespace ResizeImage 
{
	using SDK;
	using SDK.Attributes;
	using SDK.TypeEditors;
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Drawing.Design;
	using System.Xml.Serialization;
    using Cane;
    using System.Drawing.Imaging;
    using System.IO;
    using System.Drawing;
	
	[Description("Resize a jpeg or png image.")]
    [DisplayName("Resize Image")]
    [TabGroup("Media")]
    [MaximumChildCount(0)]
    public class ResizeImage : ITreeObject, IAction, IValidate
    {
		[Category("Description"), Description("Change the title to help document your project."), DefaultValue("Resize Image"), Browsable(true), XmlAttribute]
        public string Title { get; set; }
		
		[XmlIgnore, Browsable(false)]
        public List<ProxyTreeObject> Children { get; set; }

		[Browsable(false)]
        public System.Drawing.Image Icon { get { return global::ResizeImage.Properties.Resources.ResizeImage; } }

        [Category("Settings"), DisplayName("Source Path"), Description("Path to the image to resize."), DefaultValue("{{ path }}"), XmlAttribute]
        [Editor(typeof(TemplateTypeEditor), typeof(UITypeEditor))]
        public string SourcePath { get; set; }

        [Category("Settings"), DisplayName("Destination Path"), Description("Where to save the resized image."), DefaultValue("{{ path | directory }}/thumbnails/{{ path | filename }}"), XmlAttribute]
        [Editor(typeof(TemplateTypeEditor), typeof(UITypeEditor))]
        public string DestinationPath { get; set; }

        [Category("Settings"), Description("Width of the image in pixels, enter 0 for auto."), DefaultValue(240), XmlAttribute]
        public int Width { get; set; }

        [Category("Settings"), Description("Height of the image in pixels, enter 0 for auto."), DefaultValue(0), XmlAttribute]
        public int Height { get; set; }
        
        public ResizeImage() { Initialiser.InitialisePropertiesFromDefaultValues(this); }

        public void Run(IContext scope)
        {
            string source = Cane.Template.Merge(scope, SourcePath);
            string destination = Cane.Template.Merge(scope, DestinationPath);
            // The destination is checked before its extension is read, since ToLower would
            // otherwise fail on a null merge result.
            if (destination == null) throw new ApplicationException("Unable to merge destination template in Resize Image action.");
            // With both values zero, CalculateRequiredSize would give a 0 by 0 size, so this is
            // rejected before the source file is opened.
            if (Width == 0 && Height == 0) throw new ApplicationException("Resize Image Width and Height cannot both be zero.");

            ImageFormat imageFormat;

            // The format comes from the destination extension, not the source, so a PNG source
            // written to a .jpg path is re-encoded as JPEG. Matching ignores case, so .JPG also
            // works.
            string extension = Path.GetExtension(destination).ToLower();
            switch(extension)
            {
                case ".png":
                    imageFormat = ImageFormat.Png;
                    break;
                case ".jpg":
                case ".jpeg":
                    imageFormat = ImageFormat.Jpeg;
                    break;
                default:
                    throw new ApplicationException("Unrecognised image file extension: " + extension);
            }

            // Both images are disposed by using blocks, which releases the source file handle that
            // Image.FromFile holds even if saving throws.
            using(Image sourceImage = Image.FromFile(source))
            {
                var requiredSize = CalculateRequiredSize(sourceImage);

                using(var image = new Bitmap(sourceImage, requiredSize))
                {
                    // The folder is created before Save because the target directory must already
                    // exist when the file is written.
                    CreateDirectoryFromPath(destination);
                    Logger.LogMessage(string.Format("Resizing image {0} to file {1} ({2},{3})", source, destination, requiredSize.Width, requiredSize.Height), false);

                    image.Save(destination, imageFormat);
                }
            }
        }

        /// <summary>
        /// Calculates the required size of the resulting image based on the image and
        /// the width and the height of the desired output image.
        /// </summary>
        /// <param name="sourceImage">The source image.</param>
        /// <returns>The required size.</returns>
        public Size CalculateRequiredSize(Image sourceImage)
        {
            int width = Width;
            int height = Height;

            // Only the source's proportions matter here. When both Width and Height are set, the
            // ratio is ignored and the image is stretched to exactly that size.
            double aspectRatio = (double)sourceImage.Width/(double)sourceImage.Height;

            if(width == 0)
            {
                // Example: a 1600 by 1200 source with Height 90 gives an aspect of 1.333 and a
                // width of 120. The cast truncates rather than rounds.
                width = (int)((double)height * aspectRatio);
            }
            else if(height == 0)
            {
                // Example: the default Width of 240 on a 1600 by 1200 source gives a height of 240
                // / 1.333 = 180.
                height = (int)((double)width / aspectRatio);
            }

            return new Size(width, height);
        }

        /// <summary>
        /// Create a directory from the destination path.
        /// </summary>
        /// <remarks>
        /// The destination path can either end in the file we need to create, or be a directory path. 
        /// Either way, we want to make a directory here.
        /// </remarks>
        /// <param name="destination">The destination path.</param>
        private static void CreateDirectoryFromPath(string destination)
        {
            // GetDirectoryName returns null for a root path such as C:\, and that case is reported
            // here instead of being passed on to Directory.
            string directory = Path.GetDirectoryName(destination);
            if(directory == null)
            {
                throw new ApplicationException("Couldn't get directory from path: " + destination);
            }

            if(!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }
        }

        public string Validate()
        {
            if(Height == 0 && Width == 0)
            {
                return "Either Height or Width must be non-zero in Resize Image action.";
            }

            return null;
        }
	}
}

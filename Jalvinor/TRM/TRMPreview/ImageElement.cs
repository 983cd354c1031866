/*
 * Resolves, loads, sizes and draws an image inside a report element. SizeElement, which must run
 * before Render, finds the image by trying a fixed order of sources, keeps it in the Image
 * property, and then sets Width and Height from the image, its padding and the Sizing mode; when
 * nothing is found the element collapses to zero size. PositionElement defers to the base class.
 * Render maps the image into the scaled element rectangle, using the same Sizing mode to choose
 * between stretching, aspect-preserving fitting, centering, clipping and cropping. Embedded image
 * resources are read on first use into a per-instance dictionary that ContainsResource fills and
 * GetResource reads.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using Jalvinor.TRM.AppSettings;
using PdfSharp.Drawing;

namespace Jalvinor.TRM.TRMPreview
{
    //===============================================================================================
    /// <summary>
    /// Base class for all elements that are containers for images.
    /// Internals hold the data from the XML that defines the image element, as well as 
    /// current size and position.
    /// </summary>
    public class ImageElement : Element
    {

        //===========================================================================================
        /// <summary>
        /// Enum used to control how an image is placed within its container.
        /// None simply means to place the image as its native size (0,0) and allow the default rendering
        /// to size the image to fit based on its contents.
        /// </summary>
        public enum ImageSizing { Stretch, FixedWidth, FixedHeight, FixedAspect, Center, Clip, Crop, None };

        /// <summary>
        /// Defaults to None, which SizeElement leaves at the natural size and Render draws into the
        /// element's own rectangle.
        /// </summary>
        ImageSizing eSizing = ImageSizing.None;
        /// <summary>
        /// Stays null until SizeElement finds an image, and Render draws nothing while it is null.
        /// </summary>
        Image img = null;
        /// <summary>
        /// Per-instance cache of images read from the embedded resource file, keyed by resource
        /// name and filled by ContainsResource on first use.
        /// </summary>
        Dictionary<string, Image> sResources = new Dictionary<string, Image>();

        /// <summary>
        /// Get/set the current image as an Image object.
        /// </summary>
        public Image Image { get { return img; } set { img = value; } }
        /// <summary>
        /// Get/set the current style of sizing.
        /// </summary>
        public ImageSizing Sizing { get { return eSizing; } set { eSizing = value; } }

        /// <summary>
        /// Hands out the cache itself rather than a copy, so callers that add or remove entries
        /// change what ContainsResource and GetResource see.
        /// </summary>
        public Dictionary<string, Image> Resources
        {
            get
            {
                return sResources;
            }
        }
        //===========================================================================================
        /// <summary>
        /// Test if a resource of the name passed in by sName is available.
        /// In the release version of the product, there may be various resources built into the
        /// data files.  This routine allows to check for the existance of an embedded resourece.
        /// </summary>
        /// <param name="sName">String that is the key to the Resource list.</param>
        /// <returns>Returns true if an image resource with that name exists.</returns>
        bool ContainsResource(string sName)
        {
            // An empty dictionary is taken to mean not yet loaded; if the resource file holds no
            // images the count stays zero and the file is read again on every call.
            if (sResources.Count == 0)                                                                      //Test if the resources have been loaded
            {
                Assembly assem = Assembly.GetExecutingAssembly();                                           //Get the assembly of the TRM code.
                // The manifest name must match the embedded resource name exactly for the stream
                // to be found.
                Stream strm = assem.GetManifestResourceStream(
                    "Jalvinor.TRM.TRMPreview.Properties.Resources.resources");                                 //Get the stream to the resource file associated with the Preview dll
                System.Resources.ResourceReader rr = new System.Resources.ResourceReader(strm);             //Get a reader for the resource file.
                System.Collections.IDictionaryEnumerator dict = rr.GetEnumerator();                         
                while (dict.MoveNext())
                {
                    // Non-image resources such as strings are skipped, so only Image values can
                    // later be found by name.
                    if (dict.Value is Image)                                                                //Test if the item is an image
                        Resources.Add(dict.Key.ToString(), (Image)(dict.Value));                            //If it is an image, add it to the resource list.
                }
                // The reader is closed only after every entry has been copied into the dictionary.
                rr.Close();
            }
            // The lookup is exact and case-sensitive because the dictionary uses the default
            // string comparer.
            return Resources.ContainsKey(sName);
        }

        //===========================================================================================
        /// <summary>
        /// Returns an image used by the ImageElement based on the key value passed 
        /// in by sName.  This image will have been found in the reources list for 
        /// this application loaded into memory when the program is compiled.
        /// </summary>
        /// <param name="sName">String that is the key to the Resource list.</param>
        /// <returns>Returns the image based on the key passed in.</returns>
        private Image GetResource(string sName)
        {
            // Returns null rather than throwing for an unknown name; SizeElement calls it only
            // after ContainsResource has loaded the cache and confirmed the key.
            if (Resources.ContainsKey(sName))
                return Resources[sName];
            return null;
        }

        //===========================================================================================
        /// <summary>
        /// Set the left, right or center alignment, based on a string value.
        /// </summary>
        /// <param name="sValue">String value that contains the text designation of alignment to be applied.</param>
        internal void SetAlignment(string sValue)
        {
            //Test if the alignment is based on a data fieald
            if (sValue.IndexOf(".") > 0)
            {
                // A dot after the first character marks a data reference of the form Source.Field;
                // only the first two parts are used, so "Fiber.Align.X" queries source "Fiber" and
                // field "Align".
                string[] sData = sValue.Split(".".ToCharArray());
                // The temporary Data object copies this element's document and data index so the
                // query reads the same record this element is being built for.
                Data d = new Data();
                d.Doc = Doc;
                d.DataIndex = DataIndex;
                d.DataSource = sData[0];
                d.Field = sData[1];
                sValue = d.QueryDataSource(null);
                // An empty query result leaves AlignText at its existing value.
                if (sValue.Length == 0)
                    return;
            }
            // Any failure to map the name to an Alignments value is swallowed here and also leaves
            // AlignText unchanged.
            try
            {
                //The value may be set to middle which is not a valid setting for an ImageElement.
                //If it is set to middle, substitute center.
                if (sValue == "Middle") sValue = "Center";
                // GetENum's result is read as a nullable Alignments; a result that is not one
                // makes .Value throw, which the catch below absorbs.
                AlignText = (Doc.GetENum(typeof(Alignments), sValue) as Alignments?).Value;
            }
            catch { }
        }

        //===========================================================================================
        /// <summary>
        /// Size the element by ContentRect if passed in or by content or attribute.  The Xgr is
        /// to facilitate measuring of content.
        /// This sizes the element and if not already done, sets the width and height of the element based on
        /// the width and height of the image, including padding
        /// Pulls the image used into memory to sizes the element based on the sizing attribute
        /// </summary>
        /// <param name="xgr">Graphics structure used to compute sizing of content</param>
        internal override void SizeElement(XGraphics xgr)
        {
            // Two candidate folders are prepared: Images beside the running executable and Images
            // under the template path from the settings.
            string sPath = Path.Combine(Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath), "Images");         //Get the path the the Images directory that might exist where the program was started.
            string sLocalPath = Path.Combine(TRMRegistry.TemplatePath, "Images");                                                   //Get the path the the Images directory that might exist where the data files are loaded from.
            // Only the template-folder candidate gets the file name and a default ".gif"
            // extension: "Logo" becomes TemplatePath\Images\Logo.gif, while "Logo.png" is used as
            // given.
            if (FileName.Length > 0)                                                                                                //Test if the ImageELement refers to a file.
            {
                sLocalPath = Path.Combine(sLocalPath, FileName);                                                                    //Combine the FileName with the data files directory.
                if (Path.GetExtension(FileName).Length == 0)                                                                        //Test if the file extension was supplied.
                    sLocalPath += ".gif";                                                                                           //If not supplied, assume it is a gif file.
            }
            string sFullPath = string.Empty;
            // A non-empty settings value for this name is used as the file path whenever UserData
            // has no entry for it.
            string sImageFile = Doc.GetSettingsValue(FileName);
            // Sources are tried in a fixed order and the first match wins: UserData, the settings
            // value, an embedded resource, the template Images folder, the document's image list
            // by Index, a wildcard search of the executable's Images folder, FileName as a path,
            // and finally a guessed path in the executable's Images folder.
            if (Doc.UserData.ContainsKey(FileName))                                                                                 //Test if the UserData is being used.
                sFullPath = Doc.UserData[FileName];                                                                                 //Use the value stored in the UserData dictionary.
            else if (sImageFile.Length > 0)                                                                                         //Test if we found the key in the registry settings list
                sFullPath = sImageFile;                                                                                             //If so, use that
            else if (ContainsResource(FileName))                                                                                    //Test if the image key exists in the list of recources for this application
                Image = this.GetResource(FileName);                                                                                 //Use that image from the resource file.
            else if (File.Exists(sLocalPath))                                                                                       //Look in the application images directory
                sFullPath = sLocalPath;                                                                                             //if we found the file there, use the path to that file.
            else if (Index >= 0)                                                                                                    //Test if the index value was used for the property index.
            {
                List<string> lst = new List<string>();                                                                              //Create a list of strings.
                lst = Doc.GetImages(this);                                                                                          //Load that list with the collection of all images and image files for the document.
                if (lst.Count > Index)                                                                                              //Test if the index was specified is within the range of values.
                    sFullPath = lst[Index];                                                                                         //If the index is in range, use that from the collection of images
            }
            else if (FileName.Length > 0 && !File.Exists(FileName) && (FileName.Length < 4 || FileName[FileName.Length - 4] != '.') && Directory.Exists(sPath))
            {
                string[] s = Directory.GetFiles(sPath, FileName + ".*");
                if (s.Length > 0)
                    sFullPath = s[0];
            }
            else if (File.Exists(FileName))                                                                                         //Test if the FileName value is in fact a file
                sFullPath = FileName;                                                                                               //If so, use that file to get a new image.
            else
                sFullPath = sPath + "\\" + FileName;                                                                                //If not, asume the FileName is a file in the Images directory.
            // Whatever its source, a path must name an existing file before loading is tried; a
            // missing file leaves Image as it was.
            if (sFullPath.Length > 0 && File.Exists(sFullPath))                                                                     //Test if a file name was found and the file exists
            {
                try	
	            {
                    // Image.FromFile keeps the file open for as long as the Image object lives.
                    Image = Image.FromFile(sFullPath);                                                                              //Select an image from the file found.
	            }
	            catch 
	            {
                    // A file that exists but cannot be decoded is replaced by the built-in error
                    // image, so the element still gets a size and shows a placeholder.
                    Image = TRM.TRMPreview.Properties.Resources.ImageError;                                                         //If something goes wrong, use the specific error icon.
	            }
            }
            if (Image != null)                                                                                                      //Test if it was possible to render an Image object.
            {
                // A negative original size means the template gave none, so the image's pixel size
                // plus padding becomes the element size; a 200 by 50 image with padding 4 on every
                // side gives 208 by 58.
                if (OrigWidth < 0F)                                                                                                 //Test if the width of the element is not set
                    Width = Image.Width + (LeftPadding + RightPadding);                                                             //If not, set it equal to the width of the image plus the padding
                if (OrigHeight < 0F)                                                                                                //Test if the height of the element is not set
                    Height = Image.Height + (TopPadding + BottomPadding);                                                           //If not, set it equal to the height of the image plus the padding
                // Base sizing runs after the natural size is set, and the mode adjustments below
                // then override what it computed.
                base.SizeElement(xgr);                                                                                              //Perform the default vertical flow sizing of the element.
                switch (Sizing)                                                                                                     //Test sizing is used for the ImageElement
                {
                    // Center, Clip, Crop and None keep the size already set; how the image fits
                    // that box is decided in Render.
                    case ImageSizing.Center:                                                                                        //No sizing of the element is needed in this case.
                        break;
                    case ImageSizing.Clip:                                                                                          //Image shows on area of image available.
                        break;
                    case ImageSizing.Crop:                                                                                          //Image shows portion of image based on element size.
                        break;
                    case ImageSizing.None:                                                                                          //Image sizing is natural size.
                        break;
                    case ImageSizing.Stretch:                                                                                       //Image is stretched to fit the element area.
                        // Stretch pins each dimension to its maximum only when that maximum is
                        // positive; otherwise the natural or template size stays.
                        if (MaxWidth > 0)                                                                                           //Test if the max width has been specified.
                            Width = MaxWidth;                                                                                       //Make the width a fixed size
                        if (MaxHeight > 0)                                                                                          //Test if the max height has been specified.
                            Height = MaxHeight;                                                                                     //Make the height a fixed size
                        break;
                    case ImageSizing.FixedWidth:                                                                                    //Similar to stretch, but size edge of image to edge of element.
                        // Height follows the image's aspect ratio at the maximum width: a 400 by
                        // 300 image with MaxWidth 200 gives Height 150 and Width 200.
                        Height = MaxWidth * Image.Height / Image.Width;                                                             //Set the height of the element to the same proportion of the image height to the image width.
                        Width = MaxWidth;                                                                                           //Make the width of the element the same as the width of the element.
                        break;
                    case ImageSizing.FixedHeight:                                                                                   //Similar to clip but top and bottom of image are used.
                        // Mirror of FixedWidth: a 400 by 300 image with MaxHeight 90 gives Width
                        // 120 and Height 90.
                        Width = MaxHeight * Image.Width / Image.Height;                                                             //Set the width of the element to the same proportion of the image width to the image height.
                        Height = MaxHeight;                                                                                         //Make the height of the element the same as the height of the image.
                        break;
                    case ImageSizing.FixedAspect:                                                                                   //Scale image as required, but keep the aspect ratio of the image.
                        // First fits to the maximum width, then falls back to the maximum height
                        // when that is too tall; a 400 by 300 image with MaxWidth 200 and
                        // MaxHeight 100 first gives 200 by 150, and since 150 is at least 100 it
                        // becomes about 133 by 100.
                        Height = MaxWidth * Image.Height / Image.Width;                                                             //Set the height of the element to the same proportion of the image height to the image width.
                        Width = MaxWidth;                                                                                           //Make the width of the element the same as the width of the element.
                        if (Height >= MaxHeight)                                                                                    //Test if the height is larger than the max height.
                        {
                            Width = MaxHeight * Image.Width / Image.Height;                                                         //Set the width of the element to the same proportion of the image width to the image height.
                            Height = MaxHeight;                                                                                     //Make the height of the element the same as the height of the image.
                        }
                        break;
                    default:
                        break;
                }
            }
            else
            {                                                                                                                       //Need to make sure the size of the ImageElement reflects that there is no image.
                // With no image the element shrinks to nothing and draws neither background nor
                // text, so an unresolved image leaves no visible gap on the page.
                SkipRenderBackground = true;                                                                                        //Skip rendering the background of the element.
                Height = 0F;                                                                                                        //Set the height to zero.  This will hide the element.
                Width = 0F;                                                                                                         //Set the width to zero as well.
                Text = string.Empty;                                                                                                //Make sure there is no Text showing in the element.
            }
        }

        //===========================================================================================
        /// <summary>
        /// Position the element by computing the location it will ultimately be located on the page.
        /// This simply calls the base element routine.
        /// </summary>
        /// <param name="xgr">Graphics structure used for measuring content</param>
        internal override void PositionElement(XGraphics xgr)
        {
            // No image-specific placement exists; position comes entirely from the base class.
            base.PositionElement(xgr);
        }

        //===========================================================================================
        /// <summary>
        /// Draw the element, including formatting and position information.
        /// This is the routine that throws the information into the Graphics structure for printing.
        /// The image is drawn according to the sizing style of the element.
        /// </summary>
        /// <param name="xgr">Graphics structure used to draw elements</param>
        internal override void Render(XGraphics xgr)
        {
            // Returning before base.Render means an element without an image paints no background
            // either.
            if (Image == null)                                                                                                      //Test if there is an image to render
                return;                                                                                                             //Do nothing is there is no image to render
            // Element coordinates are scaled into drawing units here, and the source rectangles
            // below scale the image's pixel size the same way so both sides of DrawImage use
            // matching units.
            float x = ScaleValue(X);                                                                                                //Get the X value position of the left side of the element
            float y = ScaleValue(Y);                                                                                                //Get the Y value position of the top of the element
            float w = ScaleValue(Width);                                                                                            //Get the width of the element
            float h = ScaleValue(Height);                                                                                           //Get the height of the element
            RectangleF r1, r2;                                                                                                      //create a pair of object used for resizing/manipulating the image element.
            float x1 = 0F, y1 = 0F, h1 = 0F, wNew = 0F , hNew = 0F ;                                                               //Initialize coordinate values for the image sizes to 0.
            // Base rendering runs before the image so the background lies beneath it.
            base.Render(xgr);                                                                                                       //Execute the base element rendering to paint the backgrounds and set up scaling
            switch (Sizing)                                                                                                         //Test the type of sizing to be performed for the image.
            {
                // Stretch, FixedWidth and FixedHeight all fill the element rectangle; the last two
                // look undistorted only because SizeElement already gave the element the image's
                // aspect ratio.
                case ImageSizing.Stretch:                                                                                           //Stretch the image software to fit within the image element space.
                    xgr.DrawImage(XConvert.Image(Image), x, y, w, h);
                    break;
                case ImageSizing.FixedWidth:                                                                                        //Stretch the image to fit within the element space but maintain the height to width ratio of the image.
                    xgr.DrawImage(XConvert.Image(Image), x, y, w, h);                                                                      //Height of element is alreadys scaled to height to width ratio of image
                    break;
                case ImageSizing.FixedHeight:
                    xgr.DrawImage(XConvert.Image(Image), x, y, w, h);
                    break;
                case ImageSizing.FixedAspect:                                                                                       //Stretch the image to fig within the image element space but maintain the height to width ratio of the image and use the element boundaries as a border for the image.
                    x1 = 0;                                                                                                         //Set the left coordinate of the new image size to the images left edge
                    y1 = 0;                                                                                                         //Set the top coordinate of the new image size to the images top edge.
                    wNew = w;                                                                                                       //Determine the initial width in the image based on the available element width.
                    hNew = h;                                                                                                       //Determine the initial width in the image based on the available element heght.
                    // Despite its name h1 is the width the image would have at the full element
                    // height; for w 200, h 100 and a 400 by 300 image it is about 133, which fits,
                    // so the drawn size is about 133 by 100. When it does not fit, the width is
                    // kept and the height is derived from it instead.
                    h1 = (float)hNew * Image.Width / Image.Height;                                                                  //Determine the width of the image scaled to the available height
                    if (h1 < wNew)                                                                                                  //Test if that width is less than the available width
                        wNew = h1;                                                                                                  //If so, use that width for the new image.
                    else
                        hNew = (float)wNew * Image.Height / Image.Width;
                    // Left and Right pin the image to that edge and center it vertically, and the
                    // unlisted default centers it both ways; with the example above the default
                    // places the image about 33 in from the element's left edge.
                    switch (AlignText)
                    {
                        case Alignments.Left:
                            x1 = x;
                            y1 = y + h / 2 - hNew / 2;
                            break;
                        case Alignments.Right:
                            x1 = x + w - wNew;
                            y1 = y + h / 2 - hNew / 2;
                            break;
                        case Alignments.Top:
                            goto default;
                        case Alignments.Bottom:
                            goto default;
                        case Alignments.HorizCenter:
                            goto default;
                        case Alignments.VertCenter:
                            goto default;
                        case Alignments.RightOnDecimal:
                            goto default;
                        case Alignments.None:
                            goto default;
                        default:
                            x1 = x + w / 2 - wNew / 2;
                            y1 = y + h / 2 - hNew / 2;
                            break;
                    }
                    // The source is the whole image, expressed in the same scaled units as the
                    // destination rectangle.
                    r1 = new RectangleF(0, 0, ScaleValue(Image.Width), ScaleValue(Image.Height));
                    r2 = new RectangleF(x1, y1, wNew, hNew);
                    xgr.DrawImage(XConvert.Image(Image), XConvert.Rect(r2), XConvert.Rect(r1), XGraphicsUnit.Point);
                    break;
                case ImageSizing.Center:                                                                                            //Draw the image in the center of the image element area based on the size of the image
                    // Center draws at natural scaled size with no fitting, so an image larger than
                    // the element spills past its edges equally on each side.
                    xgr.DrawImage(XConvert.Image(Image), x + w / 2 - ScaleValue(Image.Width) / 2, y + h / 2 - ScaleValue(Image.Height) / 2);
                    break;
                case ImageSizing.Clip:                                                                                              //Use the upper left portion of the image as needed to fit in the element space
                    x1 = 0;                                                                                                         //Set the left coordinate of the new image size to the images left edge
                    y1 = 0;                                                                                                         //Set the top coordinate of the new image size to the images top edge.
                    // Clip takes the top-left part of the image at a 1:1 scale, trimmed to the
                    // element size, and draws it at the element's top-left corner; a smaller image
                    // is drawn whole with empty space to its right and below.
                    wNew = ScaleValue(Image.Width);                                                                                 //Width of image
                    hNew = ScaleValue(Image.Height);                                                                                //Height of image
                    if (wNew > w)                                                                                                   //Test if the width is larger than the element available width 
                        wNew = w;                                                                                                   //if so, width of new image is the element width
                    if (hNew > h)                                                                                                   //Test if the height if larger then the available height
                        hNew = h;                                                                                                   //If so, the height of the new image is the element height
                    r1 = new RectangleF(x1, y1, wNew, hNew);                                                                        //Create a new rectangle that will form the new size for the image
                    r2 = new RectangleF(x, y, wNew, hNew);                                                                          //Create a rectangle for the area on the rendering area to draw the image in.
                    xgr.DrawImage(XConvert.Image(Image), XConvert.Rect(r2), XConvert.Rect(r1), XGraphicsUnit.Point);                                                     //Draw the clipped image in the area defined as the element
                    break;
                case ImageSizing.Crop:                                                                                              //Use the center portion of the image as needed to fit in the element space
                    if (ScaleValue(Image.Width) > w)                                                                                //Test if the width of the iamge is larger than the element area
                    {
                        // Crop trims equal amounts from both sides of each oversized dimension; an
                        // image 300 wide in a 200-wide element skips 50 on the left and shows the
                        // middle 200.
                        x1 = (ScaleValue(Image.Width) - w) / 2;                                                                     //If so, make the left edge of the new iamge the same as the element + 1/2 the difference in area
                        wNew = w;                                                                                                   //And the width of the new image is element area
                    }
                    else
                    {
                        x1 = 0;                                                                                                     //else no crop is needed so just use the width of the image and no difference in area
                        wNew = ScaleValue(Image.Width);
                    }
                    if (ScaleValue(Image.Height) > h)                                                                               //Test if the height of the image is larger than the element area
                    {
                        y1 = (ScaleValue(Image.Height) - h) / 2;                                                                    //If so, make the top edge of the new iamge the same as the element + 1/2 the difference in area
                        hNew = h;                                                                                                   //And the height of the new image is element area
                    }
                    else
                    {
                        y1 = 0;                                                                                                     //else no crop is needed so just use the height of the image and no difference in area
                        hNew = ScaleValue(Image.Height);
                    }
                    r1 = new RectangleF(x1, y1, wNew, hNew);                                                                        //Crate a new area for the image user as part of the croping.
                    // The kept portion is centered in the element, so a dimension smaller than the
                    // element gets equal margins on both sides.
                    r2 = new RectangleF(x + w / 2 - wNew / 2, y + h / 2 - hNew / 2, wNew, hNew);                                    //Create a new area for the image sized by the width and height of the image and the image element area
                    xgr.DrawImage(XConvert.Image(Image), XConvert.Rect(r2), XConvert.Rect(r1), XGraphicsUnit.Point);                                                     //Draw the cropped image in the area defined as the element
                    break;
                case ImageSizing.None:                                                                                              //handle this and default by drawing the image at natural size at the current origin.
                // None and any unlisted value draw into the full element rectangle, the same as
                // Stretch.
                default:
                    xgr.DrawImage(XConvert.Image(Image), x, y, w, h);
                    break;
            }
        }
    }
}

/*
 * Loads a picture while the element is sized, sets the element's box from the picture and the
 * chosen sizing mode, then draws it onto an XGraphics surface. SizeElement tries the image sources
 * in a fixed order: base64 user data, the document's image map, user data naming a file, a
 * settings value, the embedded resource table, a search of the Images folder next to the
 * executable, and finally a plain path. Sizing first uses the picture's natural size plus padding,
 * then runs the base sizing, then fills missing maximums from the parent and applies the Sizing
 * mode. Render uses the same Sizing mode to choose its draw rectangles and draws nothing while no
 * image is loaded.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using PdfSharp.Drawing;
using System.Reflection;
using Jalvinor;
using System.Resources;

namespace Elements
{
    /// <summary>
    /// A Class which implement an Image Element
    /// (Inherits from Element)
    /// </summary>
    public class ImageElement : Element
    {
        /// <summary>
        /// In SizeElement, only Stretch, FixedWidth, FixedHeight and FixedAspect change the box;
        /// Center, Clip and Crop act only in Render.
        /// </summary>
        public enum ImageSizing { Stretch, FixedWidth, FixedHeight, FixedAspect, Center, Clip, Crop, None };

        /// <summary>
        /// With the default None, Render stretches the image to the element's box, the same way
        /// Stretch does.
        /// </summary>
        private ImageSizing eSizing = ImageSizing.None;
        /// <summary>
        /// Cache of the pictures from the embedded resource table, filled by ContainsResource and
        /// read by GetResource.
        /// </summary>
        private Dictionary<string, Image> sResources = new Dictionary<string, Image>();

        public Image Image { get { return img; } set { img = value; } }
        private Image img;

        /// <summary>
        /// When set and UserData has a FileName key, that entry is decoded as base64 image bytes
        /// instead of being treated as a file name.
        /// </summary>
        public bool IsBase64 { get { return bIsbase64; } set { bIsbase64 = value; } }
        private bool bIsbase64;

        public ImageElement.ImageSizing Sizing { get { return eSizing; } set { eSizing = value; } }
        
        public Dictionary<string, Image> Resources
        {
            get { return sResources; }
        }

        /// <summary>
        /// Fills the cache only while it is empty; any exception is swallowed, so a failed load
        /// leaves the cache empty and the load is tried again on the next call.
        /// </summary>
        private bool ContainsResource(string sName)
        {
            if (sResources.Count == 0)
                try
                {
                    Assembly a = Assembly.GetExecutingAssembly();
                    System.IO.Stream stream = a.GetManifestResourceStream("TRMPreview.Properties.Resources.resources");
                    ResourceReader r = new ResourceReader(stream);

                    foreach (DictionaryEntry dEntry in r)
                    {
                        // Non-image resource entries are skipped, so only pictures can be found by
                        // name.
                        if (dEntry.Value is System.Drawing.Image)
                            Resources.Add(dEntry.Key.ToString(), (System.Drawing.Image)dEntry.Value);
                    }
                    r.Close();
                }
                catch { }
            return Resources.ContainsKey(sName);

        }
        /// <summary>
        /// Returns null when the name is absent; callers check ContainsResource first.
        /// </summary>
        private Image GetResource( string sName )
        {
            if (Resources.ContainsKey(sName))
                return Resources[sName] as Image ;
            return null;
        }
        internal void SetAlignment(string sValue)
        {
            // A value with a dot after its first character is read as DataSource.Field and
            // replaced by the queried value, e.g. "Orders.Align" queries source "Orders", field
            // "Align"; any further segments are ignored.
            if (sValue.IndexOf(".") > 0)
            {
                string[] sa = sValue.Split(".".ToCharArray());
                Data data = new Data();
                data.Doc = this.Doc;
                data.DataIndex = this.DataIndex;
                data.DataSource = sa[0];
                data.Field = sa[1];
                sValue = data.QueryDataSource();
            }
            try
            {
                // "Middle" is accepted as a synonym for "Center"; a value that fails to parse
                // leaves AlignText unchanged because the exception is swallowed.
                if (sValue == "Middle") sValue = "Center";
				AlignText = (Element.Alignments)Doc.GetENum(typeof(Element.Alignments), sValue ); } catch {}
			}
        internal override void SizeElement(XGraphics xgr)
        {
           string sImagePath = Path.Combine(Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath), "Images");
            string sImageFilename = string.Empty;
            // Read before the source chain so it can serve as the fallback file name when neither
            // the image map nor the user data has the name.
            string sInitializationValue = Doc.GetSettingsValue(FileName);
            if (IsBase64 && Doc.UserData.ContainsKey(FileName ))
            {
                // anticipates the data being in the FileName element
                String sData = Doc.UserData[FileName];
                // An empty base64 value leaves Image as it was.
                if (sData.Length > 0)
                {
                    System.IO.MemoryStream mStreamImage = new MemoryStream(Convert.FromBase64String(sData));
                    // The decoded picture is copied into a new Bitmap so it stays usable after the
                    // memory stream is closed on the next line.
                    Image = new Bitmap(System.Drawing.Image.FromStream(mStreamImage));
                    mStreamImage.Close();
                }
            }
            else if( Doc.Images.ContainsKey(FileName))
                /* If we have been passed  images with a file name - use it instead of any of the following */
                Image = Doc.Images[FileName];
            else if ( Doc.UserData.ContainsKey(FileName))
                // Anticipates FileName being a dataFileld
                sImageFilename = Doc.UserData[ FileName ];
            else if (sInitializationValue.Length > 0)
                sImageFilename = sInitializationValue;
            else if (ContainsResource(FileName))
                 Image = GetResource ( FileName );
            // first look in the resource, then in the Images folder next the url, specific     
            else if ( !File.Exists(FileName) && (FileName.Length < 4 || FileName[FileName.Length-4]!='.') && Directory.Exists ( sImagePath))  // Search in Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath+ "Images"
            {
                // Matches the name with any extension, e.g. "logo" finds "logo.png"; when several
                // files match, the first one returned is used.
                string[] sFiles = Directory.GetFiles( sImagePath, FileName + ".*");
                if( sFiles.Length >0 )
                    sImageFilename = sFiles[0];
            }
            else if( File.Exists(FileName) ) 
                sImageFilename = FileName; 
            else  
             sImageFilename = sImagePath + "\\" + FileName   ;
        
          // A file name that does not exist on disk loads nothing, so Image keeps any value it
          // already had.
          if (sImageFilename.Length > 0 && File.Exists(sImageFilename))

              Image = System.Drawing.Image.FromFile(  sImageFilename);
            if (Image != null)
            {
                // A negative original size means no explicit size was given, e.g. a 200-pixel-wide
                // picture with 5 of padding on each side gives a width of 210.
                if (OrigWidth < 0)
                    this.Width = Image.Width + LeftPadding + RightPadding;
                if (OrigHeight < 0)
                    this.Height = Image.Height + TopPadding + BottomPadding;
            }
            base.SizeElement(xgr);
            // Without an explicit maximum, the element takes the parent's width as its limit;
            // height is handled the same way below.
            if (MaxWidth < 0) 
                while (this.Parent != null && MaxWidth < 0)

                    MaxWidth = (int)Parent.Width;

            if (MaxHeight < 0)
                while (this.Parent != null && MaxHeight < 0)

                    MaxHeight = (int)Parent.Height;
            switch (Sizing)
            {
                case ImageSizing.Stretch:
                    if (MaxWidth > 0)
                        Width = MaxWidth;
                    if (MaxHeight > 0)
                        Height = MaxHeight;
                    break;
                case ImageSizing.FixedWidth:
                    if (Image == null) break;
                    // Keeps the aspect ratio at the maximum width, e.g. MaxWidth 100 and a 400x200
                    // picture give a height of 100*200/400 = 50; padding is not added here.
                    this.Height = MaxWidth * Image.Height / Image.Width;
                    this.Width = MaxWidth;
                    break;
                case ImageSizing.FixedHeight:
                    if (Image == null) break;
                    this.Width = (float)MaxHeight * Image.Width / Image.Height;
                    this.Height = MaxHeight;
                    break;
                case ImageSizing.FixedAspect:
                    // Shrinks only when the box reaches a limit: the width check runs first and
                    // the height check then works on its result, e.g. max 150x150 and a 300x200
                    // picture give 150x100, which then passes the height check unchanged.
                    if (Width >= MaxWidth && Image != null)
                    {
                        this.Height = MaxWidth * Image.Height / Image.Width;
                        this.Width = MaxWidth;
                    }
                    if (Height >= MaxHeight && Image != null)
                    {
                        this.Width = (float)MaxHeight * Image.Width / Image.Height;
                        this.Height = MaxHeight;
                    }
                    break;
                default:
                    break;
            }
        }

        internal override void PositionElement(XGraphics xgr)
        {
            base.PositionElement(xgr);
        }

        internal override void Render(XGraphics xgr)
        {
            // Without an image even the base rendering is skipped.
            if (Image == null) return;
            System.Drawing.RectangleF sourceRect, targetRect;
            float fX = 0f, fY = 0f, fWidth = 0, fHeight = 0f, fScale = 0f;
            base.Render(xgr);
            switch (Sizing)
            {
                case ImageSizing.Stretch:
                    xgr.DrawImage(Image, (double)X,(double) Y, Width, Height);
                    break;
                case ImageSizing.FixedWidth:
                    xgr.DrawImage(Image, (double)X,(double) Y, Width, Height);
                    break;
                case ImageSizing.FixedHeight:
                    xgr.DrawImage(Image, (double)X,(double) Y, Width, Height);
                    break;
                case ImageSizing.FixedAspect:
                    fX = 0f;
                    fY = 0f;
                    fWidth = Width;
                    fHeight = Height;
                    // fScale is the width the picture would have at the full box height; if that
                    // fits, height is the limit, otherwise width is, e.g. a 200x100 box and a
                    // 400x100 picture give fScale 400, so fHeight becomes 200*100/400 = 50.
                    fScale = fHeight * Image.Width / Image.Height;
                    if (fScale < fWidth)
                        fWidth = fScale;
                    else
                        fHeight = fWidth * Image.Height / Image.Width;
                    // Left and Right keep the fitted picture centred vertically, Top and Bottom
                    // keep it centred horizontally, and every other alignment centres it both
                    // ways.
                    switch (AlignText)
                    {
                        case Alignments.Left:
                            fX = this.X;
                            fY = Y + Height / 2f - fHeight / 2f;
                            break;
                        case Alignments.Right:
                            fX = this.X + Width - fWidth;
                            fY = Y + Height / 2f - fHeight / 2f;
                            break;
                        case Alignments.Top:
                            fX = X + Width / 2f - fWidth / 2f;
                            fY = Y;
                            break;
                        case Alignments.Bottom:
                            fX = X + Width / 2f - fWidth / 2f;
                            fY = Y + Height - fHeight;
                            break;
                        case Alignments.HorizCenter:
                            goto default;
                        case Alignments.VertCenter:
                            goto default;
                        case Alignments.RightOnDecimal:
                            goto default;
                        case Alignments.None:
                            goto default;
                        default:
                            fX = X + Width / 2f - fWidth / 2f;
                            fY = Y + Height / 2f - fHeight / 2f;
                            break;
                    }
                    sourceRect = new System.Drawing.RectangleF(0f, 0f, Image.Width, Image.Height);
                    targetRect = new System.Drawing.RectangleF(fX, fY, fWidth, fHeight);
                    xgr.DrawImage(Image, targetRect, sourceRect, XGraphicsUnit.Point);

                    break;
                case ImageSizing.Center:
                    // Draws the picture at its natural size centred on the box, so a picture
                    // larger than the box extends past its edges.
                    xgr.DrawImage(Image, X + Width / 2f - Image.Width / 2, Y + Height / 2f - Image.Height / 2);
                    break;
                case ImageSizing.Clip:
                    fX = 0f;
                    fY = 0f;
                    // Takes the top-left part of the picture, at most the box size, and draws it
                    // unscaled at the box origin.
                    fWidth = Image.Width;
                    fHeight = Image.Height;
                    if (Image.Width > Width)
                        fWidth = Width;
                    if (Image.Height > Height)
                        fHeight = Height;
                    sourceRect = new System.Drawing.RectangleF(fX, fY, fWidth, fHeight);
                    targetRect = new System.Drawing.RectangleF(X, Y, fWidth, fHeight);
                    xgr.DrawImage(Image, targetRect, sourceRect, XGraphicsUnit.Point);
                    break;
                case ImageSizing.Crop:
                    // Takes the centred part of any dimension that exceeds the box, e.g. a
                    // 300-wide picture in a 200-wide box uses source x 50 and width 200; a smaller
                    // dimension is used whole and centred in the box.
                    if (Image.Width > Width)
                    {
                        fX = (Image.Width - Width) / 2f;
                        fWidth = Width;
                    }
                    else
                    {
                        fX = 0f;
                        fWidth = Image.Width;
                    }
                    if (Image.Height > Height)
                    {
                        fY = (Image.Height - Height) / 2f;
                        fHeight = Height;
                    }
                    else
                    {
                        fY = 0f;
                        fHeight = Image.Height;
                    }
                sourceRect = new System.Drawing.RectangleF(fX, fY, fWidth, fHeight);
                    targetRect = new System.Drawing.RectangleF(X + Width / 2f - fWidth / 2f, Y + Height / 2f - fHeight / 2f, fWidth, fHeight);
                    xgr.DrawImage(Image, targetRect, sourceRect, XGraphicsUnit.Point);
                    break;
                case ImageSizing.None:
                default:
                    // Stretches the picture to the box, ignoring its aspect ratio.
                    xgr.DrawImage(Image, (double)X,(double) Y, (double)Width, (double)Height);
                    break;

            }
        }
    }
}

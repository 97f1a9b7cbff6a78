/*
 * Renders one UPUnipen's strokes into bitmaps using System.Drawing and the AForge imaging filters.
 * The Image property builds a colored preview through GetViewedBitmap at the sample's natural
 * scale. The preview has a 10-pixel margin, and Y is flipped so larger Y values appear higher.
 * GetBitmap instead scales the strokes to fit a requested size through DrawBitmap, centers them on
 * white, and can convert the result to 8-bit grayscale. ConvertGrayscaleBitmaptoBytes turns such a
 * bitmap into a column-ordered byte array. All drawing reads the strokes' points and the sample's
 * Top and Bottom box, so strokes must be added before rendering.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

using UPUnipenLib.FileFormat;

using AForge.Imaging;
using AForge.Imaging.Filters;

namespace UPUnipenLib
{
    public class UnipenBitmap
    {
        #region Class Members
        /// <summary>
        /// Overwritten with 32 bpp ARGB each time the preview is built.
        /// </summary>
        private PixelFormat pf;

        /// <summary>
        /// Size of the last preview built; stays 0 until Image is first read while strokes are
        /// present.
        /// </summary>
        private int width;
        private int height;

        private int penwidth;

        /// <summary>
        /// When true, the preview gives each drawn stroke the next color of colorList. When false,
        /// every stroke uses the first color.
        /// </summary>
        private bool bmulticolor;
        /// <summary>
        /// When true, the preview also draws non-.PEN_DOWN strokes, as dots.
        /// </summary>
        private bool uppen;

        private DrawType drawtype;

        private UPUnipen unipien;

        /// <summary>
        /// KnownColor entries whose names start with "D", in enum order. The preview and DrawBitmap
        /// both cycle through it.
        /// </summary>
        private List<Color> colorList;
        #endregion

        #region Get/Set
        public Bitmap Image
        {
            get 
            {
                // Each read renders a new bitmap, which the caller then holds. With no strokes it
                // returns null.
                if (unipien.PenTrajectories.Count > 0)
                    return GetViewedBitmap();
                else
                    return null;
            }
        }

        public int Width
        {
            get { return width; }
        }

        public int Height
        {
            get { return height; }
        }

        public PixelFormat Format
        {
            get { return pf; }
            set { pf = value; }
        }

        public int PenWidth
        {
            get { return penwidth; }
            set
            {
                if (penwidth == value)
                    return;

                penwidth = value;
            }
        }

        public bool Multicolor
        {
            get { return bmulticolor; }
            set
            {
                if (bmulticolor == value)
                    return;

                bmulticolor = value;
            }
        }

        public DrawType Drawtype
        {
            get { return drawtype; }
            set
            {
                if (drawtype == value) 
                    return;

                drawtype = value;
            }
        }

        public bool Uppen
        {
            get { return uppen; }
            set
            {
                if (uppen == value)
                    return;

                uppen = value;
            }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Defaults are multicolor on, line drawing and pen-up strokes hidden. The second
        /// constructor does the same with a pen width of 20.
        /// </summary>
        public UnipenBitmap(UPUnipen up, int pw)
        {
            InitColorList();

            penwidth = pw;

            unipien = up;

            bmulticolor = true;
            drawtype = DrawType.Line;

            uppen = false;
        }

        public UnipenBitmap(UPUnipen up)
        {
            InitColorList();

            penwidth = 20;

            unipien = up;

            bmulticolor = true;
            drawtype = DrawType.Line;

            uppen = false;
        }
        #endregion


        #region Private Methods
        private Bitmap GetViewedBitmap()
        {
            if (unipien.PenTrajectories.Count > 0)
            {
                // Adds a 10-pixel margin on each side: Top (100,50) and Bottom (300,250) give a
                // 220 x 220 image.
                Size s = new Size(20 + (unipien.Bottom.X - unipien.Top.X), 20 + (unipien.Bottom.Y - unipien.Top.Y));
                pf = PixelFormat.Format32bppArgb;
                Bitmap image = new Bitmap(s.Width, s.Height, pf);
                width = image.Width;
                height = image.Height;

                Graphics g = Graphics.FromImage(image);

                SolidBrush sb = new SolidBrush(colorList[0]);
                Pen p = new Pen( sb, 2f);

                // Draws a frame around the whole image in the first list color, 2 pixels wide.
                g.DrawRectangle(p, new Rectangle(Point.Empty, image.Size));

                int ci = 0;
                foreach (UPPenTrajectory ppt in unipien.PenTrajectories)
                {
                    // Only strokes whose keyname is exactly .PEN_DOWN draw as lines or pies. A
                    // stroke whose content had no matched pen keyword line has an empty keyname
                    // and falls to the pen-up branch.
                    if (ppt.Keyname == ".PEN_DOWN")
                    {
                        p.Dispose();
                        sb.Dispose();
                        sb = new SolidBrush(colorList[ci]);
                        p = new Pen(sb, this.penwidth);

                        if (ppt.Points.Count > 0)
                        {
                            Point p1 = ppt.Points[0];
                            // Maps to image space: X shifts by Top.X, Y is flipped against
                            // Bottom.Y, and both gain the margin. With the box above, (100,250)
                            // lands at (10,10) and (300,50) at (210,210).
                            p1.X = p1.X - unipien.Top.X + 10;
                            p1.Y = unipien.Bottom.Y - p1.Y + 10;

                            foreach (Point p0 in ppt.Points)
                            {
                                Point p2 = p0;
                                int x = p2.X - unipien.Top.X + 10;
                                int y = unipien.Bottom.Y - p2.Y + 10;
                                Point p3 = new Point(x, y);

                                if (this.drawtype == DrawType.Line)
                                {
                                    // The first call draws from the first point to itself. Each
                                    // later call joins the previous point to this one.
                                    g.DrawLine(p, p1, p3);
                                    p1 = p3;
                                }
                                else if (this.drawtype == DrawType.Pie)
                                {
                                    // Pie mode paints a filled 360-degree circle of diameter
                                    // penwidth centered on each point. Any other drawtype value
                                    // paints nothing for the stroke.
                                    g.FillPie(sb, x - this.penwidth / 2, y - this.penwidth / 2, this.penwidth, this.penwidth, 0, 360);
                                }
                            }

                            // The color advances only after a stroke that had points, wrapping to
                            // index 0 after the last color.
                            if (this.bmulticolor == true)
                            {
                                if (ci < colorList.Count - 1)
                                    ci++;
                                else
                                    ci = 0;
                            }
                        }
                    }
                    else if(this.uppen == true)
                    {
                        // Pen-up strokes are always drawn as dots, whatever drawtype is, and they
                        // share the same color cycle.
                        p.Dispose();
                        sb.Dispose();
                        sb = new SolidBrush(colorList[ci]);
                        p = new Pen(sb, this.penwidth);

                        if (ppt.Points.Count > 0)
                        {
                            Point p1 = ppt.Points[0];
                            p1.X = p1.X - unipien.Top.X + 10;
                            p1.Y = unipien.Bottom.Y - p1.Y + 10;

                            foreach (Point p0 in ppt.Points)
                            {
                                Point p2 = p0;
                                int x = p2.X - unipien.Top.X + 10;
                                int y = unipien.Bottom.Y - p2.Y + 10;

                                g.FillPie(sb, x - this.penwidth / 2, y - this.penwidth / 2, this.penwidth, this.penwidth, 0, 360);
                            }

                            if (this.bmulticolor == true)
                            {
                                if (ci < colorList.Count - 1)
                                    ci++;
                                else
                                    ci = 0;
                            }
                        }
                    }
                }
                // Disposes the last pen and brush; earlier ones were disposed each time a stroke
                // replaced them.
                p.Dispose();
                sb.Dispose();
                g.Dispose();

                return image;
            }

            return null;
        }

        private void InitColorList()
        {
            colorList = new List<Color>();
            
            string colorN;
            // Matching goes by enum name, so the list's order and length follow KnownColor.
            foreach (string colorKn in Enum.GetNames(typeof(System.Drawing.KnownColor)))
            {
                colorN = colorKn;
                if (colorN.StartsWith("D"))
                {
                    colorList.Add(Color.FromName(colorN));
                }
            }
        }
        #endregion
    

        #region Public Functions
        /// <summary>
        /// Returns a 24 bpp white bitmap of bitmapsize, or of the sample's inclusive pixel extent
        /// when bitmapsize is Size.Empty. The strokes are scaled to fit inside a penWidth border
        /// and centered on the axis with room to spare. With isGrayScale it returns the AForge 8
        /// bpp result instead. Any exception inside the drawing returns null.
        /// </summary>
        public Bitmap GetBitmap(int penWidth, Size bitmapsize, bool isGrayScale)
        {
            // +1 counts pixels inclusively: Top.X 0 and Bottom.X 199 span 200 pixels.
            Size s = new Size(unipien.Bottom.X - unipien.Top.X + 1, unipien.Bottom.Y - unipien.Top.Y + 1);
            if ( bitmapsize == Size.Empty ) 
            {
                bitmapsize = s;
            }
        
            PixelFormat pf = PixelFormat.Format24bppRgb;
            Bitmap b = new Bitmap(bitmapsize.Width, bitmapsize.Height, pf);
            
            Graphics g = Graphics.FromImage(b);
        
            SolidBrush sbg = new SolidBrush(Color.White);
        
            // These are source pixels per available target pixel on each axis, and the larger
            // ratio limits the fit. Example: extent 200 x 100, target 64 x 64 and penWidth 2 give
            // rw 200/60 = 3.33 and rh 100/60 = 1.67, so the strokes are drawn at scale 0.3.
            double rw = (double)s.Width / (b.Width - penWidth * 2);
            double rh = (double)s.Height / (b.Height - penWidth * 2);
            
            try
            {
                g.FillRectangle(sbg, new Rectangle(0, 0, b.Width, b.Height));
            
                if (unipien.PenTrajectories.Count > 0)
                {
                    Bitmap b2 = null;
                    if (rw >= rh)
                    {
                        b2 = DrawBitmap(1/rw, penWidth);
                        // Continuing the example, DrawBitmap returns 63 x 33, which is placed at
                        // (0, 15) to center it vertically.
                        g.DrawImage(b2, new Point(0, (b.Height - b2.Height) / 2));
                    }
                    else
                    {
                        b2 = DrawBitmap(1/rh, penWidth);
                        // Taller samples fit by height instead and are centered horizontally.
                        g.DrawImage(b2, new Point((b.Width - b2.Width) / 2, 0));
                    }
                    b2.Dispose();

                    if (isGrayScale == true)
                    {
                        // The result is the 8 bpp bitmap from the AForge filter; the 24 bpp one
                        // drawn above is disposed with its Graphics.
                        Bitmap drawn = b;
                        // Grayscale returns null if the filter rejects the format or fails, and
                        // that null becomes the result.
                        b = Grayscale(drawn);
                        g.Dispose();
                        drawn.Dispose();
                    }
                }
            }
            catch (Exception)
            {
                // Exceptions from drawing or scaling yield null rather than a partial bitmap.
                return null;
            }
            g.Dispose();
            sbg.Dispose();

            return b;
        }


        /// <summary>
        /// Draws every stroke, pen-up ones included, as connected lines on a white bitmap. The
        /// bitmap is sized to the scaled box plus penWidth on each side. Coordinates are floored
        /// after scaling, and Y is flipped as in the preview.
        /// </summary>
        private Bitmap DrawBitmap(double ratio, int penWidth)
        {
            // The color index starts at 1 and advances per segment across all strokes, wrapping to
            // 0, so neighboring segments differ in color.
            int i = 1;
            Size s = new Size(unipien.Bottom.X - unipien.Top.X, unipien.Bottom.Y - unipien.Top.Y);
            int w = (int)Math.Floor(s.Width * ratio);
            int h = (int)Math.Floor(s.Height * ratio);

            Bitmap b = new Bitmap(w + penWidth * 2, h + penWidth * 2, PixelFormat.Format24bppRgb);
            Graphics g = Graphics.FromImage(b);

            //color for background
            Brush brush = new SolidBrush(Color.White);
            Pen p = new Pen(brush, penWidth);
            g.FillRectangle(brush, new Rectangle(0, 0, b.Width, b.Height));

            foreach (UPPenTrajectory ppt in unipien.PenTrajectories)
            {
                if (ppt.Points.Count > 0)
                {
                    Point p1 = ppt.Points[0];
                    // With ratio 0.3 and penWidth 2, a point at Top.X maps to x 2, and one 100
                    // units to its right maps to floor(30) + 2 = 32.
                    p1.X = (int)Math.Floor((p1.X - unipien.Top.X) * ratio) + penWidth;
                    p1.Y = (int)Math.Floor((unipien.Bottom.Y - p1.Y) * ratio) + penWidth;

                    foreach (Point p0 in ppt.Points)
                    {
                        // A fresh pen and brush are made for each segment so that each segment can
                        // take its own color.
                        p.Dispose();
                        brush.Dispose();
                        brush = new SolidBrush(this.colorList[i]);
                        p = new Pen(brush, penWidth);

                        int x = (int)Math.Floor((p0.X - unipien.Top.X) * ratio) + penWidth;
                        int y = (int)Math.Floor((unipien.Bottom.Y - p0.Y) * ratio) + penWidth;
                        Point p2 = new Point(x, y);

                        g.DrawLine(p, p1, p2);

                        p1 = p2;

                        if (i < colorList.Count - 1)
                            i++;
                        else
                            i = 0;
                    }
                }
            }
            p.Dispose();
            brush.Dispose();
            g.Dispose();

            return b;
        }

        //Convert the grayscale image to Bytes
        public Byte[] ConvertGrayscaleBitmaptoBytes(Bitmap original)
        {
            // Works on a clone or on a fresh grayscale bitmap, so the caller's bitmap is not
            // locked or disposed here. Input that is not 8 bpp indexed is converted with the BT709
            // filter first.
            Bitmap source = (Bitmap)original.Clone();
            
            if (original.PixelFormat != PixelFormat.Format8bppIndexed)
            {
                source.Dispose();
                source = Grayscale(original);
            }

            Byte[] btData = new byte[source.Width * source.Height];

            BitmapData bmData = source.LockBits(new Rectangle(0, 0, source.Width, source.Height), ImageLockMode.ReadOnly, source.PixelFormat);
            // Copies whole rows, including any padding that rounds the stride up from the width.
            int bitmapsize = Math.Abs(bmData.Stride) * source.Height;
            
            Byte[] btc = new byte[bitmapsize];
            
            Marshal.Copy(bmData.Scan0, btc, 0, bitmapsize);
            source.UnlockBits(bmData);

            for (int r = 0; r < source.Height; r++)
            {
                for (int c = 0; c < source.Width; c++)
                {
                    // Transposes into column order and skips padding: pixel (column c, row r) goes
                    // to c * Height + r. In a 3 x 2 bitmap, pixel (1,0) lands at index 2 and (0,1)
                    // at index 1.
                    btData[(c * source.Height) + r] = btc[(r * bmData.Stride) + c];
                }
            }
            source.Dispose();

            return btData;
        }

        /// <summary>
        /// Returns null for a null bitmap, for a filter whose declared format translations do not
        /// include the bitmap's pixel format, or when Apply throws. Otherwise it returns the
        /// filter's new bitmap.
        /// </summary>
        private Bitmap ApplyFilter(IFilter filter, Bitmap original)
        {
            if (original != null)
            {
                if ((filter is IFilterInformation) == true)
                {
                    IFilterInformation filterinfo = (IFilterInformation)filter;

                    if (!filterinfo.FormatTranslations.ContainsKey(original.PixelFormat))
                    {
                        return null;
                    }
                }

                try
                {
                    Bitmap b = filter.Apply(original);
                    return b;
                }
                catch { return null; }
            }
            else
            {
                return null;
            }
        }

        private Bitmap Grayscale(Bitmap original)
        {
            // Uses AForge's shared BT709 grayscale filter, whose output is an 8 bpp indexed
            // bitmap.
            Bitmap restored = ApplyFilter(AForge.Imaging.Filters.Grayscale.CommonAlgorithms.BT709, original);
            return restored;
        }

        //make an grayscale convertion
        private Bitmap MakeGrayscale(Bitmap original)
        {
            //create a blank bitmap the same size as original
            Bitmap newBitmap = new Bitmap(original.Width, original.Height);

            //get a graphics object from the new image
            Graphics graph = Graphics.FromImage(newBitmap);

            //create the grayscale ColorMatrix
            ColorMatrix colorMatrix = new ColorMatrix(
               new float[][]
              {
                 new float[] {.3f, .3f, .3f, 0, 0},
                 new float[] {.59f, .59f, .59f, 0, 0},
                 new float[] {.11f, .11f, .11f, 0, 0},
                 new float[] {0,    0,    0,    1, 0},
                 new float[] {0,    0,    0,    0, 1}
              });
        
            //create some image attributes
            ImageAttributes attributes = new ImageAttributes();
        
            //set the color matrix attribute
            attributes.SetColorMatrix(colorMatrix);
        
            //draw the original image on the new image
            //using the grayscale color matrix
            graph.DrawImage(original, new Rectangle(0, 0, original.Width, original.Height),
               0, 0, original.Width, original.Height, GraphicsUnit.Pixel, attributes);
        
            //dispose the Graphics object
            graph.Dispose();
        
            // The default 32 bpp ARGB target receives, in each of R, G and B, 0.3 R + 0.59 G +
            // 0.11 B of the source pixel, with alpha unchanged. A mid-gray of 128,128,128 stays
            // 128.
            return newBitmap;
        }
        #endregion
    }
}

/*
 * Wraps one bitmap region with its background gray level and the rectangle it covers in an
 * enclosing image, and finds the separate foreground areas inside it. GetPatternBoundaries calls
 * ImageProcessing.PatternRectangeBoundary and FillColor in turn on a gray working copy and stores
 * the results in PatternRects. DrawChildPatternBoundaries then outlines those rectangles, cycling
 * through colors listed at construction. Dispose releases the bitmap passed to the constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;

namespace UPImage
{
    public class InputPattern : IDisposable
    {
        private Bitmap originalBmp;
        private Rectangle originalRect;
        private List<Rectangle> patternRects;
        private List<Color> colorList;
        /// <summary>
        /// Gray level treated as empty space when searching for regions.
        /// </summary>
        private int background;

        public Bitmap OriginalBmp
        {
            get { return originalBmp; }
            set
            {
                if (!object.ReferenceEquals(originalBmp, value))
                {
                    originalBmp = value;
                }
            }
        }
        public Rectangle OriginalRectangle
        {
            get { return originalRect; }
            set
            {
                if (originalRect != value)
                {
                    originalRect = value;
                }
            }
        }
        public List<Rectangle> PatternRects
        {
            get { return patternRects; }
            set
            {
                if (!object.ReferenceEquals(patternRects, value))
                {
                    patternRects = value;
                }
            }
        }
        public int Background
        {
            get { return background; }
            set
            {
                if (background != value)
                {
                    background = value;
                }
            }
        }

        /// <summary>
        /// The instance takes ownership of original; Dispose will dispose it.
        /// </summary>
        public InputPattern(Bitmap original, int backgroundColor, Rectangle rect)
        {
            originalBmp = original;
            background = backgroundColor;
            originalRect = rect;
            patternRects = null;
            colorList = null;
            InitColorList();
        }

        #region IDisposable Member

        public void Dispose()
        {
            if (patternRects != null)
            {
                patternRects.Clear();
                patternRects = null;
            }
            if (colorList != null)
            {
                colorList.Clear();
                colorList = null;
            }
            originalBmp.Dispose();
        }

        #endregion



        public void GetPatternBoundaries(int hStep, int vStep, bool bTopStart, int widthMin, int heightMin)
        {
            Bitmap bitmap;
            if (ImageProcessing.IsGrayscale(originalBmp))
            {
                // Working on a clone or converted copy lets FillColor paint over found regions
                // without altering originalBmp.
                bitmap = (Bitmap)originalBmp.Clone();
            }
            else
            {
                bitmap = ImageProcessing.ColorToIndexedGrayscale(originalBmp);
            }

            if (patternRects != null)
            {
                patternRects.Clear();
                patternRects = null;
            }
            List<Rectangle> tempList = new List<Rectangle>();

            // Each pass finds the first remaining region, paints it with the background so the
            // next pass skips it, and keeps it if it meets both minimums; the loop ends when a
            // pass finds nothing and returns a zero-size rectangle.
            while (true)
            {
                Rectangle tempRect = ImageProcessing.PatternRectangeBoundary(bitmap,
                    background, hStep, vStep, bTopStart);

                // bitmap is always 8bpp with the identity gray palette here, so FillColor fills it
                // in place and returns the same object.
                bitmap = ImageProcessing.FillColor(bitmap, tempRect, background);
                if (tempRect.Width >= widthMin && (tempRect.Height >= heightMin))
                {
                    tempList.Add(tempRect);
                }


                if (tempRect.Width == 0 || (tempRect.Height == 0))
                {
                    break;
                }
            }
            bitmap.Dispose();
            patternRects = tempList;
        }

        public Bitmap DrawPatternBoundary(Bitmap orginal, Color color)
        {
            Bitmap dstBmp = null;
            // Gray indexed images are copied into 32bpp ARGB so Graphics can draw on them; any
            // other image is cloned as is.
            if (ImageProcessing.IsGrayscale(orginal))
            {
                dstBmp = ImageProcessing.CreateNoneIndexedImage(orginal);
            }
            else
            {
                dstBmp = (Bitmap)orginal.Clone();
            }
            Graphics g;
            SolidBrush brush;
            Pen pen;
            g = Graphics.FromImage(dstBmp);
            brush = new SolidBrush(color);
            pen = new Pen(brush, 1);
            // OriginalRectangle is drawn with a 1-pixel pen, as a position within the image passed
            // in.
            g.DrawRectangle(pen, originalRect);
            pen.Dispose();
            brush.Dispose();
            g.Dispose();
            return dstBmp;
        }

        public Bitmap DrawChildPatternBoundaries(Bitmap orginal)
        {
            Bitmap orgBmp;
            if (orginal == null)
            {
                // With null, this pattern's own bitmap is drawn on; the result is still a copy, so
                // originalBmp is not changed.
                orgBmp = this.originalBmp;
            }
            else
            {
                orgBmp = orginal;
            }
            Bitmap dstBmp = null;
            if (ImageProcessing.IsGrayscale(orgBmp))
            {
                dstBmp = ImageProcessing.CreateNoneIndexedImage(orgBmp);
            }
            else
            {
                dstBmp = (Bitmap)orgBmp.Clone();
            }
            if (patternRects != null)
            {
                int i = 0;
                foreach (Rectangle parentRect in patternRects)
                {
                    Graphics g = Graphics.FromImage(dstBmp);
                    // Colors are taken in list order, and i wraps to 0 after the last one, so with
                    // more rectangles than colors the colors repeat.
                    SolidBrush brush = new SolidBrush(colorList[i]);
                    Pen pen = new Pen(brush, 1);
                    // Child rectangles are relative to this pattern, so they are shifted by
                    // OriginalRectangle when orginal is the enclosing image; with null, this
                    // pattern's own image is used, and the boxes are drawn where they were found.
                    int absX = (orginal == null ? 0 : OriginalRectangle.X) + parentRect.X;
                    int absY = (orginal == null ? 0 : OriginalRectangle.Y) + parentRect.Y;
                    Rectangle rect = new Rectangle(absX, absY, parentRect.Width, parentRect.Height);
                    g.DrawRectangle(pen, rect);
                    pen.Dispose();
                    brush.Dispose();
                    g.Dispose();
                    i = i + 1;
                    if (i >= colorList.Count)
                    {
                        i = 0;
                    }
                }
            }

            return dstBmp;
        }

        private void InitColorList()
        {
            colorList = new List<Color>();

            string[] str;
            string temp;
            // Every KnownColor name starting with "D" is kept, in enum order, as the set of colors
            // for child boxes.
            str = System.Enum.GetNames(typeof(System.Drawing.KnownColor));

            for (int i = 0; i < str.Length; ++i)
            {
                temp = str[i];
                if (temp.StartsWith("D"))
                {
                    colorList.Add(Color.FromName(temp));
                }
            }
        }
    }
}

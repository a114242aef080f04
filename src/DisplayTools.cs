using System.Windows.Forms;
using System.Windows.Media;
using System.Windows;
using System;
using System.Drawing;

namespace MsLily
{
    // Tools to deal with Display/GUI stuff

    public class DisplayTools
    {
        public float DPI;
        public DisplayTools()
        {
            GetDPI();
        }

        public void GetDPI()
        {
            using (Control control = new Control())
            using (Graphics g = control.CreateGraphics())
                DPI = g.DpiX;
        }
        public float GetDPI(Control c)
        {
            using (Graphics g = c.CreateGraphics())
                return g.DpiX;
        }
        public int CmToPixels(float cm)
        {
            // 2.54 cm per inch; at 96 DPI, 1 cm gives (int)(1 / 2.54 * 96) = 37 pixels, truncated
            // rather than rounded.
            return (int)(cm / 2.54 * DPI);
        }
        public int CmToPoints(float cm)
        {
            return (int)((cm / 2.54) * 72);
        }

        public int PointsToPixels(int points)
        {
            // 72 points per inch; at 96 DPI, 10 points gives 960 / 72 = 13 pixels after
            // truncation.
            return (int)(points * DPI / 72);
        }

        public int PixelsToPoints(int pixels)
        {
            return (int)(pixels * 72 / DPI);
        }
        public float PointsToCm(float points)
        {
            return points / 72 * 2.54f;
        }

        // Set size of control to PreferredSize.
        // if the control has child controls, those
        // get PreferredSize too.
        // Finally the control itself is sized to
        // PreferredSize.
        public void SetPreferredSize(Control c)
        {
            // Children are sized first so that a parent's PreferredSize can reflect their new
            // sizes.
            if (c.Controls != null && c.Controls.Count > 0)
            {
                foreach (Control child in c.Controls)
                {
                    SetPreferredSize(child);
                }
            }

            c.Size = c.PreferredSize;

        }

        // WrapToolTipText: Tooltiptext wraps around at 100
        // characters by default. The following will search for
        // text that exceeds the width given by pixelwidth with
        // the given font information and insert linebreaks 
        // where necessary.
        // The function returns the modified text.
        public string WrapToolTipText(string text, double pixelwidth, string fontFamily = "", float emSize = 0)
        {
            // If no font information is given use TextToolTip defaults
            if (String.IsNullOrEmpty(fontFamily))
            {
                // emSize is replaced here too, so a size passed without a font family is ignored.
                Font font = System.Drawing.SystemFonts.SmallCaptionFont;
                fontFamily = font.Name;
                emSize = font.Size;
            }
            // Split text around space positions.
            // We measure each 'substring' in a FormattedText
            // and accumulate the width in to pixelsum.
            // If we exceed pixelwidth we insert a new line
            // into the text. We also have to add the Width
            // of each space into pixelsum. pixelsum is set
            // to 0 after an insertion.
            string[] substrings = text.Split(new string[] { " " }, StringSplitOptions.None);
            string newtext = "";
            double pixelsum = 0;
            // The width check runs after the word is appended, so a break follows the word that
            // crossed the limit; a single word wider than pixelwidth still stays on its own line.
            foreach (string str in substrings)
            {
                System.Windows.Media.FormattedText f = new System.Windows.Media.FormattedText(
                str,
                System.Globalization.CultureInfo.CurrentCulture,
                System.Windows.FlowDirection.LeftToRight,
                new System.Windows.Media.Typeface(fontFamily),
                emSize,
                System.Windows.Media.Brushes.Black);
                // Every word gets a trailing space, so the result always ends in a space, or in a
                // space and a line break.
                newtext += $"{str} ";
                
                // Only word widths are summed; spaces are never measured, so lines can end up
                // somewhat wider than pixelwidth.
                pixelsum += f.Width; 
                    
                if (pixelsum > pixelwidth)
                {
                    // Resetting to 0 starts the next line's sum with the following word.
                    newtext += System.Environment.NewLine; ;
                    pixelsum = 0;
                }
                
            }
            return newtext;
        }
    }
}

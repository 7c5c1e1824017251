// Stand-in for ColumnText.FitText, which the served iTextSharp.LGPLv2.Core (iTextSharp 4.1.6
// ported) does not have. Written from its one caller, MainWindow.GetBestFitFontSize; it does the
// fitting for real, by setting the text in the package's own ColumnText in simulation.
using System;
using iTextSharp.text;

namespace FlashCardMaker
{
    /// <summary>
    /// The enclosing namespace is searched before the using directives, so the unchanged call in
    /// MainWindow resolves to this class rather than to iTextSharp.text.pdf.ColumnText.
    /// </summary>
    static class ColumnText
    {
        /// <summary>
        /// Returns the largest font size, up to maxFontSize, at which the text set in the font fits
        /// the rectangle.
        /// </summary>
        public static float FitText(Font font, string text, Rectangle rect, float maxFontSize, int runDirection)
        {
            float fLow = 0;
            float fHigh = maxFontSize;
            if (Fits(font, text, rect, fHigh, runDirection)) return fHigh;
            // Bisection to a tenth of a point: fLow always fits and fHigh never does.
            while (fHigh - fLow > 0.1f)
            {
                float fMid = (fLow + fHigh) / 2;
                if (Fits(font, text, rect, fMid, runDirection)) fLow = fMid;
                else fHigh = fMid;
            }
            return fLow;
        }

        private static bool Fits(Font font, string text, Rectangle rect, float fontSize, int runDirection)
        {
            Font oFont = new Font(font);
            oFont.Size = fontSize;
            Phrase oPhrase = new Phrase(text, oFont);
            iTextSharp.text.pdf.ColumnText ct = new iTextSharp.text.pdf.ColumnText(null);
            ct.RunDirection = runDirection;
            // The caller builds the rectangle with its bottom above its top, so the corners are
            // taken in either order.
            ct.SetSimpleColumn(oPhrase, Math.Min(rect.Left, rect.Right), Math.Min(rect.Top, rect.Bottom),
                Math.Max(rect.Left, rect.Right), Math.Max(rect.Top, rect.Bottom), oPhrase.Leading, Element.ALIGN_LEFT);
            return (ct.Go(true) & iTextSharp.text.pdf.ColumnText.NO_MORE_TEXT) != 0;
        }
    }
}

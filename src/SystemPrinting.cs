/*
 * Prints an image file to a named printer as a grayscale, dithered picture split across pages.
 * Main checks that a filename and a printer name were given and passes them to PrintSystem.
 * PrintSystem converts the image, then prints it in bands of source rows per page, shrunk to fit
 * the printable width. Exit code is 0 on success and -1 on missing arguments or a print error.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using AForge.Imaging.Filters;

namespace SystemPrinting
{
    class SystemPrinting
    {
        static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("Please, specify filename and printer name");
                return -1;
            }
            return PrintSystem(args[0], args[1]);
        }

        static int PrintSystem(string filename, string printerName)
        {
            Bitmap img = new Bitmap(filename);

            Bitmap gray = new Grayscale(0.2125, 0.7154, 0.0721).Apply(img);
            img.Dispose();
            img = new BurkesDithering().Apply(gray);
            gray.Dispose();

            PrintDocument doc = new PrintDocument()
            {
                DocumentName = "Poster receipt"
            };
            
            doc.DefaultPageSettings.Landscape = false;
            doc.PrinterSettings.PrinterName = printerName;


            int pixelsPerPage = 1500;
            int pageCounter = 0;

            // Print calls this once per page, and the handler reads and advances the captured
            // pageCounter, so each call draws the next band.
            doc.PrintPage += (s, e) =>
            {
                RectangleF area = e.PageSettings.PrintableArea;
                // Mono never fills PrintableArea, so the page bounds stand in for it there.
                if (area.IsEmpty) area = e.PageBounds;
                // Scales pixel counts by 96 over the image resolution, e.g. 1200 px at 300 dpi
                // gives 384.
                float width = img.Width * 96 / img.HorizontalResolution;
                float height = pixelsPerPage * 96 / img.VerticalResolution;

                // Stays 1 when the image fits, else shrinks it, e.g. width 400 in area 300 gives
                // 0.75, which is also applied to the height.
                float xScale = Math.Min(area.Width, width) / width;

                e.Graphics.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceCopy;
                e.Graphics.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
                e.Graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                e.Graphics.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;

                e.Graphics.DrawImage(img, new Rectangle(0, 0, (int)Math.Min(width, area.Width), (int)(height * xScale)), 0, pageCounter * pixelsPerPage, img.Width, pixelsPerPage, GraphicsUnit.Pixel);

                // The counter is incremented before the test, so a 4000-row image asks for pages
                // after rows 1500 and 3000 and then stops.
                if (pixelsPerPage * ++pageCounter < img.Height)
                {
                    e.HasMorePages = true;
                }
            };
            int retValue = -1;
            try { doc.Print(); retValue = 0; }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex.ToString());
                retValue = -1;
            }
            finally { doc.Dispose(); img.Dispose(); }
            return retValue;
        }
    }
}

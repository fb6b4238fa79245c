using System.Drawing;
using System.IO;

namespace AlnoZa.Utils
{
    public static class GraphicsUtils
    {
        /// <summary>
        /// Crops an artwork picture file in place to its centred square, keeping its image format;
        /// a square picture is left as it is.
        /// </summary>
        public static void AdjustArtworkImage(string path)
        {
            Bitmap square;
            System.Drawing.Imaging.ImageFormat format;
            using (var image = new Bitmap(new MemoryStream(File.ReadAllBytes(path))))
            {
                if (image.Width == image.Height) { return; }
                int side = System.Math.Min(image.Width, image.Height);
                format = image.RawFormat;
                square = image.Clone(new Rectangle((image.Width - side) / 2, (image.Height - side) / 2, side, side), image.PixelFormat);
            }
            using (square) { square.Save(path, format); }
        }
    
        /// <summary>A copy of a video thumbnail scaled to fit width x height, centred on a black ground.</summary>
        public static Image AdjustYouTubeThumbnail(this Image image, uint width, uint height)
        {
            Bitmap thumb = new Bitmap((int)width, (int)height);
            float scale = System.Math.Min((float)width / image.Width, (float)height / image.Height);
            int w = (int)(image.Width * scale), h = (int)(image.Height * scale);
            using (Graphics g = Graphics.FromImage(thumb))
            {
                g.Clear(Color.Black);
                g.DrawImage(image, ((int)width - w) / 2, ((int)height - h) / 2, w, h);
            }
            return thumb;
        }
    }
}

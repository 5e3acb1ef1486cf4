// Plain stand-in for the face server's picture work: a face "model" is the picture shrunk to 8x8 grey levels.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;

namespace Devices
{
    /// <summary>
    /// Reduces a picture to a 64-value model: it is shrunk to 8x8, each pixel becomes a grey level
    /// weighted 30/59/11 for red, green and blue, and the result is kept as Base64. Two models are
    /// scored by their mean absolute difference. Draw makes seeded black-and-white block pictures
    /// as JPEG, and Part finds a named multipart part by scanning the body for the boundary bytes.
    /// </summary>
    public static class Face
    {
        /// <summary>Model data of a picture (Base64 of 64 grey levels), or null when it is no picture.</summary>
        public static string Model(byte[] picture)
        {
            try
            {
                using (Image image = Image.FromStream(new MemoryStream(picture)))
                using (Bitmap small = new Bitmap(8, 8))
                {
                    using (Graphics g = Graphics.FromImage(small)) g.DrawImage(image, 0, 0, 8, 8);
                    byte[] grey = new byte[64];
                    for (int i = 0; i < 64; i++)
                    {
                        Color c = small.GetPixel(i % 8, i / 8);
                        grey[i] = (byte)((c.R * 30 + c.G * 59 + c.B * 11) / 100);
                    }
                    return Convert.ToBase64String(grey);
                }
            }
            catch (Exception) { return null; }
        }

        /// <summary>1 for the same grey levels, falling towards 0 as they differ.</summary>
        public static double Similarity(string model, string other)
        {
            byte[] a = Convert.FromBase64String(model), b = other == null ? null : Convert.FromBase64String(other);
            if (b == null || a.Length != b.Length) return 0;
            double diff = 0;
            for (int i = 0; i < a.Length; i++) diff += Math.Abs(a[i] - b[i]);
            return 1 - diff / (255.0 * a.Length);
        }

        /// <summary>A JPEG of 8x8 black and white blocks chosen by the seed, for captures without a picture file.</summary>
        public static byte[] Draw(int seed)
        {
            Random random = new Random(seed);
            using (Bitmap picture = new Bitmap(64, 64))
            {
                using (Graphics g = Graphics.FromImage(picture))
                    for (int i = 0; i < 64; i++)
                        g.FillRectangle(random.Next(2) == 0 ? Brushes.Black : Brushes.White, i % 8 * 8, i / 8 * 8, 8, 8);
                MemoryStream jpeg = new MemoryStream();
                picture.Save(jpeg, ImageFormat.Jpeg);
                return jpeg.ToArray();
            }
        }
    }

    /// <summary>Reads one part of a multipart/form-data body.</summary>
    public static class Multipart
    {
        public static byte[] Part(HttpRequest r, string name)
        {
            string type = r.Header("Content-Type") ?? "";
            int at = type.IndexOf("boundary=", StringComparison.OrdinalIgnoreCase);
            if (at < 0) return null;
            byte[] boundary = Encoding.ASCII.GetBytes("--" + type.Substring(at + 9).Trim('"'));
            byte[] body = r.Body;
            int start = Find(body, boundary, 0);
            while (start >= 0)
            {
                int headEnd = Find(body, Encoding.ASCII.GetBytes("\r\n\r\n"), start);
                int next = Find(body, boundary, start + boundary.Length);
                if (headEnd < 0 || next < 0) return null;
                string head = Encoding.UTF8.GetString(body, start, headEnd - start);
                if (head.Contains("name=\"" + name + "\""))
                {
                    int from = headEnd + 4, length = next - 2 - from;
                    byte[] part = new byte[length];
                    Array.Copy(body, from, part, 0, length);
                    return part;
                }
                start = next;
            }
            return null;
        }

        static int Find(byte[] data, byte[] what, int from)
        {
            for (int i = from; i <= data.Length - what.Length; i++)
            {
                int j = 0;
                while (j < what.Length && data[i + j] == what[j]) j++;
                if (j == what.Length) return i;
            }
            return -1;
        }
    }
}

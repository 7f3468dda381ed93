/*
 * Builds WPF BitmapSource objects from image bytes held in memory or in files, plus a GDI+ Image
 * from a file. An image type code selects the path. Type 400 goes through BitmapImage decoding of
 * an encoded byte stream. Any other value is treated as raw 8-bit grayscale pixels laid out row by
 * row with the given width and height. The helpers log errors and return null rather than throw,
 * except GetImageFromFile.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Drawing;
using System.IO;
using CodeMasterCli.Utils;

namespace CodeMasterCli.Model.ImageDisplay
{
    class DisplayImage
    {
        /// <summary>
        /// 赋值mono8图片并显示
        /// pix8 图片空间指针
        /// height 图片高度
        /// width 图片宽度
        /// </summary>
        public static BitmapSource DoDisPlayMono8ImgByPix(byte[] pix8, int width, int height)
        {
            try
            {
                // Gray8 uses one byte per pixel, so the stride equals width and pix8 must hold at
                // least width*height bytes; 640x480 needs 307200. A shorter buffer throws, and
                // null is returned.
                BitmapSource bitmapSource = BitmapSource.Create(width, height,
                                              96, 96, System.Windows.Media.PixelFormats.Gray8, null, pix8, width);
                return bitmapSource;
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }
            return null;
        }

        /// <summary>
        /// 赋值Jpg图片并显示
        /// pix8 图片空间指针
        /// height 图片高度
        /// width 图片宽度
        /// </summary>
        public static BitmapSource DoDisPlayJpgImgByPix(byte[] pix8, int width, int height)
        {
            try
            {
                BitmapImage img = new BitmapImage();
                System.IO.MemoryStream ms = new System.IO.MemoryStream(pix8);
                img.BeginInit();
                // OnLoad decodes the whole stream during EndInit, so the result does not depend on
                // the MemoryStream afterwards. Width and height are not used on this path.
                img.CacheOption = BitmapCacheOption.OnLoad;
                img.StreamSource = ms;
                img.EndInit();
                return img;
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }
            return null;
        }

        /// <summary>
        /// imagetype(400,7)，width,heigth
        /// </summary>
        public static BitmapSource DoDisPlayImgByBytes(int nImgType, byte[] pix8, int width, int height)
        {
            // Only null is checked here; an empty array is passed on to the decoders unchanged.
            if (pix8 == null)
            {
                return null;
            }

            if (nImgType == 400)
            {
                return DoDisPlayJpgImgByPix(pix8, width, height);
            }
            else
            {
                return DoDisPlayMono8ImgByPix(pix8, width, height);

            }
        }

        public static BitmapSource DoDisPlayImg(int nImgType, string fileName, int width, int height)
        {
            // Only the empty string returns early. A null name reaches File.Open, whose exception
            // is logged and turned into null.
            if (fileName == "")
            {
                return null;
            }
            if (nImgType == 400)
            {
                bool isBusy = false;
                // This path discards the busy flag that GetImageSource reports.
                return GetImageSource(fileName, ref isBusy);
            }
            else
            {
                return GetImageMono8Source(fileName, width, height);
            }
        }

        public static BitmapSource GetImageMono8Source(string fileName, int width,int height )
        {
            try
            {
                // File.Open with only a mode requests read/write access and no sharing, so a file
                // still held open elsewhere fails to open. The file must contain raw Gray8 bytes
                // matching width and height.
                System.IO.BinaryReader br = new System.IO.BinaryReader(File.Open(fileName, FileMode.Open));
                long length = br.BaseStream.Length;
                byte[] InByte = new byte[length];
                InByte = br.ReadBytes((int)length);
                br.Close();

                BitmapSource bitmapSource = BitmapSource.Create(width, height,96, 96,
                    System.Windows.Media.PixelFormats.Gray8, null, InByte, width);
                return bitmapSource;
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }
            return null;
        }

        public static BitmapImage GetImageSource(string fileName, ref bool isBusy)
        {
            try
            {
                System.IO.BinaryReader br = new System.IO.BinaryReader(File.Open(fileName, FileMode.Open));
                long length = br.BaseStream.Length;
                byte[] InByte = new byte[length];
                InByte = br.ReadBytes((int)length);
                br.Close();
                br.Dispose();
                BitmapImage img = new BitmapImage();
                System.IO.MemoryStream ms = new System.IO.MemoryStream(InByte);
                img.BeginInit();
                img.CacheOption = BitmapCacheOption.OnLoad;
                img.StreamSource = ms;
                img.EndInit();
                return img;
            }
            catch (IOException ex)
            {
                // FileNotFoundException and DirectoryNotFoundException derive from IOException, so
                // a missing file also sets isBusy, not only a file in use.
                isBusy = true;
                SingleInstance<Logger>.GetInstance().log.ErrorFormat("[fileName={0}] {1}", fileName, ex);
            }
            catch (Exception ex)
            { 
                SingleInstance<Logger>.GetInstance().log.Error(ex);
            }
            return null;
        }

        public static Image GetImageFromFile(string imagePath)
        {
            if (File.Exists(imagePath))
            {
                FileStream fs = new FileStream(imagePath, FileMode.Open, FileAccess.Read);//创建文件流
                //通过文件流获取Image
                MemoryStream ms = new MemoryStream();
                // Copying into a MemoryStream lets the file be closed at once. GDI+ needs the
                // stream that Image.FromStream read from to stay open for the image's lifetime,
                // and the MemoryStream left open here meets that. There is no catch, so a
                // non-image file throws to the caller.
                fs.CopyTo(ms);
                ms.Position = 0;
                Image returnImg = Image.FromStream(ms);
                fs.Close();
                fs.Dispose();
                return returnImg;
            }
            return null;
        }
    }
}

/*
 * A WinForms user control takes an image from a dropped file, from dropped text naming a file or
 * an http/https address, or from the clipboard via the paste menu, and uploads it to Aliyun OSS.
 * Each source passes through resizePic, then uploadPic, which saves a temp JPEG or PNG with
 * loadImage and hands that path to uploadAliyun. Dropped and pasted images are also shown in
 * picBox. The object key is yunPath plus fileName; both get defaults when empty and keep them for
 * later calls. On success the URL fields are set before UploadEvent is raised.
 */
using Aliyun.OpenServices.OpenStorageService;
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using System.Windows.Forms;

namespace CloudPhotoClient
{
    public partial class PicView : UserControl
    {
        /// <summary>
        /// Key prefix for uploaded objects; uploadAliyun replaces a null or empty value with a
        /// dated folder and keeps it afterwards.
        /// </summary>
        public string yunPath = "hicds/logo/";//专门处理路径
        /// <summary>
        /// Pixel bounds that resizePic scales larger images down to, keeping aspect ratio; smaller
        /// images keep their size.
        /// </summary>
        public int maxWidth = 720, maxHeight = 720;
        public event UploadEventHandle UploadEvent;
        /// <summary>
        /// Set by the upload path; relUrl and absUrl are filled only when an upload succeeds.
        /// </summary>
        public Boolean uploadSuccess = false;
        /// <summary>
        /// Object name under yunPath; if empty, the first upload sets a new GUID, and later uploads
        /// reuse that same name.
        /// </summary>
        public string fileName = "";
        public string relUrl = "";
        public string absUrl = "";

        public delegate void UploadEventHandle(object sender, EventArgs e);
        public PicView()
        {
            InitializeComponent();
        }


        /// <summary>
        /// 上传图片到阿里云
        /// </summary>
        /// <param name="localPath">本地图片全路径</param>
        /// <param name="meta_key">元数据键</param>
        /// <param name="meta_content">元数据值</param>
        /// <returns>是否上传成功</returns>
        public Boolean uploadAliyun(string localPath, string meta_key, string meta_content)
        {
            // Lets pending window messages run before the blocking upload below.
            Application.DoEvents();
            string accessKeyId = "YOUR_ACCESS_KEY_ID", accessKeySecret = "YOUR_ACCESS_KEY_SECRET", bucket = "your-bucket", objKey = "";
            ObjectMetadata meta = new ObjectMetadata();
            meta.UserMetadata.Add(meta_key, meta_content);
            OssClient ossClient = new OssClient(accessKeyId, accessKeySecret);
            // An empty prefix becomes "unkown/" plus the current yyyyMMdd and a slash, stored back
            // into the field.
            if (yunPath == null || yunPath == "")
            {
                yunPath = "unkown/" + DateTime.Now.ToString("yyyyMMdd") + "/";

            }
            if (fileName == null || fileName == "")
            {
                fileName = Guid.NewGuid().ToString();
            }
            objKey = yunPath + fileName;
            using (FileStream fs = File.OpenRead(localPath))
            {
                PutObjectResult result = ossClient.PutObject(bucket, objKey, fs, meta);
                // A missing result or empty ETag counts as failure; errors from opening the file
                // or PutObject are thrown to the caller, where uploadPic catches them.
                if (result == null || string.IsNullOrEmpty(result.ETag))
                {
                    return false;
                }
                else
                {
                    uploadSuccess = true;
                    relUrl = $"/{objKey}";
                    absUrl = $"http://your-bucket.oss.example/{objKey}";
                    // Raised only after the URL fields are set, so handlers read the new values.
                    UploadEvent?.Invoke(this, new EventArgs());
                }
                return true;
            }
        }

        private void PicView_DragEnter(object sender, DragEventArgs e)
        {
            // Only file drops and text are accepted; for other data the effect stays unset and the
            // drop is refused.
            if (e.Data.GetDataPresent(DataFormats.FileDrop) || e.Data.GetDataPresent(DataFormats.Text))
                e.Effect = DragDropEffects.Copy;
        }

        /// <summary>
        /// Writes the bitmap to a fixed temp file under the application folder, so each call
        /// overwrites the last, and returns its path, or "" after showing an error; step records
        /// how far it got so the message says where it failed.
        /// </summary>
        private string loadImage(Bitmap bitmap)//返回本地保存文件名
        {
            string filename = "";
            int step = 0;
            try
            {
                step = 1;
                var bgColor = Color.FromArgb(255, 50, 50, 50);//默认背景色
                step = 2;
                // Reads pixel (1,1); a bitmap only one pixel wide or high is read at column or row 0.
                Color cornerColor = bitmap.GetPixel(Math.Min(1, bitmap.Width - 1), Math.Min(1, bitmap.Height - 1));//以图片左上角做为背景色
                step = 3;

                if (File.Exists(filename))
                {
                    step = 4;
                    File.Delete(filename);
                }
                // An opaque sample pixel (alpha 255, like bgColor) selects JPEG; any transparency
                // selects PNG, which keeps the alpha channel.
                if (cornerColor.A == bgColor.A)
                {
                    step = 5;
                    filename = AppDomain.CurrentDomain.BaseDirectory + "\\temp\\temp.jpg";//保存到临时文件夹
                    Guodao.IO.File.CreateFileDirectory(filename);
                    step = 6;
                    bitmap.Save(filename, ImageFormat.Jpeg);
                    step = 7;
                    return filename;
                }
                else
                {
                    step = 8;
                    filename = Application.StartupPath + "\\temp\\temp.png";//保存到临时文件夹
                    Guodao.IO.File.CreateFileDirectory(filename);
                    step = 9;
                    bitmap.Save(filename, ImageFormat.Png);
                    step = 10;
                    return filename;
                }
            }
            catch (Exception ex)
            {
               MessageBox.Show($"出错({step}):" + ex.Message);
            }
            return "";
        }

        /// <summary>
        /// Null bitmaps are ignored; an empty path means saving failed and the error was already
        /// shown, so no upload is tried.
        /// </summary>
        private void uploadPic(Bitmap bmp)
        {
            if (bmp != null)
            {
                string path = loadImage(bmp);//把图片保存到本地临时文件夹一个
                if (path != "")
                {
                    try
                    {
                        uploadSuccess = uploadAliyun(path, "", "");
                    }
                    catch (Exception ex)
                    {
                        // A failed upload is shown, not thrown out of the paste or drop handler.
                        uploadSuccess = false;
                        MessageBox.Show(ex.Message);
                    }

                }
            }
        }

        /// <summary>
        /// Both branches below can run for one drop when the data offers both file and text
        /// formats.
        /// </summary>
        private void PicView_DragDrop(object sender, DragEventArgs e)
        {
            this.picBox.Focus();
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {//如果拖放的数据来自windows资源管理器
                string[] filenames = (string[])e.Data.GetData(DataFormats.FileDrop);
                if (filenames.Length > 0)
                {
                    if (File.Exists(filenames[0]))
                        try
                        {
                            // Only the first dropped file is used; a file that is not an image
                            // throws here and is ignored, leaving the shown image unchanged.
                            Bitmap bitmap = new Bitmap(filenames[0]);
                            bitmap=resizePic(bitmap);
                            // The previous image is disposed before being replaced; resizePic has
                            // already disposed the loaded original.
                            this.picBox.Image?.Dispose();
                            this.picBox.Image = bitmap;
                            uploadPic(bitmap);
                        }
                        catch { }
                }
            }

            if (e.Data.GetDataPresent(DataFormats.Text))
            {//文本
                string text = e.Data.GetData(DataFormats.Text).ToString();
                if (File.Exists(text))
                {
                    try
                    {
                        Bitmap bitmap = new Bitmap(text, false);
                        bitmap =resizePic(bitmap);

                        this.picBox.Image?.Dispose();
                        this.picBox.Image = bitmap;
                        uploadPic(bitmap);
                    }
                    catch { }
                }else
                {
                    if(text.ToLower().StartsWith("http://") || text.ToLower().StartsWith("https://"))//是网址
                    {
                        Bitmap bitmap = GetPicFromWeb(text);
                        if(bitmap != null)
                        {
                            bitmap = resizePic(bitmap);
                            uploadPic(bitmap);
                        }
                    }
                }
            }
        }//end fun

        /// <summary>
        /// Downloads the whole response into memory and decodes it; any network or decode error
        /// returns null.
        /// </summary>
        private Bitmap GetPicFromWeb(string url)
        {
            try
            {
                using (WebClient wc = new WebClient())
                {
                    byte[] data = wc.DownloadData(url);
                    return new Bitmap(new MemoryStream(data));
                }
            }
            catch(Exception)
            {
            }
            return null;
        }

        /// <summary>
        /// Returns a copy fitted within maxWidth by maxHeight and disposes the input; any error,
        /// including a null input, returns null. Width is capped first, then height on the already
        /// scaled size. With 720 bounds: 1440x900 becomes 720x450; 800x2000 becomes 720x1800, then
        /// 288x720.
        /// </summary>
        private Bitmap resizePic(Bitmap bitmap)
        {
            Bitmap smallImage = null;
            try
            {
                //resize   
                int NewWidth = bitmap.Width;
                int NewHeight = bitmap.Height;
                if (NewWidth > maxWidth || NewHeight > maxHeight)
                {
                    if (NewWidth > maxWidth)
                    {
                        NewHeight = (int)(maxWidth*1.0/NewWidth*NewHeight);
                        NewWidth = maxWidth;
                    }
                    if(NewHeight > maxHeight)
                    {
                        NewWidth = (int)(maxHeight*1.0/NewHeight*NewWidth);
                        NewHeight = maxHeight;
                    }
                }
                smallImage = new Bitmap(bitmap, NewWidth, NewHeight);
                Graphics g = Graphics.FromImage(smallImage);
                //高质量插值法
                g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                //高质量，低速度呈现平滑程度
                g.SmoothingMode = SmoothingMode.HighQuality;
                g.DrawImage(bitmap, new RectangleF(0, 0, NewWidth, NewHeight), new Rectangle(0, 0, bitmap.Width, bitmap.Height), GraphicsUnit.Pixel);

                bitmap.Dispose();
                g.Dispose();
                return smallImage;
            }
            catch { }
            return null;
        }



        /// <summary>
        /// The box is updated even when nothing usable was pasted, which clears it; only a real
        /// image is uploaded.
        /// </summary>
        private void tsmiPaste_Click(object sender, EventArgs e)
        {
            Bitmap bitmap = getPicFromClipboard();
            bitmap = resizePic(bitmap);
            this.picBox.Image?.Dispose();
            this.picBox.Image = bitmap;
            if (bitmap == null) return;
            uploadPic(bitmap);
        }

        private Bitmap getPicFromClipboard()
        {
            try
            {
                IDataObject clipboardFormat = Clipboard.GetDataObject();
                Image clipboardImage = null;
                // A Bitmap on the clipboard is preferred; copied files are the fallback.
                if (clipboardFormat.GetDataPresent(typeof(Bitmap)))
                {
                    clipboardImage = (Image)clipboardFormat.GetData(typeof(Bitmap));
                }

                if (clipboardImage == null && clipboardFormat.GetDataPresent(DataFormats.FileDrop))
                {
                    string[] files = (string[])clipboardFormat.GetData(DataFormats.FileDrop);

                    // Only the first copied file is used; it is copied and closed, so the file is not
                    // kept locked.
                    using (Image fileImage = Image.FromFile(files[0])) return new Bitmap(fileImage);
                }

                if (clipboardImage != null)
                {
                    return new Bitmap(clipboardImage);
                }
            }
            catch (Exception ex)
            {
                // Clipboard or file errors, such as a copied file that is not an image, are shown
                // and yield null.
                MessageBox.Show(ex.Message);
            }
            return null;
        }

        private void PicView_Load(object sender, EventArgs e)
        {

        }
    }
}

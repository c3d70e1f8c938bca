/*
 * Drives a PicView through a paste, file drops, dropped text holding paths or web addresses, and
 * direct uploadAliyun calls. Each test then checks the displayed image, how often UploadEvent
 * fired, and what OssClient.PutObject wrote under oss/your-bucket in the base folder. TestPicView
 * reaches the protected drag handlers and the paste item on the child PictureBox's menu. Helpers
 * make solid pictures and read stored objects back, and the web test serves a picture from a
 * loopback HttpListener.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using System.Windows.Forms;
using CloudPhotoClient;
using Xunit;

// One class, run in order: the control saves every picture to the same temp file.
public class PicViewTests
{
    /// <summary>
    /// The leading bytes of a stored object are compared with these to tell which format the upload
    /// was encoded in.
    /// </summary>
    static readonly byte[] Jpeg = { 0xFF, 0xD8 }, Png = { 0x89, 0x50, 0x4E, 0x47 };

    // Raises the drag events as a drop does: DragDrop only when DragEnter accepted the data.
    class TestPicView : PicView
    {
        /// <summary>
        /// The event starts at None with All allowed, so any other returned effect was set by the
        /// control's DragEnter handler.
        /// </summary>
        public DragDropEffects Drop(IDataObject data)
        {
            var e = new DragEventArgs(data, 0, 0, 0, DragDropEffects.All, DragDropEffects.None);
            OnDragEnter(e);
            if (e.Effect != DragDropEffects.None) OnDragDrop(e);
            return e.Effect;
        }

        /// <summary>
        /// Copy=true keeps the data on the clipboard. The cast assumes the first child is a
        /// PictureBox whose first context-menu item pastes.
        /// </summary>
        public void Paste(DataObject data)
        {
            Clipboard.SetDataObject(data, true);
            ((PictureBox)Controls[0]).ContextMenuStrip.Items[0].PerformClick();
        }

        /// <summary>
        /// Null while no picture is displayed.
        /// </summary>
        public Image Shown => ((PictureBox)Controls[0]).Image;
    }

    static Bitmap Picture(int width, int height, Color color)
    {
        var bitmap = new Bitmap(width, height);
        using (var g = Graphics.FromImage(bitmap)) g.Clear(color);
        return bitmap;
    }

    /// <summary>
    /// A fresh GUID name keeps files from different tests apart. Transparent pixels keep their
    /// alpha in the saved PNG.
    /// </summary>
    static string SavedPicture(int width, int height, Color color)
    {
        string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".png");
        using (var bitmap = Picture(width, height, color)) bitmap.Save(file, ImageFormat.Png);
        return file;
    }

    /// <summary>
    /// Matches the path PutObject writes to for bucket your-bucket, so tests can read back exactly
    /// what was uploaded.
    /// </summary>
    static string StorePath(string key) => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "oss", "your-bucket", key);

    static byte[] Stored(string key) => File.ReadAllBytes(StorePath(key));

    static Size StoredSize(string key)
    {
        // Only the size is read, inside the using, while the stream is still open.
        using (var image = Image.FromStream(new MemoryStream(Stored(key)))) return image.Size;
    }

    [Fact]
    public void PasteScalesShowsAndUploadsAsJpeg()
    {
        var view = new TestPicView();
        string rel = null, abs = null;
        view.UploadEvent += (s, e) => { rel = view.relUrl; abs = view.absUrl; };
        view.Paste(new DataObject(Picture(1440, 2880, Color.Red)));
        // The expected sizes keep the aspect ratio within 720 by 720: 1440x2880 is cut to a
        // quarter, 360x720.
        Assert.Equal(new Size(360, 720), view.Shown.Size);
        string key = "hicds/logo/" + view.fileName;
        // Fails if fileName is empty, meaning no key was set.
        Assert.NotEqual("hicds/logo/", key);
        Assert.EndsWith(key, rel);
        Assert.EndsWith(key, abs);
        // Opaque pasted pictures are expected back as JPEG.
        Assert.Equal(Jpeg, Stored(key).Take(2));
        Assert.Equal(new Size(360, 720), StoredSize(key));
    }

    [Fact]
    public void DroppedFileWithTransparentCornerIsShownAndUploadedAsPng()
    {
        var view = new TestPicView();
        Assert.Equal(DragDropEffects.Copy, view.Drop(new DataObject(DataFormats.FileDrop, new[] { SavedPicture(100, 80, Color.Transparent) })));
        Assert.Equal(new Size(100, 80), view.Shown.Size);
        Assert.True(view.uploadSuccess);
        // Unlike the opaque paste, this all-transparent picture is expected to be stored as PNG at
        // its unscaled 100x80.
        Assert.Equal(Png, Stored("hicds/logo/" + view.fileName).Take(4));
    }

    [Fact]
    public void DroppedPathAsTextIsShownScaledAndUploaded()
    {
        var view = new TestPicView();
        // Text that is a local file path is accepted like a file drop. 1440x720 is halved to
        // 720x360.
        Assert.Equal(DragDropEffects.Copy, view.Drop(new DataObject(DataFormats.Text, SavedPicture(1440, 720, Color.Green))));
        Assert.Equal(new Size(720, 360), view.Shown.Size);
        Assert.Equal(new Size(720, 360), StoredSize("hicds/logo/" + view.fileName));
    }

    [Fact]
    public void DroppedWebAddressIsDownloadedScaledAndUploadedUnlessItFails()
    {
        // Binding to port 0 lets the system pick a free port, which is released so HttpListener
        // can claim it.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        string site = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/";
        probe.Stop();
        byte[] png;
        using (var buffer = new MemoryStream())
        {
            Picture(1440, 720, Color.Blue).Save(buffer, ImageFormat.Png);
            png = buffer.ToArray();
        }
        var listener = new HttpListener();
        listener.Prefixes.Add(site);
        listener.Start();
        Task.Run(() =>
        {
            // Serves exactly two requests, one per drop below; any path but /pic.png gets 404.
            for (int i = 0; i < 2; i++)
            {
                var context = listener.GetContext();
                if (context.Request.Url.AbsolutePath == "/pic.png")
                {
                    context.Response.ContentLength64 = png.Length;
                    context.Response.OutputStream.Write(png, 0, png.Length);
                }
                else context.Response.StatusCode = 404;
                context.Response.Close();
            }
        });
        try
        {
            var view = new TestPicView();
            int raised = 0;
            view.UploadEvent += (s, e) => raised++;
            // A 404 still leaves the drop accepted as Copy, but nothing is uploaded and fileName
            // stays empty.
            Assert.Equal(DragDropEffects.Copy, view.Drop(new DataObject(DataFormats.Text, site + "missing.png")));
            Assert.Equal(0, raised);
            Assert.Equal("", view.fileName);

            view.Drop(new DataObject(DataFormats.Text, site + "pic.png"));
            Assert.Equal(1, raised);
            // A downloaded picture is expected to be uploaded without being displayed.
            Assert.Null(view.Shown);
            Assert.Equal(new Size(720, 360), StoredSize("hicds/logo/" + view.fileName));
        }
        finally
        {
            // Releases the prefix even when an assertion fails.
            listener.Stop();
        }
    }

    [Fact]
    public void UploadAliyunStoresFileWithMetadataAndKeepsItsKey()
    {
        string file = Path.GetTempFileName();
        File.WriteAllBytes(file, new byte[] { 1, 2, 3 });
        // With an empty yunPath, the expected key falls under unkown/ plus today's date.
        var view = new PicView { yunPath = "" };
        int raised = 0;
        view.UploadEvent += (s, e) => raised++;
        Assert.True(view.uploadAliyun(file, "k", "v"));
        string key = "unkown/" + DateTime.Now.ToString("yyyyMMdd") + "/" + view.fileName;
        Assert.Equal("/" + key, view.relUrl);
        Assert.Equal(new byte[] { 1, 2, 3 }, Stored(key));
        Assert.Equal(new[] { "k:v" }, File.ReadAllLines(StorePath(key) + ".meta"));

        string first = view.fileName;
        File.WriteAllBytes(file, new byte[] { 4, 5 });
        // Holding the file open with read sharing checks that the upload still reads it. The
        // second upload keeps the same fileName and overwrites the stored bytes.
        using (File.Open(file, FileMode.Open, FileAccess.Read, FileShare.Read))
            Assert.True(view.uploadAliyun(file, "k", "v"));
        Assert.Equal(first, view.fileName);
        Assert.Equal(new byte[] { 4, 5 }, Stored(key));
        // One event per successful upload.
        Assert.Equal(2, raised);
    }

    [Theory]
    [InlineData(500, 300, 500, 300)]
    [InlineData(1000, 500, 720, 360)]
    public void PictureIsKeptInsideBoundsOrScaledByWidth(int width, int height, int shownWidth, int shownHeight)
    {
        var view = new TestPicView();
        view.Paste(new DataObject(Picture(width, height, Color.Red)));
        // 500x300 fits and is kept; 1000x500 is scaled to width 720, giving 720x360.
        Assert.Equal(new Size(shownWidth, shownHeight), view.Shown.Size);
    }

    [Fact]
    public void HarmlessMistakesUploadNothing()
    {
        var view = new TestPicView();
        int raised = 0;
        view.UploadEvent += (s, e) => raised++;
        // Plain text, a file that is not an image (dropped as a file and as a path), and text that
        // is neither path nor address must all be rejected quietly, with no upload and no picture.
        view.Paste(new DataObject(DataFormats.Text, "no picture"));
        Assert.Null(view.Shown);
        string notPicture = Path.GetTempFileName();
        File.WriteAllText(notPicture, "no picture");
        view.Drop(new DataObject(DataFormats.FileDrop, new[] { notPicture }));
        view.Drop(new DataObject(DataFormats.Text, notPicture));
        view.Drop(new DataObject(DataFormats.Text, "neither a file nor a web address"));
        Assert.Equal(0, raised);
        Assert.Null(view.Shown);
    }
}

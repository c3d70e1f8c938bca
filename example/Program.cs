/*
 * Hosts a PicView that fills a form and, on each UploadEvent, prints the control's relUrl and
 * absUrl and shows absUrl as the window title.
 */
using System;
using System.Windows.Forms;
using CloudPhotoClient;

namespace Example
{
    static class Program
    {
        /// <summary>
        /// Clipboard and drag-and-drop in Windows Forms need a single-threaded apartment.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            var form = new Form { Text = "PicView", Width = 600, Height = 500 };
            var picView = new PicView { Dock = DockStyle.Fill };
            picView.UploadEvent += (sender, e) =>
            {
                Console.WriteLine("relUrl: " + picView.relUrl);
                Console.WriteLine("absUrl: " + picView.absUrl);
                form.Text = picView.absUrl;
            };
            form.Controls.Add(picView);
            Application.Run(form);
        }
    }
}

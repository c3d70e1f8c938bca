// Stand-in for the Aliyun OSS SDK and its service, which can't be had here. It holds only the
// members PicView calls. PutObject stores each object on this machine, no network: the bytes in
// oss/<bucket>/<key> under the program's base folder, the user metadata beside it in <key>.meta
// (one name:value line each); the ETag is the MD5 of the stored bytes in hex.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;

namespace Aliyun.OpenServices.OpenStorageService
{
    public class ObjectMetadata
    {
        public IDictionary<string, string> UserMetadata { get; } = new Dictionary<string, string>();
    }

    public class PutObjectResult
    {
        public string ETag { get; set; }
    }

    public class OssClient
    {
        // The credentials are taken as given; nothing here checks them.
        public OssClient(string accessKeyId, string accessKeySecret)
        {
        }

        public PutObjectResult PutObject(string bucketName, string key, Stream content, ObjectMetadata metadata)
        {
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "oss", bucketName, key);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            byte[] data;
            using (var buffer = new MemoryStream())
            {
                content.CopyTo(buffer);
                data = buffer.ToArray();
            }
            File.WriteAllBytes(path, data);
            var lines = new List<string>();
            foreach (var entry in metadata.UserMetadata)
            {
                lines.Add(entry.Key + ":" + entry.Value);
            }
            File.WriteAllLines(path + ".meta", lines);
            using (var md5 = MD5.Create())
            {
                return new PutObjectResult { ETag = BitConverter.ToString(md5.ComputeHash(data)).Replace("-", "") };
            }
        }
    }
}

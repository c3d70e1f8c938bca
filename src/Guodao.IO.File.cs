namespace Guodao.IO
{
    public static class File
    {
        /// <summary>
        /// Creates the folder that the given file path lies in when that folder is missing (CreateDirectory leaves an existing one alone).
        /// </summary>
        public static void CreateFileDirectory(string filePath)
        {
            string folder = System.IO.Path.GetDirectoryName(filePath);
            if (!string.IsNullOrEmpty(folder))
            {
                System.IO.Directory.CreateDirectory(folder);
            }
        }
    }
}

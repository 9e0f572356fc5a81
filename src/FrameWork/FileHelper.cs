/*
 * Writes, appends and reads text files by path, creating the parent folder before any write.
 */
using System.IO;
using System.Text;

namespace com.alrato.zalrilor.FrameWork
{
    /// <summary>
    /// 文件读写
    /// </summary>
    public class FileHelper
    {
        /// <summary>
        /// 以指定编码覆盖写入文件
        /// </summary>
        public static void OverWriteEncodeFile(string path, string content, string encoding)
        {
            CreateFolder(path);
            // Replaces any existing content; an unknown encoding name throws before anything is
            // written.
            File.WriteAllText(path, content, Encoding.GetEncoding(encoding));
        }

        /// <summary>
        /// 追加写入文件
        /// </summary>
        public static void writeFile(string path, string content)
        {
            CreateFolder(path);
            // No encoding is given, so File.AppendAllText writes UTF-8.
            File.AppendAllText(path, content);
        }

        /// <summary>
        /// 读取文件，文件不存在时返回 ""
        /// </summary>
        public static string readFile(string path, string encoding)
        {
            // A missing file reads as "", the same as an empty file.
            return File.Exists(path) ? File.ReadAllText(path, Encoding.GetEncoding(encoding)) : "";
        }

        private static void CreateFolder(string path)
        {
            string folder = Path.GetDirectoryName(path);
            // A bare file name has no folder part, so nothing is created.
            if (!string.IsNullOrEmpty(folder))
                Directory.CreateDirectory(folder);
        }
    }
}

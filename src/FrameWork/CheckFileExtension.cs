/*
 * Saves an upload under a random name and keeps it only if its first two bytes match one of four
 * image signatures.
 */
using System;
using System.IO;
using System.Web;

namespace com.alrato.zalrilor.FrameWork
{
    /// <summary>
    /// 按文件头判断上传的图片
    /// </summary>
    public class CheckFileExtension
    {
        /// <summary>
        /// 保存上传文件到 folder；是 JPG、GIF、PNG、BMP 时返回保存路径，否则删除并返回 ""
        /// </summary>
        public static string IsAllowedExtension(HttpPostedFile file, string folder)
        {
            // The file name is a 32-character GUID with no extension.
            string path = Path.Combine(folder, Guid.NewGuid().ToString("N"));
            file.SaveAs(path);
            string head;
            using (FileStream stream = File.OpenRead(path))
            {
                // Each byte's decimal value is concatenated, so bytes 1 and 2 give "12"; an empty
                // file reads -1 twice and matches nothing.
                head = stream.ReadByte().ToString() + stream.ReadByte().ToString();
            }
            if (head == "255216" || head == "7173" || head == "13780" || head == "6677")
                return path;
            // A rejected file is removed before "" is returned.
            File.Delete(path);
            return "";
        }
    }
}

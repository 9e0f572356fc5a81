/*
 * Takes an already stored upload at AllowedFilePath and moves it into filePath under a random
 * temporary name. When the upload is larger than the ThumImageMin threshold, a compressed copy is
 * written under a second random name and the temporary file is removed. Otherwise the temporary
 * file becomes the final one. newPath returns only the final file name. On any exception the
 * packet carries code 99 and newPath stays empty.
 */
using System;
using System.IO;
using com.alrato.zalrilor.EntityFacade;
using com.alrato.zalrilor.FrameWork;
using System.Configuration;
using com.alrato.zalrilor.QueryFacade;

namespace com.alrato.zalrilor.BusinessLayer
{
    public class SYS_FileBLL
    {
        public static ResultPacket GetThumImage(System.Web.HttpPostedFile file, string filePath, string exName,string AllowedFilePath, out string newPath)
        {
            ResultPacket packet = new ResultPacket();
            newPath = "";
            try
            {
                string id,id_Tmp;
                // The "N" format gives 32 hex digits with no hyphens, so the names are plain file
                // names.
                id = System.Guid.NewGuid().ToString("N");
                id_Tmp = System.Guid.NewGuid().ToString("N");
                string SavePath_Temp = Path.Combine(filePath, id_Tmp + exName);
                string SavePath = Path.Combine(filePath, id + exName);

                File.Move(AllowedFilePath, SavePath_Temp);

                File.Delete(AllowedFilePath);

                // The threshold is in thousands of bytes and defaults to 200. A 350,000-byte
                // upload gives 350 and is compressed. A 200,999-byte upload gives 200 by integer
                // division and is kept as is.
                int ThumImageMin = ConfigurationManager.AppSettings["ThumImageMin"] == null ? 200 : int.Parse(System.Configuration.ConfigurationManager.AppSettings["ThumImageMin"].ToString());

                if (file.ContentLength / 1000 > ThumImageMin)
                {
                    // quality defaults to 50 and multiple to 1; both go unchanged to
                    // MakeThumImage.
                    long quality = System.Configuration.ConfigurationManager.AppSettings["quality"] == null ? 50 : long.Parse(ConfigurationManager.AppSettings["quality"].ToString());

                    int multiple = System.Configuration.ConfigurationManager.AppSettings["multiple"] == null ? 1 : int.Parse(ConfigurationManager.AppSettings["multiple"].ToString());


                    MakeThumImageHelpr.MakeThumImage(SavePath_Temp, quality, multiple, SavePath);
                    File.Delete(SavePath_Temp);
                }
                else
                {
                    // No compressed copy was made, so the reported name must be the temporary
                    // file's GUID.
                    id = id_Tmp;
                }

                newPath = id + exName;
            }
            catch (System.Exception e)
            {
                packet = new ResultPacket(true, "99", e.Message);
            }

            return packet;
        }       
    }
}

/*
 * Sends one command byte to a UDP endpoint as an AES-encrypted, Base64 text datagram.
 */
using System.Net.Sockets;
using System.Text;

namespace com.alrato.zalrilor.FrameWork
{
    /// <summary>
    /// 向 UDP 服务发送一条指令，指令以 EncryptKey 做 AES 加密
    /// </summary>
    public class BaseUDPClient
    {
        public byte Command { get; set; }
        public string EncryptKey { get; set; }
        public string RemoteIP { get; set; }
        public int RemotePort { get; set; }

        public void Execute()
        {
            // Command is sent as its decimal text, so 1 becomes "1"; EncryptKey must be a key
            // length AESEncrypt accepts.
            byte[] data = Encoding.UTF8.GetBytes(DESHelper.AESEncrypt(Command.ToString(), EncryptKey));
            using (UdpClient client = new UdpClient())
            {
                // One datagram is sent and no reply is read.
                client.Send(data, data.Length, RemoteIP, RemotePort);
            }
        }
    }
}

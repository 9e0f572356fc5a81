/*
 * Holds an operation's outcome as an error flag, a result code and a description; the chained
 * constructors fill in defaults, so a bare new ResultPacket() means success.
 */
namespace com.alrato.zalrilor.FrameWork
{
    /// <summary>
    /// 处理结果
    /// </summary>
    public class ResultPacket
    {
        public bool IsError { get; set; }
        public string ResultCode { get; set; }
        public string Description { get; set; }

        public ResultPacket()
            : this(false)
        {
        }

        /// <summary>
        /// Picks the code from the flag: true gives "99" and false gives "0", each with an empty
        /// description.
        /// </summary>
        public ResultPacket(bool isError)
            : this(isError, isError ? "99" : "0", "")
        {
        }

        public ResultPacket(bool isError, string resultCode, string description)
        {
            IsError = isError;
            ResultCode = resultCode;
            Description = description ?? "";
        }

        public ResultPacket(bool isError, string resultCode, string description, object data)
            : this(isError, resultCode, description)
        {
        }
    }
}

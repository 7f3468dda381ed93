/*
 * Sends one text command to a named pipe server on the local machine and reports whether the write
 * went through. Each call opens a new write-only client connection, writes the command, and closes
 * everything before returning.
 */
using System;
using System.IO;
using System.IO.Pipes;

namespace CodeMasterCli.Utils
{
    /// <summary>
    /// 命名管道工具类
    /// </summary>
    public class NamedPipeUtils : SingleInstance<NamedPipeUtils>
    {
        /// <summary>
        /// 向管道名发送命令内容
        /// </summary>
        /// <param name="pipeName"></param>
        /// <param name="strCmd"></param>
        /// <param name="timeout"></param>
        /// <returns></returns>
        public bool SendCmdToPipeServer(string pipeName, string strCmd, int timeout = 3000)
        {
            NamedPipeClientStream pipeStream = null;
            try
            {
                pipeStream = new NamedPipeClientStream(".", pipeName, PipeDirection.Out, PipeOptions.None);

                //尝试建立连接，允许超时3秒
                pipeStream.Connect(timeout);
                pipeStream.ReadMode = PipeTransmissionMode.Message;

                //向服务器发送消息
                StreamWriter writer = new StreamWriter(pipeStream);
                // WriteLine appends a newline, so the server receives the command as one line.
                // True means only that the bytes were flushed, not that the server handled them.
                writer.WriteLine(strCmd);
                writer.Flush();
                // Closing the writer also closes the pipe stream beneath it, so the close in
                // finally acts on an already closed stream.
                writer.Close();
                writer.Dispose();

                return true;
            }
            catch (Exception ex)
            {
                // A server that does not appear within the timeout causes a TimeoutException,
                // which is logged here and turned into false.
                SingleInstance<Logger>.GetInstance().log.Error(ex);
                return false;
            }
            finally
            {
                if (pipeStream != null)
                {
                    pipeStream.Close();
                    pipeStream.Dispose();
                }
            }
        }
    }
}

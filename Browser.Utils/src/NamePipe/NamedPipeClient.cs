using Browser.Utils.SysCommon;
using System;
using System.IO.Pipes;
using System.IO;
using TechnologyLibrary.Encrypt;

namespace Browser.Utils.NamePipe
{
    /// <summary>
    /// Sends one-line requests over a named pipe. Each call connects, and calls are serialized by a
    /// lock.
    /// </summary>
    public class NamedPipeClient : IDisposable
    {
        private string _serverName;
        private string _pipName;
        /// <summary>
        /// The server closes the connection after each reply, so the stream is replaced after every
        /// reply and the next Query connects again.
        /// </summary>
        NamedPipeClientStream _pipeClient;
        private bool _disposed = false;
        private readonly object lockObj = new object();

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="serverName">指向远程计算机名。.指示本地计算机。若要通过网络连接到本地服务器，请在 serverName 中使用计算机名而不是“.”，以便向 IPC$ 命名管道公开此管道。</param>
        /// <param name="pipName">管道名称</param>
        public NamedPipeClient(string serverName, string pipName)
        {
            _serverName = serverName;
            _pipName = pipName;
            _pipeClient = new NamedPipeClientStream(_serverName, _pipName, PipeDirection.InOut);
        }

        /// <summary>
        /// 发送消息
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public string Query(string request)
        {
            // The lock stops two callers from writing on the shared stream at the same time.
            lock (lockObj)
            {
                if (_pipeClient.IsConnected == false)
                {
                    try
                    {
                        // Waits up to 3000 ms. On timeout the request is logged in encoded form
                        // and an empty string is returned, so callers must treat "" as a failure.
                        _pipeClient.Connect(3000);
                    }
                    catch (TimeoutException)
                    {
                        LogManager.WriteLogEx(LOGLEVEL.ERROR, $"命名管道服务连接失败：{SimpleBase64.ToSimpleBase64(request, 13)}");
                        return "";
                    }
                }
                
                // 请求
                StreamWriter sw = new(_pipeClient);
                sw.WriteLine(request);
                sw.Flush();

                // 响应
                StreamReader sr = new(_pipeClient);
                string tempStr;
                var result = "";
                // Reads until the server closes its side. Only the last line is kept, so a reply
                // spread over several lines returns just its final line.
                while ((tempStr = sr.ReadLine()) != null)
                {
                    result = tempStr;
                }
                _pipeClient.Dispose();
                _pipeClient = new NamedPipeClientStream(_serverName, _pipName, PipeDirection.InOut);

                return result;
            }
        }

        public void Dispose()
        {
            // Guarded so that a second Dispose call does nothing.
            if(_disposed == false && _pipeClient != null)
            {
                _pipeClient.Dispose();
                _disposed = true;
            }
        }
    }
}

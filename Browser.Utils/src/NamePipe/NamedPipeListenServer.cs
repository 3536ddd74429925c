/*
 * Listens on a named pipe and answers each incoming line with the text a handler returns. Run
 * waits for one client, then starts another Run so a further client can connect, and serves its
 * own client until the stream closes. Every server stream is tracked in a concurrent pool so Stop
 * can close those still open. Writing a reply disposes its writer and with it the pipe, so each
 * connection ends after one answered line.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using Browser.Utils.SysCommon;

namespace Browser.Utils.NamePipe
{
    /// <summary>
    /// 命名管道监听服务端
    /// </summary>
    public class NamedPipeListenServer
    {
        /// <summary>
        /// Stays null when the constructor gets no handler; ProcessMessage then only logs.
        /// </summary>
        private Func<string, string> _processMessageHandle;
        /// <summary>
        /// 基于PC端同时发出2个请求导致客户端log获取命名对象服务报错
        /// </summary>
        private readonly ConcurrentBag<NamedPipeServerStream> _serverPool = new();

        /// <summary>
        /// Always overwritten by the constructor.
        /// </summary>
        private string _pipName = "test";
        
        public NamedPipeListenServer(string pipName, Func<string, string> processMessageHandle)
        {
            _pipName = pipName;
            if (processMessageHandle != null)
            {
                _processMessageHandle = processMessageHandle;
            }
        }

        protected NamedPipeServerStream CreateNamedPipeServerStream()
        {
            // -1 allows as many server instances on this name as the system permits, which each
            // concurrent Run needs because it creates its own.
            var stream = new NamedPipeServerStream(_pipName, PipeDirection.InOut, -1);
            _serverPool.Add(stream);
            return stream;
        }

        /// <summary>
        /// ConcurrentBag.TryTake removes an arbitrary item, so items are taken until npss comes
        /// out and the others are put back; npss is then closed.
        /// </summary>
        protected void DistroyObject(NamedPipeServerStream npss)
        {
            if(_serverPool.Contains(npss))
            {
                var kept = new List<NamedPipeServerStream>();
                // TryTake runs before the reference test, so npss is removed and never put back.
                // The Contains check stops a stream that is not in the pool from draining and
                // refilling the whole bag.
                while (_serverPool.TryTake(out var item) && !ReferenceEquals(item, npss))
                {
                    kept.Add(item);
                }
                foreach (var item in kept)
                {
                    _serverPool.Add(item);
                }
            }
            npss.Close();
        }

        public void Run()
        {
            using var pipeServer = CreateNamedPipeServerStream();
            pipeServer.WaitForConnection();

            // The next listener starts only after a client has connected, so a new instance is
            // left waiting for the following client.
            new Action(Run).BeginInvoke(null, null);

            try
            {
                bool keepReading = true;
                while (keepReading)
                {
                    string temp = null;
                    var sr = new StreamReader(pipeServer);
                    // CanRead is checked first because the stream is closed once a reply has been
                    // written.
                    while (pipeServer.CanRead && (temp = sr.ReadLine()) != null)
                    {
                        ProcessMessage(temp, pipeServer);
                        if (pipeServer.IsConnected == false)
                        {
                            keepReading = false;
                            break;
                        }
                    }
                    // A null from ReadLine means the client ended the connection, so the outer
                    // loop stops.
                    if (temp == null) break;
                    System.Threading.Thread.Sleep(50);
                }
            }
            catch (IOException e)
            {
                LogManager.WriteLogEx(LOGLEVEL.ERROR, "ERROR: " + e.Message);
            }
            finally
            {
                // Removes the stream from the pool however the loop ends; the using declaration
                // disposes it again afterwards.
                DistroyObject(pipeServer);
            }
        }

        protected virtual void ProcessMessage(string str, NamedPipeServerStream pipeServer)
        {
            if (_processMessageHandle != null)
            {
                try
                {
                    string result = _processMessageHandle(str);
                    using StreamWriter sw = new StreamWriter(pipeServer);
                    // Disposing this writer at the end of the method also closes pipeServer, which
                    // ends the connection in Run.
                    sw.AutoFlush = true;
                    sw.WriteLine(result);
                }
                catch (Exception ex)
                {
                    LogManager.WriteLogEx(LOGLEVEL.ERROR, "管道ProcessMessage ：" + ex.ToString());
                    // Closing the pipe on a handler failure makes Run leave its loop instead of
                    // waiting for another line.
                    pipeServer.Close();
                }
            }
            else
            {
                LogManager.WriteLogEx(LOGLEVEL.ERROR, "管道没有消息处理器");
            }
        }

        /// <summary>
        /// Stop calls DistroyObject while enumerating _serverPool, and DistroyObject takes items
        /// out of it. The enumeration is a snapshot, so each pooled stream is closed once.
        /// </summary>
        public void Stop()
        {
            foreach (var conn in _serverPool)
            {
                DistroyObject(conn);
            }
        }
    }
}

/*
 * Runs the client end of a Windows named pipe on background threads. The constructor starts a
 * watcher thread. StartClient then opens the pipe and starts three workers: a reader that moves
 * raw bytes into one NamedPipeMessageQueue, a dispatcher that turns those queued packets into
 * strings for MessageHandler, and a writer that drains the queue filled by SendMessage. A worker
 * that fails sets a shared AutoResetEvent, and the watcher answers it by calling ErrorHandler with
 * -1 unless the client is stopping. The volatile flags _exit and _runWatcher end the worker loops
 * and the watcher loop; StopClient joins the workers and closes the handle.
 */
using System;
using System.Collections.Generic;
using System.Threading;


namespace QuataVik
{
    public class NamedPipeClient
    {
        // 接收到数据包的事件
        public event NamedPipeMessageHandler MessageHandler;
        // 连接断开或出现错误的事件
        public event NamedPipeClientErrorHandler ErrorHandler;

        // 缓冲区大小
        private const int BUFFER_SIZE = 1024 * 1024;

        // 工作线程
        private Thread _reader = null;
        private Thread _writer = null;
        private Thread _dispatcher = null;
        private Thread _watcher = null;

        // 工作执行状态
        private volatile bool _exit = false;
        // 错误监视线程执行状态
        private volatile bool _runWatcher = true;
        // 命名管道句柄
        private IntPtr _hPipe = IntPtr.Zero;
        // 命名通讯管道名字
        private string _serverName;

        // 接收消息的队列
        private NamedPipeMessageQueue _messagesFromServer = new NamedPipeMessageQueue();
        // 发送消息的队列 
        private NamedPipeMessageQueue _messagesFromClient = new NamedPipeMessageQueue();

        // 读写命名管道出现错误的事件
        private System.Threading.AutoResetEvent _errorEvent = new System.Threading.AutoResetEvent(false);

        /// <summary>
        /// Only the name is stored here and the pipe opens in StartClient. The name goes unchanged
        /// to CreateFile and WaitNamedPipe, so it must be a full pipe path as those calls expect.
        /// </summary>
        public NamedPipeClient(string name)
        {
            _serverName = name;
            // 监视线程
            StartWatcher();
        }

        public void StartClient()
        {
            // Connection and thread-start failures are only traced, and StopClient then tears down
            // whatever was started; the caller gets no exception or return value that tells
            // success from failure.
            try
            {
                ConnectNamedPipeServer();
                CreateWorkers();
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(ex, "NamedPipeClient startClient failed");
                StopClient();
            }
        }

        // 停止客户端
        public void StopClient()
        {
            // Workers are joined before the handle is closed, so none of them is still in a pipe
            // call when the handle is released. This must not be called from a worker thread,
            // MessageHandler included, because joining the current thread never returns.
            ReleaseWorkers();
            DisconnectNamedPipeServer();
        }

        // 退出客户端
        public void ExitClient()
        {
            // Only the watcher is joined here. _exit lets worker loops finish, but they are not
            // joined and the handle stays open, which StopClient handles. Calling this from inside
            // ErrorHandler would make the watcher join itself.
            _runWatcher = false;
            // 唤醒监视线程使其退出
            _exit = true;
            _errorEvent.Set();
            ReleaseWatcher();
        }

        // 外部接口发送数据
        // 把字符串压入发送队列
        public bool SendMessage(string str)
        {
            // When a read or write error has been signalled, this returns false and the message is
            // not queued. The signal is set again for the watcher.
            if (!_errorEvent.WaitOne(1))
            {
                // A new message starts with Completed true, so the writer sends it as soon as
                // PopAll returns it; when no error is pending, the check above can wait up to 1 ms
                // per call.
                NamedPipeMessage message = new NamedPipeMessage();
                message.PackMessage(str);
                _messagesFromClient.PushTail(message);
                return true;
            }
            _errorEvent.Set();
            return false;
        }

        protected void ConnectNamedPipeServer()
        {
            // 尝试连接20次
            int attempts = 20;
            // Up to 20 attempts are made. A busy pipe waits up to 5 s for a free instance and then
            // retries at once. Other errors sleep 1 s before the next try. The last failed attempt
            // throws, busy or not.
            while (attempts != 0)
            {
                // The counter drops before each try, so the try that leaves it at 0 is the 20th
                // and last.
                attempts--;
                // 通过Windows API  CreateFile函数接连已存在的命名管道
                _hPipe = PipeNative.CreateFile(_serverName,
                                                FileDesiredAccess.GENERIC_READ | FileDesiredAccess.GENERIC_WRITE,
                                                FileShareMode.Zero,
                                                IntPtr.Zero,
                                                FileCreationDisposition.OPEN_EXISTING,
                                                0u,
                                                0u
                                                );
                // -1 is INVALID_HANDLE_VALUE, which CreateFile returns on failure; GetLastError is
                // read right after it in the else branch.
                if (_hPipe.ToInt32() != -1) // 如果不等于-1连接成功
                {
                    System.Diagnostics.Trace.WriteLine(string.Format("The named pipe, {0}, is connected.", _serverName));
                    // 发送和接受类型为PIPE_TYPE_BYTE
                    PipeMode mode = PipeMode.PIPE_TYPE_BYTE;

                    // 设置命名管道的内容
                    bool result = PipeNative.SetNamedPipeHandleState(_hPipe, ref mode, IntPtr.Zero, IntPtr.Zero);
                    // In byte mode a single read can hold part of a packet or several packets,
                    // which NamedPipeMessageQueue.PushTail reassembles.
                    if (result) 
                    {
                        break;
                    }
                    else if (attempts == 0)
                    {
                        // 全部失败
                        throw new Exception(string.Format("Unable to open named pipe {0} w/err 0x{1:X}", _serverName, PipeNative.GetLastError()));
                    }
                    else
                    {
                        // 失败了再给机会
                        // The handle is closed before the next CreateFile replaces it.
                        PipeNative.CloseHandle(_hPipe);
                        // A failed mode change waits only 50 ms, compared with 1 s after a
                        // CreateFile error.
                        System.Threading.Thread.Sleep(50);
                    }
                }
                else
                {
                    // If the server stays busy and each WaitNamedPipe fails after its 5 s, each of
                    // the first 19 tries costs about 6 s, so roughly 114 s pass before the 20th
                    // try throws.
                    uint errorCode = PipeNative.GetLastError();
                    // 如果是最后一次尝试，或者管道不是忙碌状态，或者等待命名管道失败
                    if (attempts == 0 || errorCode != PipeNative.ERROR_PIPE_BUSY ||
                        !PipeNative.WaitNamedPipe(_serverName, 5000))
                    {
                        // 是最后一次尝试，报错
                        if (attempts == 0)
                        {
                            throw new Exception(string.Format("Unable to open named pipe {0} w/err 0x{1:X}", _serverName, errorCode));
                        }
                        else
                        {
                            System.Threading.Thread.Sleep(1000);
                        }
                    }
                }
            }
        }

        protected void DisconnectNamedPipeServer()
        {
            _exit = true;
            // 关闭命名管道句柄
            PipeNative.DisconnectNamedPipe(_hPipe);
            // The field keeps the closed handle value until the next ConnectNamedPipeServer
            // overwrites it.
            PipeNative.CloseHandle(_hPipe);
        }

        // 创建三个工作线程
        protected void CreateWorkers()
        {
            // Any previous workers are joined first so that two readers or writers never share the
            // handle. _exit is reset only afterwards, because ReleaseWorkers leaves it true.
            ReleaseWorkers();

            _exit = false;

            // 创建弱引用对象，防止Obj释放失败导致创建的线程问题
            WeakReference weakThis = new WeakReference(this);

            // 只读命名管道的线程
            _reader = new Thread(() =>
            {
                var clientObj = weakThis.Target as NamedPipeClient;
                if (clientObj == null) return;

                try
                {
                    
                    // One 1 MB buffer serves every read; PushTail copies out the bytes it keeps
                    // before the next read overwrites them.
                    byte[] bytes = new byte[BUFFER_SIZE];

                    while (!_exit)
                    {
                        uint bytesRead;
                        uint totalBytesAvail;
                        uint bytesLeftThisMessage;
                        // 窥探命名管道状态
                        bool result = PipeNative.PeekNamedPipe(_hPipe,                // 命名管道句柄
                            null,                                   // 接收数据的缓冲区
                            0,                                      // 缓冲区大小
                            out bytesRead,                          // 已读取数据内容
                            out totalBytesAvail,                    // 可读取数据大小
                            out bytesLeftThisMessage                // 剩余消息大小
                            );

                        if (!result)
                        {
                            throw new Exception(string.Format("Error occurred while PeekNamedPipe. Error = 0x{0:X}", PipeNative.GetLastError()));
                        }

                        // Peeking with a null buffer reports the available bytes without consuming
                        // them. When nothing is waiting, the reader sleeps 100 ms instead of
                        // blocking in ReadFile, so the loop keeps checking _exit.
                        if (totalBytesAvail == 0)
                        {
                            System.Threading.Thread.Sleep(100);
                        }
                        else
                        {
                            // 通过Windows API ReadFile 从命名管道读取数据
                            result = PipeNative.ReadFile(_hPipe,                                        // 命名管道句柄
                                bytes,                                      // 缓存区空间
                                BUFFER_SIZE,                                // 要读取数据的大小
                                out bytesRead,                              // 读取的数据大小
                                IntPtr.Zero                                 // Unused
                                );

                            // 234：ERROR_MORE_DATA
                            if (!result && PipeNative.GetLastError() != 234)
                            {
                                throw new Exception(string.Format("Error occurred while ReadFile. Error = 0x{0:X}", PipeNative.GetLastError()));
                            }

                            // This is also reached on ERROR_MORE_DATA with a partial read; the
                            // rest arrives on later passes, and PushTail's cache joins the pieces.
                            _messagesFromServer.PushTail(bytes, (int)bytesRead);
                        }
                    }
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Trace.WriteLine(ex, "NamedPipeClient readfile failed");
                    // A failure ends this worker for good, and the same holds for the writer and
                    // dispatcher. Only a new StartClient creates fresh workers, and the watcher
                    // reports the failure through ErrorHandler.
                    _errorEvent.Set();
                }
            });

            // 只写命名管道的线程
            _writer = new Thread(() =>
            {
                var clientObj = weakThis.Target as NamedPipeClient;
                if (clientObj == null) return;

                try
                {
                    // PopAll clears and refills this list each pass. It waits up to 500 ms, which
                    // sets how often the loop rechecks _exit.
                    List<NamedPipeMessage> pendingSendMessages = new List<NamedPipeMessage>();

                    while (!_exit)
                    {
                        if (_messagesFromClient.PopAll(ref pendingSendMessages) != 0)
                        {
                            foreach (NamedPipeMessage item in pendingSendMessages)
                            {
                                if (item.Completed)
                                {
                                    byte[] bytes = item.GetBytes();
                                    uint bytesWritten = 0;
                                    // Large payloads go out in BUFFER_SIZE pieces: 2,621,440 bytes
                                    // are written as 1,048,576, 1,048,576 and 524,288 bytes.
                                    if (bytes.Length > BUFFER_SIZE)
                                    {
                                        // 内容超过标准大小，将内容进行分段发送
                                        int offset = 0;
                                        while (offset < bytes.Length)
                                        {
                                            // 分段获取数据
                                            int length = Math.Min(bytes.Length - offset, BUFFER_SIZE);
                                            byte[] tempBytes = new byte[length];
                                            Array.Copy(bytes, offset, tempBytes, 0, length);

                                            // API WriteFile 向管道发送内容数据
                                            bool result = PipeNative.WriteFile(_hPipe, tempBytes, (uint)length, out bytesWritten, IntPtr.Zero);
                                            if (!result)
                                            {
                                                throw new Exception(string.Format("Error occurred while ReadFile. Error = 0x{0:X}", PipeNative.GetLastError()));
                                            }
                                            offset += length;
                                        }
                                    }
                                    else
                                    {
                                        // API WriteFile 向管道发送内容数据
                                        bool result = PipeNative.WriteFile(_hPipe, bytes, (uint)bytes.Length, out bytesWritten, IntPtr.Zero);
                                        if (!result)
                                        {
                                            throw new Exception(string.Format("Error occurred while ReadFile. Error = 0x{0:X}", PipeNative.GetLastError()));
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Trace.WriteLine(ex, "NamedPipeClient writefile failed");
                    _errorEvent.Set();
                }
            });

            // 消息分发线程
            _dispatcher = new Thread(() =>
            {
                var clientObj = weakThis.Target as NamedPipeClient;
                if (clientObj == null) return;

                try
                {
                    while (!_exit)
                    {
                        // 取出管道中所有的数据
                        var messagesFromServer = new List<NamedPipeMessage>();
                        if (_messagesFromServer.PopAll(ref messagesFromServer) != 0)
                        {
                            // 如果获取到数据，而回调事件存在，则回调Service处理数据
                            foreach (var item in messagesFromServer)
                            {
                                // MessageHandler runs on this dispatcher thread, not the UI
                                // thread. Packets popped while no handler is attached are dropped,
                                // and an exception from the handler ends the dispatcher and is
                                // reported as a pipe error.
                                if (item.Completed && MessageHandler != null)
                                {
                                    // 回调Service处理数据
                                    string str = item.UnpackMessage();
                                    MessageHandler(str);
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Trace.WriteLine(ex, "NamedPipeClient dispatch failed");
                    _errorEvent.Set();
                }
            });

            // 开启线程
            _reader.Start();
            // IsBackground is not set on any of these threads, so they are foreground threads that
            // keep the process alive until _exit ends their loops.
            _writer.Start();
            _dispatcher.Start();
        }

        protected void ReleaseWorkers()
        {
            // Each Join waits for its loop to notice _exit: up to about 100 ms for an idle reader
            // and 500 ms for the writer and dispatcher in PopAll, plus any pipe call in progress.
            _exit = true;

            StopWorker(ref _reader);
            StopWorker(ref _writer);
            StopWorker(ref _dispatcher);
        }

        // 监视线程
        private void StartWatcher()
        {
            _runWatcher = true;

            // 创建弱引用对象，防止Obj释放失败导致创建的线程问题
            WeakReference weakThis = new WeakReference(this);
            _watcher = new Thread(() =>
                {
                    var clientObj = weakThis.Target as NamedPipeClient;
                    if (clientObj == null) return;
            
                    // 监视管道通讯线程的访问错误
                    while (_runWatcher)
                    {
                        // The 500 ms timeout lets the loop see _runWatcher turn false even when no
                        // signal comes.
                        if (_errorEvent.WaitOne(500))
                        {
                            // 收到读写错误，告知Service
                            if (!_exit && _runWatcher && ErrorHandler != null)
                            {
                                // A signal that arrives while _exit is true is consumed without a
                                // report, so errors raised during shutdown reach no handler; the
                                // handler runs on the watcher thread.
                                ErrorHandler(-1);
                            }
                        }
                    }
                });
            _watcher.Start();
        }

        private void ReleaseWatcher()
        {
            _runWatcher = false;
            _exit = true;
            StopWorker(ref _watcher);
        }

        // 停止工作线程
        private void StopWorker(ref Thread worker)
        {
            // Join has no timeout, so this blocks until the thread's loop ends; the finished
            // Thread object stays in the field.
            if (worker != null && worker.IsAlive)
            {
                worker.Join();
            }
        }
    }
}

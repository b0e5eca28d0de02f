/*
 * Frames UTF-16 strings as packets for the pipe and rebuilds packets from raw byte reads. A packet
 * is the 4-byte head, an Int32 body length in bytes, then the body in Encoding.Unicode. Outgoing
 * messages collect text with PackMessage(string) and are serialized by GetBytes. Incoming bytes go
 * to NamedPipeMessageQueue.PushTail, which cuts them into NamedPipeMessage objects through
 * PackMessage(bytes, ...) and CheckTheMessageCache and carries an unfinished tail over to the next
 * read. The queue's list is shared under a lock, and an AutoResetEvent wakes PopAll.
 */
using System;
using System.Collections.Generic;

namespace QuataVik
{
    /// <summary>
    /// 命名管道通信包
    /// 
    /// 使用字符串"2017"的4个字节作为协议包的头标志。
    /// 包头之后是Int32（4个字节）编码的包体长度
    /// 
    /// 包头格式：
    /// -----------------------------------------------------------------
    /// | 4byte("2017") | 4byte(Int32) | Content 包体长度的字节内容(Unicode) |
    /// -----------------------------------------------------------------
    /// </summary>
    public class NamedPipeMessage
    {
        #region static void
        // 包头标志：4Byte
        private static readonly byte[] MESSAGEHEAD              = new byte[] { Convert.ToByte('2'), Convert.ToByte('0'), Convert.ToByte('1'), Convert.ToByte('7') };

        // 包长度字节数量：4Byte
        private static readonly int MESSAGELENTHBYTES           = System.Runtime.InteropServices.Marshal.SizeOf(typeof(Int32));

        #endregion

        #region
        // Cache数据内容
        private byte[] _messageCache;

        // 消息内容
        private string _messageBody = new string('0', 0);
        #endregion

        #region Common

        // 包内容是否完整
        public bool Completed { get; set; }
        #endregion

        #region interface void

        // 构造函数
        public NamedPipeMessage()
        {
            // A new message starts complete so that one built with PackMessage(string) can be
            // sent; PackMessage(bytes, ...) sets Completed to false until a full packet is parsed.
            Completed = true;
        }
        
        // 从缓冲区中解析一个数据包
        // 如果可读取字节数不少于包的总大小，就把包读入缓存并解析
        // offset：开始读取的位置
        // bytesLenth：可读取的数据长度
        public void PackMessage(byte[] bytes, int offset, int bytesLenth)
        {
            // A packet is parsed only when the head sits exactly at offset. With 12 bytes
            // available and a length field of 4, the 12-byte packet is parsed. With a length field
            // of 20 it would need 28 bytes, so the 12 bytes are cached.
            if (offset <= bytes.Length)
            {
                Completed = false;

                // 抓第一个包头
                int messageHeadIndex = FirstMessageHead(bytes, offset, bytesLenth);
                if (messageHeadIndex == offset && bytesLenth >= MESSAGEHEAD.Length + MESSAGELENTHBYTES)
                {
                    int messageBodyLenth        = ReadIntFromBytes(bytes, offset + MESSAGEHEAD.Length, MESSAGELENTHBYTES);
                    int messageCompletedLength  = MESSAGEHEAD.Length + MESSAGELENTHBYTES + messageBodyLenth;
                    // When fewer bytes are available, Completed stays false and the bytes are
                    // cached below, for AppendMessage to join with the rest.
                    if (bytesLenth >= messageCompletedLength)
                    {
                        // Only this packet's bytes are cached, so any bytes after it stay with the
                        // caller, which moves on by GetMessageLenth.
                        ResizeAndFillCache(bytes, offset, messageCompletedLength);
                        CheckTheMessageCache();
                    }
                }
                // This also catches input whose head is not at offset; all bytesLenth bytes from
                // offset are then cached.
                if (!Completed)
                {
                    ResizeAndFillCache(bytes, offset, bytesLenth);
                }
            }
        }

        // 把另一个未完成的包的缓存内容追加到本包
        public void AppendMessage(NamedPipeMessage message)
        {
            // Both messages must be incomplete. The other message's whole cache is appended, and
            // the packet completes only if the joined cache matches the declared length exactly.
            if (!Completed && !message.Completed)
            {
                ResizeAndFillCache(message._messageCache, 0, message._messageCache.Length);
                CheckTheMessageCache();
            }
        }

        // 获取数据包内容
        public byte[] GetBytes()
        {
            int msgLen = GetMessageLenth();
            byte[] bBuffer = new byte[msgLen];
            NamedPipeMessage.MESSAGEHEAD.CopyTo(bBuffer, 0);
            // The length field counts bytes, two per UTF-16 char: "abc" gives 6 and a 14-byte
            // packet, and flip writes the field little-endian on any host.
            byte[] bLen = System.BitConverter.GetBytes(_messageBody.Length * 2);
            NamedPipeMessage.flip(bLen).CopyTo(bBuffer, MESSAGEHEAD.Length);
            System.Text.Encoding.Unicode.GetBytes(_messageBody).CopyTo(bBuffer, MESSAGEHEAD.Length + MESSAGELENTHBYTES);
            return bBuffer;
        }

        // 获取数据包缓存大小
        public int GetCacheLenth()
        {
            if (_messageCache != null)
            {
                return _messageCache.Length;
            }
            return 0;
        }

        // 获取消息总长度
        public int GetMessageLenth()
        {
            // This is computed from the decoded body, so after parsing it equals the packet's
            // length on the wire, which the queue uses to step to the next packet.
            return MESSAGEHEAD.Length + MESSAGELENTHBYTES + _messageBody.Length * 2;
        }
        #endregion

        #region interface string

        // 将字符串内容追加到消息内容
        // buffer : 原始数据
        public void PackMessage(string buffer)
        {
            // Appends rather than replaces, so repeated calls build one body.
            this._messageBody += buffer;
        }

        // 获取消息内容，包不完整时返回空字符串
        public string UnpackMessage()
        {
            // An incomplete incoming message yields an empty string, never partial text.
            if (Completed)
            {
                return this._messageBody;
            }
            return "";
        }
        #endregion

        #region void

        /// <summary>
        /// Appends to any existing cache; a fresh message has a null cache, so its first call only
        /// copies, and later calls resize into a new array.
        /// </summary>
        protected void ResizeAndFillCache(byte[] bytes, int offset, int bytesLenth)
        {
            if (_messageCache == null)
            {
                _messageCache = new byte[bytesLenth];
                // 将数据内容复制缓冲区
                Array.Copy(bytes, offset, _messageCache, 0, bytesLenth);
            }
            else
            {
                int cacheLenth = _messageCache.Length;
                // 将数据内容复制缓冲区
                Array.Resize(ref _messageCache, cacheLenth + bytesLenth);
                Array.Copy(bytes, offset, _messageCache, cacheLenth, bytesLenth);
            }
        }

        // 检查Message缓存区内容是否可以组建一个包
        public bool CheckTheMessageCache()
        {
            // Completion needs an exact match, so a 30-byte cache for a 28-byte packet stays
            // incomplete. On success the cache is dropped and only the decoded body is kept.
            Completed = false;

            if(     _messageCache != null &&
                    _messageCache.Length >= MESSAGEHEAD.Length + MESSAGELENTHBYTES)
            {
                int messageBodyLenth = ReadIntFromBytes(_messageCache, MESSAGEHEAD.Length, MESSAGELENTHBYTES);
                int messageCompletedLength = messageBodyLenth + MESSAGEHEAD.Length + MESSAGELENTHBYTES;
                
                if (_messageCache.Length == messageCompletedLength)
                {
                    _messageBody = System.Text.Encoding.Unicode.GetString(_messageCache, MESSAGEHEAD.Length + MESSAGELENTHBYTES, messageBodyLenth);  
                    _messageCache = null;
                    Completed = true;
                }
            }
            
            return Completed;
        }
        #endregion

        #region static bytes

        // 在大端系统上反转字节顺序
        public static byte[] flip(byte[] bytes)
        {
            // Reverses in place and returns the same array, so BitConverter output becomes
            // little-endian on any host.
            if (!BitConverter.IsLittleEndian)
                Array.Reverse(bytes);
            return bytes;
        }

        /// <summary>
        /// 抓取第一组包头在一个字节内容中的索引位置
        /// </summary>
        /// <param name="bytes">数据内容的缓冲区</param>
        /// <param name="offset">查找的开始偏移索引位置(包括offset那个字节位置)</param>
        /// <param name="bytesLenth">要查找的字节数</param>
        public static int FirstMessageHead(byte[] bytes, int offset, int bytesLenth)
        {
            // Compares only the four bytes starting at offset and does not scan further, so a head
            // anywhere else gives -1.
            if (bytesLenth < MESSAGEHEAD.Length) return -1;
            for (int i = 0; i < MESSAGEHEAD.Length; i++)
            {
                if (bytes[i + offset] != MESSAGEHEAD[i])
                {
                    return -1;
                }
            }
            return offset;
        }

        // 从Bytes中指定的Offset位置读取字节内容，并解码为InT32类型
        public static int ReadIntFromBytes(byte[] bytes, int offset, int bytesLenth)
        {
            // Returns -1 when the range runs past the array or the length asked for is not 4
            // bytes.
            if (offset + bytesLenth <= bytes.Length &&
                 bytesLenth == MESSAGELENTHBYTES)
            {
                byte[] messageBodyLengthBytes = new byte[MESSAGELENTHBYTES];
                Array.Copy(bytes, offset, messageBodyLengthBytes, 0, MESSAGELENTHBYTES);
                // 解码得到消息体长度
                return BitConverter.ToInt32(messageBodyLengthBytes, 0);
            }

            return -1;
        }
        #endregion
    }

    /// <summary>
    /// 命名管道通信包队列
    /// 
    /// 维护一个数据包对象队列
    /// </summary>
    public class NamedPipeMessageQueue
    {
        // 用来同步添加数据包对象队列对象
        private object _objLock = new object();

        // 数据包列表
        private List<NamedPipeMessage> _messages = new List<NamedPipeMessage>();

        // 接收到新数据包的事件
        private System.Threading.AutoResetEvent _autoEvent = new System.Threading.AutoResetEvent(false);

        // 接收数据缓存
        private byte[] _receiveCache;

        // 推入消息
        public void PushTail(NamedPipeMessage message)
        {
            lock (_objLock)
            {
                _messages.Add(message);
            }
            // The event is set outside the lock; PopAll still takes the lock before it reads the
            // list.
            _autoEvent.Set();
        }

        /// <summary>
        /// 压入数据内容放入消息缓存区
        /// </summary>
        /// <param name="bytes">数据内容</param>
        /// <param name="dataLenth">此次读取到的数据内容大小</param>
        public void PushTail(byte[] bytes, int dataLenth)
        {
            if(bytes == null) return;

            if (dataLenth <= 0 || dataLenth > bytes.Length) return;

            // 合并读取过程可能出现断包现象
            if (_receiveCache != null)
            {
                // Leftover bytes from the last call go in front of the new ones. A 30-byte read
                // holding a 12-byte packet and 18 bytes of a 28-byte packet yields one message and
                // an 18-byte cache. A following 10-byte read then merges to 28 bytes and decodes
                // the second packet.
                byte[] mergedBytes = new byte[_receiveCache.Length + dataLenth];
                System.Buffer.BlockCopy(_receiveCache, 0, mergedBytes, 0, _receiveCache.Length);
                System.Buffer.BlockCopy(bytes, 0, mergedBytes, _receiveCache.Length, dataLenth);

                _receiveCache = null;

                bytes = mergedBytes;
                dataLenth = bytes.Length;
            }

            // Decoded messages are gathered here and added under one lock, so PopAll takes a batch
            // whole or not at all.
            Queue<NamedPipeMessage> messagesDecoding = new Queue<NamedPipeMessage>();
            int offset = 0;
            while (dataLenth > 0)
            {
                // 解析出来的包
                NamedPipeMessage newMessage = new NamedPipeMessage();
                newMessage.PackMessage(bytes, offset, dataLenth);
                if (newMessage.Completed)
                {
                    // 将包压入消息队列
                    int messageLenth = newMessage.GetMessageLenth();
                    messagesDecoding.Enqueue(newMessage);
                    offset += messageLenth;
                    dataLenth -= messageLenth;
                }
                else
                {
                    // 保留原始数据
                    _receiveCache = new byte[dataLenth];
                    // Everything from the first position that does not parse is kept, including
                    // any later packets behind it, and is tried again on the next call.
                    System.Buffer.BlockCopy(bytes, offset, _receiveCache, 0, dataLenth);
                    break;
                }
            }
            lock (_objLock)
            {
                while (messagesDecoding.Count != 0)
                {
                    _messages.Add(messagesDecoding.Dequeue());
                }
            }
            // The event is set even when nothing was decoded.
            _autoEvent.Set();
        }

        // 弹出消息
        public int PopAll(ref List<NamedPipeMessage> messages)
        {
            // Returns 0 for a null list. Otherwise the list is cleared first, so a 500 ms timeout
            // also leaves it empty.
            if (messages == null) return 0;
            
            // One Set can stand for several pushes, because every queued message is taken at once.
            messages.Clear();

            // 如果有数据包就将数据包交换取出来
            if (_autoEvent.WaitOne(500))
            {
                lock (_objLock)
                {
                    // Stops at the first incomplete message so that order is kept.
                    while (_messages.Count != 0 && _messages[0].Completed)
                    {
                        messages.Add(_messages[0]);
                        _messages.RemoveAt(0);
                    }
                }
            }

            return messages.Count;
        }

        // 交换数据包
        public void SwapList(ref List<NamedPipeMessage> leftList, ref List<NamedPipeMessage> rightList)
        {
            // Swaps only the two caller variables; the queue's own list is untouched.
            List<NamedPipeMessage> tempList = leftList;
            leftList = rightList;
            rightList = tempList;
        }
    }
}

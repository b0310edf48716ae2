/*
 * Wraps one TCP socket in asynchronous connect, send and receive calls, and shows its progress
 * through a Status value that the main thread polls. The constructor starts connecting. OnConnect
 * moves to Running and starts a receive loop. Each receive decompresses complete packets into the
 * ByteQueue, moves any leftover partial data to the front of the receive buffer, and starts the
 * next receive. Any failure calls Dispose, which records the final status. Because the callbacks
 * run on thread-pool threads, the status and queue can change between main-thread reads.
 */
using System.Collections;
using System;
using System.Net.Sockets;
using UnityEngine;
using Network;

#region Unity Version

namespace Network
{

    public class NetState
    {
        public enum Status
        {
            /// <summary>
            /// Default status, left in place if the socket could not even be created.
            /// </summary>
            Invalid,
            CantConnect,
            Disconnect,
            Connect,
            Running
        };

        /// <summary>
        /// Буфер с пакетами
        /// </summary>
        private ByteQueue m_Buffer;
        /// <summary>
        /// Буфер для принятых от интернета данных
        /// </summary>
        private byte[] m_RecvBuffer = new byte[0x10000];

        /// <summary>
        /// Number of bytes kept at the front of m_RecvBuffer that do not yet form a whole
        /// compressed packet.
        /// </summary>
        private int m_RecvOffset;

        /// <summary>
        /// A single static array shared by all instances, which holds each decompressed packet
        /// before it is copied into the queue.
        /// </summary>
        private static byte[] m_Packet = new byte[0x10000];

        private byte[] m_NetData;
        /// <summary>
        /// Сокет для TCP соединения
        /// </summary>
        private Socket m_Socket;

        /// <summary>
        /// Текущее состояние соедиения
        /// </summary>
        private Status m_Status;

        /// <summary>
        /// Статус TCP сокета
        /// </summary>
        public Status State
        {
            get { return m_Status; }
        }

        /// <summary>
        /// TCP сокет 
        /// </summary>
        public Socket Socket
        {
            get { return m_Socket; }
        }
        /// <summary>
        /// Очередь пакетов
        /// </summary>
        public ByteQueue Queue
        {
            get { return m_Buffer; }
        }

        /// <summary>
        /// Objecy used to lock for async sockets
        /// </summary>
        private object m_AsyncLock = new object();

        private AsyncCallback m_OnReceive;
        private AsyncCallback m_OnSend;

        /// <summary>
        /// Конструктор
        /// </summary>
        public NetState(string _IP, int _Port)
        {
            try
            {
                m_Socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                m_Buffer = new ByteQueue();

                m_OnReceive = new AsyncCallback(OnReceive);
                m_OnSend = new AsyncCallback(OnSend);

                // The status is set before BeginConnect, so a failure on the next line, such as an
                // IP string that fails to parse, leaves Disconnect after Dispose.
                m_Status = Status.Connect;

                m_Socket.BeginConnect(System.Net.IPAddress.Parse(_IP), _Port, new AsyncCallback(OnConnect), m_Socket);
            }
            catch (Exception)
            {
                this.Dispose();
            }

        }

        /// <summary>
        /// Отправка пакетов тем, кто подключен к серверу
        /// </summary>
        public void Send(Packet p)
        {
            if (m_Socket == null)
                return;

            // A zero-length packet is silently skipped.
            byte[] buffer = p.Stream.ToArray();

            if (buffer != null)
            {
                if (buffer.Length <= 0)
                    return;

                try
                {
                    m_Socket.BeginSend(buffer, 0, buffer.Length, SocketFlags.None, m_OnSend, m_Socket);
                }
                catch (Exception)
                {
                    this.Dispose();
                }
            }
            else
            {
                this.Dispose();
            }
        }

        /// <summary>
        /// Закрывает TCP сокет
        /// </summary>
        public void Dispose()
        {
            this.Dispose(Status.Disconnect);
        }
        /// <summary>
        /// Закрывает TCP сокет
        /// </summary>
        public void Dispose(Status _Status)
        {
            // After the first Dispose the socket is null, so later calls change nothing and the
            // first status recorded stays.
            if (m_Socket == null)
                return;

            try
            {
                // Errors from shutting down an already-broken socket are ignored so that the
                // status is always updated.
                m_Socket.Shutdown(SocketShutdown.Both);
                m_Socket.Close();
            }
            catch (Exception)
            { }

            m_Status = _Status;

            m_Socket = null;
            m_OnReceive = null;
            m_OnSend = null;

        }



        /// <summary>
        /// Соединение с сервером
        /// вызывается при подключении, происходит инициализация системы
        /// </summary>
        private void OnConnect(IAsyncResult _asyncResult)
        {
            Socket s = (Socket)_asyncResult.AsyncState;

            try
            {
                // An attempt that was not connected ends as CantConnect rather than Disconnect, so
                // GameClient can raise the connection-failed event.
                if (s.Connected)
                {
                    s.EndConnect(_asyncResult);
                    m_Status = Status.Running;

                    lock (m_AsyncLock)
                    {
                        // Reading starts at offset 0 because nothing is buffered yet on a new
                        // connection.
                        m_Socket.BeginReceive(m_RecvBuffer, 0, m_RecvBuffer.Length, SocketFlags.None, m_OnReceive, m_Socket);
                    }
                }
                else
                {
                    Dispose(Status.CantConnect);
                }
            }
            catch (Exception)
            {
                this.Dispose(Status.CantConnect);
            }

        }
        /// <summary>
        /// Бывает так, что испытываем проблемы с сетькой на одной из сторон
        /// для того, чтобы избавиться от унылого сокета, попробывав его закрыть
        /// </summary>
        private void OnSend(IAsyncResult asyncResult)
        {
            Socket s = (Socket)asyncResult.AsyncState;

            try
            {
                int bytes = s.EndSend(asyncResult);

                // Zero bytes sent is treated as a dead connection.
                if (bytes <= 0)
                    this.Dispose();
            }
            catch (Exception)
            {
                this.Dispose();
            }
        }
        /// <summary>
        /// Данные получены от сервера
        /// </summary>
        private void OnReceive(IAsyncResult asyncResult)
        {
            Socket s = (Socket)asyncResult.AsyncState;

            try
            {
                int byteCount = s.EndReceive(asyncResult);

                if (byteCount > 0)
                {
                    lock (m_Buffer)
                    {
                        int packetLength = 0, endIndex = 0;

                        // Every complete compressed packet between the start of the buffer and the
                        // end of valid data is decoded. endIndex moves past each one.
                        while (Huffman.DecompressOnePacket(m_RecvBuffer, ref endIndex, m_RecvOffset + byteCount, ref m_Packet, ref packetLength))
                        {
                            m_Buffer.Enqueue(m_Packet, 0, packetLength);
                        }

                        // Unused bytes are the earlier offset plus new bytes minus consumed bytes.
                        // For example, an offset of 10, 100 new bytes and endIndex 90 leave 20
                        // bytes, which are moved to the front.
                        m_RecvOffset += byteCount - endIndex;
                        Buffer.BlockCopy(m_RecvBuffer, endIndex, m_RecvBuffer, 0, m_RecvOffset);
                    }

                    lock (m_AsyncLock)
                    {
                        try
                        {
                            // The next read appends after the leftover bytes and only uses the
                            // space that remains free.
                            m_Socket.BeginReceive(m_RecvBuffer, m_RecvOffset, m_RecvBuffer.Length - m_RecvOffset, SocketFlags.None, m_OnReceive, m_Socket);
                        }
                        catch (Exception)
                        {
                            this.Dispose();
                        }
                    }
                }
                else
                {
                    // A read of zero bytes means the server closed the connection, which ends in
                    // the Disconnect status.
                    this.Dispose();
                }
            }
            catch
            {
                this.Dispose();
            }
        }
    }
}


#endregion

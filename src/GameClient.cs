/*
 * Keeps one TCP connection to the configured server, checks its status every frame, and hands
 * received packets to their handlers on the main thread. Connect creates a fresh NetState and
 * starts a timer. The first frame that sees the Running state cancels the timer and raises the
 * success event. If the timer fires first, the connection is dropped and the failure event is
 * raised. Update also raises the disconnect or connection-failed events and releases the NetState
 * when the connection ends. ProcessNetState takes whole packets off the NetState's byte queue and
 * passes each one to the handler registered for its id.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Scripts/Network/GameClient")]
public class GameClient : MonoBehaviour
{
    public const short PROTOCOL_VERSION = 1;
    /// <summary>
    /// Size of each pooled receive buffer. A packet longer than this gets its own one-off array in
    /// ProcessNetState instead of a pooled buffer.
    /// </summary>
    private const int BufferSize = 4096;

    //====================================================================================
    #region Singleton

    public static GameClient instance;

    #endregion
    //====================================================================================

    /// <summary>
    /// NetState обертка вокруг сокета
    /// </summary>
    private Network.NetState m_NetState;

    public string m_ServerIP = "192.168.1.5";
    public int m_ServerPort = 45678;

    /// <summary>
    /// Время ожидания подключения keep-alive
    /// </summary>
    public float m_Timeout = 5f;




    /// <summary>
    /// Пул буферов для приема пакетов
    /// </summary>
    Network.BufferPool m_Buffers = new Network.BufferPool("Processor", 4, BufferSize);
    
    void Awake()
    {
        // Whichever component wakes last becomes the shared instance.
        instance = this;
    }

    public bool IsConnected
    {
        get
        {
            return (m_NetState!=null) && 
                    (m_NetState.State == Network.NetState.Status.Running);
        }
    }

    void OnApplicationQuit()
    {
        // Closing the application goes through Disconnect, so a Disconnect packet is queued before
        // the socket is closed.
        Disconnect();
    }

    void Update()
    {
        if (m_NetState == null) return;

        //success connected
        if (Network.NetState.Status.Running == m_NetState.State)
        {
            // The timeout is only pending between Connect and the first Running frame, so this
            // reports success once per connection attempt.
            if (this.IsInvoking("NotifyFailedConnection"))
                NotifySuccessConnection();

            ProcessNetState();
        }
        else
        {
            //was disconected by server, propagate
            if (Network.NetState.Status.Disconnect == m_NetState.State)
            {
                // Packets that arrived before the server closed the connection are still
                // dispatched before the disconnect event is raised.
                ProcessNetState();
                EventSink.InvokeDisconnectedFromServer();
            }
            //can't connect to server, propagate
            else if (Network.NetState.Status.CantConnect == m_NetState.State)
            {
                EventSink.InvokeConnectionFailed();
            }
            
            //othrewise something wrong happends, just disconnect                
            if (m_NetState == null || m_NetState.State != Network.NetState.Status.Connect)
                Disconnect();
        }
    }

    public void Connect()
    {
        // Any previous connection is closed first, so at most one NetState exists at a time.
        Disconnect();
        m_NetState = new Network.NetState(m_ServerIP, m_ServerPort);
        //если никто не resetTimuout до m_Timeout, s, будем сообщать о проблемах
        Invoke("NotifyFailedConnection", m_Timeout);
    }

    public void Disconnect()
    {
        if (null != m_NetState)
        {
            // The Disconnect packet is sent asynchronously just before Dispose closes the socket.
            m_NetState.Send(new Network.Disconnect());
            m_NetState.Dispose();
        }
        m_NetState = null;
        // Cancelling the timeout here keeps a timer from an older attempt from ending a newer one.
        CancelInvoke("NotifyFailedConnection");
    }

    public void Send(Network.Packet _packet)
    {
        if (m_NetState != null)
        {
            m_NetState.Send(_packet);
        }
    }

    void NotifySuccessConnection()
    {
        CancelInvoke("NotifyFailedConnection");
        //Пришло подтверждение от сервера, можно переключаться на новый уровень
        EventSink.InvokeConnectionSuccess();
    }

    void NotifyFailedConnection()
    {
        CancelInvoke("NotifyFailedConnection");
        Disconnect();
        EventSink.InvokeConnectionFailed();
    }

    void ProcessNetState()
    {
        //нельзя обновлять NetState!
        if (Application.isLoadingLevel)
            return;

        var bb = m_NetState.Queue;

        int length = (bb != null) ? bb.Length : 0;
        while (length > 0)
        {
            // The packet id is read without taking anything off the queue. Bytes are only removed
            // once a whole packet is available.
            int id = bb.GetPacketID();

            Network.PacketHandler ph = Network.PacketHandlers.GetHandler(id);

            if (null == ph)
            {
                var buf = new byte[length];
                // With no handler, the packet length cannot be known, so everything buffered is
                // thrown away to resynchronise.
                length = bb.Dequeue(buf, 0, length);

                UnityEngine.Debug.LogError("Cant find handler for packetId: " + id);
                break;
            }
            
            // A positive handler Length is a fixed packet size. Zero or less means the size is
            // read from the packet header.
            int pLen = ph.Length;

            if (pLen <= 0)
            {
                // A variable-length header needs at least 3 bytes. With only 2 buffered, the loop
                // waits for the next frame.
                if (length >= 3)
                {
                    pLen = bb.GetPacketLength();

                    // A declared length below 3 cannot even cover its own header, so the
                    // connection is closed.
                    if (pLen < 3)
                    {
                        m_NetState.Dispose();
                        break;
                    }
                }
                else
                {
                    break;
                }
            }

            if (length >= pLen)
            {
                byte[] buffer;

                // For example, a 300-byte packet uses a pooled 4096-byte buffer, while a 5000-byte
                // packet gets a new array.
                if (pLen <= BufferSize)                
                    buffer = m_Buffers.AcquireBuffer();                
                else                
                    buffer = new byte[pLen];
                
                pLen = bb.Dequeue(buffer, 0, pLen);

                length = bb.Length;

                // The reader is told whether the handler uses a fixed packet size.
                ph.OnReceive(new Network.PacketReader(buffer, pLen, ph.Length != 0));

                // Only buffers taken from the pool are returned to it.
                if (pLen <= BufferSize)                
                    m_Buffers.ReleaseBuffer(buffer);                

            }
            else
            {
                break;
            }

            // если в этом пакете считали запрос на смену уровня выходим из цикла
            if (Application.isLoadingLevel)
            {
                // Once a handler starts a level load, the remaining packets stay queued until
                // loading finishes.
                break;
            }

        }
    }

}

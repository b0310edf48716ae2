using UnityEngine;
using Shared;
using Network;
using Shared.Scripts.Common;

[AddComponentMenu("Scripts/Common/Connector")]
public class Connector : MonoBehaviour
{
    /// <summary>
    /// Offline → Connect (TryConnection) → Login (connected, login sent) → Online (login
    /// acknowledged).
    /// </summary>
    public enum State
    {
        Offline,
        Connect,
        Login,
        Online
    }

    public static Connector instance;
    private State m_State = State.Offline;
    private bool m_Reconnect;
    private float m_ReconnectTime;
    private float m_ReconnectDelay = 10f; //Задержка в секундах между переподключениями к серверу
    private float m_AliveTimeout = 60f; //Задержка в секундах между проверками жизнеспособности подключения к серверу
    private bool m_PingComplete = false; //Флаг ответа от сервера на запрос
    private float m_PingRequestTime = 0f; //Время запроса
    private bool m_PingRequest = false; //Флаг наличия запроса

    public Connector()
    {
    }

    void Awake()
    {
        instance = this;
        // Keeps the connection across scene loads.
        DontDestroyOnLoad(this);
    }

    public State Status
    {
        get { return m_State; }
    }

    /// <summary>
    /// Configure alive timeout
    /// </summary>
    public float AliveTimeout
    {
        get { return m_AliveTimeout; }
        // The check is restarted so the new timeout applies. The restart forgives an unanswered
        // ping, because StartCheckConnection sets m_PingComplete.
        set
        {
            bool IsPing = m_PingRequest;
            if (IsPing) StopCheckConnection();
            m_AliveTimeout = value;
            if (IsPing) StartCheckConnection();
        }
    }


    void Start()
    {
        // Initial state
        m_State = GameClient.instance.IsConnected ? State.Online : State.Offline;

        // Register sink handlers
        EventSink.ConnectionSuccess += new ConnectionSuccessEventHandler(EventSink_ConnectionSuccess);
        EventSink.ConnectionFailed += new ConnectionFailedEventHandler(EventSink_ConnectionFailed);
        EventSink.DisconnectedFromServer += new DisconnectedFromServerEventHandler(EventSink_DisconnectedFromServer);
        EventSink.AccountLoginSuccess += new AccountLoginAcknowledgeEventHandler(EventSink_AccountLoginSuccess);
        EventSink.AccountLoginFailed += new AccountLoginRejectEventHandler(EventSink_AccountLoginFailed);
        EventSink.ConnectionState += new ConnectionStateEventHandler(EventSink_ConnectionState);

        // Start checking
        StartCheckConnection();

        // Packet handlers
        PacketHandlers.Register(170, 1, new OnPacketReceive(this.PacketHandler_Pong));
    }

    void OnDestroy()
    {
        // Unregister sink handlers
        EventSink.ConnectionSuccess -= new ConnectionSuccessEventHandler(EventSink_ConnectionSuccess);
        EventSink.ConnectionFailed -= new ConnectionFailedEventHandler(EventSink_ConnectionFailed);
        EventSink.DisconnectedFromServer -= new DisconnectedFromServerEventHandler(EventSink_DisconnectedFromServer);
        EventSink.AccountLoginSuccess -= new AccountLoginAcknowledgeEventHandler(EventSink_AccountLoginSuccess);
        EventSink.AccountLoginFailed -= new AccountLoginRejectEventHandler(EventSink_AccountLoginFailed);
        EventSink.ConnectionState -= new ConnectionStateEventHandler(EventSink_ConnectionState);

        // Packet handlers
        PacketHandlers.Unregister(170);
    }

    void Update()
    {
        // Проверка подключения
        if (m_PingRequest && (Time.realtimeSinceStartup >= m_PingRequestTime))
        {
            m_PingRequestTime = Time.realtimeSinceStartup + m_AliveTimeout;
            CheckConnection();
        }

        // Reconnect logic
        if (m_Reconnect && Time.realtimeSinceStartup >= m_ReconnectTime)
        {
            // Cleared before connecting, so each failure event yields one attempt after
            // m_ReconnectDelay.
            m_Reconnect = false;
            TryConnection();
        }
    }

    //Реакция на событие удачного соеденения с сервером
    private void EventSink_ConnectionSuccess()
    {
        //Вход в учетную запись
        GameClient.instance.Send(new AccountLogin(Account.instance.Login, Account.instance.Password));
        m_State = State.Login;
    }

    //Реакция на событие неудачной попыти соеденения с сервером
    private void EventSink_ConnectionFailed()
    {
        InvokeReconnection();
        m_State = State.Offline;
    }

    //Реакция на событие разрыва соеденения
    private void EventSink_DisconnectedFromServer()
    {
        InvokeReconnection();
        // ConnectionState(false) is raised only when the link was Online; a drop during Connect or
        // Login raises nothing.
        if (m_State == State.Online)
        {
            // Notify connection lost
            EventSink.InvokeConnectionState(new ConnectionStateEventArgs(false));
        }
        m_State = State.Offline;
    }

    //Реакция на событие удачного входа в учетную запись на сервере
    private void EventSink_AccountLoginSuccess(int _accountID, BattleID _battleID)
    {
        // Apply account name & identifier
        Account.instance.Id = _accountID;
        Account.instance.BattleID = _battleID;

        // Notify connected to server
        EventSink.InvokeConnectionState(new ConnectionStateEventArgs(true));
        m_State = State.Online;
    }

    //Реакция на событие неудачного входа в учетную запись на сервере
    private void EventSink_AccountLoginFailed(ALRReason _reason)
    {
        GameClient.instance.Disconnect();
        m_State = State.Offline;
    }

    //Реакция на событие состояния соеденения
    private void EventSink_ConnectionState(ConnectionStateEventArgs _params)
    {
        
        if (_params.Online)
        {
            StartCheckConnection();
            GUIPopup.Instantiate("Connect to server");
        }
        else
        {
            StopCheckConnection();
            GUIPopup.Instantiate("Disconnect from server");
        }
    }

    //Ответ на проверочный запрос связи
    private void PacketHandler_Pong(PacketReader _pvSrc)
    {
        m_PingComplete = true;
    }

    //Выставить признак необходимости переподключения
    private void InvokeReconnection()
    {
        m_Reconnect = true;
        m_ReconnectTime = Time.realtimeSinceStartup + m_ReconnectDelay;
    }

    //Запустить проверку жизнеспособности подключения к серверу
    private void StartCheckConnection()
    {
        m_PingRequest = true;
        m_PingRequestTime = Time.realtimeSinceStartup;
        m_PingComplete = true; //Для передачи тестового пакета после обновления через TimeAliveTimeout
    }

    //Отменить проверку жизнеспособности подключения сервера
    private void StopCheckConnection()
    {
        m_PingRequest = false;
    }

    //Реализация проверки жизнеспособности подключения сервера
    private void CheckConnection()
    {
        // Each check sends a ping and clears the flag. If no pong arrives before the next check,
        // AliveTimeout later, the link is treated as lost. With the default 60, a ping at t is
        // declared dead at t+60.
        if (!m_PingComplete)
        {
            //Сервер не ответил -> сброс соеденения
            if (GameClient.instance.IsConnected)
            {
                // Runs the disconnect handler directly to schedule a reconnect and notify before
                // dropping the link.
                EventSink_DisconnectedFromServer();
                GameClient.instance.Disconnect();
            }
        }
        else //Ответ от сервера получен
        {
            m_PingComplete = false;

            // Передача тестового пакета
            if (GameClient.instance.IsConnected)
            {
                GameClient.instance.Send(new Ping());
            }
        }
    }

    //Старт попытки подключения
    private void TryConnection()
    {
        m_State = State.Connect;
        GameClient.instance.Connect();
    }


    /// <summary>
    /// Тестовый пакет запроса жизнеспособности соеденения
    /// </summary>
    private class Ping : Packet
    {
        public Ping()
            : base(170, 1)
        {
        }
    }


}

using System;
using Shared.Scripts.Common;

public class Account
{
    #region Singleton
    public static Account m_instance = null;
    public Account()
    {
        // Load account information. Only a password that an older build stored is found here;
        // setting the password removes it from the preferences.
        m_Login = UnityEngine.PlayerPrefs.GetString("m_Login", String.Empty);
        m_Password = UnityEngine.PlayerPrefs.GetString("m_Password", String.Empty);
    }

    /// <summary>
    /// Created on first access; the public m_instance field can also be assigned directly.
    /// </summary>
    public static Account instance
    {
        get
        {
            if (m_instance == null)
            {
                m_instance = new Account();
            }
            return m_instance;
        }
    }
    #endregion

    #region Account info
    private string m_Login;
    public string Login
    {
        get
        {
            return m_Login;
        }
        set
        {
            m_Login = value;
            // The login is written to the preferences on every set, so it survives restarts,
            // unlike Password.
            UnityEngine.PlayerPrefs.SetString("m_Login", m_Login);
        }
    }

    private string m_Password;
    public string Password
    {
        get
        {
            return m_Password;
        }
        set
        {
            m_Password = value;
            // Kept in memory only: the preferences are plain text that others can read.
            UnityEngine.PlayerPrefs.DeleteKey("m_Password");
        }
    }

    public int WinCount { get; set; }
    public int LoseCount { get; set; }
    public float Rank { get; set; }
    #endregion

    public BattleID BattleID { get; set; }
    public int Id { get; set; } 

    /// <summary>
    /// Returns true if the client won't connect to the server, when this value is true the client will
    /// work on his own (Single player mode) 
    /// </summary>
    public bool IsSandbox
    {
        // Connector.instance is set in Connector.Awake, so this stays true until a Connector
        // component has woken.
        get { return (Connector.instance == null); }
    }

    /// <summary>
    /// Returns true when connected and logged to the server
    /// </summary>
    public bool IsOnline
    {
        get { return !IsSandbox && (Connector.instance.Status == Connector.State.Online); }
    }

    public bool IsOffline
    {
        // Both IsOnline and IsOffline are false in sandbox mode. IsOffline is also true during the
        // Connect and Login states, not only Offline.
        get { return !IsSandbox && (Connector.instance.Status != Connector.State.Online); }
    }
	

}

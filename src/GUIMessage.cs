/*
 * Shows a modal message box with a row of buttons and closes it when any button is pressed.
 * Instantiate creates the component, fills in size, text and buttons, and can pause the game; the
 * overloads build a single "OK" button. Start registers the window as modal with GUIManager by
 * instance ID, and OnDestroy unregisters it and lifts the pause if this box set it. Each OnGUI
 * pass asks GUIManager whether to draw, then OnWindow draws the faded backdrop, the box, the text
 * and the buttons.
 */
using UnityEngine;

/// <summary>
/// Pairs a button caption with the callback run when that button is clicked; the delegate may be
/// null.
/// </summary>
public class GUIButtonProps
{
    string m_Text;
    GUIDelegate m_Delegate;
    
    public GUIButtonProps( string _Text, GUIDelegate _Delegate )
    {
        m_Text = _Text;
        m_Delegate = _Delegate;
    }
    
    public string Text
    {
        get { return( m_Text ); }
    }
    
    public GUIDelegate Delegate
    {
        get { return( m_Delegate ); }
    }
}

[AddComponentMenu( "GUI/Scripts/GUIMessage" )]
public class GUIMessage : GUIWindow
{
    /// <summary>
    /// Set only by SetPause, so OnDestroy clears the game pause only if this box was the one that
    /// set it.
    /// </summary>
    bool m_Pause;
    
    public static GUIMessage Instantiate( int _Width, int _Height, string _Message,
                                          bool _Pause, params GUIButtonProps[] _Buttons )
    {
        GUIMessage message = Utility.CreateObject< GUIMessage >( null, "Message" );
        message.Scale = GUIWrapper.scaleFactor;
        
        message.Width = _Width;
        message.Height = _Height;
        message.Text = _Message;
        // The array order is the left-to-right button order.
        message.Props = _Buttons;
        
        if ( _Pause )
            message.SetPause();
        
        return( message );
    }
    
    public static GUIMessage Instantiate( int _Width, int _Height, string _Message, bool _Pause, GUIDelegate _Delegate )
    {
        // A single "OK" button that runs _Delegate before the box is destroyed.
        return( Instantiate( _Width, _Height, _Message, _Pause,
                             new GUIButtonProps[] { new GUIButtonProps( "OK", _Delegate ) } ) );
    }
    
    public static GUIMessage Instantiate( int _Width, int _Height, string _Message, bool _Pause )
    {
        // The "OK" button has no callback, so pressing it only closes the box.
        return( Instantiate( _Width, _Height, _Message, _Pause,
                             new GUIButtonProps[] { new GUIButtonProps( "OK", null ) } ) );
    }
    
    public int Width { get; set; }
    public int Height { get; set; }
    public string Text { get; set; }
    public GUIButtonProps[] Props { get; set; }
    public float Scale { get; set; }
    
    void Start()
    {
        // The instance ID is the key for the modal stack, the window ID and the IsFront check, so
        // all three refer to the same window.
        GUIManager.instance.PushModal( GetInstanceID() );
    }
    
    void OnDestroy()
    {
        GUIManager.instance.PopModal( GetInstanceID() );
        
        if ( m_Pause )
            GameManager.instance.Pause = false;
    }
    
    void OnGUI()
    {
        if ( GUIManager.instance.PrepareGUI( GetInstanceID() ) == false )
            return;
        
        GUIWrapper.setupScreenMatrix( Scale );
        
        // The rect is doubled on both axes, so it covers the full screen under the scale matrix
        // set just above.
        GUI.Window( GetInstanceID(), new Rect( 0.0f, 0.0f, GUIWrapper.screenWidth * 2, GUIWrapper.screenHeight * 2 ), OnWindow, GUIContent.none, GUIStyle.none );
        
        GUIWrapper.resetScreenMatrix();
    }
    
    void OnWindow( int _ID )
    {
        GUIUtils.DrawFadeBack( _ID );
        
        // Centres the box: for example, a screenWidth of 800 and a Width of 400 give x = 200.
        int x = ( GUIWrapper.screenWidth - Width ) / 2;
        int y = ( GUIWrapper.screenHeight - Height ) / 2;
        
        
        GUIStyle messageStyle = GUI.skin.GetStyle( "dialog_window_back" );
        
        Matrix4x4 oldMtx = GUI.matrix;
        // Draws at half scale, so the doubled rect below takes up Width by Height on screen while
        // the style's borders render at half size.
        GUI.matrix *= Matrix4x4.TRS( new Vector3( x, y, 0.0f ), Quaternion.identity, new Vector3( 0.5f, 0.5f, 0.5f ) );
        
        GUI.Label( new Rect( 0, 0, Width * 2, Height * 2 ), GUIContent.none, messageStyle );
        
        GUI.matrix = oldMtx;
        
        // The text area is inset by half of each border, matching the half-scale background drawn
        // above.
        GUIUtils.DrawOutline( new Rect( x + messageStyle.border.left / 2, y + messageStyle.border.top / 2,
            Width - ( ( messageStyle.border.left / 2 ) + ( messageStyle.border.right / 2 ) ),
            Height - ( ( messageStyle.border.top / 2 ) + ( messageStyle.border.bottom / 2 ) ) ),
            Text, "dialog_message", Color.black, Utility.CreateColor( 128, 128, 128 ), 2.0f );
        
        
        GUIStyle buttonStyle = GUI.skin.GetStyle( "dialog_button" );
        
        Texture background = buttonStyle.normal.background;
        
        // Each button takes half the texture width plus 20 pixels of spacing: two buttons on a
        // 200-pixel texture give 2 * 120 = 240, and with a Width of 400, px = x + 80.
        int width = Props.Length * ( background.width / 2 + 20 );
        int px = x + ( Width - width ) / 2;
        
        GUIStyle labelStyle = new GUIStyle( GUI.skin.label );
        labelStyle.alignment = TextAnchor.MiddleCenter;
        labelStyle.font = buttonStyle.font;
        
        foreach ( GUIButtonProps props in Props )
        {
            // The button's bottom edge sits 20 pixels above the bottom of the box, and each button
            // starts 10 pixels into its slot.
            if ( GUI.Button( new Rect( px + 10, y + Height - 20 - background.height / 2, background.width / 2, background.height / 2 ), GUIContent.none, "dialog_button" ) == true )
            {
                GUIManager.instance.PlayClickSound();
                
                if ( props.Delegate != null )
                    props.Delegate();
                
                // The callback runs before the object is destroyed.
                DestroyImmediate( this.gameObject );
            }
            
            // The caption is drawn 2 pixels higher than the button rect, with its font taken from
            // the button style.
            GUIUtils.DrawOutline( new Rect( px + 10, y + Height - 22 - background.height / 2, background.width / 2, background.height / 2 ), props.Text, labelStyle, Color.black, Utility.CreateColor( 128, 128, 128 ), 2.0f );
            px += background.width / 2 + 20;
        }
        
        if ( GUIManager.instance.IsFront( _ID ) == true )
        {
            GUI.FocusWindow( _ID );
            GUI.BringWindowToFront( _ID );
        }
    }
    
    protected void SetPause()
    {
        // Records the pause so that OnDestroy can undo it.
        m_Pause = true;
        
        GameManager.instance.Pause = true;
    }
}

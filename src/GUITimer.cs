using UnityEngine;

/// <summary>
/// Message without buttons whose text shows the seconds left, counting down in real time (a paused
/// game does not stop it); it closes itself when the time is up.
/// </summary>
[AddComponentMenu( "GUI/Scripts/GUITimer" )]
public class GUITimer : GUIMessage
{
    string m_Format;
    float m_EndTime;
    
    /// <summary>
    /// _Format takes the seconds left as {0}, e.g. "Waiting players: {0} sec".
    /// </summary>
    public static GUITimer Instantiate( int _Width, int _Height, string _Format, bool _Pause, int _Seconds )
    {
        GUITimer timer = Utility.CreateObject< GUITimer >( null, "Timer" );
        timer.Scale = GUIWrapper.scaleFactor;
        
        timer.Width = _Width;
        timer.Height = _Height;
        timer.Props = new GUIButtonProps[ 0 ];
        
        timer.m_Format = _Format;
        timer.m_EndTime = Time.realtimeSinceStartup + _Seconds;
        timer.Text = string.Format( _Format, _Seconds );
        
        if ( _Pause )
            timer.SetPause();
        
        return( timer );
    }
    
    void Update()
    {
        float left = m_EndTime - Time.realtimeSinceStartup;
        
        Text = string.Format( m_Format, Mathf.Max( 0, Mathf.CeilToInt( left ) ) );
        
        // Destroying runs GUIMessage.OnDestroy, which pops the modal and undoes the pause.
        if ( left <= 0.0f )
            Destroy( this.gameObject );
    }
}

/*
 * Shows a modal options panel with two pages: control settings and sound volumes. Start and
 * OnDestroy push and pop the panel's instance ID on GUIManager's modal stack. Each OnGUI pass
 * draws a full-screen window whose OnWindow draws the panel texture inside a group and dispatches
 * on m_Page. Invisible buttons placed over the texture switch pages or close the panel. Each
 * control writes its value straight back to GameOptions or SoundManager on every pass, so there is
 * no apply or cancel step.
 */
using UnityEngine;

[AddComponentMenu( "GUI/Scripts/GUIOptions" )]
public class GUIOptions : GUIWindow
{
    /// <summary>
    /// The page shown, selected by the invisible tab buttons.
    /// </summary>
    enum Page
    {
        Control,
        Sound
    };
    
    /// <summary>
    /// Defaults to Control, the first enum value, so a new panel opens on the control page.
    /// </summary>
    Page m_Page;
    
    public static GUIWindow Instantiate()
    {
        return( Utility.CreateObject< GUIOptions >( null, "Message" ) );
    }
    
    void Start()
    {
        GUIManager.instance.PushModal( GetInstanceID() );
    }
    
    void OnDestroy()
    {
        GUIManager.instance.PopModal( GetInstanceID() );
    }
    
    void OnGUI()
    {
        if ( GUIManager.instance.PrepareGUI( GetInstanceID() ) == false )
            return;
        
        GUI.Window( GetInstanceID(), new Rect( 0.0f, 0.0f, GUIWrapper.screenWidth, GUIWrapper.screenHeight ), OnWindow, GUIContent.none, GUIStyle.none );
    }
    
    void OnWindow( int _ID )
    {
        GUIUtils.DrawFadeBack( _ID );
        
        Texture texture = GUI.skin.GetStyle( "options_window" ).normal.background;
        
        // Centres a fixed-size panel area, shifted by constant offsets, and the group then uses
        // the texture's own size.
        int x = ( GUIWrapper.screenWidth - 466 ) / 2 - 121;
        int y = ( GUIWrapper.screenHeight - 573 ) / 2 - 16;
        
        // Inside the group, all rects below are relative to the panel's top-left corner.
        GUI.BeginGroup( new Rect( x, y, texture.width, texture.height ) );
        
        GUI.DrawTexture( new Rect( 0.0f, 0.0f, texture.width, texture.height ), texture );
        
        switch( m_Page )
        {
            case Page.Control:
                OnControlPage();
                break;
                
            case Page.Sound:
                OnSoundPage();
                break;
        }
        
        // An invisible hit area over part of the texture that closes the panel.
        if ( GUI.Button( new Rect( 635, 200, 107, 109 ), GUIContent.none, GUIStyle.none ) )
        {
            DestroyImmediate( this.gameObject );
        }
        
        GUI.EndGroup();
        
        // Keeps keyboard focus and the front position only while GUIManager reports this window on
        // top.
        if ( GUIManager.instance.IsFront( _ID ) == true )
        {
            GUI.FocusWindow( _ID );
            GUI.BringWindowToFront( _ID );
        }
    }
    
    void OnControlPage()
    {
        GUIUtils.StyleToLabel( 53, 4, "control_page_button" );
        
        // An invisible hit area over the sound tab that switches pages on the next pass.
        if ( GUI.Button( new Rect( 403, 20, 222, 92 ), GUIContent.none, GUIStyle.none ) )
        {
            m_Page = Page.Sound;
        }
        
        // The toggle returns the current state every frame, so assigning it back stores the user's
        // change immediately.
        GameOptions.instance.LookToClick = GUI.Toggle( new Rect( 172, 149, 114, 118 ),
            GameOptions.instance.LookToClick, GUIContent.none, "check_box" );
        
        GUIUtils.DrawOutline( new Rect( 287, 137, 271, 134 ),
            "Move the camera to the selected unit or a point on the map",
            GUI.skin.GetStyle( "option_label" ),
            Color.black, Color.white );
    }
    
    void OnSoundPage()
    {
        GUIUtils.StyleToLabel( 369, 7, "sound_page_button" );
        
        // An invisible hit area over the control tab.
        if ( GUI.Button( new Rect( 83, 18, 251, 94 ), GUIContent.none, GUIStyle.none ) )
        {
            m_Page = Page.Control;
        }
        
        GUIUtils.DrawOutline( new Rect( 237, 137, 271, 73 ),
            "Sound Volume",
            GUI.skin.GetStyle( "option_label" ),
            Color.black, Color.white );
        
        // The slider is clamped to the range 0 to 1, and its value is written back each pass.
        SoundManager.instance.SoundVol = GUI.HorizontalSlider( new Rect( 220, 200, 300, 80 ),
            SoundManager.instance.SoundVol, 0.0f, 1.0f, GUI.skin.GetStyle( "slider_background" ),
            GUI.skin.GetStyle( "slider_thumb" ) );
        
        GUIUtils.DrawOutline( new Rect( 237, 290, 271, 73 ),
            "Music Volume",
            GUI.skin.GetStyle( "option_label" ),
            Color.black, Color.white );
        
        SoundManager.instance.MusicVol = GUI.HorizontalSlider( new Rect( 220, 353, 300, 80 ),
            SoundManager.instance.MusicVol, 0.0f, 1.0f, GUI.skin.GetStyle( "slider_background" ),
            GUI.skin.GetStyle( "slider_thumb" ) );
    }
}

using UnityEngine;

/// <summary>
/// Steps of the tutorial, in the order PlayerTutorial goes through them.
/// </summary>
public enum TutorialStage
{
    Invalid,
    Stage1,
    Stage2,
    Stage3,
    Stage4,
    Stage5,
    Stage6,
    Stage7,
    Stage8,
    Stage9,
    Stage10,
    Stage11,
    Stage12,
    Stage13,
    Stage14,
    Stage15,
    Stage16
}

/// <summary>
/// Tutorial message: a GUIMessage sized for the longer tutorial texts, each button running its
/// delegate and closing it.
/// </summary>
[AddComponentMenu( "GUI/Scripts/GUITutorial" )]
public class GUITutorial : GUIMessage
{
    public static GUITutorial Instantiate( string _Text, GUIButtonProps[] _Buttons, bool _Pause )
    {
        GUITutorial tutorial = Utility.CreateObject< GUITutorial >( null, "Tutorial" );
        tutorial.Scale = GUIWrapper.scaleFactor;
        
        tutorial.Width = 500;
        tutorial.Height = 250;
        tutorial.Text = _Text;
        tutorial.Props = _Buttons;
        
        if ( _Pause )
            tutorial.SetPause();
        
        return( tutorial );
    }
}

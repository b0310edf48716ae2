/*
 * Static immediate-mode GUI helpers for style-sized rects, a rotating loader, tiled and
 * full-screen backgrounds, shadowed and outlined text, and a label that wraps its own words and
 * recolours text from inline '#' sequences. Label copies the style and feeds each
 * newline-separated line to DrawLine, which lays out GUILayout rows against a width budget.
 * DrawFadeBack keeps the static m_LastID between calls and reads GUIManager's modal stack.
 */
using System;
using UnityEngine;

public class GUIUtils {
  static public bool StyleToButton(float _x, float _y, GUIStyle _style) {
    return GUI.Button(StyleToRect(_x, _y, _style), GUIContent.none, _style);
  }
  static public void StyleToLabel(float _x, float _y, GUIStyle _style, float _scale) {
    GUI.Label(StyleToRect(_x, _y, _style, _scale), GUIContent.none, _style);
  }
  static public void StyleToLabel(float _x, float _y, GUIStyle _style) {
    GUI.Label(StyleToRect(_x, _y, _style), GUIContent.none, _style);
  }
  static public Rect StyleToRect(float _x, float _y, GUIStyle _style, float _scale) {
    Texture2D t = _style.normal.background;        
    return new Rect(_x, _y, t.width * _scale, t.height * _scale);
  }
  static public Rect StyleToRect(float _x, float _y, GUIStyle _style) {
    Texture2D t = _style.normal.background;        
    return new Rect(_x, _y, t.width, t.height);
  }
  static public Rect StyleToRect(float _x, float _y, string _style) {
    return StyleToRect(_x, _y, GUI.skin.GetStyle(_style));
  }

  static public void DrawLoader(Vector3 _Origin, GUIStyle _Style, float _Speed) {
    Texture2D t = _Style.normal.background;        
    // Defaults the pivot to the texture centre using integer division, so a 65 by 64 texture
    // pivots at (32, 32).
    DrawLoader(_Origin, _Style, _Speed, new Vector2(t.width / 2, t.height / 2));
  }

  static public void DrawFadeBack(int _ID) {
    // Remembers the ID that was last the front modal; while no modal is open, the backdrop keeps
    // being drawn for that remembered ID.
    if (GUIManager.instance.IsFront(_ID)) {
      m_LastID = _ID;
    }
    if (m_LastID == _ID) {
      GUI.color = new Color(1.0f, 1.0f, 1.0f, 0.7f);
      GUI.Label(new Rect(0.0f, 0.0f, GUIWrapper.screenWidth, GUIWrapper.screenHeight), GUIContent.none, "blank");
      GUI.color = Color.white;
    }
  }

  static public void DrawLoader(Vector3 _Origin, GUIStyle _Style, float _Speed, Vector2 _Pivot) {
    Texture2D t = _Style.normal.background;    
    Quaternion rotation = Quaternion.AngleAxis(Time.time * _Speed, Vector3.forward);
    Matrix4x4 temp = GUI.matrix;
    // Maps texture point p to rotation*(p - pivot) + _Origin, so the pivot pixel sits on _Origin
    // and spins at _Speed degrees per second, on top of the existing GUI matrix, which is restored
    // afterwards.
    GUI.matrix *= Matrix4x4.TRS(_Origin - rotation * new Vector3(_Pivot.x, _Pivot.y, 0.0f),
                                rotation, 
                                Vector3.one);                      
    GUI.DrawTexture(new Rect(0.0f, 0.0f, t.width, t.height), t);
    GUI.matrix = temp;
  }

  static public void DrawBackground(GUIStyle _style) {
    GUI.DrawTexture(new Rect(0.0f, 0.0f, GUIWrapper.screenWidth, GUIWrapper.screenHeight), _style.normal.background, ScaleMode.ScaleAndCrop, false );
  }

  /// <summary>
  /// Flips y between top-down GUI space and bottom-up screen space; the flip is its own inverse,
  /// hence the same formula in both converters. It uses the raw Screen.height.
  /// </summary>
  static public Vector2 ConvertGUIToScreen(Vector2 _Point) {
    return new Vector2(_Point.x, Screen.height - _Point.y);
  }
  
  static public Vector2 ConvertScreenToGUI(Vector2 _Point) {
    return new Vector2(_Point.x, Screen.height - _Point.y);
  }

  static int m_LastID = -1;
  
  static public void DrawTiled(Rect _rect, Texture _tex) {    
      GUI.BeginGroup( _rect );
      int width = Mathf.RoundToInt(_rect.width );
      int height = Mathf.RoundToInt( _rect.height );
            
      for( int y = 0; y < height; y += _tex.height ) {         
        for( int x = 0; x < width; x += _tex.width ) {
          GUI.DrawTexture( new Rect( x, y, _tex.width, _tex.height ), _tex );
        }
      }
      GUI.EndGroup();
  }

  static private void DrawLine(int _width, string _text, GUIStyle _style, Color _color) {
    float MinWidth;
    float LineWidth = 0.0f;
    int Last = 0;
    

    // LineWidth tracks how much of _width the current row holds across coloured segments; a new
    // horizontal row starts whenever the next word would reach _width.
    GUILayout.BeginHorizontal(GUILayout.ExpandWidth(true), GUILayout.Width(_width), GUILayout.MinWidth(_width));
        
    do {
      int Sharp = _text.IndexOf("#", Last);
      if (Sharp == -1) {
        Sharp = _text.Length;
      }

      if (Sharp != Last) {
        string Line = String.Empty;
        float Width = 0.0f;
        string[] Words = _text.Substring(Last, Sharp - Last).Split(' ');
        for (int i = 0; i < Words.Length; i++) {
          string tempLine  = Line + Words[i];
          if (i != Words.Length - 1) tempLine += " ";
          _style.CalcMinMaxWidth(new GUIContent(tempLine), out MinWidth, out Width);        
          // The row is full: flush the words gathered so far, open a new row and restart with the
          // current word alone.
          if (LineWidth + Width >= _width) {            
            GUILayout.Label(Line, _style);
            GUILayout.FlexibleSpace();
            GUILayout.EndHorizontal();
            GUILayout.BeginHorizontal(GUILayout.ExpandWidth(true), GUILayout.Width(_width), GUILayout.MinWidth(_width));            
            LineWidth = 0.0f;
            tempLine  = Words[i];
            if (i != Words.Length - 1) tempLine += " ";
            _style.CalcMinMaxWidth(new GUIContent(tempLine), out MinWidth, out Width);
          }
          Line = tempLine;
        }
        GUILayout.Label(Line, _style);
        LineWidth += Width;
        // Trailing spaces become explicit space of 5 units each, so a segment ending in a space
        // keeps its gap before the next segment.
        int Trailing = Line.Length - Line.TrimEnd(' ').Length;
        GUILayout.Space(Trailing * 5);
        LineWidth += Trailing * 5;
      }

      // "##" is dropped with no colour change, and "#!" restores _color as the text colour;
      // continue in a do-while jumps to the loop test.
      if (Sharp + 1 < _text.Length && _text.Substring(Sharp, 2) == "##") { Last = Sharp + 2; continue; }
      if (Sharp + 1 < _text.Length && _text.Substring(Sharp, 2) == "#!") { _style.normal.textColor = _color; Last = Sharp + 2; continue; }
      
      // Any other sequence takes 9 characters from the '#': the two after it are skipped and three
      // hex pairs give red, green and blue, with alpha from _color. A negative channel is only
      // logged.
      if (Sharp+8 < _text.Length) {
        string cr = _text.Substring(Sharp + 3, 2);
        string cg = _text.Substring(Sharp + 5, 2);
        string cb = _text.Substring(Sharp + 7, 2);
          
        float r = Utility.HexStringToInt(cr) / 255.0f;
        float g = Utility.HexStringToInt(cg) / 255.0f;
        float b = Utility.HexStringToInt(cb) / 255.0f;
        if (r < 0.0f || g < 0.0f || b < 0.0f) Debug.Log("Invalid color sequence");
        _style.normal.textColor = new Color(r, g, b, _color.a);
        Last = Sharp + 9;
        continue;          
      }
      Last = Sharp + 1;      
    } while (Last < _text.Length);
    GUILayout.FlexibleSpace();
    GUILayout.EndHorizontal();
  }

  static public void Label(int _width, string _text, GUIStyle _style, Color _color)  {
    _width--; // Magic numbers for good word wrapping
    // The style is copied because DrawLine changes its text colour; all lines share the copy, so a
    // colour set on one line carries into the next.
    GUIStyle Style = new GUIStyle(_style);
    Style.wordWrap = false;
    Style.clipping = TextClipping.Clip; // Important
    
    string[] Lines = _text.Split('\n');
    for (int o = 0; o < Lines.Length; o++) {      
      DrawLine(_width, Lines[o], Style, _color);
    }
  }  

  static public void DrawShadow (Rect position, string text, GUIStyle style, Color outColor, Color inColor, float shadowWidth) {
    // Draws the text offset right and down in outColor, then in place in inColor; contentColor
    // ends at white.
    GUI.contentColor = outColor;
    position.x += shadowWidth;
    position.y += shadowWidth;
    GUI.Label (position, text, style);
    position.x -= shadowWidth;
    position.y -= shadowWidth;
    GUI.contentColor = inColor;
    GUI.Label (position, text, style);
    GUI.contentColor = Color.white;
  }

  static public void DrawShadow (Rect position, string text, GUIStyle style, Color outColor, Color inColor) {
    DrawShadow(position, text, style, outColor, inColor, 2.0f);
  }

  static public void DrawOutline (Rect _position, string _text, GUIStyle _style, Color _outColor, Color _inColor, float _outlineWidth){
    GUI.contentColor = _outColor;
    // Draws the text at all nine offsets of a 3 by 3 grid of _outlineWidth steps, the centre
    // included.
    for (int Xs = -1; Xs < 2; Xs++) {
      for (int Ys = -1; Ys < 2; Ys++) {
        _position.x += Xs * _outlineWidth;
        _position.y += Ys * _outlineWidth;
        GUI.Label (_position, _text, _style);
        _position.x -= Xs * _outlineWidth;
        _position.y -= Ys * _outlineWidth;
      }
     }
    GUI.contentColor = _inColor;
    GUI.Label(_position, _text, _style);
    GUI.contentColor = Color.white;
  }
  
  static public void DrawOutline (Rect position, string text, GUIStyle style, Color outColor, Color inColor) {
    DrawOutline(position, text, style, outColor, inColor, 2.0f);
  }
  
}

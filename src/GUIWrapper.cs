/*
 * Sets a uniform GUI scale that maps the screen onto a virtual space 768 units tall divided by
 * _Scale, and reads sizes back from it.
 */
using UnityEngine;

public class GUIWrapper {
  // Screen Size in 768 basic
  public static int screenWidth { get { return Mathf.CeilToInt(Screen.width / GUI.matrix.m00);  } }

  /// <summary>
  /// Both sizes divide by m00, which under setupScreenMatrix equals the y scale: at 1920 by 1080
  /// and scale 1, m00 is 1.40625, giving 1366 by 768.
  /// </summary>
  public static int screenHeight { get { return Mathf.CeilToInt((Screen.height / GUI.matrix.m00));  } }

  public static float screenDiagonal {
    get {      
      // With unknown dpi the diagonal is 0, which counts as compact, so scaleFactor becomes 2.
      if (Screen.dpi != 0) {
        float a = Screen.width / Screen.dpi;
        float b = Screen.height / Screen.dpi;
        return                    Mathf.Sqrt(a * a + b * b);
      }
      return 0;
    }
  }

  public static void setupScreenMatrix() {
    setupScreenMatrix(1.0f);
  }
  
  public static void setupScreenMatrix(float _Scale) {
    float height = 768.0f / _Scale;
    float width = ((float)Screen.width * height) / Screen.height;
    GUI.matrix = Matrix4x4.TRS (Vector3.zero, Quaternion.identity, new Vector3 (Screen.width / width, Screen.height / height, 1));
  }

  public static void resetScreenMatrix() {
    GUI.matrix = Matrix4x4.identity;
  }

  public static bool isCompactScreen {
    get { return  screenDiagonal < 4.5f; }
  }

  public static float scaleFactor {
    get { return isCompactScreen ? 2 : 1; }
  }
  
}

/*
 * Holds the shared GUI skin and a stack of modal IDs whose last entry is the front window; GUI
 * scripts call PrepareGUI with their ID before drawing.
 */
using System.Collections.Generic;
using UnityEngine;
	
[AddComponentMenu("Scripts/Managers/GUIManager")]
public class GUIManager: MonoBehaviour {
	public static GUIManager instance;	
  
	public GUISkin m_Skin;

  public int UniqueId {
    // Pre-increments, so the first ID handed out is 1001.
    get { return ++m_UniqueId; }
  }

  public List<int> Modals {
    get {
      return m_Modals;
    }
  }

  private void Awake() {
    instance = this;
  }
  
  public void PlayClickSound() {
    if(audio != null) {
      audio.Play();      
    }
  }

  public bool PrepareGUI(int _ID) {
    GUI.skin = m_Skin;
    // Windows below the front modal still draw on Repaint and Layout, but they get no other
    // events, such as input.
    if (IsHaveModal && m_Modals[m_Modals.Count - 1] != _ID && Event.current.type != EventType.Repaint && Event.current.type != EventType.Layout) {
      return false;
    }
    return true;
  }

  public void PushModal(int _ID) {
    Debug.Log("Push to modals: " + _ID);
    m_Modals.Add(_ID);
  }

  public void PopModal(int _ID) {
    Debug.Log("Pop from modals: " + _ID);
    // Removes the first matching ID wherever it sits, not only the top one.
    m_Modals.Remove(_ID);
  }

  public bool IsFront(int _ID) {
    return IsHaveModal && (m_Modals[m_Modals.Count - 1] == _ID);
  }
 
  public bool IsHaveModal {
    get { return m_Modals.Count > 0; }
  }
  private List<int> m_Modals = new List<int>();
  private int m_UniqueId = 1000;
}

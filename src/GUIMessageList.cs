/*
 * Shows recent chat messages as a stack anchored to the bottom of the screen, each fading out over
 * time. Add appends a message stamped with Time.time and trims the list to the cap. Update fades
 * and removes aged entries every frame. OnGUI draws what remains under the scaled screen matrix
 * through GUIUtils.Label.
 */
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("GUI/Scripts/GUIMessageList")]
public class GUIMessageList : MonoBehaviour {

	public static GUIMessageList instance;
    	
  private class Message {
    public Message(string _Text, Color _Color, float _Born) { m_Born = _Born; m_Text = _Text; m_Color = _Color; }
    private float m_Born;
    private string m_Text;
    private Color m_Color;
  
    public float Born                           { get { return m_Born; } }
    public string Text                          { get { return m_Text; } }
    public Color Color                          { get { return m_Color; } set { m_Color = value; } }

  }
  
  private List<Message> m_MsgList = new List<Message>();
  private int m_NumMessages = 17;

  private void Awake() {
    instance = this;
  }

  private void OnGUI () {
    if(GUIManager.instance == null)
      return;

    if(!GUIManager.instance.PrepareGUI(0))
      return;
    
    GUIWrapper.setupScreenMatrix ();
    // Messages    
    if(m_MsgList.Count > 0) {        
			GUIStyle st = GUI.skin.GetStyle("chat_message");
			// Rows that fit between the 300 units reserved at top and bottom, capped at the
			// message limit; the area's bottom edge lands at screenHeight - 250.
			int lines = Mathf.Min(Mathf.FloorToInt((GUIWrapper.screenHeight - 300) / st.lineHeight), m_NumMessages);
			int height = Mathf.FloorToInt(st.lineHeight *  lines);
      GUILayout.BeginArea(new Rect(100, 50 + (GUIWrapper.screenHeight - 300 - height), GUIWrapper.screenWidth - 200, height));		            
    		GUILayout.BeginScrollView(new Vector2(0, float.PositiveInfinity),false, false, GUILayout.Width(GUIWrapper.screenWidth - 200), GUILayout.Height(height));
      // Empty slots come first as spacers, then messages from oldest to newest: with 3 messages, i
      // runs from 16 down to 3 as spacers, then 2, 1, 0 pick indices 0, 1, 2, so the newest sits
      // at the bottom.
      for(int o = 0; o < m_NumMessages; o++) {
        int i = m_NumMessages - o - 1;
        if(m_MsgList.Count > i)
        {
          Message msg = m_MsgList[m_MsgList.Count - i - 1];		          
          GUIUtils.Label(GUIWrapper.screenWidth - 200, msg.Text, GUI.skin.GetStyle("chat_message"),  msg.Color); 
        } else {
          GUILayout.Space(height);
        }
      }
		  GUILayout.EndScrollView();
		  
		  GUILayout.EndArea();		    
    }
    
    GUIWrapper.resetScreenMatrix();
  }

  private void Update() {
    UpdateChatMessages();
	}

  // Adds a chat message and trims the list
  public void Add(string _Text, Color _Color) {
    m_MsgList.Add(new Message(_Text, _Color, Time.time));
    
    int remove = Mathf.Max(0, m_MsgList.Count - m_NumMessages);
    if(remove > 0)
      m_MsgList.RemoveRange(0, remove);
  }

  void UpdateChatMessages() {
    for(int i = 0; i < m_MsgList.Count; i++) {
      Message msg = m_MsgList[m_MsgList.Count - i - 1];      
      float age = Time.time - msg.Born;
      
      // After 5 seconds alpha falls linearly to 0 over the next 5: age 7.5 gives 0.5, and from age
      // 10 it is 0 and the entry is removed. The alpha is replaced, not scaled.
      if(age > 5.0f) {
        Color temp = msg.Color;
        temp.a = Mathf.Clamp01(1.0f - (age - 5.0f) / 5.0f);
        msg.Color = temp;
        if(temp.a == 0.0f)
          m_MsgList.RemoveAt(m_MsgList.Count - i - 1);
      }
    }
  }

}

/*
 * Draws the in-battle control panel for the selected unit and routes its buttons to the current
 * action, in one of two layouts. The compact layout (compact screens or widths up to 1018) puts
 * floating 128-pixel buttons at the screen corners. The full layout draws a textured strip 203
 * units tall along the bottom and shrinks the main camera's viewport to the top three quarters.
 * Initialize supplies the unit and its enemies, and OnGUI opens several windows each frame. All of
 * them share the DrawCompact or DrawFull callback, which picks what to draw from the window ID.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

[AddComponentMenu("GUI/Windows/GUIPanel")]
public class GUIPanel : MonoBehaviour
{
	/// <summary>
	/// Pairs an enemy with whether the selected unit's weapon could fire at it, computed once in
	/// Initialize.
	/// </summary>
	private class EnemyDescr
	{
		public EnemyDescr(Mobile _Mobile, bool _CanFire) {
			Mobile = _Mobile;
			CanFire = _CanFire;
		}
		public Mobile Mobile { get; private set; }
		public bool	CanFire { get; private set; }
	}

	/// <summary>
	/// Orders enemies by straight-line distance from a fixed point, nearest first.
	/// </summary>
	private class PositionComparer : IComparer<EnemyDescr>
	{
		private Vector3 m_Position;
		public PositionComparer(Vector3 _Position) {
			m_Position = _Position;
		}
		public int Compare(EnemyDescr _mobile0, EnemyDescr _mobile1) {
			float dist0 = Vector3.Distance(m_Position, _mobile0.Mobile.Position);
			float dist1 = Vector3.Distance(m_Position, _mobile1.Mobile.Position);
			return dist0 < dist1 ? -1 : 1;
		}
	}

	/// <summary>
	/// Last GUIPanel to run Awake, kept as a static handle.
	/// </summary>
	public static GUIPanel instance;

	/// <summary>
	/// Window IDs taken from GUIManager in Start. The quit and turn IDs are used only in the
	/// compact layout, and the backpack ID only in the full layout.
	/// </summary>
	private int m_ControlID;
	private int m_MobileID;
	private int m_QuitID;
	private int m_TurnID;
	private int m_EnemyID;
	private int m_BackpackID;

	private Mobile m_Mobile;
	private List<EnemyDescr> m_Enemies = new List<EnemyDescr>();
	private bool m_Enable;
	private bool m_Compact;
	/// <summary>
	/// Marks that the camera viewport must be recomputed. It starts true so the first frame sets
	/// the viewport.
	/// </summary>
	private bool m_Update = true;

	void Awake() {
		instance = this;
	}

	public bool Enable {
		get { return m_Enable; }
		// Flags a viewport update only when the value actually changes.
		set { m_Update |= m_Enable != value; m_Enable = value; }
	}

	/// <summary>
	/// Without a GUIManager the IDs stay zero, but OnGUI also returns early in that case, so no
	/// windows are opened.
	/// </summary>
	void Start() {
		if(GUIManager.instance == null) {
			return;
		}
		m_ControlID = GUIManager.instance.UniqueId;
		m_MobileID = GUIManager.instance.UniqueId;
		m_QuitID = GUIManager.instance.UniqueId;
		m_TurnID = GUIManager.instance.UniqueId;
		m_EnemyID = GUIManager.instance.UniqueId;
		m_BackpackID = GUIManager.instance.UniqueId;
	}

	void OnGUI() {
		if(GUIManager.instance == null) {
			return;
		}
		if (!Enable) {
			// A hidden panel gives the camera the whole screen back.
			if(m_Update)
				ValidateCamera();
			return;
		}
		if (!GUIManager.instance.PrepareGUI(0)) {
			return;
		}
		GUIWrapper.setupScreenMatrix();

		// Switching between compact and full, for example after a resize across the 1018 width,
		// also forces the viewport to be recomputed.
		m_Update |= m_Compact != isCompactView();
		if(m_Update)
			ValidateCamera();

		if (isCompactView()) {
			if (m_Mobile != null) {
				GUIUtils.DrawOutline(new Rect(0f, 10f, GUIWrapper.screenWidth, 24f), m_Mobile.UnitName,
					GUI.skin.GetStyle("ios_mobile_name"), Color.black, Color.white);
				Color textColor = Color.white;
				// The HP fraction picks the colour: below 0.3 is red, below 0.6 is yellow,
				// otherwise green. For example, 5 of 20 HP gives 0.25 and red, and 12 of 20 gives
				// 0.6 and green.
				float mobileHP = (float)m_Mobile.HP / (float)m_Mobile.m_MaxHP;
				if(mobileHP < 0.3f) {
					textColor = Utility.CreateColor(204, 0, 0);
				} else if(mobileHP < 0.6f) {
                    textColor = Utility.CreateColor(204, 204, 0);
				} else {
					textColor = Utility.CreateColor(0, 204, 0);
				}
				GUIUtils.DrawOutline(new Rect(0f, 50f, GUIWrapper.screenWidth, 24f),
					string.Format("{0} / {1}", m_Mobile.HP, m_Mobile.m_MaxHP),
					GUI.skin.GetStyle("ios_mobile_params"), Color.black, textColor);
				textColor = Utility.CreateColor(100, 170, 204);
				GUIUtils.DrawOutline(new Rect(0f, 80f, GUIWrapper.screenWidth, 24f),
					string.Format("{0} / {1}", m_Mobile.AP, m_Mobile.m_MaxAP),
					GUI.skin.GetStyle("ios_mobile_params"), Color.black, textColor);
			}
			// Quit goes top-left, turn goes top-right, and the control window at bottom-right
			// holds two 128-pixel buttons stacked vertically.
			GUI.Window(m_QuitID, new Rect(0, 0, 128, 128), DrawCompact, GUIContent.none, GUIStyle.none);
			GUI.Window(m_TurnID, new Rect(GUIWrapper.screenWidth - 128, 0, 128, 128), DrawCompact, GUIContent.none, GUIStyle.none);
			GUI.Window(m_ControlID, new Rect(GUIWrapper.screenWidth - 128, GUIWrapper.screenHeight - 256, 128, 256), DrawCompact, GUIContent.none, GUIStyle.none);
			if(m_Enemies != null && m_Enemies.Count != 0) {
				// Enemy buttons stack upward from the bottom-left corner, 80 units each, so three
				// enemies need a column 240 tall.
				GUI.Window(m_EnemyID, new Rect(0, GUIWrapper.screenHeight - m_Enemies.Count * 80,
					80, m_Enemies.Count * 80), DrawCompact, GUIContent.none, GUIStyle.none);
			}
			if (m_Mobile != null) {
				List<Item.Item> backpack = new List<Item.Item>(m_Mobile.Backpack.Items);
				// Width counts at most four backpack slots plus one slot each for weapon and
				// armor. With six items and a weapon: 4*128+128 = 640, centred at x 180 on a
				// 1000-wide screen.
				int _windowSize = Mathf.Min(backpack.Count, 4) * 128;
				if(m_Mobile.Weapon != null) {
					_windowSize += 128;
				}
				if(m_Mobile.Armor != null) {
					_windowSize += 128;
				}
				// In dir mode the same icons are drawn half-transparent straight onto the screen
				// with no window, so they cannot be clicked.
				if(!m_Mobile.Owner.IsInDirMode) {
					GUI.Window(m_MobileID, new Rect((GUIWrapper.screenWidth - _windowSize) / 2, GUIWrapper.screenHeight - 128, _windowSize, 128),
						DrawCompact, GUIContent.none, GUIStyle.none);
				} else {
					int currPos = (GUIWrapper.screenWidth - _windowSize) / 2;
					GUI.color = new Color(1f, 1f, 1f, 0.5f);
					if(m_Mobile.Weapon != null) {
						Item.Item weaponItem = (Item.Item)m_Mobile.Weapon;
                        GUI.DrawTexture(new Rect(currPos, GUIWrapper.screenHeight - 128, 128, 128), weaponItem.Icon, ScaleMode.ScaleAndCrop, true);
						currPos += 128;
					}
					if(m_Mobile.Armor != null) {
						Item.Item armorItem = (Item.Item)m_Mobile.Armor;
                        GUI.DrawTexture(new Rect(currPos, GUIWrapper.screenHeight - 128, 128, 128), armorItem.Icon, ScaleMode.ScaleAndCrop, true);
						currPos += 128;
					}
					for(int i = 0; i < Mathf.Min(backpack.Count, 4); ++i) {
						GUIStyle bpStyle = new GUIStyle();
						bpStyle.normal.background = backpack[i].Icon;
						GUI.DrawTexture(new Rect(currPos, GUIWrapper.screenHeight - 128, 128, 128), backpack[i].Icon, ScaleMode.ScaleAndCrop, true);
						currPos += 128;
					}
					GUI.color = Color.white;
				}
			}
		} else {
			Texture2D background = GUI.skin.GetStyle("control_panel").normal.background as Texture2D;
			float lBegin = 0;
			float lEnd = (309);
			// The background is cut into five horizontal pieces, each drawn at half its texture
			// size. The left (309) and right (463) pieces are fixed, the 87-wide middle piece is
			// centred between them, and a repeated filler stretches over both gaps. At width 1280:
			// mBegin = (309+1280-463-87)/2 = 519.5 and rBegin = 817.
			float mBegin = (309 + GUIWrapper.screenWidth - 463 - 87) / 2;
			float mEnd = mBegin + (87);
			float rBegin = GUIWrapper.screenWidth - (463);
			float rEnd = GUIWrapper.screenWidth;
			float dBegin = GUIWrapper.screenHeight - (203);
			float dEnd = GUIWrapper.screenHeight;
			GUI.DrawTextureWithTexCoords(new Rect(lBegin, dBegin, lEnd - lBegin, dEnd - dBegin), background, Utility.GetUVByTex(new Rect(0, 0, 618, 406), background), true);
			GUI.DrawTextureWithTexCoords(new Rect(lEnd, dBegin, mBegin - lEnd, dEnd - dBegin), background, Utility.GetUVByTex(new Rect(618, 0, 135, 406), background), true);
			GUI.DrawTextureWithTexCoords(new Rect(mBegin, dBegin, mEnd - mBegin, dEnd - dBegin), background, Utility.GetUVByTex(new Rect(754, 0, 174, 406), background), true);
			GUI.DrawTextureWithTexCoords(new Rect(mEnd, dBegin, rBegin - mEnd, dEnd - dBegin), background, Utility.GetUVByTex(new Rect(618, 0, 135, 406), background), true);
			GUI.DrawTextureWithTexCoords(new Rect(rBegin, dBegin, rEnd - rBegin, dEnd - dBegin), background, Utility.GetUVByTex(new Rect(1122, 0, 926, 406), background), true);

			// The unit window spans from x 226 to 394 short of the right edge. The backpack window
			// is 163 wide and the control window is 231 wide at the far right, all on the bottom
			// strip.
			GUI.Window(m_MobileID, new Rect(226, dBegin, GUIWrapper.screenWidth - 226 - (394), dEnd - dBegin), DrawFull, GUIContent.none, GUIStyle.none);
			GUI.Window(m_BackpackID, new Rect(GUIWrapper.screenWidth - (394), dBegin, 163, dEnd - dBegin), DrawFull, GUIContent.none, GUIStyle.none);
			GUI.Window(m_ControlID, new Rect(GUIWrapper.screenWidth - (231), dBegin, 231, dEnd - dBegin), DrawFull, GUIContent.none, GUIStyle.none);
			if(m_Enemies != null && m_Enemies.Count != 0) {
				// In the full layout the enemy column sits just above the strip, 64 units per
				// enemy.
				GUI.Window(m_EnemyID, new Rect(0, dBegin - m_Enemies.Count * 64,
					64, m_Enemies.Count * 64), DrawFull, GUIContent.none, GUIStyle.none);
			}
		}

		// Every path that passed PrepareGUI ends here, restoring the matrix set by
		// setupScreenMatrix.
		GUIWrapper.resetScreenMatrix();
	}

	/// <summary>
	/// Callback shared by all compact-layout windows; the window ID decides which content is drawn.
	/// Button clicks reach the game only when ActionsPool.Current implements IGUICallback.
	/// </summary>
	private void DrawCompact(int _ID) {
		if(_ID == m_EnemyID) {
			for(int i = 0; i < m_Enemies.Count; ++i) {
				// Each slot uses a skin style named by its 1-based position, such as
				// button_enemy_1. Slot i is the i-th nearest enemy after the sort in Initialize.
				if(EnemyButton("button_enemy_" + (i + 1), 0, i * 80, 80, 70)
					&& ActionsPool.Current != null && ActionsPool.Current is IGUICallback && m_Enemies[i].Mobile != null) {
					(ActionsPool.Current as IGUICallback).Button_Target(m_Enemies[i].Mobile);
				}
			}
		} else if(_ID == m_QuitID) {
			if(GUI.Button(new Rect(0, 0, 128, 128), GUIContent.none, "button_quit_to_menu")) {
                // Confirmation box. Answering Yes in a network game first sends BattleClose to the
                // server, then loads the main menu.
                GUIMessage.Instantiate(400, 200, "Are you sure you want to go to the main menu?", GameConfig.GameType != GameType.Network,
					new GUIButtonProps("Yes", new GUIDelegate(delegate() {
						if(GameConfig.GameType == GameType.Network) {
							GameClient.instance.Send(new Network.BattleClose());
						}
						GameManager.instance.LoadMenu(MenuPage.Main); }) ),
					new GUIButtonProps("No", null) );
			}
		} else if(_ID == m_TurnID) {
			if(GUI.Button(new Rect(0, 0, 128, 128), GUIContent.none, "button_change_turn")
				&& ActionsPool.Current != null && ActionsPool.Current is IGUICallback) {
				(ActionsPool.Current as IGUICallback).Button_Turn();
			}
		} else if(_ID == m_ControlID) {
			if(GUI.Button(new Rect(0, 0, 128, 128), GUIContent.none, "button_change_view")
				&& ActionsPool.Current != null && ActionsPool.Current is IGUICallback) {
				(ActionsPool.Current as IGUICallback).Button_View(Viewer.ChangeType.UpDown);
			}
			if(GUI.Button(new Rect(0, 128, 128, 128), GUIContent.none, "button_change_mobile")
				&& ActionsPool.Current != null && ActionsPool.Current is IGUICallback) {
				(ActionsPool.Current as IGUICallback).Button_Mobile();
			}
		} else if(_ID == m_MobileID) {
			// This window is opened only when m_Mobile is non-null, which is what allows the
			// unguarded access here. Weapon and armor are display-only; only backpack items are
			// buttons.
			int currWidth = 0;
			// Inventory
			if(m_Mobile.Weapon != null) {
				Item.Item weaponItem = (Item.Item)m_Mobile.Weapon;
				GUI.DrawTexture(new Rect(currWidth, 0, 128, 128), weaponItem.Icon, ScaleMode.ScaleAndCrop, true);
				currWidth += 128;
			}
			if(m_Mobile.Armor != null) {
				Item.Item armorItem = (Item.Item)m_Mobile.Armor;
				GUI.DrawTexture(new Rect(currWidth, 0, 128, 128), armorItem.Icon, ScaleMode.ScaleAndCrop, true);
				currWidth += 128;
			}
			List<Item.Item> backpack = new List<Item.Item>(m_Mobile.Backpack.Items);
			for(int i = 0; i < Mathf.Min(backpack.Count, 4); ++i) {
				GUIStyle bpStyle = new GUIStyle();
				bpStyle.normal.background = backpack[i].Icon;
				// A style with the item icon as its background makes the icon itself the clickable
				// button.
				if(GUI.Button(new Rect(currWidth, 0, 128, 128), GUIContent.none, bpStyle)
					&& ActionsPool.Current != null && ActionsPool.Current is IGUICallback) {
					(ActionsPool.Current as IGUICallback).Button_UseItem(backpack[i]);
				}
				currWidth += 128;
			}
		}
	}

	/// <summary>
	/// Callback shared by the full-layout windows; coordinates are relative to each window's
	/// rectangle set in OnGUI.
	/// </summary>
	private void DrawFull(int _ID) {
		if(_ID == m_BackpackID) {
			if(m_Mobile != null && m_Mobile.Backpack != null) {
				List<Item.Item> backpack = new List<Item.Item>(m_Mobile.Backpack.Items);
				for(int i = 0; i < Mathf.Min(backpack.Count, 4); ++i) {
					// The loop stops at four because GetRectForItem only lays out a 2x2 grid.
					if(GUI.Button(GetRectForItem(i), backpack[i].Icon, GUIStyle.none)
						&& ActionsPool.Current != null && ActionsPool.Current is IGUICallback) {
						(ActionsPool.Current as IGUICallback).Button_UseItem(backpack[i]);
					}
				}
			}
		} else if(_ID == m_EnemyID) {
			for(int i = 0; i < m_Enemies.Count; ++i) {
				if(EnemyButton("button_enemy_" + (i + 1), 0, i * 64, 64, 54)
					&& ActionsPool.Current != null && ActionsPool.Current is IGUICallback && m_Enemies[i].Mobile != null) {
					(ActionsPool.Current as IGUICallback).Button_Target(m_Enemies[i].Mobile);
				}
			}
		} else if(_ID == m_MobileID) {
			if(m_Mobile != null) {
				// Centres a 372-unit content block inside the unit window, which is
				// screenWidth-620 wide. At width 1280 the window is 660 wide and leftOffset =
				// 330-186 = 144.
				int leftOffset = (GUIWrapper.screenWidth - (226) - (394)) / 2 - (186);
				GUI.Label(new Rect(leftOffset + (121), 53, 252, 126), GUIContent.none, "mobile_panel");
				GUI.Label(new Rect(leftOffset + (2), 30, 122, 120), GUIContent.none, "mobile_portrait_default");

				GUI.Label(new Rect(leftOffset + (127), 30, 244, 24), m_Mobile.UnitName, "mobile_name_label");
				float mobileHP = (float)m_Mobile.HP / (float)m_Mobile.m_MaxHP;
				// These are the same HP thresholds as the compact layout, but here the colour is
				// applied as GUI.contentColor.
				if(mobileHP < 0.3f) {
                    GUI.contentColor = Utility.CreateColor(204, 0, 0);
				} else if(mobileHP < 0.6f) {
                    GUI.contentColor = Utility.CreateColor(204, 204, 0);
				} else {
					GUI.contentColor = Utility.CreateColor(0, 204, 0);
				}
				GUI.Label(new Rect(leftOffset + (0), 142, 118, 18), string.Format("{0} / {1}", m_Mobile.HP, m_Mobile.m_MaxHP), "mobile_params_label");
				GUI.contentColor = Utility.CreateColor(100, 170, 204);
				GUI.Label(new Rect(leftOffset + (0), 160, 118, 18), string.Format("{0} / {1}", m_Mobile.AP, m_Mobile.m_MaxAP), "mobile_params_label");
				// Restores the content colour so later controls are not tinted.
				GUI.contentColor = Color.white;

				// Inventory
				if(m_Mobile.Weapon != null) {
					Item.Item weaponItem = (Item.Item)m_Mobile.Weapon;
					GUI.DrawTexture(new Rect(leftOffset + (122), 52, 64, 64), weaponItem.Icon);
					GUI.Label(new Rect(leftOffset + (184), 83, 57, 15), weaponItem.Property, "item_params_label");
				}
				if(m_Mobile.Armor != null) {
					Item.Item armorItem = (Item.Item)m_Mobile.Armor;
					GUI.DrawTexture(new Rect(leftOffset + (119), 116, 64, 64), armorItem.Icon);
					GUI.Label(new Rect(leftOffset + (184), 148, 57, 15), armorItem.Property, "item_params_label");
				}
			}
		} else if(_ID == m_ControlID) {
			// Two-by-two grid of 60-unit buttons: change unit and change view on top, quit and end
			// turn below.
			if(GUI.Button(new Rect(22, 9, 60, 60), GUIContent.none, "button_change_mobile")
				&& ActionsPool.Current != null && ActionsPool.Current is IGUICallback) {
				(ActionsPool.Current as IGUICallback).Button_Mobile();
			}
			if(GUI.Button(new Rect(88, 9, 60, 60), GUIContent.none, "button_change_view")
				&& ActionsPool.Current != null && ActionsPool.Current is IGUICallback) {
				(ActionsPool.Current as IGUICallback).Button_View(Viewer.ChangeType.UpDown);
			}
			if(GUI.Button(new Rect(22, 141, 60, 60), GUIContent.none, "button_quit_to_menu")) {
                GUIMessage.Instantiate(400, 200, "Are you sure you want to go to the main menu?", GameConfig.GameType != GameType.Network,
					new GUIButtonProps("Yes", new GUIDelegate(delegate() {
						if(GameConfig.GameType == GameType.Network) {
							GameClient.instance.Send(new Network.BattleClose());
						}
						GameManager.instance.LoadMenu(MenuPage.Main); }) ),
					new GUIButtonProps("No", null) );
			}
			if(GUI.Button(new Rect(154, 141, 60, 60), GUIContent.none, "button_change_turn")
				&& ActionsPool.Current != null && ActionsPool.Current is IGUICallback) {
				(ActionsPool.Current as IGUICallback).Button_Turn();
			}
		}
	}

	/// <summary>
	/// Resets the enemy list on every call. If the unit is null or has no weapon, the list stays
	/// empty and no enemy buttons appear.
	/// </summary>
	public void Initialize(Mobile _mobile, List<Mobile> _enemies) {
		m_Enemies.Clear();
		m_Mobile = _mobile;
		if(_mobile != null) {
			Item.IWeapon weapon = _mobile.Weapon;
			if(weapon == null) {
				return;
			}
			foreach(Mobile t in _enemies) {
				if(t != null) {
					// Null entries in _enemies are skipped.
					m_Enemies.Add(new EnemyDescr(t, weapon.IsCanFire(t)));
				}
			}
			if(_mobile != null) {
                // Nearest enemy first, so the first button always targets the closest one.
                m_Enemies.Sort(new PositionComparer(_mobile.Position));
			}
		}
	}

	/// <summary>
	/// Draws an animated enemy icon of size _width2, centred inside a transparent clickable square
	/// of size _width1, and returns whether it was clicked. If the skin has no style with that
	/// name, it draws nothing and returns false.
	/// </summary>
	private bool EnemyButton(string _style, int _x, int _y, int _width1, int _width2) {
		GUIStyle style = GUI.skin.FindStyle(_style);
		if(style == null) {
			return false;
		}
		GUIStyle style1 = new GUIStyle(style);
		// Overflow widens the drawn background beyond the clipped group. style1 stretches to the
		// right so only the left half of the texture shows, and style2 stretches to the left so
		// only the right half shows.
		style1.overflow = new RectOffset(0, _width2, 0, 0);
		GUIStyle style2 = new GUIStyle(style);
		style2.overflow = new RectOffset(_width2, 0, 0, 0);
		// Centring offset: with 80 and 70 the icon is inset by 5 on each side.
		int shift = (_width1 - _width2) / 2;
		GUI.BeginGroup(new Rect(_x + shift, _y + shift, _width2, _width2));
        // The right half fades in and out over the left, as alpha 1-|sin(πt/2)|, repeating every 2
        // seconds.
        float time = Mathf.Abs(Mathf.Sin(Time.time * Mathf.PI / 2)); 
        GUI.color = new Color(1, 1, 1, 1);
		GUI.Label(new Rect(0, 0, _width2, _width2), GUIContent.none, style1);
        GUI.color = new Color(1, 1, 1, 1 - time);
		GUI.Label(new Rect(0, 0, _width2, _width2), GUIContent.none, style2);
        GUI.color = Color.white;
        GUI.EndGroup();
		// Drawn after EndGroup so the button uses unclipped panel coordinates and covers the whole
		// _width1 square.
		return GUI.Button(new Rect(_x, _y, _width1, _width1), GUIContent.none, GUIStyle.none);
	}

	/// <summary>
	/// Slot positions of a 2x2 backpack grid inside the backpack window. Any other index gets an
	/// empty rectangle.
	/// </summary>
	private Rect GetRectForItem(int _Index) {
		if(_Index == 0) {
			return new Rect(27, 49, 53, 53);
		} else if(_Index == 1) {
			return new Rect(85, 49, 53, 53);
		} else if(_Index == 2) {
			return new Rect(27, 109, 53, 53);
		} else if(_Index == 3) {
			return new Rect(85, 109, 53, 53);
		} else {
			return new Rect();
		}
	}

	private bool isCompactView() {
		// Screens up to 1018 units wide use the compact layout even when not flagged compact.
		return GUIWrapper.isCompactScreen || (GUIWrapper.screenWidth <= 1018);
	}

	/// <summary>
	/// Sets the main camera's normalised viewport and records which layout it was set for.
	/// </summary>
	private void ValidateCamera() {
		if(isCompactView() || !m_Enable) {
			Camera.main.rect = new Rect(0, 0, 1, 1);
		} else {
			// Viewport starts at 25% height and covers the top three quarters, leaving the bottom
			// for the full panel.
			Camera.main.rect = new Rect(0, 0.25f, 1, 0.75f);
		}
		m_Compact = isCompactView();
		m_Update = true;
	}
}

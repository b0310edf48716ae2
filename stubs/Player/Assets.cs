// The console start that plays the engine player's part: the placeholder art (blank textures of
// plausible sizes, silent sounds), the GUI skin with every style the game asks for, and the
// prefabs that the game loads by path.
using System.Collections.Generic;
using UnityEngine;

namespace ConsolePlayer
{
	public static class Assets
	{
		/// <summary>
		/// Every custom style the game's code names, with the size of its blank background (a small
		/// one for the text styles). The sizes are read by the callers: windows and panels are drawn
		/// at half their texture's size, buttons at full size.
		/// </summary>
		private static readonly object[][] STYLES = {
			// MenuLogin: windows drawn at half size; their buttons and fields must fit inside.
			new object[] { "begin_menu", 520, 420 },
			new object[] { "login_window", 1200, 600 },
			new object[] { "register_window", 1200, 700 },
			// MenuMain: the button strip (drawn at 554x201) and the half-size panels.
			new object[] { "buttons_panel", 1108, 402 },
			new object[] { "hotseat_panel", 600, 500 },
			new object[] { "gametypes_button", 920, 720 },
			new object[] { "options_panel", 600, 500 },
			new object[] { "sound_panel", 400, 700 },
			new object[] { "radar_panel", 680, 500 },
			new object[] { "radar_back", 512, 400 },
			new object[] { "radar_search_area", 256, 256 },
			new object[] { "radar_search_button", 282, 246 },
			new object[] { "radar_red_lamp", 64, 64 },
			new object[] { "radar_green_lamp", 64, 64 },
			new object[] { "radar_status_label", 32, 32 },
			// Planet: the location markers.
			new object[] { "target_ring_1", 96, 96 },
			new object[] { "target_ring_2", 64, 64 },
			new object[] { "target_label", 32, 32 },
			new object[] { "message", 32, 32 },
			// GUIPanel: the full panel's texture is cut by pixel rects up to 2048x406.
			new object[] { "control_panel", 2048, 406 },
			new object[] { "button_change_mobile", 128, 128 },
			new object[] { "button_change_turn", 128, 128 },
			new object[] { "button_change_view", 128, 128 },
			new object[] { "button_quit_to_menu", 128, 128 },
			new object[] { "button_enemy_1", 128, 128 },
			new object[] { "button_enemy_2", 128, 128 },
			new object[] { "button_enemy_3", 128, 128 },
			new object[] { "button_enemy_4", 128, 128 },
			new object[] { "button_enemy_5", 128, 128 },
			new object[] { "button_enemy_6", 128, 128 },
			new object[] { "mobile_panel", 252, 126 },
			new object[] { "mobile_portrait_default", 122, 120 },
			new object[] { "mobile_name_label", 32, 32 },
			new object[] { "mobile_params_label", 32, 32 },
			new object[] { "item_params_label", 32, 32 },
			new object[] { "ios_mobile_name", 32, 32 },
			new object[] { "ios_mobile_params", 32, 32 },
			// Dialogs: GUIMessage sizes its buttons from half the button texture.
			new object[] { "dialog_window_back", 256, 256 },
			new object[] { "dialog_message", 32, 32 },
			new object[] { "dialog_button", 300, 100 },
			new object[] { "popup_window", 600, 160 },
			new object[] { "popup_message", 32, 32 },
			new object[] { "blank", 16, 16 },
			new object[] { "waiting", 128, 128 },
			new object[] { "sending", 64, 64 },
			new object[] { "chat_message", 32, 32 },
			// GUIOptions: the window's group is its texture's size; the close button sits at 635,200.
			new object[] { "options_window", 760, 600 },
			new object[] { "control_page_button", 256, 100 },
			new object[] { "sound_page_button", 256, 100 },
			new object[] { "check_box", 64, 64 },
			new object[] { "option_label", 32, 32 },
			new object[] { "slider_background", 300, 40 },
			new object[] { "slider_thumb", 40, 80 },
			// The end of a battle.
			new object[] { "you_won", 1024, 512 },
			new object[] { "you_lose", 1024, 512 },
			new object[] { "game_over_label", 32, 32 },
			// The tutorial's arrows.
			new object[] { "tutorial_arrow", 64, 64 },
			new object[] { "tutorial_arrow_left", 64, 64 },
		};

		/// <summary>
		/// The unit's animation clips with their lengths in seconds: the defaults of Animator and
		/// the sets of each weapon.
		/// </summary>
		private static readonly object[][] CLIPS = {
			new object[] { "Idle", 2.0f }, new object[] { "Walk", 1.0f }, new object[] { "Fire", 0.3f },
			new object[] { "Ready", 0.5f }, new object[] { "Die", 1.5f },
			new object[] { "Idle_HK_USP", 2.0f }, new object[] { "Walk_HK_USP", 1.0f }, new object[] { "Fire_HK_USP", 0.3f },
			new object[] { "Ready_HK_USP", 0.5f }, new object[] { "Rest_HK_USP_0", 3.0f },
			new object[] { "Idle_AK_47", 2.0f }, new object[] { "Walk_AK_47", 1.0f }, new object[] { "Fire_AK_47", 0.3f },
			new object[] { "Ready_AK_47", 0.5f }, new object[] { "Rest_AK_47_0", 3.0f },
			new object[] { "Idle_Mossberg", 2.0f }, new object[] { "Walk_Mossberg", 1.0f }, new object[] { "Fire_Mossberg", 0.5f },
			new object[] { "Ready_Mossberg", 0.5f }, new object[] { "Rest_Mossberg_0", 3.0f },
			new object[] { "Idle_RPG_32", 2.0f }, new object[] { "Walk_RPG_32", 1.0f }, new object[] { "Fire_RPG_32", 0.5f },
			new object[] { "Ready_RPG_32", 0.8f }, new object[] { "Rest_RPG_32_0", 3.0f },
		};

		/// <summary>
		/// Sounds loaded by path: music, shots, the adrenaline and the death sound.
		/// </summary>
		private static readonly string[] SOUNDS = {
			"Music/heroic_quest_1_full",
			Levels.MUSIC,
			"Sound/Mobile/Death/Out",
			"Items/Sounds/adrenaline_02",
			"Weapons/Sounds/HK_USP_Compact_45ACP_Fire",
			"Weapons/Sounds/AK_47_Fire",
			"Weapons/Sounds/Mossberg_500_Cruiser_Fire",
			"Weapons/Sounds/RPG_32_Fire",
			"Weapons/Sounds/RPG_32_Explosion",
		};

		/// <summary>
		/// Textures loaded by path: item icons and the levels' image.
		/// </summary>
		private static readonly object[][] TEXTURES = {
			new object[] { "Weapons/Icons/HK_USP_Compact_45ACP", 128, 128 },
			new object[] { "Weapons/Icons/AK_47", 128, 128 },
			new object[] { "Weapons/Icons/Mossberg_500_Cruiser", 128, 128 },
			new object[] { "Weapons/Icons/RPG_32", 128, 128 },
			new object[] { "Armors/Icons/LightArmor", 128, 128 },
			new object[] { "Armors/Icons/HeavyArmor", 128, 128 },
			new object[] { "Items/Icons/Adrenaline_50_mk", 128, 128 },
			new object[] { "Items/Icons/Adrenaline_100_mk", 128, 128 },
			new object[] { "Levels/Level0/Image", 1024, 768 },
		};

		/// <summary>
		/// Weapon models with the nodes the weapons look for: the muzzle ("Bullet") and, for the
		/// launcher, the back blast ("Smoke").
		/// </summary>
		private static readonly string[] WEAPONS = {
			"HK_USP_Compact_45ACP", "AK_47", "Mossberg_500_Cruiser", "RPG_32",
		};

		/// <summary>
		/// Effects that the launcher instantiates and nobody removes: each ends by itself, as a
		/// particle system with auto-destruct does.
		/// </summary>
		private static readonly string[] EFFECTS = {
			"Weapons/Effects/RPG_32_Smoke",
			"Weapons/Effects/RPG_32_Explosion",
		};

		/// <summary>
		/// The shots' trails and muzzle flashes, which EffectsManager moves and removes.
		/// </summary>
		private static readonly string[] SHOTS = {
			"Weapons/Effects/HK_USP_Compact_45ACP_Trail",
			"Weapons/Effects/HK_USP_Compact_45ACP_Spot",
			"Weapons/Effects/AK_47_Trail",
			"Weapons/Effects/AK_47_Spot",
			"Weapons/Effects/Mossberg_500_Cruiser_Trail",
			"Weapons/Effects/Mossberg_500_Cruiser_Spot",
		};

		public const string MOBILE = "Mobiles/Prefabs/Human_Male_N1";
		public const string CORPSE = "Mobiles/Prefabs/Human_Male_N1_Corpse";

		private static GUISkin m_Skin;
		private static Dictionary<string, AudioClip> m_Clips = new Dictionary<string, AudioClip>();

		/// <summary>
		/// The one skin of the game: GUIManager's, and the menus' and the planet's.
		/// </summary>
		public static GUISkin Skin { get { return m_Skin; } }

		/// <summary>
		/// A silent clip by name, of a second (the menus' clicks are not loaded by path).
		/// </summary>
		public static AudioClip Clip(string _Name)
		{
			return Clip(_Name, 1.0f);
		}

		public static AudioClip Clip(string _Name, float _Seconds)
		{
			AudioClip clip;
			if(!m_Clips.TryGetValue(_Name, out clip)) {
				clip = AudioClip.Create(_Name, (int)(_Seconds * 8000), 1, 8000, false, false);
				m_Clips[_Name] = clip;
			}
			return clip;
		}

		public static Texture2D Blank(string _Name, int _Width, int _Height)
		{
			Texture2D texture = new Texture2D(_Width, _Height);
			texture.name = _Name;
			return texture;
		}

		public static void Register()
		{
			m_Skin = CreateSkin();

			foreach(string path in SOUNDS) {
				Engine.RegisterAsset(path, Clip(path, path.StartsWith("Music/") ? 120.0f : 1.0f));
			}
			foreach(object[] texture in TEXTURES) {
				string path = (string)texture[0];
				Engine.RegisterAsset(path, Blank(path, (int)texture[1], (int)texture[2]));
			}

			Engine.RegisterPrefab(MOBILE, BuildMobile);
			Engine.RegisterPrefab(CORPSE, BuildCorpse);
			foreach(string weapon in WEAPONS) {
				string name = weapon;
				Engine.RegisterPrefab("Weapons/Prefabs/" + name, _Root => BuildWeapon(_Root, name));
			}
			Engine.RegisterPrefab("Weapons/RPG_32/Prefab/RPG_32_Grenade", _Root => {
				_Root.AddComponent<MeshRenderer>();
			});
			foreach(string effect in EFFECTS) {
				Engine.RegisterPrefab(effect, _Root => {
					_Root.AddComponent<MeshRenderer>();
					_Root.AddComponent<Lifetime>();
				});
			}
			foreach(string shot in SHOTS) {
				Engine.RegisterPrefab(shot, _Root => _Root.AddComponent<MeshRenderer>());
			}
		}

		private static GUISkin CreateSkin()
		{
			GUISkin skin = new GUISkin();
			skin.name = "Skin";
			List<GUIStyle> styles = new List<GUIStyle>();
			foreach(object[] entry in STYLES) {
				GUIStyle style = new GUIStyle();
				style.name = (string)entry[0];
				int width = (int)entry[1];
				int height = (int)entry[2];
				style.normal.background = Blank(style.name, width, height);
				styles.Add(style);
			}
			skin.customStyles = styles.ToArray();
			// The main menu's volume sliders use the skin's vertical thumb: one a finger can take.
			skin.verticalSliderThumb.normal.background = Blank("verticalSliderThumb", 52, 40);
			return skin;
		}

		/// <summary>
		/// The soldier: Mobile, Model, Animator with its clips, a footstep source, a capsule on the
		/// unit layer, the body and the armours' parts to show and hide, and the skeleton's right hand
		/// where weapons go.
		/// </summary>
		private static void BuildMobile(GameObject _Root)
		{
			_Root.layer = GameLayer.Mobile;

			CapsuleCollider capsule = _Root.AddComponent<CapsuleCollider>();
			capsule.center = new Vector3(0, 1, 0);
			capsule.radius = 0.4f;
			capsule.height = 2;
			capsule.direction = 1;

			AudioSource steps = _Root.AddComponent<AudioSource>();
			steps.clip = Clip("Mobiles/Sounds/Steps");
			steps.loop = true;
			steps.playOnAwake = false;

			Animation animation = _Root.AddComponent<Animation>();
			foreach(object[] entry in CLIPS) {
				AnimationClip clip = new AnimationClip();
				clip.name = (string)entry[0];
				clip.length = (float)entry[1];
				animation.AddClip(clip, clip.name);
			}

			_Root.AddComponent<MeshRenderer>();
			ArmorSets(_Root);

			GameObject bip = Child(_Root, "Bip001", new Vector3(0, 1, 0));
			Child(bip, "Bip001 R Hand", new Vector3(0.3f, 0.1f, 0.2f));

			Mobile mobile = _Root.AddComponent<Mobile>();
			mobile.m_MaxHP = 100;
			mobile.m_MaxAP = 4;
			mobile.m_Corpse = (GameObject)Resources.Load(CORPSE);

			_Root.AddComponent<Model>();
			_Root.AddComponent<Animator>();
		}

		/// <summary>
		/// What a dead soldier leaves: Corpse with its Model, the body and the armours' parts, and a
		/// bone with a rigid body and a drop sound, as the ragdoll has.
		/// </summary>
		private static void BuildCorpse(GameObject _Root)
		{
			_Root.AddComponent<MeshRenderer>();
			ArmorSets(_Root);

			GameObject bip = Child(_Root, "Bip001", new Vector3(0, 1, 0));
			Rigidbody rigidbody = bip.AddComponent<Rigidbody>();
			rigidbody.isKinematic = true;
			rigidbody.detectCollisions = false;
			AudioSource drop = bip.AddComponent<AudioSource>();
			drop.clip = Clip("Mobiles/Sounds/Drop");
			drop.playOnAwake = false;
			bip.AddComponent<DropSound>();

			_Root.AddComponent<Model>();
			_Root.AddComponent<Corpse>();
		}

		/// <summary>
		/// The parts that the armours show (Model shows the renderers under a ModelSet only while
		/// that set is enabled).
		/// </summary>
		private static void ArmorSets(GameObject _Root)
		{
			foreach(string set in new string[] { "light armor", "heavy armor" }) {
				GameObject part = Child(_Root, set, Vector3.zero);
				part.layer = _Root.layer;
				part.AddComponent<MeshRenderer>();
				part.AddComponent<ModelSet>().SetName = set;
			}
		}

		private static void BuildWeapon(GameObject _Root, string _Name)
		{
			_Root.AddComponent<MeshRenderer>();
			Child(_Root, "Bullet", new Vector3(0, 0.1f, 0.5f));
			if(_Name == "RPG_32") {
				Child(_Root, "Smoke", new Vector3(0, 0.1f, -0.5f));
			}
		}

		public static GameObject Child(GameObject _Parent, string _Name, Vector3 _LocalPosition)
		{
			GameObject child = new GameObject(_Name);
			child.transform.parent = _Parent.transform;
			child.transform.localPosition = _LocalPosition;
			return child;
		}
	}

	/// <summary>
	/// An effect that ends by itself after a while, as a particle system with auto-destruct does.
	/// </summary>
	public class Lifetime : MonoBehaviour
	{
		public float m_Seconds = 1.5f;

		private void Start()
		{
			Destroy(gameObject, m_Seconds);
		}
	}
}

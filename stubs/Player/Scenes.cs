// The console start that plays the engine player's part: the first scene's object and the scene
// table of the menus and of the level base, each with the fewest objects its scripts need.
using UnityEngine;

namespace ConsolePlayer
{
	public static class Scenes
	{
		public static void Register()
		{
			Engine.RegisterScene("MenuLogin", BuildMenuLogin);
			Engine.RegisterScene("MenuMain", BuildMenuMain);
			Engine.RegisterScene("MenuLoading", BuildMenuLoading);
			Engine.RegisterScene("BaseLevel", BuildBaseLevel);
		}

		/// <summary>
		/// What the engine's first scene holds: the managers that live through every level.
		/// GameManager keeps its object across loads, so the others are on it or below it;
		/// GUIManager has its own object and click source, apart from SoundManager's music source.
		/// </summary>
		public static void CreateFirstObject(Options _Options)
		{
			GameObject root = new GameObject("GameManager");

			GameObject gui = Assets.Child(root, "GUIManager", Vector3.zero);
			AudioSource click = gui.AddComponent<AudioSource>();
			click.clip = Assets.Clip("Sound/Menu/Click");
			click.playOnAwake = false;
			GUIManager manager = gui.AddComponent<GUIManager>();
			manager.m_Skin = Assets.Skin;

			GameObject sound = Assets.Child(root, "SoundManager", Vector3.zero);
			sound.AddComponent<SoundManager>();

			GameClient client = root.AddComponent<GameClient>();
			client.m_ServerIP = _Options.ServerIP;
			client.m_ServerPort = _Options.ServerPort;

			// Last: its Awake loads MenuLogin, which reaches the others.
			root.AddComponent<GameManager>();
		}

		private static GameObject MainCamera(string _Name)
		{
			GameObject camera = new GameObject(_Name);
			camera.tag = "MainCamera";
			camera.AddComponent<Camera>();
			return camera;
		}

		/// <summary>
		/// The login menu: its behaviour with the skin and the menu sounds, and a camera.
		/// </summary>
		private static void BuildMenuLogin()
		{
			MainCamera("Main Camera");

			MenuLogin menu = new GameObject("MenuLogin").AddComponent<MenuLogin>();
			menu.m_Skin = Assets.Skin;
			menu.m_MenuChange = Assets.Clip("Sound/Menu/Change");
			menu.m_MenuClick = Assets.Clip("Sound/Menu/Click");
		}

		/// <summary>
		/// The main menu: the camera looking down the z axis at the planet, the turning backdrop,
		/// the planet (a unit sphere with its idle animation) and the friends list. The planet
		/// comes 2 units nearer and 0.4 lower when a location is chosen; the narrow view keeps it
		/// large on the screen and shows nearly a hemisphere of it, so that the markers of the
		/// locations on the side facing the camera are apart and on the screen.
		/// </summary>
		private static void BuildMenuMain()
		{
			GameObject camera = MainCamera("Main Camera");
			camera.transform.position = new Vector3(0, 0, 12);
			camera.transform.rotation = Quaternion.Euler(0, 180, 0);
			camera.GetComponent<Camera>().fieldOfView = 20;

			GameObject space = new GameObject("Space");

			GameObject planetObject = new GameObject("Planet");
			SphereCollider sphere = planetObject.AddComponent<SphereCollider>();
			sphere.radius = 1;
			planetObject.AddComponent<MeshRenderer>();
			Animation animation = planetObject.AddComponent<Animation>();
			AnimationClip clip = new AnimationClip();
			clip.name = "planet";
			clip.length = 60;
			animation.AddClip(clip, "planet");
			animation.clip = clip;
			animation["planet"].wrapMode = WrapMode.Loop;
			Planet planet = planetObject.AddComponent<Planet>();
			planet.m_Planet = planetObject.transform;
			planet.m_Skin = Assets.Skin;

			MenuMain menu = new GameObject("MenuMain").AddComponent<MenuMain>();
			menu.m_Space = space.transform;
			menu.m_Planet = planet;
			menu.m_Skin = Assets.Skin;
			menu.m_MenuClick = Assets.Clip("Sound/Menu/Click");

			GUIFriendList friends = new GameObject("GUIFriendList").AddComponent<GUIFriendList>();
			friends.m_AcceptTexture = Assets.Blank("accept", 16, 16);
			friends.m_RejectTexture = Assets.Blank("reject", 16, 16);
		}

		/// <summary>
		/// The loading screen: its behaviour, which loads the level and stays until the battle
		/// starts.
		/// </summary>
		private static void BuildMenuLoading()
		{
			new GameObject("MenuLoading").AddComponent<MenuLoading>();
		}

		/// <summary>
		/// What every level adds on top of its own scenery: the battle's managers, the camera, the
		/// battle GUI, the grid, the router, the effects and the AI's debug view.
		/// </summary>
		private static void BuildBaseLevel()
		{
			// The viewer takes the level's bounds from the renderers on its own layer: the level's
			// scenery is on the scene layer. It is made first, so that it has started (at the
			// level's middle) before the battle's first player looks at a unit.
			GameObject camera = MainCamera("Main Camera");
			camera.layer = GameLayer.Scene;
			camera.AddComponent<GrayscaleEffect>();
			camera.AddComponent<Viewer>();

			GameObject scene = new GameObject("Scene");
			scene.AddComponent<ActionsPool>();
			scene.AddComponent<CameraPool>();
			scene.AddComponent<Router>();
			scene.AddComponent<EffectsManager>();
			scene.AddComponent<Scene>();

			GameObject gui = new GameObject("GUI");
			gui.AddComponent<GUIPanel>();
			gui.AddComponent<GUIScreen>();

			new GameObject("GridControl").AddComponent<GridControl>();

			// The debug view draws with its own camera, shown only during the bot's turn: the map
			// editor's camera, looking down on the board (the arrow keys move it).
			GameObject debugCamera = new GameObject("DebugCamera");
			debugCamera.transform.position = new Vector3(0, 20, 0);
			debugCamera.transform.rotation = Quaternion.Euler(90, 0, 0);
			debugCamera.AddComponent<Camera>().depth = 1;
			debugCamera.AddComponent<MapEditorCameraController>();
			debugCamera.SetActiveRecursively(false);
			GameObject debug = new GameObject("DebugRenderer");
			DebugRenderer renderer = debug.AddComponent<DebugRenderer>();
			renderer.material = new Material(Shader.Find("Diffuse"));
			renderer.m_DebugCamera = debugCamera.GetComponent<Camera>();
		}
	}
}

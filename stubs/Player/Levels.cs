// The console start that plays the engine player's part: the levels of LevelConfig, plain boards
// of one builder: flat ground, a wall of boxes between the two teams' spawn points, cover points
// behind the boxes, the level manager and the map editor.
using UnityEngine;

namespace ConsolePlayer
{
	public static class Levels
	{
		/// <summary>
		/// The battle music of every level.
		/// </summary>
		public const string MUSIC = "Music/battle_theme";

		public static void Register()
		{
			Engine.RegisterScene("Factory_1", () => BuildBattle(1));
			Engine.RegisterScene("Factory_2", () => BuildBattle(1));
			Engine.RegisterScene("OldCity_1", () => BuildBattle(-1));
			Engine.RegisterScene("OldCity_2", () => BuildBattle(-1));
			Engine.RegisterScene("Tutorial", BuildTutorial);
		}

		/// <summary>
		/// A board of 25x25 cells around the origin (a cell is a unit square centred on whole
		/// coordinates). Each team's six spawn points stand in a row 8 units from the middle, at x =
		/// -5 to 5, the first team's facing +z, the second's -z. A wall of two boxes across the
		/// middle, from x = -6.5 to 4.5, hides the rows from each other (a unit sees 40 units within
		/// 75 degrees of its facing) but for the last two spawn points, which face each other past its
		/// end: so each side has one target from the start, and a few steps to that side bring more.
		/// The cover points are the cells beside the wall. _Side 1 has the open end at +x, where the
		/// launchers stand (place 5); -1 mirrors the wall, to the pistols' end (place 0).
		/// </summary>
		private static void BuildBattle(int _Side)
		{
			Ground(new Vector3(-12, 0, -12), new Vector3(12, 0, 12));
			for(int i = 0; i < 6; ++i) {
				Spawn(0, i, new Vector3(-5 + 2 * i, 0, -8), 0);
				Spawn(1, i, new Vector3(-5 + 2 * i, 0, 8), 180);
			}

			Box("Box", new Vector3(_Side * -3.75f, 0, 0), new Vector3(5.5f, 2, 1));
			Box("Box", new Vector3(_Side * 1.75f, 0, 0), new Vector3(5.5f, 2, 1));
			GameObject ai = new GameObject("AIEnvironment");
			foreach(int x in new int[] { -5, -2, 2 }) {
				Cover(ai, new Vector3(_Side * x, 0, -1));
				Cover(ai, new Vector3(_Side * x, 0, 1));
			}
			ai.AddComponent<AIEnvironment>();

			Manager();
			Editor();
		}

		/// <summary>
		/// The tutorial: one soldier at (3, -5) facing +x, three steps (his AP in heavy armour) west
		/// of the cell (6, -5) that stage 4 marks; from there the dummy's place (19, 0, -9) is 14
		/// units ahead, in sight and in reach. The dummy starts behind a wall, out of the soldier's sight, until the tutorial
		/// puts it there.
		/// </summary>
		private static void BuildTutorial()
		{
			Ground(new Vector3(-3, 0, -14), new Vector3(25, 0, 9));
			Spawn(0, 0, new Vector3(3, 0, -5), 90);
			Spawn(1, 0, new Vector3(20, 0, 6), 270);
			Box("Box", new Vector3(17, 0, 2), new Vector3(10, 2, 1));

			new GameObject("AIEnvironment").AddComponent<AIEnvironment>();

			Manager();
			Editor();
		}

		/// <summary>
		/// The flat ground, on the scene layer, from _Min to _Max (cell centres) with its top at y = 0.
		/// </summary>
		private static void Ground(Vector3 _Min, Vector3 _Max)
		{
			Vector3 size = new Vector3(_Max.x - _Min.x + 1, 1, _Max.z - _Min.z + 1);
			Box("Ground", new Vector3((_Min.x + _Max.x) / 2, -1, (_Min.z + _Max.z) / 2), size);
		}

		/// <summary>
		/// A box on the scene layer standing on _Base (the middle of its bottom face): it blocks
		/// sight and, higher than 1, the cells under it.
		/// </summary>
		private static GameObject Box(string _Name, Vector3 _Base, Vector3 _Size)
		{
			GameObject box = new GameObject(_Name);
			box.layer = GameLayer.Scene;
			box.transform.position = _Base + Vector3.up * (_Size.y / 2);
			box.transform.localScale = _Size;
			box.AddComponent<BoxCollider>();
			box.AddComponent<MeshRenderer>();
			return box;
		}

		private static void Spawn(int _Team, int _Place, Vector3 _Position, float _Yaw)
		{
			GameObject spawn = new GameObject("Spawn_" + _Team + "_" + _Place);
			spawn.transform.position = _Position;
			spawn.transform.rotation = Quaternion.Euler(0, _Yaw, 0);
			Spawn component = spawn.AddComponent<Spawn>();
			component.TeamId = _Team;
			component.Serial = _Place;
		}

		private static void Cover(GameObject _Parent, Vector3 _Position)
		{
			GameObject cover = new GameObject("CoverPoint");
			cover.transform.parent = _Parent.transform;
			cover.transform.position = _Position;
			cover.AddComponent<CoverPoint>();
		}

		/// <summary>
		/// The level manager, which resets the battle's state, adds BaseLevel and plays the music.
		/// </summary>
		private static void Manager()
		{
			new GameObject("LevelManager").AddComponent<LevelManager>().m_Music = new string[] { MUSIC };
		}

		/// <summary>
		/// The developers' map editor: its object stays off until the AI debug view turns the
		/// children of "Editor" on.
		/// </summary>
		private static void Editor()
		{
			GameObject editor = new GameObject("Editor");
			GameObject mapEditor = Assets.Child(editor, "MapEditor", Vector3.zero);
			mapEditor.SetActiveRecursively(false);
			mapEditor.AddComponent<MapEditor>().mask = GameLayer.BuildMask(GameLayer.Scene);
		}
	}
}

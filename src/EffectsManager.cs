using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The battle's short effects. Each lives for its time, then ends by itself (its object destroyed,
/// its callback called); trails fly from muzzle to target meanwhile, and texts (hit numbers, flying
/// texts) rise by a unit, drawn with the GUI at their point on the screen.
/// </summary>
[AddComponentMenu("Scripts/Managers/EffectsManager")]
public class EffectsManager : MonoBehaviour
{
	public delegate void Callback();

	/// <summary>
	/// One live effect: its object (none without art), where it goes and its text (none if not a text).
	/// </summary>
	private class Effect
	{
		public GameObject Object;
		public Vector3 From;
		public Vector3 To;
		public string Text;
		public float BornTime;
		public float LifeTime;
		public Callback OnEnd;
	}

	public static EffectsManager instance = null;

	private const float TrailSpeed = 50.0f;
	private const float SpotTime = 0.1f;
	private const float HitFlashTime = 0.2f;
	private const float TextTime = 1.0f;
	private const float AdrenalineTime = 1.0f;
	private const float QuakeTime = 0.5f;
	private const float FlashTime = 0.3f;

	private List<Effect> m_Effects = new List<Effect>();

	/// <summary>
	/// The live effects, of every kind.
	/// </summary>
	public int EffectsQty { get { return m_Effects.Count; } }

	void Awake()
	{
		instance = this;
	}

	void Update()
	{
		// Ended effects are taken out before their callbacks run, since a callback may add effects.
		List<Effect> ended = new List<Effect>();
		foreach (Effect effect in m_Effects)
		{
			if (Time.time - effect.BornTime >= effect.LifeTime)
				ended.Add(effect);
			else if (effect.Object != null)
				effect.Object.transform.position = GetPosition(effect);
		}

		foreach (Effect effect in ended)
		{
			m_Effects.Remove(effect);
			if (effect.Object != null)
				Destroy(effect.Object);
			if (effect.OnEnd != null)
				effect.OnEnd();
		}
	}

	void OnGUI()
	{
		foreach (Effect effect in m_Effects)
		{
			if (effect.Text != null)
				DrawText(GetPosition(effect), effect.Text);
		}
	}

	/// <summary>
	/// A trail of art _Effect flying from _From to _To; _Callback is called when it arrives.
	/// </summary>
	public void CreateTrailEffect(string _Effect, Vector3 _From, Vector3 _To, Callback _Callback = null)
	{
		Add(_Effect, _From, _To, null, Vector3.Distance(_From, _To) / TrailSpeed, _Callback);
	}

	/// <summary>
	/// A muzzle flash of art _Effect at _Point.
	/// </summary>
	public void CreateSpotEffect(string _Effect, Vector3 _Point, Callback _Callback = null)
	{
		Add(_Effect, _Point, _Point, null, SpotTime, _Callback);
	}

	public void CreateHitFlashEffect(Vector3 _Point, Callback _Callback = null)
	{
		Add(null, _Point, _Point, null, HitFlashTime, _Callback);
	}

	/// <summary>
	/// The damage number of a hit; a negative _Damage is a miss.
	/// </summary>
	public void CreateHitInfoEffect(Vector3 _Point, int _Damage, Callback _Callback = null)
	{
		Add(null, _Point, _Point + Vector3.up, _Damage < 0 ? "Miss" : _Damage.ToString(), TextTime, _Callback);
	}

	public void CreateFlyingText(Vector3 _Point, string _Text, Callback _Callback = null)
	{
		Add(null, _Point, _Point + Vector3.up, _Text, TextTime, _Callback);
	}

	public void CreateAdrenalineEffect(Vector3 _Point)
	{
		Add(null, _Point, _Point, null, AdrenalineTime, null);
	}

	/// <summary>
	/// The shake of an explosion.
	/// </summary>
	public void CreateQuakeEffect()
	{
		Add(null, Vector3.zero, Vector3.zero, null, QuakeTime, null);
	}

	/// <summary>
	/// The screen flash of an explosion.
	/// </summary>
	public void CreateFlashEffect()
	{
		Add(null, Vector3.zero, Vector3.zero, null, FlashTime, null);
	}

	/// <summary>
	/// The mark of a death at _Point; the caller destroys it, and then _Callback is called.
	/// </summary>
	public DeadInfoEffect CreateDeadInfoEffect(Vector3 _Point, Callback _Callback = null)
	{
		DeadInfoEffect effect = Utility.CreateObject<DeadInfoEffect>(transform, "DeadInfoEffect");
		effect.transform.position = _Point;
		effect.OnEnd = _Callback;
		return effect;
	}

	/// <summary>
	/// _Text as a GUI label centred on the screen point of _Point, unless it is behind the camera.
	/// </summary>
	public static void DrawText(Vector3 _Point, string _Text)
	{
		Camera camera = Camera.main;
		if (camera == null)
			return;

		Vector3 point = camera.WorldToScreenPoint(_Point);
		if (point.z <= 0.0f)
			return;

		GUI.Label(new Rect(point.x - 50.0f, Screen.height - point.y - 12.0f, 100.0f, 24.0f), _Text);
	}

	private void Add(string _Art, Vector3 _From, Vector3 _To, string _Text, float _LifeTime, Callback _Callback)
	{
		Effect effect = new Effect();
		effect.From = _From;
		effect.To = _To;
		effect.Text = _Text;
		effect.BornTime = Time.time;
		effect.LifeTime = _LifeTime;
		effect.OnEnd = _Callback;

		GameObject art = string.IsNullOrEmpty(_Art) ? null : Resources.Load(_Art) as GameObject;
		if (art != null)
			effect.Object = (GameObject)Instantiate(art, _From, Quaternion.identity);

		m_Effects.Add(effect);
	}

	private Vector3 GetPosition(Effect _Effect)
	{
		if (_Effect.LifeTime <= 0.0f)
			return _Effect.To;
		return Vector3.Lerp(_Effect.From, _Effect.To, (Time.time - _Effect.BornTime) / _Effect.LifeTime);
	}
}

/*
 * Represents one battlefield unit with hit points, action points, carried items, a walking path
 * and a vision cone, and keeps a static lookup of live units by serial. Construct sets the unit up
 * and Initialize then announces it through EventSink so other units can check whether they see it.
 * Each frame, Update walks the queued path one cell at a time, spending action points, blocking
 * and freeing router cells, and raising moved and reaction events. Other units' added, moved and
 * removed events keep the list of visible enemies current. On death the unit is swapped for a
 * posed, tinted corpse.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("Scripts/Common/Mobile")]
public class Mobile : MonoBehaviour 
{
	/// <summary>
	/// Lookup of live units by serial: Construct writes an entry (a repeated serial overwrites the
	/// older one), OnDisable removes it and Reset empties it.
	/// </summary>
	private static Dictionary<Shared.Scripts.Common.Serial, Mobile> m_Array = new Dictionary<Shared.Scripts.Common.Serial, Mobile>();
	
	// Properties
	public IPlayer Owner { get { return m_Owner; } }
	public int TeamId { get { return m_TeamId; } }
	
	public string UnitName { get { return m_UnitName; } set { m_UnitName = value; } }
	
	public int HP { get { return m_CurHP; } }
	public int MaxHP { get { return m_MaxHP; } set { m_MaxHP = value; } }
	
	/// <summary>
	/// The setter clamps at zero, so the per-step AP-- in UpdateMovement with AP 0 gives Max(0, -1)
	/// = 0 rather than going negative.
	/// </summary>
	public int AP { get { return m_CurAP; } set { m_CurAP = Mathf.Max(0, value); } }
	public int MaxAP { get { return Mathf.Max(m_MaxAP, 0); } set { m_MaxAP = value; } }
	
	public float Radius { get { return m_Radius; } }
	
	public  Shared.Scripts.Common.Serial Serial { get { return m_Serial; } }

	public Vector3 Position { get { return transform.position; } set { transform.position = value; } }
	public Quaternion Rotation { get { return transform.rotation; } set { transform.rotation = value; } }

	public bool IsAlive { get { return m_CurHP > 0; } }
	/// <summary>
	/// True while any path point is queued, including the pause between steps; the m_IsMoving field
	/// is true only while the unit is partway between two cells.
	/// </summary>
	public bool IsMoving { get { return m_Path.Count != 0; } }
	public bool IsHidden 
	{ 
		get { return m_IsHidden; } 
		set 
		{
			// A hidden unit frees its cell and an unhidden one blocks it again; the early return
			// stops repeated blocking when the same value is set twice.
			if (m_IsHidden == value)
				return;
			m_IsHidden = value;
			UpdateCellRoute(!m_IsHidden);
		}
	}
	public bool IsVisible { get { return this.m_Model.IsVisible; } set { this.m_Model.IsVisible = value; } }

	public Item.IArmor Armor { get { return FindItemOnLayer(Item.Layer.Armor) as Item.IArmor; } }
	public Item.IWeapon Weapon {
		get 
		{
			// The cached weapon is reused only while it still exists and is held by this unit;
			// otherwise the Weapon layer is searched again.
			Item.Item item = m_Weapon as Item.Item;
			if(item != null && !item.Deleted && item.Parent == this)
				return m_Weapon; 
			
			m_Weapon = null;
			item = FindItemOnLayer(Item.Layer.Weapon);
			// A direct cast, so an item on the Weapon layer that does not implement IWeapon throws
			// InvalidCastException; no item gives null.
			m_Weapon = (Item.IWeapon)item;
			
			return m_Weapon;
		} 
	}
	public Item.Container Backpack 
	{
		get 
		{ 
			if(m_Backpack != null && !m_Backpack.Deleted && m_Backpack.Parent == this)
				return m_Backpack; 	
		
			m_Backpack = FindItemOnLayer(Item.Layer.Backpack) as Item.Container;
			return m_Backpack; 
		}
	}
	
	public List<Mobile> VisibleUnits { get { return m_Visible; } }

	// unit description
	public string   m_UnitName   = string.Empty;
	public int      m_MaxHP      = 10;
	public int      m_MaxAP      = 4;
	public float    m_WalkSpeed  = 3.0f;
	
	public GameObject m_Corpse;
	private IPlayer m_Owner    = null;
	private int     m_TeamId   = -1;
	
	// unit serial
	private Shared.Scripts.Common.Serial m_Serial = 0;
	
	// graphic model
	private Model     m_Model    = null;
    private Animator  m_Animator = null;
	
	// cur state
	private int          m_CurHP         = 0;
	private int          m_CurAP         = 0;
	/// <summary>
	/// World points of the remaining route; index 0 is the cell being reached or just reached, and
	/// UpdateMovement drops it before starting the next step.
	/// </summary>
	private List<Vector3> m_Path           = new List<Vector3>();
	private bool         m_IsMoving      = false;

	private Vector3      m_CurPoint      = new Vector3();
	private Vector3      m_CurView       = new Vector3();
	/// <summary>
	/// Facing applied after the final step, since no further path point exists to derive it from.
	/// </summary>
	private Vector3      m_DstView       = new Vector3();

	private bool         m_IsHidden      = false;

	private Item.IWeapon   m_Weapon          = null;
	private Item.Container m_Backpack        = null;
	
	// detector data
	private float m_Radius    = 40.0f;
	/// <summary>
	/// Half of the view cone in degrees, so the whole cone spans 150 degrees out to m_Radius.
	/// </summary>
	private float m_HalfAngle = 75.0f;
	private List<Mobile> m_Visible  = new List<Mobile>();
	
	private List<Item.Item> m_Items = new List<Item.Item>();

	void OnEnable()
	{ 
		if(!m_IsHidden)
			UpdateCellRoute(true);
		
		// Subscribed only while enabled so disabled units neither detect nor react.
		EventSink.UnitAdded    += OnUnitAdded;
		EventSink.UnitRemoved  += OnUnitRemoved;
		EventSink.UnitMoved    += OnUnitMoved;
		EventSink.Reaction	   += OnReaction;
	}
	void OnDisable()
	{
		m_Array.Remove(m_Serial);
		// Raised while this unit is still subscribed; its own OnUnitRemoved receives it but
		// returns at once because the team matches.
		EventSink.InvokeUnitRemoved(new UnitDetectorEventArgs(this, false));
		
		EventSink.UnitAdded    -= OnUnitAdded;
		EventSink.UnitRemoved  -= OnUnitRemoved;
		EventSink.UnitMoved    -= OnUnitMoved;
		EventSink.Reaction	   -= OnReaction;
		
		// Only a visible unit holds a cell, so only then is one freed.
		if(!m_IsHidden)
			UpdateCellRoute(false);
	}
	
	void Awake()
    {
		m_Model    = GetComponent(typeof(Model))    as Model;
        m_Animator = GetComponent(typeof(Animator)) as Animator;
	}
	
	/// <summary>
	/// Clears the lookup without touching the units themselves.
	/// </summary>
	public static void Reset()
	{
		m_Array.Clear();
	}
	
	public static Mobile Find(Shared.Scripts.Common.Serial _Serial)
	{
		Mobile unit = null;
		m_Array.TryGetValue(_Serial, out unit);
		return unit;
	}
	
	public void Construct(IPlayer _Owner, Shared.Scripts.Network.MobileConfig _Config)
	{
		m_Owner 	                      = _Owner;
		// Units without an owner get team 0, which also selects the player color entry in
		// PlayDeathState.
		m_TeamId  	                      = _Owner != null ? _Owner.Team : 0;
		m_Serial                          = _Config.Serial;
		m_UnitName 	                      = _Config.Name;
		
		m_Array[m_Serial] = this;
		
		if (_Owner != null)
		{
			Component[] renderers = GetComponentsInChildren(typeof(Renderer));
			foreach (Renderer renderer in renderers)
			{
				foreach (Material material in renderer.materials)
				{
					// Only materials tagged Masked take the team color from the battle config,
					// indexed by team.
					if ("True" == material.GetTag("Masked", true, "False"))
					{
						renderer.material.color = Utility.CreateColorFromARGB(GameConfig.BattleConfig.Players[m_TeamId].Color);
					}
				}
			}
		}

		// HP and AP start full, read through the properties so a negative MaxAP starts at 0.
		m_CurHP = MaxHP;
		m_CurAP = MaxAP;
		
		// Equipped items are created first so that a backpack among them exists before the carried
		// items are placed; with no backpack those items are not created at all.
		if(_Config.Equiped != null)
		{
			foreach(var i in _Config.Equiped)
			{
				Item.Item item = Item.ItemRegistry.Create(i.ItemID, i.Serial);	
				
				if(item != null)
					EquipItem(item);	
			}
		}
		
		Item.Container pack = Backpack;
		if(pack != null && _Config.Items != null)
		{
			foreach(var i in _Config.Items)
			{
				Item.Item item = Item.ItemRegistry.Create(i.ItemID, i.Serial);	
				
				if(item != null)
					pack.AddItem(item);
			}
		}		
	}
	
	/// <summary>
	/// Kept apart from Construct so that the unit is fully set up before other units evaluate it.
	/// </summary>
	public void Initialize()
	{
		EventSink.InvokeUnitAdded(new UnitDetectorEventArgs(this, false));
	}
		
	void Update () 
	{
		UpdateMovement();
	}
	
	public void Move(Vector3 _DstPoint, Vector3 _DstView)
	{
		// A new order is accepted only when no path is queued; otherwise it is logged and dropped.
		if(m_Path.Count == 0)
		{
			List<CellID> path = Router.instance.GeneratePath(Router.instance.GetCellAtCoords(Position), Router.instance.GetCellAtCoords(_DstPoint), false);
			MoveByPath(path, _DstView);
		}
		else
			Debug.LogError("Cant move by mobile if previons movement was not finished");
	}
	
	public void MoveByPath(List<CellID> _Path, Vector3 _DstView)
	{
		// Points are appended to m_Path, and the first point is the starting cell, so the unit
		// turns toward the second one; for cells A, B, C it faces B minus Position.
		if(_Path == null || _Path.Count == 0)
			return;
        
        for (int i = 0; i < _Path.Count; ++i )
		{
			m_Path.Add(Router.instance.GetCoordAtCell(_Path[i]));
		}

		m_DstView       = _DstView;
		
		if(m_Path.Count > 1)
			InnerRotate(m_Path[1] - Position);
	}
	
	public void Stop()
	{
		if (IsMoving)
		{
			// With the path cleared, UpdateMovement has nothing to do on the next frame.
			m_Path.Clear ();
			// Between two cells the old one is already free: the unit holds the cell it stands in.
			if (m_IsMoving)
				UpdateCellRoute(true);
			m_IsMoving = false;
		}
	}
	
	private void InnerRotate(Vector3 _CurView)
	{
		// Flattened so the unit only turns around the vertical axis; NotifyMoved follows because
		// turning changes what the cone covers.
		_CurView.y = 0;
		_CurView.Normalize();
		
		transform.forward = _CurView;
		NotifyMoved();
	}
	
	private void InnerMove(Vector3 _CurPoint, Vector3 _CurView)
	{
		m_IsMoving = true;
		
		m_CurView    = _CurView;
		m_CurPoint   = _CurPoint;

		m_CurView.y    = 0;
		m_CurView.Normalize();
        		
		// Frees the cell at the current position before any movement, so the freed cell matches
		// the one blocked on arrival.
		UpdateCellRoute(false);
	}
	
	public void NotifyMoved()
	{
		EventSink.InvokeUnitMoved(new UnitDetectorEventArgs(this, false));
	}

	private void UpdateMovement()
	{
		if(m_Path.Count == 0)
			return;
		
		// Starting a step: for cells A, B, C the first frame drops A, spends 1 AP and heads for B
		// facing C minus B; after B it drops B, spends 1 AP and heads for C facing m_DstView; the
		// frame after C empties the path. Three cells cost 2 AP.
		if(!m_IsMoving)
		{
			Vector3 first = m_Path[0];
			
			m_Path.RemoveAt(0);
			
			if(GameConfig.AIDebugConfig != null && GameConfig.AIDebugConfig.DrawUnitPath && DebugRenderer.instance != null)
				DebugRenderer.instance.RemoveCell(Router.instance.GetCellAtCoords(first));
			
			if(m_Path.Count != 0)
			{
				AP--;
				InnerMove(m_Path[0], m_Path.Count > 1 ? m_Path[1] - m_Path[0] : m_DstView);	
			}
		}
		
		if(m_IsMoving)
		{
			Vector3 dir = m_CurPoint - transform.position;
			dir.y = 0;
			
			// Aligns forward with the flattened direction so the later move along
			// transform.forward heads straight at the target.
			transform.LookAt(transform.position + dir);
            
            float dist = dir.magnitude;
            float step = m_WalkSpeed * Time.deltaTime;
            
            // The step ends when this frame would reach or pass the point; with speed 3 and a
            // frame of 0.02 s the step is 0.06, so 0.05 left snaps to the target instead of
            // overshooting.
            m_IsMoving = step < dist;
					
			if(!m_IsMoving)
			{
				transform.position = m_CurPoint;
				transform.forward  = m_CurView;
					
				// The new cell is blocked only after snapping, and then the move and reaction
				// events let other units re-check and react.
				UpdateCellRoute(true);
				NotifyMoved();
				EventSink.InvokeReaction(this);
					
			}
			else
			{
				transform.position += transform.forward * step;
			}
		}
	}
	
	#region Detector
	
	// detector
	public bool IsPointVisible(Vector3 _point, bool _checkObstacles)
	{
		Vector3 target = _point - transform.position;
		target.y       = 0;
		float dist     = target.magnitude;
		
		// Range uses horizontal distance only; height differences are ignored.
		if(dist > m_Radius)
			return false;
		
		target.Normalize();
		
		float angle = Vector3.Angle(target, transform.forward);
		if(angle > m_HalfAngle)
			return false;
	
		if(_checkObstacles)
			return !Physics.Raycast(new Ray(transform.position + Vector3.up * 1.2f, target), dist, GameLayer.BuildMask(GameLayer.Scene));
					
		return true;
	}
	
	public bool IsUnitVisible(Mobile _mobile, bool _checkObstacles)
	{
		return IsPointVisible(_mobile.Position, _checkObstacles);
	}
	
	void OnUnitAdded(UnitDetectorEventArgs _Params)
	{
		// Only other teams are tracked, so m_Visible never holds allies.
		if(_Params.mobile.TeamId == TeamId)
			return;
		
		bool isCached = m_Visible.Contains(_Params.mobile);
		bool isVisible = IsUnitVisible(_Params.mobile, true);
		
		// Change events fire only on transitions, so a unit that stays seen or unseen causes no
		// event.
		if(isCached && !isVisible)
		{
			m_Visible.Remove(_Params.mobile);
			EventSink.InvokeChangeVisibility(new ChangeVisibilityEventArgs(this, _Params.mobile, false, ChangeVisibilityEventArgs.Reason.Detector));
		}
		
		if(!isCached && isVisible)
		{
			m_Visible.Add(_Params.mobile);
			EventSink.InvokeChangeVisibility(new ChangeVisibilityEventArgs(this, _Params.mobile, true, ChangeVisibilityEventArgs.Reason.Detector));
		}
		
		// The newcomer is called back directly with isResponse set, so it checks this unit too;
		// the reply does not call back again, which ends the exchange after one hop.
		if(!_Params.isResponse)
			_Params.mobile.OnUnitAdded(new UnitDetectorEventArgs(this, true));
	}
	
	void OnUnitRemoved(UnitDetectorEventArgs _Params)
	{
		if(_Params.mobile.TeamId == TeamId)
			return;
		
		// No visibility test is needed; a departing unit just leaves the list.
		bool isCached = m_Visible.Contains(_Params.mobile);
		if(isCached)
		{
			m_Visible.Remove(_Params.mobile);
			EventSink.InvokeChangeVisibility(new ChangeVisibilityEventArgs(this, _Params.mobile, false, ChangeVisibilityEventArgs.Reason.Detector));
		}
		
		if(!_Params.isResponse)
			_Params.mobile.OnUnitRemoved(new UnitDetectorEventArgs(this, true));
	}
	
	void OnUnitMoved(UnitDetectorEventArgs _Params)
	{
		if(_Params.mobile.TeamId == TeamId)
			return;
		
		bool isCached = m_Visible.Contains(_Params.mobile);
		bool isVisible = IsUnitVisible(_Params.mobile, true);
		
		if(isCached && !isVisible)
		{
			m_Visible.Remove(_Params.mobile);
			EventSink.InvokeChangeVisibility(new ChangeVisibilityEventArgs(this, _Params.mobile, false, ChangeVisibilityEventArgs.Reason.Detector));
		}
		
		if(!isCached && isVisible)
		{
			m_Visible.Add(_Params.mobile);
			EventSink.InvokeChangeVisibility(new ChangeVisibilityEventArgs(this, _Params.mobile, true, ChangeVisibilityEventArgs.Reason.Detector));
		}
		
		// Same one-hop reply as in OnUnitAdded, so the moved unit also re-checks this observer
		// from its new position.
		if(!_Params.isResponse)
			_Params.mobile.OnUnitMoved(new UnitDetectorEventArgs(this, true));
	}
	
	#endregion
	
	#region Containers
	public Item.Item FindItemOnLayer(Item.Layer _layer)
	{
		// Returns the first live item on the layer in the order items were added.
		foreach(var i in m_Items)
		{
			if(i.Layer == _layer && !i.Deleted)
				return i;
			
		}
		
		return null;
	}
	
	public bool EquipItem(Item.Item _item)
	{
		return AddItem(_item);	
	}
	
	public bool AddItem(Item.Item _item)
	{	
		if(_item == null || _item.Deleted)
			return false;
		
		// тут можно проверить, можно ли положить этот предмет
		if(!_item.CanEquip(this))
			return false;
		
		// An item already held here is refused, so it is never listed twice.
		if(_item.Parent == this)
			return false;
		
		// The item is detached from its previous holder first so it is not held by two parents.
		if(_item.Parent is Mobile)
			((Mobile)_item.Parent).RemoveItem(_item);
		else
		if(_item.Parent is Item.Container)
			((Item.Container)_item.Parent).RemoveItem(_item);
			
		// The item stays in the list whatever OnAdded returns.
		m_Items.Add(_item);
		return _item.OnAdded(this);
	}
	
	public bool RemoveItem(Item.Item _item)
	{
		if(_item == null)
			return false;
		
		if(!m_Items.Contains(_item))
			return false;
	
		m_Items.Remove(_item);
		// Reports OnRemoved's result; an item this unit did not hold gives false.
		return _item.OnRemoved(this);
	}
	#endregion

    public float PlayAnimState(AnimState _State)
	{
		// Returns 0 when there is no Animator.
		return m_Animator != null ? m_Animator.PlayAnimState(_State) : 0.0f;
    }
	
	public void RebuildAnimator(AnimDescr _Descr)
    {
        if(m_Animator != null)
        m_Animator.RebuildAnimator(_Descr);
    }

    public void RebuildModel()
    {
        if(m_Model != null)
            m_Model.RebuildModel();
	}
	
	public void EnableSet(string _setName)
    {
        if(m_Model != null)
            m_Model.EnableSet(_setName);
    }
	
	void OnReaction(Mobile _target)
	{
		// Only units that currently see the target may react, which already excludes allies.
		if(!m_Visible.Contains(_target))
			return;
		
		if(Action.Reaction.IsCanReact(this, _target))
		{	
			ActionsPool.Add(new Action.Reaction(this, _target));
		}
	}
	
	void UpdateCellRoute(bool _isBlocked)
	{
		// Blocks or frees the cell under the current position, so callers free before moving and
		// block after arriving to keep the pair matched.
		if(Router.instance != null) 
			Router.instance.BlockCellAtCoords(transform.position, _isBlocked);
	}
	
	public Corpse PlayDeathState()
	{		
		// The corpse is placed at the unit's pose, then bone poses are copied before the unit is
		// destroyed.
		GameObject o = (GameObject)Instantiate(m_Corpse);
		o.transform.position = this.transform.position;
		o.transform.rotation = this.transform.rotation;
		
		EnableRagdoll(transform, o.transform);
		
		Component[] renderers = o.GetComponentsInChildren(typeof(Renderer));
		foreach (Renderer renderer in renderers)
		{
			foreach (Material material in renderer.materials)
			{
				if ("True" == material.GetTag("Masked", true, "False"))
				{
					renderer.material.color = Utility.CreateColorFromARGB(GameConfig.BattleConfig.Players[m_TeamId].Color);
				}
			}
		}
		
		if(m_Model.CurrentSet != null)
		{
			o.GetComponent<Model>().EnableSet(m_Model.CurrentSet.SetName);
		}
		
		EventSink.InvokeUnitDead(new UnitDeadEventArgs(this));
		// Destroying the unit runs OnDisable, which drops it from the lookup, raises UnitRemoved
		// and frees its cell.
		DestroyImmediate(gameObject);		
		
		return o.GetComponent<Corpse>();
	}

	void EnableRagdoll(Transform t, Transform r)
	{
		// A corpse child missing a bone's name ends that branch of the walk.
		if(t == null || r == null)
			return;
		
		// Only corpse bones with a rigidbody take the pose and switch to physics.
		if(r.rigidbody != null)
		{
			r.position = t.position;
			r.rotation = t.rotation;
			r.rigidbody.isKinematic = false;
			r.rigidbody.detectCollisions = true;
		}
		
		foreach(Transform child in t)
			EnableRagdoll(child, r.Find(child.name));
	}		
	
	public void OnDamage(Damage _Damage)
	{
		var wasHP = IsAlive;
		// HP clamps at 0; with 3 HP a 5-point hit gives 0 and the unit dies.
		m_CurHP = Mathf.Max(0, m_CurHP - _Damage.Value);
		var nowHP = IsAlive;
		
		// Only the hit that takes HP from above zero to zero queues the death action, so later
		// hits on a dead unit queue nothing.
		if(wasHP && !nowHP)
		{
			ActionsPool.Add(new Action.MobileDead(this));
			
			if(_Damage.Weapon != null)
			{
				// When a weapon caused the death, an analytics event records that weapon's item
				// ID.
				string evnt = "Dead";
				Dictionary<string, string> dic = new Dictionary<string, string>();
				dic.Add("Weapon", (_Damage.Weapon as Item.Item).ID.ToString());
				Flurry.logEvent(evnt, dic);
				
			}
		}
	}
}

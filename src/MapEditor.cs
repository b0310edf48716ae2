using UnityEngine;

/// <summary>
/// Editor for Router map. 
/// 
/// You open an editor window.
/// Camera view is enabled.
/// Click on cells for adding\removing obstacles.
/// 
/// </summary>
[AddComponentMenu("Scripts/Editor/MapEditor")]
public class MapEditor : MonoBehaviour {
	
	/// <summary>
	/// Layer with obstacles.
	/// </summary>
	public LayerMask mask;
	/// <summary>
	/// The bounds of the scene.
	/// </summary>
	Bounds m_SceneBounds;
	
	/// <summary>
	/// Enable drawing of obstacles
	/// </summary>
	public bool drawObstacles = true;
	
	
	public void Start()
	{
	}
	
	/// <summary>
	/// Turns the grid on or off.
	/// </summary>
	/// <param name="OnOff">If set to <c>true</c> turn on.</param>
	public void TurnOnGrid(bool OnOff)
	{
		// Red marks a blocked cell and white a free one. The Max bounds are exclusive.
		if (OnOff) {
			for (int x = Router.instance.RouterMap.MinCellX; x < Router.instance.RouterMap.MaxCellX; x++) {
				for (int y = Router.instance.RouterMap.MinCellY; y < Router.instance.RouterMap.MaxCellY; y++) {
					if (Router.instance.RouterMap.GetCellValue(x, y)) {
						DebugRenderer.instance.AddCell(new CellID(x, y), Color.red);
					} else {
						DebugRenderer.instance.AddCell(new CellID(x, y), Color.white);
					}
				}
			}
		} else {
			for (int x = Router.instance.RouterMap.MinCellX; x < Router.instance.RouterMap.MaxCellX; x++) {
				for (int y = Router.instance.RouterMap.MinCellY; y < Router.instance.RouterMap.MaxCellY; y++) {
					DebugRenderer.instance.RemoveCell(new CellID(x, y));
				}
			}
		}
	}
	
	/// <summary>
	/// Destroy old map and create new map
	/// </summary>
	public void CreateNewRouterMap()
	{
		// Clearing first stops cells of the old grid staying drawn over the new map.
		DebugRenderer.instance.ClearAll();
		
		Router.instance.CreateNewMap(m_SceneBounds.min, m_SceneBounds.max);
		TurnOnGrid(true);
		
	}
	
	/// <summary>
	/// Turn on editor.
	/// </summary>
	public void TurnOn()
	{
		TurnOnGrid(true);
		
		// The Viewer's bounds are copied before it is destroyed, so CreateNewRouterMap can size a
		// new map from them. Without a Viewer, m_SceneBounds keeps its previous value.
		Viewer camera = Camera.main.gameObject.GetComponent<Viewer>();
		if (camera != null) {
			m_SceneBounds = camera.Bound;
			DebugRenderer.instance.SceneBounds = camera.Bound;
			Destroy(camera);
		}
		
		Camera.main.gameObject.AddComponent<MapEditorCameraController>();
	}
	
	
	void Update()
	{

		#region obstacles editing
		
		//draw a cell obstruct
		if (Input.GetMouseButton(0)) {
			// This runs every frame the left button is held, so dragging paints a stroke of cells.
			Ray mouseRay = Camera.main.ScreenPointToRay(Input.mousePosition);
			// The click is projected onto the ground plane at y = 0. A ray that never meets it is
			// ignored.
			Plane hPlane = new Plane(Vector3.up, 0);
			float distance = 0;
			if (hPlane.Raycast(mouseRay, out distance)) {				
				CellID cell = Router.instance.GetCellAtCoords(mouseRay.GetPoint(distance));
				
				if (drawObstacles) {

					Router.instance.RouterMap.SetCellValue(cell.x, cell.y, true);
					// The cell is dropped from the renderer before being added again, so it is
					// redrawn in its new colour.
					DebugRenderer.instance.RemoveCell(cell);
					DebugRenderer.instance.AddCell(cell, Color.red);
				} else {

					Router.instance.RouterMap.SetCellValue(cell.x, cell.y, false);
					
					DebugRenderer.instance.RemoveCell(cell);
					DebugRenderer.instance.AddCell(cell, Color.white);
				}


			}
		}
		
		#endregion

	}
	
}

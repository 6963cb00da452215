using UnityEngine;

/// <summary>
/// Makes the cells of the UIGrid beside it share the screen height left below relativeOffset.y
/// (a share of the screen height, e.g. 0.25 keeps the top quarter free), one cell a row, and lays
/// the grid out again whenever the height, the offset or the number of rows changes.
/// </summary>
[RequireComponent(typeof(UIGrid))]
public class ExpandGridToFit : MonoBehaviour {

	public Vector2 relativeOffset = Vector2.zero;

	private UIGrid grid;
	private float lastHeight = -1f;
	private float lastOffset = -1f;
	private int lastRows = -1;

	void Start() {
		Fit();
	}

	void Update() {
		Fit();
	}

	private void Fit() {
		if (grid == null)
			grid = GetComponent<UIGrid>();

		// The screen height in UI units: the root's height when there is a root.
		float height = Screen.height;
		UIRoot root = NGUITools.FindInParents<UIRoot>(gameObject);
		if (root != null && root.manualHeight > 0)
			height = root.manualHeight;

		int rows = 0;
		for (int i = 0; i < transform.childCount; i++) {
			if (transform.GetChild(i).gameObject.active)
				rows++;
		}
		if (grid.maxPerLine > 0 && grid.arrangement == UIGrid.Arrangement.Horizontal)
			rows = (rows + grid.maxPerLine - 1) / grid.maxPerLine;

		if (rows < 1 || (height == lastHeight && relativeOffset.y == lastOffset && rows == lastRows))
			return;

		lastHeight = height;
		lastOffset = relativeOffset.y;
		lastRows = rows;

		grid.cellHeight = height * (1f - relativeOffset.y) / rows;
		grid.Reposition();
	}
}

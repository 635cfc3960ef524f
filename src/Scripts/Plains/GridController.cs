/*
 * Sizes an NGUI grid's cells from a reference sprite's height and the column count, repositions
 * the children, and resizes the widget and scroll view to match. recalculate runs on Start and
 * whenever F is pressed, and it schedules adjustWidht half a second later.
 */
using UnityEngine;
using System.Collections;

public class GridController : MonoBehaviour {

    [SerializeField]
    private UIGrid grid;

    [SerializeField]
    private UIWidget widget;

    [SerializeField]
    private UISprite refSprite;
    [SerializeField]
    private float cellValue;
    [SerializeField]
    private float cellValueHeight;
    private UISprite slotReference;
    
    private float initialWidthOfSlotReference;

    [SerializeField]
    private int columns = 4;
    [SerializeField]
    private float margin = 4f;

// Use this for initialization
void Awake () {
        grid = GetComponent<UIGrid>();
        widget = GetComponent<UIWidget>();
    }
    void Start() {
        recalculate();
    }
	// Update is called once per frame
	void Update () {
        if(Input.GetKeyDown(KeyCode.F)) {
            recalculate();
        }
	}

    IEnumerator recalculateAfterStart() {
        yield return new WaitForSeconds(0.5f);
        adjustWidht();
    }

    public void recalculate() {
        // Example: height 580 and margin 4 give a cell of 145 - 8 = 137; with 4 columns, the
        // single-column width is (580 - 8) / 4 = 143.
        cellValue = (refSprite.height / 4) - margin * 2;
        cellValueHeight = (refSprite.height - margin*2) / columns;
        if (grid == null)
            grid = GetComponent<UIGrid>();

        if(widget == null)
            widget = GetComponent<UIWidget>();
        
        grid.cellHeight = cellValue; // 580 / 4 = 145  - 12 / 3 = 3
        if (columns == 1)
            grid.cellWidth = cellValueHeight;
        else
            grid.cellWidth = cellValue;

        grid.Reposition();
        
        // Sets the widget height to half a child sprite's height for each row of maxPerLine
        // children.
        if (GetComponentInChildren<UISprite>())
            widget.height = GetComponentInChildren<UISprite>().height * (transform.childCount/grid.maxPerLine) / 2;

        // Needs a parent that has a UIScrollView; if the parent or the component is missing, this
        // line throws.
        transform.parent.GetComponent<UIScrollView>().ResetPosition();

        StartCoroutine(recalculateAfterStart());
    }

    public void adjustWidht() {
    }

    public void setColumns(int value) {
        // The new value takes effect only on the next recalculate.
        columns = value;
    }
}
